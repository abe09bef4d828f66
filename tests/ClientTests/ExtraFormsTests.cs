/*
 * Drives plugin windows opened from the toolbar of document 21-1. Each fact runs a scenario
 * through ClientProcess. The scenario opens the document, arms a WhenShown handler that asserts on
 * and edits the plugin form, and clicks the tool. It then checks what came back in the document's
 * fields, its detail grid or its Document data read through DataCoordinates. Refusals instead
 * calls the plugins directly with bad arguments and records the resulting dialogs with a timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Plugins;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Окна плагинов формы документа: основания и реквизиты, режим бюджета, дополнительные записи, бюджетная
    /// классификация, отказы их плагинов. Документ тестов - 21010 (№ 21-1); изменения не сохраняются
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class ExtraFormsTests
    {
        /// <summary>
        /// Fixture shared through the collection; every scenario run gets it.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public ExtraFormsTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void BasisIsWrittenIntoDocument()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Basis));
        }

        [Fact]
        public void BudgetModeFillsBkFields()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BudgetMode));
        }

        [Fact]
        public void AdditionalEntryIsAdded()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AdditionalEntries));
        }

        [Fact]
        public void BudgetClassificationShowsMaskTabsAndRefusesRows()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BudgetClassification));
        }

        [Fact]
        public void WrongTabMaskAndTableIndexAreRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        /// <summary>
        /// Реквизиты (DocExttraAttrEdit): назначение и КБК второй строки расшифровки - в документ; основания (ViewBasis):
        /// измененная в окне сумма - в расшифровку документа
        /// </summary>
        private static void Basis(FormMain main)
        {
            // Opens document 21-1 by its number; every scenario starts from a fresh open of the
            // same document.
            FormDocument form = Open(main, "21-1");
            Action shown = WhenShown(f => f is FormBasis, f =>
            {
                Assert.Equal("Реквизиты", f.Text);
                UltraGrid grid = Grid(f);
                Assert.Equal(new[] { "КБК", "Сумма", "Назначение" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText));
                // The grid is focused before its active row is set. Row 1, the second detail line,
                // is the one whose purpose and KBK must land in the document.
                grid.Focus();
                grid.ActiveRow = grid.Rows[1];
                Button(f, "ОК").PerformClick();
            });
            Tool(form, "Реквизиты").PerformClick();
            shown();
            Assert.Equal("Услуги связи за ноябрь", Field(form, "note").Text);
            // The KBK is read from the Document's pp table rather than from a form field.
            Assert.Equal("01.03.0002", Doc(form).GetText(new DataCoordinates("pp", "kbk")));

            shown = WhenShown(f => f is FormBasis, f =>
            {
                // The first row's amount is set to 1600 in the basis window; the second row must
                // keep its 800.
                Grid(f).Rows[0].Cells["summa"].Value = 1600;
                Button(f, "ОК").PerformClick();
            });
            Tool(form, "Основания").PerformClick();
            shown();
            Assert.Equal(new[] { "1600", "800" }, Grid(form).Rows.Select(r => r.Cells["summa"].Text));
        }

        /// <summary>Режим бюджета: счет БК и корреспондент по записям кнопки (BACCOUNT=, LINK=) - в поля документа</summary>
        private static void BudgetMode(FormMain main)
        {
            FormDocument form = Open(main, "21-1");
            Action shown = WhenShown(f => f is FormBudgetMode, f =>
            {
                // Before OK the mode form shows the document's current KBK and correspondent.
                Assert.Equal("01.03.0002", Field(f, "kbk").Text);
                Assert.Equal("МУП \"Водоканал\"", Field(f, "corr").Text);
                Button(f, "ОК").PerformClick();
            });
            Tool(form, "Режим бюджета").PerformClick();
            shown();
            Assert.Equal("МУП \"Водоканал\"", Field(form, "corr").Text);
            Document doc = Doc(form);
            // After OK, pp holds the KBK, the budget account 21002 and the correspondent link 3.
            Assert.Equal(new[] { "01.03.0002", "21002", "3" }, new[] { "kbk", "baccount", "bcorr" }.Select(f => doc.GetText(new DataCoordinates("pp", f))));
        }

        /// <summary>Дополнительные записи: новая запись расшифровки - в документ</summary>
        private static void AdditionalEntries(FormMain main)
        {
            FormDocument form = Open(main, "21-1");
            Action shown = WhenShown(f => f is FormAdditionalEntries, f =>
            {
                Assert.Equal(new[] { "Расшифровка" }, Descendants(f).OfType<TabPage>().Select(p => p.Text));
                // The document has two detail rows, so the added record is at index 2.
                Button(f, "Добавить запись").PerformClick();
                DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                Assert.Equal(new[] { "КБК", "Сумма", "Назначение" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).Take(3));
                grid.Rows[2].Cells["kbk"].Value = "01.04.0003";
                grid.Rows[2].Cells["summa"].Value = 300;
                Button(f, "ОК").PerformClick();
            });
            Tool(form, "Дополнительные записи").PerformClick();
            shown();
            UltraGrid rows = Grid(form);
            // The new KBK follows the two existing ones in the document's detail grid.
            Assert.Equal(new[] { "01.02.0001", "01.03.0002", "01.04.0003" }, rows.Rows.Select(r => r.Cells["kbk"].Text));
            Assert.Equal("300", rows.Rows[2].Cells["summa"].Text);
        }

        /// <summary>
        /// Бюджетная классификация (ShowBK, маска 3, без добавления строк): две вкладки, кнопка добавления недоступна,
        /// счет РБС счета и корреспондента документа; сумма, измененная на второй вкладке, - в документ
        /// </summary>
        private static void BudgetClassification(FormMain main)
        {
            FormDocument form = Open(main, "21-1");
            // The detail grid is kept and focused before the tool is clicked; the same reference
            // is checked after the window closes.
            UltraGrid rows = Grid(form);
            rows.Focus();
            Action shown = WhenShown(f => f is FormBC, f =>
            {
                Assert.Equal(new[] { "КБК", "Суммы" }, Descendants(f).OfType<TabPage>().Select(p => p.Text));
                Assert.False(Button(f, "Добавить строку").Enabled);
                Assert.Contains(Descendants(f).OfType<Label>(), l => l.Text == "Счет РБС: 03201021001 Лицевой счет РБС по оплате труда");
                // Switches to the second tab first; its sums grid is the last DataGridView found.
                Descendants(f).OfType<TabControl>().Single().SelectedIndex = 1;
                DataGridView sums = Descendants(f).OfType<DataGridView>().Last();
                Assert.Equal(new[] { "КБК", "Сумма" }, sums.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                sums.Rows[1].Cells["summa"].Value = 900;
                Button(f, "ОК").PerformClick();
            });
            Tool(form, "Бюджетная классификация").PerformClick();
            shown();
            // The first row keeps 1500, and the edit on the second tab gives 900.
            Assert.Equal(new[] { "1500", "900" }, rows.Rows.Select(r => r.Cells["summa"].Text));
        }

        /// <summary>Маска вкладок вне 1-7 (ShowBK) и номер таблицы, которой нет в документе (ViewBasis): сообщения</summary>
        private static void Refusals(FormMain main)
        {
            Document doc = Doc(Open(main, "21-1"));
            var dialogs = new List<string>();
            // Records dialog texts while the direct plugin calls run; it is stopped right after
            // them, so only their two dialogs are recorded.
            Timer timer = WatchDialogs(main, dialogs, f => f is FormBasis);
            // A tab mask of 8 is outside 1-7, so ShowBK reports an argument error.
            new ShowBK().Execute(new object[] { doc, new[] { "8", "1" }, null });
            // Table 9 does not exist in the document, so ViewBasis reports it by number.
            new ViewBasis().Execute(new object[] { doc, new object[] { "9" } });
            timer.Stop();
            // Texts appear in call order, each ending with its button caption.
            Assert.Equal(new[] { "Ошибка вызова модуля: Некорректные аргумент вызова модуля. OK", "Ошибка: В документе нет таблицы 9. OK" }, dialogs);
        }

    }
}
