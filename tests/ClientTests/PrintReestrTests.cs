/*
 * Runs the client's reestr printing on seeded payment orders and budget obligations, and reads the
 * built Excel books back from the temporary folder. OpenPrint checks the first rows of a navigator
 * list and opens FormPrint through its "Печать реестра" tool. Build presses "Сформировать" and
 * returns only the book files that appeared during that build. Rows, imported from ClientProcess,
 * turns a book into string rows for the assertions. The refusal scenario calls PrintReestr.Execute
 * directly with a link list and a schema, and collects its message boxes with its own timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Allabex.Repmaker;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Plugins;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Печать реестра (PrintReestr, FormPrint): отчет платёжных поручений (m_print_sq, настройки, вариант, группировка)
    /// и печать бюджетных обязательств по их SQL_PRINT; книги - в папке временных файлов
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class PrintReestrTests
    {
        private readonly ServedServiceFixture m_server;

        public PrintReestrTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ReestrOfCheckedPaymentOrders()
        {
            ClientProcess.Run(m_server, GetType(), nameof(PaymentOrdersReestr));
        }

        [Fact]
        public void DocumentsPrintedBySqlPrintSplitIntoBooks()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ObligationsInBooks));
        }

        [Fact]
        public void VariantAndGroupingSavedAndReadBack()
        {
            ClientProcess.Run(m_server, GetType(), nameof(VariantAndGrouping));
        }

        [Fact]
        public void NothingOrOnlyLocalDocumentsCheckedIsRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        /// <summary>Отмечает первые count строк списка и открывает форму печати реестра</summary>
        private static FormPrint OpenPrint(FormMain main, string list, int count)
        {
            FormDocList form = OpenFromNavigator(main, list);
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            // Rows 0 to count-1 are checked through their "checked" cells; the grid must have at
            // least count rows.
            for (int i = 0; i < count; i++)
            {
                grid.Rows[i].Cells["checked"].Value = true;
            }
            Tool(form, "Печать реестра").PerformClick();
            // The last open FormPrint is taken as the form the tool just opened.
            return Application.OpenForms.OfType<FormPrint>().Last();
        }

        /// <summary>Строит отчет; книги с именем шаблона, построенные сейчас, в порядке имен</summary>
        private static string[] Build(FormPrint print, string template)
        {
            // Files named template_*.xls that existed before the build are excluded, so books left
            // by earlier builds do not count. Sorting by name puts book 1 before book 2.
            string[] before = Directory.GetFiles(Path.GetTempPath(), template + "_*.xls");
            Descendants(print).OfType<Button>().Single(b => b.Text == "Сформировать").PerformClick();
            return Directory.GetFiles(Path.GetTempPath(), template + "_*.xls").Except(before).OrderBy(f => f).ToArray();
        }

        private static void PaymentOrdersReestr(FormMain main)
        {
            FormPrint print = OpenPrint(main, "Платёжные поручения", 2);
            Assert.Contains(Descendants(print).OfType<Label>(), l => l.Text == "Реестр отмеченных платёжных поручений");
            // The date typed as 2026-12-10 shows up in the report title as 10.12.2026.
            Descendants(print).OfType<TextBox>().Single().Text = "2026-12-10";
            string[][] rows = Rows(Build(print, "REESTR_PP").Single());
            Assert.Equal(new[] { "Финансовое управление", "ИНН 7701000017" }, rows[0]);
            Assert.Equal("Реестр платёжных поручений на 10.12.2026", rows[1][0]);
            // Rows 0 to 2 are the header and title, and the documents start at row 3.
            Assert.Equal(new[] { "1", "01.12.2026", "ООО \"Ромашка\"", "1500.5", "Оплата по договору 12" }, rows[3]);
            Assert.Equal(new[] { "2", "02.12.2026", "ПАО \"Связь\"", "320", "Оплата услуг связи" }, rows[4]);
            // The total row sums the two amounts: 1500.5 + 320 = 1820.5.
            Assert.Equal(new[] { "Всего документов: 2", "", "", "1820.5" }, rows[5]);
        }

        /// <summary>
        /// Бюджетные обязательства без отчета печатаются по SQL_PRINT; книга листа в 7 строк вмещает два документа,
        /// так что три документа - две книги, и открывается выбор книги
        /// </summary>
        private static void ObligationsInBooks(FormMain main)
        {
            // With seven rows per sheet a book holds two documents, so the three checked
            // obligations fill two books.
            ReportMaker.MaxRows = 7;
            FormPrint print = OpenPrint(main, "Бюджетные обязательства", 3);
            Assert.Contains(Descendants(print).OfType<Label>(), l => l.Text == "Печать документов");
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormPrint);
            string[] books = Build(print, "REESTR_BO");
            timer.Stop();
            // The only dialog is the book choice, whose text ends with the two book names.
            Assert.EndsWith("Книга 1 Книга 2", dialogs.Single());
            Assert.Equal(new[] { "БО-1", "БО-2" }, Rows(books[0]).Skip(3).Take(2).Select(r => r[0]));
            Assert.Equal(new[] { "БО-3", "01.12.2026", "01.02.0001", "86400", "Договор аренды 5" }, Rows(books[1])[3]);
        }

        /// <summary>
        /// Вариант и группировка, выбранные при построении, сохраняются за пользователем: новая форма показывает их,
        /// а строки отчета идут по получателю
        /// </summary>
        private static void VariantAndGrouping(FormMain main)
        {
            FormPrint print = OpenPrint(main, "Платёжные поручения", 3);
            ComboBox variants = Descendants(print).OfType<ComboBox>().Single();
            CheckedListBox groups = Descendants(print).OfType<CheckedListBox>().Single();
            Assert.Equal(new[] { "Вариант бухгалтерии", "Основной вариант" }, variants.Items.Cast<object>().Select(variants.GetItemText));
            // There are two variants, so 1 - index flips 0 to 1 or 1 to 0 and always selects the
            // variant not currently shown.
            variants.SelectedIndex = 1 - variants.SelectedIndex;
            string variant = variants.Text;
            // Item 0 is checked and item 1 cleared; the new form later reports "Получатель" as the
            // only checked grouping.
            groups.SetItemChecked(0, true);
            groups.SetItemChecked(1, false);
            string[][] rows = Rows(Build(print, "REESTR_PP").Single());
            // Grouped by recipient, the documents come out as 3, 1, 2 instead of in list order.
            Assert.Equal(new[] { "3", "1", "2" }, rows.Skip(3).Take(3).Select(r => r[0]));
            print.Close();

            // A second form is built directly for link 101 and must show the variant chosen in the
            // first form.
            print = new FormPrint(new[] { "101" });
            print.Show();
            Assert.Equal(variant, Descendants(print).OfType<ComboBox>().Single().Text);
            groups = Descendants(print).OfType<CheckedListBox>().Single();
            Assert.Equal(new[] { "Получатель" }, groups.CheckedItems.Cast<string>());
        }

        /// <summary>Ничего не выбрано (null) или выбраны только локальные документы (отрицательные линки): сообщения</summary>
        private static void Refusals(FormMain main)
        {
            var schema = new DocumentSchema("DOCUMENTS_0401060");
            var messages = new List<string>();
            // текст сообщения MessageBox в Mono - поле его формы
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the open forms before any are closed, because closing changes
                // Application.OpenForms while the loop runs.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add(MessageText(box));
                    box.Close();
                }
            };
            timer.Start();
            // Null links give the first message. "-5,-6" holds only negative, unsaved links and
            // gives the second.
            new PrintReestr().Execute(new object[] { null, schema });
            new PrintReestr().Execute(new object[] { "-5,-6", schema });
            timer.Stop();
            Assert.Equal(new[] { "Выберите документы для печати.", "Предварительно сохраните документы на сервер." }, messages);
            // Neither call opened a FormPrint.
            Assert.Empty(Application.OpenForms.OfType<FormPrint>());
        }
    }
}
