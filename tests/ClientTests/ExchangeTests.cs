/*
 * Runs electronic-exchange scenarios against the served service. Each public fact passes one
 * private static scenario to ClientProcess.Run by name, together with the shared server fixture,
 * and the scenario then drives the main form. A scenario arms its dialog handlers (WhenShown,
 * AnswerFileDialog, Message) before the click that opens the dialog, and calls the returned
 * actions afterwards, so the asserts inside the handlers act on the live windows. Import, EOD and
 * 28n export each work in their own folder under the temp path. Export28n puts the stub packer
 * folder first in PATH before it starts the export.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Plugins;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Электронный обмен: прием файла в платёжные поручения (FormEDE), файл обмена ЭоД отмеченных документов
    /// (GetEodFileTxt), выгрузка 28н (FormExport28n) с упаковкой arj32 (stubs/arj32)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class ExchangeTests
    {
        /// <summary>
        /// Code page used to write the import file and to read back the EOD file. The asserts
        /// compare Cyrillic text, so any other encoding on either side would make them fail.
        /// </summary>
        private static readonly Encoding Win1251 = Encoding.GetEncoding("windows-1251");
        /// <summary>
        /// Fixture shared through the collection; every scenario run gets it.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public ExchangeTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ImportFileAddsCheckedDocumentsToList()
        {
            // Run receives this test type and the scenario's name rather than a delegate, so the
            // scenario must stay a private static method that takes FormMain.
            ClientProcess.Run(m_server, GetType(), nameof(ImportFile));
        }

        [Fact]
        public void UnreadableImportFileIsRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(UnreadableFile));
        }

        [Fact]
        public void EodFileIsSavedForCheckedDocuments()
        {
            ClientProcess.Run(m_server, GetType(), nameof(EodFile));
        }

        [Fact]
        public void Export28nWritesPackedFilesForPeriod()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Export28n));
        }

        [Fact]
        public void Export28nKeepsFilesWhenPackerIsMissing()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Export28nWithoutPacker));
        }

        /// <summary>
        /// "Загрузить из файла": файл с двумя документами дает их список, оба отмечены; щелчок снимает отметку второго,
        /// принимается отмеченный (первый), протокол
        /// называет его, список обновляется с ним
        /// </summary>
        private static void ImportFile(FormMain main)
        {
            // Row count taken before the import; accepting exactly one document must make the list
            // one row longer.
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            int count = grid.Rows.Count;
            string file = Path.Combine(Path.GetTempPath(), "import.txt");
            // Two records in key=value lines, each starting with a ДОКУМЕНТ line. The first has
            // every field and a comma decimal; the second has only number, date and a dot-decimal
            // amount.
            File.WriteAllText(file, "ДОКУМЕНТ=Платежное поручение\nНОМЕР=ЭП-1\nДАТА=10.12.2026\nСУММА=2500,00\nПОЛУЧАТЕЛЬ=ООО 'Вектор'\n"
                + "НАЗНАЧЕНИЕ=Оплата по счету 45\nДОКУМЕНТ=Платежное поручение\nНОМЕР=ЭП-2\nДАТА=11.12.2026\nСУММА=740.50\n", Win1251);
            string protocol = null;
            // The file dialog answer is armed before the tool click that opens the dialog.
            Action chosen = AnswerFileDialog(file);
            Action imported = WhenShown(f => f is FormEDE, f =>
            {
                UltraGrid list = Descendants(f).OfType<UltraGrid>().Single();
                // Rows may not be present when the form first shows, so the handler waits for them
                // before asserting their order.
                WaitFor(() => list.Rows.Count > 0);
                Assert.Equal(new[] { "ЭП-1", "ЭП-2" }, list.Rows.Select(r => r.Cells["Номер"].Text));
                Assert.Equal("ООО 'Вектор'", list.Rows[0].Cells["Получатель"].Text);
                // Both rows arrive checked. Clicking the checked cell of row 1 clears it, which
                // leaves only ЭП-1 to be accepted.
                Click(list, list.Rows[1], "checked");
                Descendants(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                // OK starts the accept; Success must be true before the protocol is read.
                WaitFor(() => ((FormEDE)f).Success);
                // The protocol is read by reflection from the private field m_protocol, so
                // renaming that field in FormEDE breaks this test.
                protocol = (string)typeof(FormEDE).GetField("m_protocol", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
            });
            // The order matters: the click opens the dialogs, chosen() answers the file prompt,
            // and imported() runs the accept-form checks.
            Tool(form, "Загрузить из файла").PerformClick();
            chosen();
            imported();
            Assert.Contains("Принято документов: 1", protocol);
            WaitFor(() => grid.Rows.Count == count + 1);
            UltraGridRow row = grid.Rows.Single(r => r.Cells["number"].Text == "ЭП-1");
            // The file's "2500,00" must arrive as the number 2500, so the comma has to be read as
            // the decimal separator.
            Assert.Equal(2500.0, Convert.ToDouble(row.Cells["summa"].Value));
            Assert.Equal("ООО 'Вектор'", row.Cells["corr"].Text);
            // ЭП-2 was unchecked in the accept form and must not reach the list.
            Assert.DoesNotContain(grid.Rows, r => r.Cells["number"].Text == "ЭП-2");
        }

        /// <summary>Файл, который нельзя прочитать: сообщение об ошибке, прием закрывается без документов</summary>
        private static void UnreadableFile(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            var messages = new List<string>();
            // Armed before ShowDialog so that its handler captures and closes the error box.
            Action shown = Message("Ошибка", messages);
            // Builds the accept form directly on a path that does not exist, with the list of the
            // open document form as its target.
            var ede = new FormEDE(Path.Combine(Path.GetTempPath(), "no-such-file.txt"), List(form), true);
            ede.ShowDialog();
            shown();
            Assert.False(ede.Success);
            // The error text must carry both the fixed prefix and the name of the missing file.
            Assert.StartsWith("Произошла ошибка при приеме документов. ", messages.Single());
            Assert.Contains("no-such-file.txt", messages.Single());
        }

        /// <summary>
        /// "Файл обмена ЭоД" для двух отмеченных документов: файл сервера в выбранной папке (windows-1251) - в формате
        /// приема; локальные (отрицательные) линки - отказ без обращения к серверу
        /// </summary>
        private static void EodFile(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            // Rows 0 and 2 are checked, so the EOD file holds those two documents in grid order.
            grid.Rows[0].Cells["checked"].Value = true;
            grid.Rows[2].Cells["checked"].Value = true;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "eod")).FullName;
            var messages = new List<string>();
            // The dialog is answered with a folder, not a file; the plugin picks the file name
            // itself.
            Action chosen = AnswerFileDialog(dir);
            Action shown = Message("Файл обмена ЭоД", messages);
            Tool(form, "Файл обмена ЭоД").PerformClick();
            chosen();
            shown();
            string file = Directory.GetFiles(dir).Single();
            // Expected file name: EOD, then today's two-digit day and two-digit month, then .txt.
            Assert.Equal("EOD" + DateTime.Now.ToString("ddMM") + ".txt", Path.GetFileName(file));
            // The message is a header and CRLF, followed by each saved path with
            // Environment.NewLine after it.
            Assert.Equal("Сохранены файлы обмена:\r\n" + file + Environment.NewLine, messages.Single());
            string[] lines = File.ReadAllLines(file, Win1251);
            // The first record uses the same key=value layout that the import reads, with a dot
            // and two decimals in the amount.
            Assert.Equal(new[] { "ДОКУМЕНТ=Платёжные поручения", "НОМЕР=1", "ДАТА=01.12.2026", "СУММА=1500.50", "ПОЛУЧАТЕЛЬ=ООО \"Ромашка\"",
                "НАЗНАЧЕНИЕ=Оплата по договору 12" }, lines.Take(6));
            // Lines after the first six belong to the second document; only its number and amount
            // are checked.
            Assert.Equal(new[] { "НОМЕР=3", "СУММА=7200.00" }, lines.Skip(6).Where(l => l.StartsWith("НОМЕР") || l.StartsWith("СУММА")));

            shown = Message("Внимание", messages);
            // Calls the plugin directly with the list schema and a comma-separated link string.
            // The negative link -5 marks a local document, so the plugin refuses before it
            // contacts the server.
            new GetEodFileTxt().Execute(new object[] { List(form).Schema, "101,-5" });
            shown();
            Assert.Equal("Предварительно сохраните локальные документы на сервер.", messages.Last());
            // Still exactly one file, which shows that the refused call wrote nothing.
            Assert.Single(Directory.GetFiles(dir));
        }

        /// <summary>
        /// Обмен - Выгрузка 28н: сведения о льготах за ноябрь по одной ИФНС (выбранной в справочнике) - файл
        /// T01&lt;код ИФНС&gt;&lt;год&gt;.001, упакованный в .arj; пустой период при "Не создавать пустые файлы" - ни одного файла
        /// </summary>
        private static void Export28n(FormMain main)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the folder that holds SmartBudget.slnx, the root
            // that contains stubs.
            while (!File.Exists(Path.Combine(root, "SmartBudget.slnx")))
            {
                root = Path.GetDirectoryName(root);
            }
            // Prepends the stub arj32 folder to this process's PATH, so the export finds the stub
            // packer before any other.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "arj32") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Separate folders for the run over a period with data and the run over an empty
            // period, so the empty-folder assert is not affected by the first run.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "28n")).FullName;
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "28n-empty")).FullName;
            Action exported = WhenShown(f => f is FormExport28n, f =>
            {
                // The date editors are kept through out so that the second run can change the same
                // period.
                Control(f, "ultraDateTimeEditor1", out UltraDateTimeEditor begin).DateTime = new DateTime(2026, 11, 1);
                Control(f, "ultraDateTimeEditor2", out UltraDateTimeEditor end).DateTime = new DateTime(2026, 11, 30);
                Control(f, "uceDocumentType1", out UltraCheckEditor type1).Checked = true;
                // The dictionary handler is armed first, because checking uceIFNS opens the
                // dictionary window.
                Action chosen = WhenShown(d => d.Text == "Справочник", d =>
                {
                    DataGridView dictionary = Descendants(d).OfType<DataGridView>().Single();
                    // Only the row with code 7709 is checked, so one inspectorate is selected.
                    dictionary.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToString(r.Cells["code"].Value) == "7709").Cells["checked"].Value = true;
                    d.DialogResult = DialogResult.OK;
                });
                Control(f, "uceIFNS", out UltraCheckEditor ifns).Checked = true;
                chosen();
                Assert.Equal("Отобрано элементов: 1", Control(f, "ultraLabel9", out Label label).Text);

                // The export runs on the private BackgroundWorker bwExport. The test reads it by
                // reflection and waits until IsBusy is false.
                var worker = (BackgroundWorker)typeof(FormExport28n).GetField("bwExport", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                Action folder = AnswerFileDialog(dir);
                Descendants(f).OfType<Button>().Single(b => b.Text == "Выполнить").PerformClick();
                WaitFor(() => !worker.IsBusy);
                // The folder answer is collected only after the worker has finished.
                folder();
                // Expected base name: T01, then code 7709, then the last digit of the current
                // year; a year ending in 7 gives T0177097.
                string name = "T017709" + DateTime.Now.Year % 10;
                // Only the .arj must remain in the folder, with no unpacked .001 beside it.
                Assert.Equal(new[] { name + ".arj" }, Directory.GetFiles(dir).Select(Path.GetFileName));
                // The archive bytes are decoded as ASCII to find the packed member's name,
                // T0177097.001 in the example above.
                Assert.Contains(name + ".001", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, name + ".arj"))));

                begin.DateTime = new DateTime(2026, 1, 1);
                end.DateTime = new DateTime(2026, 1, 31);
                // An empty period combined with "do not create empty files" must leave the second
                // folder with no files at all.
                Control(f, "uceNotCreateEmpty", out UltraCheckEditor notEmpty).Checked = true;
                folder = AnswerFileDialog(empty);
                Descendants(f).OfType<Button>().Single(b => b.Text == "Выполнить").PerformClick();
                WaitFor(() => !worker.IsBusy);
                folder();
                Assert.Empty(Directory.GetFiles(empty));
                f.Close();
            });
            // Opens the export from the main menu Обмен → Выгрузка 28н; Single throws if either
            // item is missing or repeated.
            Descendants(main).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).Single(i => i.Text == "Обмен")
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Выгрузка 28н").PerformClick();
            exported();
        }

        /// <summary>Выгрузка 28н без упаковщика arj32 (его нет в PATH): сообщение, записанные файлы остаются в папке</summary>
        private static void Export28nWithoutPacker(FormMain main)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "28n-unpacked")).FullName;
            var messages = new List<string>();
            Action exported = WhenShown(f => f is FormExport28n, f =>
            {
                // Only the document type is set; dates and inspectorate selection stay at the
                // form's defaults.
                Control(f, "uceDocumentType1", out UltraCheckEditor type1).Checked = true;
                var worker = (BackgroundWorker)typeof(FormExport28n).GetField("bwExport", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                Action folder = AnswerFileDialog(dir);
                // The error handler is armed before the run, because the packer failure is
                // reported in an Ошибка window.
                Action failed = Message("Ошибка", messages);
                Descendants(f).OfType<Button>().Single(b => b.Text == "Выполнить").PerformClick();
                WaitFor(() => !worker.IsBusy);
                folder();
                failed();
                f.Close();
            });
            Descendants(main).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).Single(i => i.Text == "Обмен")
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Выгрузка 28н").PerformClick();
            exported();
            // One message only, and the written files are still in the folder with their unpacked
            // .001 extension.
            Assert.Equal("Не удалось упаковать файлы выгрузки архиватором arj32, файлы оставлены неупакованными.", messages.Single());
            Assert.NotEmpty(Directory.GetFiles(dir));
            Assert.All(Directory.GetFiles(dir), file => Assert.Equal(".001", Path.GetExtension(file)));
        }

        /// <summary>Окно сообщения с заголовком caption: его текст - в messages, окно закрывается</summary>
        private static Action Message(string caption, List<string> messages)
        {
            // Matches the window by its title, records its text through MessageText, and closes it
            // so the code waiting on the dialog can go on.
            return WhenShown(f => f.Text == caption, f =>
            {
                messages.Add(MessageText(f));
                f.Close();
            });
        }

        /// <summary>
        /// Returns the control and also sets it through out, so a caller can set a property inline
        /// and keep the reference. Single throws when the name is missing or repeated.
        /// </summary>
        private static T Control<T>(Form form, string name, out T control) where T : Control
        {
            control = Descendants(form).OfType<T>().Single(c => c.Name == name);
            return control;
        }
    }
}
