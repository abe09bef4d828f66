/*
 * Drives the account state window from the document lists, checking balances, recalculation on
 * another date, account movement, printing and Excel export, and the cases where the window
 * refuses. Each fact hands one private static scenario, named with nameof, to ClientProcess.Run
 * together with the fixture and this test type. A scenario checks or clears rows in a list and
 * registers a WhenShown handler for the state window before pressing the toolbar tool. It calls
 * the returned action after the click and only then asserts on the arrays the handler captured.
 * Evaluated, SetDate and Export find the window's single grid, date picker, button and newly
 * written workbook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Окно состояния (FormState, LsDocument): состояние лицевого счета 03201001 документа 18-1 (AccStateShow) и
    /// исполнение бюджетных обязательств БО-1..БО-3 (BOExecShow), пересчет на другую дату, движение по счету, вывод
    /// отмеченных строк в Excel (ExportAccStateExcel, PrintList), отказы
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class AccountStateTests
    {
        /// <summary>
        /// Shared served-service fixture; the static scenarios receive only the main form, so the
        /// fixture reaches them solely through ClientProcess.Run.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public AccountStateTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void AccountStateShowsBalancesAndIsEvaluatedAgainOnOtherDate()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AccountState));
        }

        [Fact]
        public void ObligationsExecutionListsObligationsAndPrintsChecked()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ObligationsExecution));
        }

        [Fact]
        public void ExportWritesOnlyCheckedRows()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ExportChecked));
        }

        [Fact]
        public void NoDocumentAndDateBeforeFirstMovementAreRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        /// <summary>
        /// 18-1 отмечен, "Состояние ЛС": счет документа на его дату (08.12.2026) - остатки и обороты по двум кодам; на
        /// 15.12.2026 (кнопка "Рассчитать") выбыло и по второму; двойной щелчок - движение по первому коду (GSM)
        /// </summary>
        private static void AccountState(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            Check(list, "18-1");
            string[][] before = null;
            string[][] after = null;
            string[] moves = null;
            // Registered before the tool click so the state window is caught when it opens;
            // before, after and moves are filled inside the handler and stay null until shown()
            // has run.
            Action shown = WhenShown(f => f is FormState, f =>
            {
                UltraGrid grid = Evaluated(f);
                before = State(grid);
                // Recalculates for 15.12.2026; the wait holds until the second row's outgo reads
                // 7000, so State never reads the grid still showing the document date.
                SetDate(f, new DateTime(2026, 12, 15));
                WaitFor(() => grid.Rows.Count == 2 && grid.Rows[1].Cells["outgo"].Text == "7000");
                after = State(grid);
                // The movement window is caught by its caption; this handler too is registered
                // before the double-click that opens it.
                Action moving = WhenShown(m => m.Text == "Движение по счету", m =>
                {
                    moves = Descendants(m).OfType<UltraGrid>().Single().Rows.Select(r => r.Cells["Дата"].Text + " " + r.Cells["Документ"].Text + " " + r.Cells["Выбыло"].Text).ToArray();
                    m.Close();
                });
                // Row 0 is code 310, so moves lists that code's movement as date, document and
                // outgo, e.g. "08.12.2026 18-1 25000"; the first entry has an empty document,
                // hence two spaces.
                DoubleClick(grid, grid.Rows[0]);
                moving();
                Assert.Equal("Состояние лицевого счета [18001]", f.Text);
                // Single requires exactly one text box tagged with a ColumnDescription, and it
                // must show the document's account.
                Assert.Equal("03201001", Descendants(f).OfType<TextBox>().Single(t => t.Tag is ColumnDescription).Text);
                f.Close();
            });
            Tool(list, "Состояние ЛС").PerformClick();
            shown();
            // Columns are account, code, opening, income, outgo, closing: for 310, 100000 + 50000
            // - 25000 = 125000; for 221, 20000 stays 20000 with no turnover.
            Assert.Equal(new[] { new[] { "03201001", "310", "100000", "50000", "25000", "125000" }, new[] { "03201001", "221", "20000", "0", "0", "20000" } }, before);
            // On 15.12.2026 only code 221 changes: 20000 - 7000 outgo leaves 13000.
            Assert.Equal(new[] { "03201001", "221", "20000", "0", "7000", "13000" }, after[1]);
            Assert.Equal(new[] { "02.03.2026  0", "08.12.2026 18-1 25000" }, moves);
        }

        /// <summary>"Исполнение БО" на 15.12.2026: обязательства с исполненным и остатком; отмеченные БО-1 и БО-3 печатаются</summary>
        private static void ObligationsExecution(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Бюджетные обязательства");
            string[][] rows = null;
            string[][] printed = null;
            Action shown = WhenShown(f => f is FormState, f =>
            {
                UltraGrid grid = Evaluated(f);
                SetDate(f, new DateTime(2026, 12, 15));
                // The wait needs at least three rows and 7000 paid on the second, so rows is read
                // after the recalculation; Take(3) keeps just the three asserted obligations.
                WaitFor(() => grid.Rows.Count >= 3 && grid.Rows[1].Cells["paid"].Text == "7000");
                rows = grid.Rows.Select(r => new[] { "number", "summa", "paid", "rest" }.Select(c => r.Cells[c].Text).ToArray()).Take(3).ToArray();
                grid.Rows[0].Cells["checked"].Value = true;
                grid.Rows[2].Cells["checked"].Value = true;
                // Printing runs after both checks are set, so the workbook holds only the first
                // and third obligations.
                printed = Rows(Export(f, "Печать отмеченных", "DOCUMENTS_EXEC_BO"));
                Assert.Equal("Исполнение бюджетных обязательств [18001]", f.Text);
                f.Close();
            });
            Tool(list, "Исполнение БО").PerformClick();
            shown();
            // Rest is amount minus paid: 50000 - 25000 = 25000, 12000 - 7000 = 5000, 86400 - 0 =
            // 86400.
            Assert.Equal(new[] { new[] { "БО-1", "50000", "25000", "25000" }, new[] { "БО-2", "12000", "7000", "5000" }, new[] { "БО-3", "86400", "0", "86400" } }, rows);
            Assert.Equal(new[] { "Исполнение бюджетных обязательств" }, printed[0]);
            // Row 0 of the book is its title; data rows begin at index 3 and must be exactly БО-1
            // then БО-3.
            Assert.Equal(new[] { "БО-1", "БО-3" }, printed.Skip(3).Select(r => r[0]));
        }

        /// <summary>"Отмеченные в Excel" без отметок - сообщение; с отмеченной второй строкой - книга только с ней</summary>
        private static void ExportChecked(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            Check(list, "18-1");
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormState);
            string[][] rows = null;
            Action shown = WhenShown(f => f is FormState, f =>
            {
                UltraGrid grid = Evaluated(f);
                // Pressed while nothing is checked: only the warning captured in dialogs results,
                // and no workbook is searched for.
                Tool(f, "Отмеченные в Excel").PerformClick();
                // Checking only the second row, code 221, so the export must hold that single
                // line.
                grid.Rows[1].Cells["checked"].Value = true;
                rows = Rows(Export(f, "Отмеченные в Excel", "DOCUMENTS_ACCSTATE"));
                f.Close();
            });
            Tool(list, "Состояние ЛС").PerformClick();
            shown();
            timer.Stop();
            Assert.Equal(new[] { "Внимание: Отметьте строки для вывода в Excel. OK" }, dialogs);
            Assert.Equal(new[] { "Состояние лицевого счета" }, rows[0]);
            Assert.Equal("Лицевой счет", rows[2][0]);
            // Exactly one data row after the three heading rows, with 20000 as both opening and
            // closing balance.
            Assert.Equal(new[] { new[] { "03201001", "1", "3", "2", "244", "221", "20000", "0", "0", "20000" } }, rows.Skip(3));
        }

        /// <summary>
        /// Ни отмеченного документа, ни активной строки - окно не открывается; дата раньше первого движения счета -
        /// ошибка вычисления (AccStateShow)
        /// </summary>
        private static void Refusals(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            // Nothing checked and no active row: dialogs is asserted empty right after the click,
            // with no window to catch.
            Descendants(list).OfType<UltraGrid>().Single().ActiveRow = null;
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormState);
            Tool(list, "Состояние ЛС").PerformClick();
            Assert.Empty(dialogs);
            Check(list, "18-1");
            Action shown = WhenShown(f => f is FormState, f =>
            {
                Evaluated(f);
                // 01.12.2025 precedes the account's first movement on 25.12.2025, so evaluation
                // fails; the window is closed only once the error dialog has been recorded.
                SetDate(f, new DateTime(2025, 12, 1));
                WaitFor(() => dialogs.Count > 0);
                f.Close();
            });
            Tool(list, "Состояние ЛС").PerformClick();
            shown();
            timer.Stop();
            Assert.StartsWith("Ошибка: Ошибка вычисления состояния счета. Состояние счета 03201001 на 01.12.2025 не вычисляется: его первое движение - 25.12.2025.", dialogs.Single());
        }

        private static void Check(FormDocList list, string number)
        {
            // Single makes the list hold exactly one row with that number; the check is set
            // through its checked cell.
            Descendants(list).OfType<UltraGrid>().Single().Rows.Single(r => r.Cells["number"].Text == number).Cells["checked"].Value = true;
        }

        /// <summary>Грид окна состояния, когда состояние вычислено</summary>
        private static UltraGrid Evaluated(Form form)
        {
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            // The grid exists before the state is computed; a non-null DataSource is the signal
            // that evaluation finished.
            WaitFor(() => grid.DataSource != null);
            return grid;
        }

        /// <summary>Дата документа состояния и кнопка "Рассчитать"</summary>
        private static void SetDate(Form form, DateTime date)
        {
            Descendants(form).OfType<DateTimePicker>().Single().Value = date;
            // The date must be set before the window's single ControlButton is pressed, or the old
            // date is evaluated again.
            Descendants(form).OfType<ControlButton>().Single().PerformClick();
        }

        /// <summary>Кнопка вывода в Excel; книга code_*.xls, которую она записала</summary>
        private static string Export(Form form, string tool, string code)
        {
            // Snapshot of code_*.xls files already in the temp folder, so books left by earlier
            // runs are not taken for the new one.
            string[] before = Directory.GetFiles(Path.GetTempPath(), code + "_*.xls");
            Tool(form, tool).PerformClick();
            // Single demands exactly one new file: none or two fail the test.
            return Directory.GetFiles(Path.GetTempPath(), code + "_*.xls").Except(before).Single();
        }

        /// <summary>Счет, КОСГУ, остатки и обороты строк грида состояния</summary>
        private static string[][] State(UltraGrid grid)
        {
            // Column keys in the same order as the expected arrays: account, code, opening,
            // income, outgo, closing.
            return grid.Rows.Select(r => new[] { "caccount", "item", "saldo_in", "income", "outgo", "saldo_out" }.Select(c => r.Cells[c].Text).ToArray()).ToArray();
        }
    }
}
