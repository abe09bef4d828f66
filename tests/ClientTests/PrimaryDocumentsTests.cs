/*
 * Tests attaching primary document files to payment orders, partly through direct service calls
 * and partly through client scenarios. Upload puts a file into storage, Attach binds it to order
 * 20001 with an SQL batch sent to the service, and the storage path Upload returned is later used
 * to check or remove the file with GPD and RmPDs. Client scenarios open the list of attached files
 * from the payment order list. They view a file through a shell script placed on PATH as
 * iexplore.exe, and delete files under a dialog-watching timer that is stopped once the awaited
 * status appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Первичные документы платёжного поручения 20-1 (link 20001): список прикрепленных, просмотр, удаление;
    /// ввод со сканера; администрирование (проверка файлов первичных документов)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class PrimaryDocumentsTests
    {
        private const string ACT = "Акт № 5 от 10.12.2026";
        private const string INVOICE = "Счет на оплату № 17";
        private const string LOST = "lost-scan-20.txt";

        private readonly ServedServiceFixture m_server;

        public PrimaryDocumentsTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Every service call starts with the "cS" pair carrying the fixture's connection string,
        /// followed by the caller's name/value arguments.
        /// </summary>
        private XmlElement Call(string method, params object[] args)
        {
            return m_server.Call(method, new object[] { "cS", m_server.ConnectionString }.Concat(args).ToArray());
        }

        private static string Value(XmlElement result, string name)
        {
            // Returns the text of the child element with that name, looked up in the result's own
            // namespace. Flags such as S come back as the strings "true" and "false".
            return result[name, result.NamespaceURI].InnerText;
        }

        /// <summary>Файл в хранилище первички (AdPD); путь в хранилище</summary>
        private string Upload(string fileName, string text)
        {
            byte[] content = Encoding.UTF8.GetBytes(text);
            // The content is sent as UTF-8 bytes together with their MD5 hash. S must be "true",
            // and D is returned as the storage path.
            XmlElement added = Call("AdPD", "bts", content, "fN", fileName, "hash", MD5.Create().ComputeHash(content));
            Assert.Equal("true", Value(added, "S"));
            return Value(added, "D");
        }

        /// <summary>Первичный документ link к платёжному поручению 20001 с файлом</summary>
        private string Attach(int link, string fileName, string text)
        {
            string path = Upload(fileName, text);
            // One batch inserts the rem1 record with the given link under 20001 and two rem1_app
            // attributes on it: the storage path and the original file name. It ends with a select
            // so the batch returns a row.
            string save = string.Format("insert into rem1 (link, link_up, object, date, note) values ({0}, 20001, dbo.obj_id('DOCUMENTS_PRIMARY'), '2026-12-15 00:00:00.000', 'скан') "
                + "insert into rem1_app (link_up, object, value) values ({0}, dbo.obj_id('URL_PRIMARY_IMAGE'), '{1}') "
                + "insert into rem1_app (link_up, object, value) values ({0}, dbo.obj_id('ATTR_FILE_NAME'), '{2}') select 1 as saved", link, path, fileName);
            // The batch text is sent through Misc.SerializeAndCompress under "cm", and S must be
            // "true".
            Assert.Equal("true", Value(Call("EPD", "cm", Misc.SerializeAndCompress(save)), "S"));
            return path;
        }

        [Fact]
        public void AttachedFilesListedViewedAndRemoved()
        {
            // Both attachments are seeded before the client starts, so its list shows exactly two
            // files.
            string act = Attach(20101, @"C:\scans\act5.txt", ACT);
            string invoice = Attach(20102, @"C:\scans\invoice17.txt", INVOICE);
            ClientProcess.Run(m_server, GetType(), nameof(ListViewRemove));
            // The scenario deleted the invoice in the client, so GPD on its stored path reports S
            // false.
            Assert.Equal("false", Value(Call("GPD", "dcPh", invoice), "S"));
            // The act is removed through the service by dcLn "20" and its link. The next check
            // shows its file went as well, leaving no seeded attachment on 20-1.
            Assert.Equal("true", Value(Call("RmPDs", "dcLn", "20", "lns", "20101"), "S"));
            Assert.Equal("false", Value(Call("GPD", "dcPh", act), "S"));
        }

        [Fact]
        public void AddedFilesSavedAttachedViewedAndRemoved()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AddSaveViewRemove));
        }

        [Fact]
        public void CancelledChoiceAndMissingFileAttachNothing()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AddRefusals));
        }

        [Fact]
        public void PrimaryDocumentsRefusedWithoutServerDocuments()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        [Fact]
        public void CheckOfPrimaryFilesListsFileAndRemovesIt()
        {
            // Neither upload gets a database record. The lost file's name contains LOST, so the
            // scenario checks its node; the kept file's node stays unchecked.
            string lost = Upload(LOST, "файл без первичного документа");
            string kept = Upload("kept-scan-20.txt", "файл, который не отмечен");
            // This file is written straight into the uploads folder next to the service's web
            // config, so it sits in the storage root rather than in a user folder.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(m_server.WebConfig), "uploads", "root-" + LOST), "файл в корне хранилища");
            ClientProcess.Run(m_server, GetType(), nameof(CheckPrimaryFiles));
            Assert.Equal("false", Value(Call("GPD", "dcPh", lost), "S"));
            // The kept file survives because the scenario checks only nodes whose text contains
            // LOST.
            Assert.Equal("true", Value(Call("GPD", "dcPh", kept), "S"));
        }

        [Fact]
        public void ScannerFormReportsMissingLibrary()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Scanner));
        }

        /// <summary>
        /// "Первичные документы" у отмеченного 20-1: список из двух файлов; "Просмотр" открывает страницу primary.html
        /// с загруженным файлом (iexplore.exe здесь - сценарий, записывающий свой аргумент); "Удалить" второй - подтверждение,
        /// протокол, в списке остается первый
        /// </summary>
        private static void ListViewRemove(FormMain main)
        {
            FormDocList primary = OpenAttached(main, "20-1");
            // The status line counts two files: the seeded act and invoice.
            Assert.Equal("Всего документов: 2", Status(primary));
            UltraGrid grid = Grid(primary);
            Assert.Equal(new[] { @"C:\scans\act5.txt", @"C:\scans\invoice17.txt" }, grid.Rows.Select(r => r.Cells["filename"].Text));

            // The file taken from the page is read back and compared with ACT, the text uploaded
            // for the act.
            string file = View(primary, grid.Rows[0]);
            Assert.Equal(".txt", Path.GetExtension(file));
            Assert.Equal(ACT, File.ReadAllText(file));

            // dialogs[0] is the confirmation and dialogs[1] is the deletion protocol.
            List<string> dialogs = Remove(main, primary, grid.Rows[1]);
            Assert.Contains("Выбран 1 документ для удаления. Продолжить?", dialogs[0]);
            Assert.Contains("Удалено первичных документов: 1", dialogs[1]);
            Assert.Equal(@"C:\scans\act5.txt", grid.Rows.Single().Cells["filename"].Text);
        }

        /// <summary>"Первичные документы" у отмеченного платёжного поручения number: загруженный список его прикрепленных</summary>
        private static FormDocList OpenAttached(FormMain main, string number)
        {
            FormDocList orders = OpenFromNavigator(main, "Платёжные поручения");
            // Setting the row's "checked" cell is what selects the order for the toolbar command.
            Grid(orders).Rows.Single(r => r.Cells["number"].Text == number).Cells["checked"].Value = true;
            Tool(orders, "Первичные документы").PerformClick();
            // The newest FormDocList child is taken. NotSame fails if no new list opened and the
            // order list itself was picked.
            FormDocList primary = main.MdiChildren.OfType<FormDocList>().Last();
            Assert.NotSame(orders, primary);
            // Rows are read only once the grid has a DataSource.
            WaitFor(() => Grid(primary).DataSource != null);
            return primary;
        }

        /// <summary>
        /// "Просмотр" строки row: страница primary.html с файлом (iexplore.exe здесь - сценарий, записывающий свой
        /// аргумент); путь к файлу страницы
        /// </summary>
        private static string View(FormDocList primary, UltraGridRow row)
        {
            string bin = Path.Combine(Path.GetTempPath(), "bin");
            string opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            // The script writes its first argument to "opened" beside itself. Putting bin first on
            // PATH makes the client's launch of iexplore.exe run this script.
            File.WriteAllText(Path.Combine(bin, "iexplore.exe"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened\"\n");
            // chmod makes the newly written script executable so it can be launched.
            Process.Start("chmod", "+x " + Path.Combine(bin, "iexplore.exe")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Grid(primary).ActiveRow = row;
            Tool(primary, "Просмотр").PerformClick();
            WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim().Length > 0);
            string page = File.ReadAllText(File.ReadAllText(opened).Trim());
            return Regex.Match(page, "file:///([^\"]+)\"").Groups[1].Value;
        }

        /// <summary>"Удалить" отмеченной строки row, подтвержденное; тексты подтверждения и протокола</summary>
        private static List<string> Remove(FormMain main, FormDocList primary, UltraGridRow row)
        {
            // The count is taken before deletion. The wait ends when the status drops by one; for
            // example, with 2 files it waits for "Всего документов: 1".
            int count = Grid(primary).Rows.Count;
            var dialogs = new List<string>();
            Timer timer = Answer(main, dialogs, f => false);
            row.Cells["checked"].Value = true;
            Tool(primary, "Удалить").PerformClick();
            WaitFor(() => Status(primary) == "Всего документов: " + (count - 1));
            // The timer stops only after the status has changed, so both the confirmation and the
            // protocol have been collected.
            timer.Stop();
            return dialogs;
        }

        // AddMultiPrimary
        /// <summary>
        /// "Добавить файлы" в списке прикрепленных к 20-2 (AddMultiPrimary): два файла с примечанием - два локальных
        /// документа; каждый, открытый и сохраненный ("Сохранить", AddDocSave), передается на сервис (больший части - по
        /// частям) и прикрепляется к 20-2; "Просмотр" возвращает файл байт в байт; "Удалить" убирает документ с его файлом
        /// </summary>
        private static void AddSaveViewRemove(FormMain main)
        {
            string act = Path.Combine(Path.GetTempPath(), "act20.txt");
            string scan = Path.Combine(Path.GetTempPath(), "scan20.bin");
            File.WriteAllText(act, ACT);
            // The file is 600000 bytes cycling through 0 to 250, so it is large enough to be sent
            // in parts. The byte-for-byte view check therefore covers joining the parts.
            File.WriteAllBytes(scan, Enumerable.Range(0, 600000).Select(i => (byte)(i % 251)).ToArray());
            FormDocList primary = OpenAttached(main, "20-2");
            AddFiles(primary, act, scan);
            UltraGrid grid = Grid(primary);
            // The names are sorted so the order in which the two rows were added does not matter;
            // "act20" sorts before "scan20".
            Assert.Equal(new[] { act, scan }, grid.Rows.Select(r => r.Cells["filename"].Text).OrderBy(f => f));
            Assert.All(grid.Rows, r => Assert.Equal("скан", r.Cells["note"].Text));

            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            foreach (string file in new[] { act, scan })
            {
                // Each added row starts as a local document with a link starting with "-". It is
                // opened, saved and closed, and the wait holds until the same file's row shows a
                // link without "-".
                SaveAttached(main, grid, grid.Rows.Single(r => r.Cells["filename"].Text == file));
                WaitFor(() => grid.Rows.Any(r => r.Cells["filename"].Text == file && !r.Cells["link"].Text.StartsWith("-")));
            }
            timer.Stop();
            // Each of the two saves must produce its own save protocol.
            Assert.Equal(2, dialogs.Count(d => d.StartsWith("Протокол сохранения")));
            Assert.Equal("Всего документов: 2", Status(primary));

            UltraGridRow saved = grid.Rows.Single(r => r.Cells["filename"].Text == scan);
            Assert.Equal(File.ReadAllBytes(scan), File.ReadAllBytes(View(primary, saved)));
            UltraGridRow removed = grid.Rows.Single(r => r.Cells["filename"].Text == act);
            // The storage path is read before removal, because the row disappears with the
            // document.
            string path = removed.Cells["path"].Text;
            Assert.Contains("Удалено первичных документов: 1", Remove(main, primary, removed)[1]);
            Assert.Equal(scan, grid.Rows.Single().Cells["filename"].Text);
            // Loading from the removed row's path into a temporary file must fail with S false,
            // which shows the file was deleted along with its document.
            Assert.False(DocumentList.LoadPrimaryDocument(new[] { path, Path.Combine(Path.GetTempPath(), "removed.txt") }).S);
        }

        /// <summary>
        /// Выбор файлов отменен - документов нет; файл, удаленный до сохранения его документа, не передается: сообщение,
        /// документ остается локальным
        /// </summary>
        private static void AddRefusals(FormMain main)
        {
            FormDocList primary = OpenAttached(main, "20-2");
            UltraGrid grid = Grid(primary);
            int count = grid.Rows.Count;
            // Cancel is pressed in the FormMultiPrimary dialog, and the row count taken earlier
            // shows nothing was added.
            Action cancelled = WhenShown(f => f is FormMultiPrimary, f => Button(f, "Отмена").PerformClick());
            Tool(primary, "Добавить файлы").PerformClick();
            cancelled();
            Assert.Equal(count, grid.Rows.Count);

            string gone = Path.Combine(Path.GetTempPath(), "gone20.txt");
            File.WriteAllText(gone, INVOICE);
            AddFiles(primary, gone);
            // The file exists when it is chosen but is deleted before its document is saved, so
            // the save has nothing to transfer.
            File.Delete(gone);
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            SaveAttached(main, grid, grid.Rows.Single(r => r.Cells["filename"].Text == gone));
            timer.Stop();
            Assert.StartsWith("Ошибка: Ошибка передачи файла первичного документа.", dialogs.Single());
            // After the error the list is refreshed. The count rises by one, so the document
            // exists, and its link still starts with "-", so it stayed local.
            Tool(primary, "Обновить").PerformClick();
            WaitFor(() => Status(primary) == "Всего документов: " + (count + 1));
            Assert.StartsWith("-", grid.Rows.Single(r => r.Cells["filename"].Text == gone).Cells["link"].Text);
        }

        /// <summary>"Добавить файлы" (AddMultiPrimary): в окне выбора - файлы files и примечание "скан"</summary>
        private static void AddFiles(FormDocList primary, params string[] files)
        {
            // A single file is passed bare; several are each quoted and separated by spaces, for
            // example "a.txt" "b.bin".
            Action chosen = AnswerFileDialog(files.Length == 1 ? files[0] : string.Join(" ", files.Select(f => "\"" + f + "\"")));
            Action added = WhenShown(f => f is FormMultiPrimary, f =>
            {
                Button(f, "Выбрать файлы...").PerformClick();
                Descendants(f).OfType<TextBox>().Single().Text = "скан";
                Button(f, "OK").PerformClick();
            });
            Tool(primary, "Добавить файлы").PerformClick();
            added();
            // chosen is awaited after added, because the file dialog opens from the "Выбрать
            // файлы..." click inside the FormMultiPrimary handler.
            chosen();
        }

        /// <summary>Прикрепленный документ строки row открывается двойным щелчком и сохраняется ("Сохранить")</summary>
        private static void SaveAttached(FormMain main, UltraGrid grid, UltraGridRow row)
        {
            DoubleClick(grid, row);
            // Single needs exactly one document form open. This holds because each call closes its
            // form before the next one.
            FormDocument form = main.MdiChildren.OfType<FormDocument>().Single();
            Tool(form, "Сохранить").PerformClick();
            form.Close();
        }

        /// <summary>
        /// Ничего не отмечено и нет текущей строки; отмечен локальный (несохраненный) документ: сообщения, список
        /// первичных документов не открывается
        /// </summary>
        private static void Refusals(FormMain main)
        {
            FormDocList orders = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = WatchDialogs(main, dialogs, f => f is FormDocList);
            // With no active row and nothing checked, the tool refuses with the first message.
            Grid(orders).ActiveRow = null;
            Tool(orders, "Первичные документы").PerformClick();
            WaitFor(() => dialogs.Count == 1);
            Assert.Contains("Выберите документы для просмотра.", dialogs[0]);

            DocumentList list = List(orders);
            // локальный документ: в кэше клиента, с отрицательным линком
            var local = new Document(list.Schema, "-20", list);
            local.Init();
            local.CheckRequiredFields = false;
            // The document is stored only on the client and then added to the list, so a row with
            // link -20 appears and is checked next.
            local.SaveToLocal();
            list.AddLocalDocument(local);
            Grid(orders).Rows.Single(r => r.Cells["link"].Text == local.Link).Cells["checked"].Value = true;
            Tool(orders, "Первичные документы").PerformClick();
            WaitFor(() => dialogs.Count == 2);
            timer.Stop();
            Assert.Contains("Для работы с первичными документами необходимо сохранить документ(ы) на сервер.", dialogs[1]);
            // Only the order list is still open, so neither refusal opened a list of primary
            // documents.
            Assert.Same(orders, main.MdiChildren.OfType<FormDocList>().Single());
        }

        /// <summary>
        /// Администрирование - проверка файлов первичных документов: в дереве - файлы, которых нет в базе (в папке
        /// пользователя и в корне хранилища); отмеченные, они удаляются с сервера и из дерева, а неотмеченный остается.
        /// Проверка пользователем без прав администратора (сервис не возвращает файлов) дерева не показывает, и прежнего тоже
        /// </summary>
        private static void CheckPrimaryFiles(FormMain main)
        {
            var before = new List<string>();
            var after = new List<string>();
            Action shown = WhenShown(f => f is FormPrimaryTree, form =>
            {
                TreeView tree = Descendants(form).OfType<UltraTree>().Single();
                before.AddRange(Nodes(tree.Nodes).Select(n => n.Text));
                // Both the uploaded lost file, whose node text ends with "_" plus LOST, and the
                // root file contain LOST, so both are checked. The kept file is left unchecked.
                foreach (TreeNode node in Nodes(tree.Nodes).Where(n => n.Text.Contains(LOST)))
                {
                    node.Checked = true;
                }
                Button(form, "Удалить отмеченные").PerformClick();
                // The node texts are read again in the same form after deletion, so after reflects
                // the tree once the checked files are gone.
                after.AddRange(Nodes(tree.Nodes).Select(n => n.Text));
                form.Close();
            });
            Tool(main, "Проверить файлы первичных документов", "Администрирование").PerformClick();
            shown();
            Assert.Contains(before, n => n.EndsWith("_" + LOST + " (нет в базе данных)"));
            Assert.Contains(before, n => n == "root-" + LOST + " (нет в базе данных)");
            Assert.DoesNotContain(after, n => n.Contains(LOST));

            // The client switches to the user "clerk", who has no administrator rights. The
            // service returns no files for this user, so no tree should open.
            SmartClientSettings.UserName = SmartClientSettings.Password = "clerk";
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormMessage);
            Tool(main, "Проверить файлы первичных документов", "Администрирование").PerformClick();
            timer.Stop();
            // No form was collected during the click, so the tree did not open again.
            Assert.Empty(dialogs);
        }

        /// <summary>Ввод со сканера: форма открывается и сообщает, что библиотеку считывателя загрузить не удалось</summary>
        private static void Scanner(FormMain main)
        {
            FormDocList orders = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = WatchDialogs(main, dialogs, f => f is FormDocList || (f is FormScannerInput && dialogs.Count == 0));
            Tool(orders, "Ввод со сканера").PerformClick();
            timer.Stop();
            // The library load error comes first. The second collected entry is the scanner form
            // itself, whose text starts with "Ввод со сканера: ".
            Assert.StartsWith("Ошибка: Не удалось загрузить библиотеку считывателя платежек BPKnlApi.dll.", dialogs[0]);
            Assert.StartsWith("Ввод со сканера: ", dialogs[1]);
        }
    }
}
