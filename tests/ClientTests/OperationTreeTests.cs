/*
 * Drives the client's document form through its operation buttons on seeded payment orders 14-1
 * and 14-2, and checks the results in the row grid. Each fact passes a static scenario by name to
 * ClientProcess.Run, so a scenario gets only the main form and keeps no instance state. A dialog
 * is answered by a handler registered with WhenShown before the button click, and the returned
 * action is called after the click; Choose wraps this pattern for the operation chooser. Values
 * flattens each grid row to one string, so one assertion can compare the whole grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Forms;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Операция строки платёжного поручения: дерево операции, изменение и сброс операции в активной строке и
    /// во всех строках - кнопками формы документа на своих засеянных документах 14-1 (только смотрится) и 14-2
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class OperationTreeTests
    {
        private const string OPER = "Операция";
        /// <summary>
        /// The order of these fields sets the layout of the Values strings. A row with no operation
        /// gives five empty cells joined as "||||".
        /// </summary>
        private static readonly string[] FIELDS = { "oper", "oper_sname", "cdebit", "ccredit", "oper_sn" };
        private readonly ServedServiceFixture m_server;

        public OperationTreeTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void TreeOfRowOperationIsShownAndEmptyRowRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(TreeScenario));
        }

        [Fact]
        public void OperationIsChangedAndResetInRowAndAllRows()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ChangeResetScenario));
        }

        /// <summary>
        /// Дерево операции 103 первой строки 14-1: операция, ее проводка и операция 101, дебетующая счет, который проводка
        /// кредитует (SELECT_OPER_RELATION); у второй строки операции нет - сообщение кода
        /// </summary>
        private static void TreeScenario(FormMain main)
        {
            FormDocument form = Open(main, "14-1");
            UltraGrid rows = Grid(form);
            rows.Focus();
            rows.ActiveRow = rows.Rows[0];
            string[] paths = null;
            // The handler is registered before the click. It collects the full path of every node
            // in the tree form's single TreeView and closes the form, so the paths can be asserted
            // after shown() returns.
            Action shown = WhenShown(f => f is FormOperationTree, f =>
            {
                paths = Nodes(Descendants(f).OfType<TreeView>().Single().Nodes).Select(n => n.FullPath).ToArray();
                f.Close();
            });
            Tool(form, "Дерево операции", OPER).PerformClick();
            shown();
            const string root = "103 Начисление задолженности поставщику";
            const string posting = root + "\\Проводка 1: Дт 1.105.34 Кт 1.302.34";
            // The tree has three levels: operation 103, its posting, and under the posting
            // operation 101, whose debit 1.302.34 is the account the posting credits. The
            // backslash is TreeView's default path separator.
            Assert.Equal(new[] { root, posting, posting + "\\101 Оплата поставщику, проводка 1: Дт 1.302.34 Кт 1.304.05" }, paths);

            rows.ActiveRow = rows.Rows[1];
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            Tool(form, "Дерево операции", OPER).PerformClick();
            // The timer stops right after the second click, so dialogs holds only what that click
            // raised: the message for row 2, which has no operation.
            timer.Stop();
            Assert.Equal(new[] { "Внимание: Операция по выбранной строке отсутствует. OK" }, dialogs);
        }

        /// <summary>
        /// 14-2: операция 102 - во все строки, 101 (проводка 2) - во вторую, отказ от выбора ничего не меняет; сохранено и
        /// открыто заново. Сброс снимает операцию первой строки, сброс во всех строках - всех; сохранено и открыто заново
        /// </summary>
        private static void ChangeResetScenario(FormMain main)
        {
            FormDocument form = Open(main, "14-2");
            UltraGrid rows = Grid(form);
            var dialogs = new List<string>();
            // The predicate matches the chooser form, the one with a "Выбрать" button, which
            // Choose answers itself.
            Timer timer = WatchDialogs(main, dialogs, f => Descendants(f).OfType<Button>().Any(b => b.Text == "Выбрать"));
            rows.Focus();
            rows.ActiveRow = rows.Rows[0];
            // "All rows" writes operation 102, posting 1, into both rows. The next call then
            // overrides row 1 with operation 101, posting 2.
            Choose(form, "Изменить операцию во всех строках", "102", "1");
            rows.ActiveRow = rows.Rows[1];
            Choose(form, "Изменить операцию", "101", "2");
            // A null operation presses "Отмена". The assertion that follows shows the cancel left
            // both rows as they were.
            Choose(form, "Изменить операцию", null, null);
            const string tax = "102|Перечисление налога|1.303.12|1.304.05|1";
            const string supplier = "101|Оплата поставщику|1.502.12|1.502.15|2";
            Assert.Equal(new[] { tax, supplier }, Values(rows));
            Tool(form, "Сохранить изменения").PerformClick();
            form.Close();
            // The document is reopened after saving, so the assertion checks stored values rather
            // than the grid's edits in memory.
            form = Open(main, "14-2");
            rows = Grid(form);
            Assert.Equal(new[] { tax, supplier }, Values(rows));

            rows.ActiveRow = rows.Rows[0];
            Tool(form, "Сбросить операцию", OPER).PerformClick();
            // Only the active row 0 is cleared; row 1 keeps operation 101.
            Assert.Equal(new[] { "||||", supplier }, Values(rows));
            Tool(form, "Сбросить операцию во всех строках", OPER).PerformClick();
            Tool(form, "Сохранить изменения").PerformClick();
            form.Close();
            rows = Grid(Open(main, "14-2"));
            timer.Stop();
            Assert.Equal(new[] { "||||", "||||" }, Values(rows));
            // Each of the two saves raises one protocol. A total count of 2 shows that no other
            // dialog appeared while the timer ran.
            Assert.Equal(2, dialogs.Count(d => d.StartsWith("Протокол сохранения: Документ № 14-2 сохранен")));
            Assert.Equal(2, dialogs.Count);
        }

        /// <summary>Кнопка изменения операции; в справочнике выбирается проводка sn операции oper (null - отказ от выбора)</summary>
        private static void Choose(Form form, string tool, string oper, string sn)
        {
            Action shown = WhenShown(f => Descendants(f).OfType<Button>().Any(b => b.Text == "Выбрать"), f =>
            {
                if (oper != null)
                {
                    DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                    // The row is matched by both oper and oper_sn because an operation is listed
                    // once per posting. Single throws if the pair matches no row or several rows.
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => oper == r.Cells["oper"].Value.ToString() && sn == r.Cells["oper_sn"].Value.ToString()).Cells["oper"];
                }
                Button(f, oper == null ? "Отмена" : "Выбрать").PerformClick();
            });
            Tool(form, tool, OPER).PerformClick();
            shown();
        }

        /// <summary>Операция строк: OPER|OPER_SNAME|CDEBIT|CCREDIT|OPER_SN</summary>
        private static string[] Values(UltraGrid rows)
        {
            // Cell Text is used, so the values compared are the displayed ones.
            return rows.Rows.Select(r => string.Join("|", FIELDS.Select(f => r.Cells[f].Text))).ToArray();
        }

    }
}
