using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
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

        private XmlElement Call(string method, params object[] args)
        {
            return m_server.Call(method, new object[] { "cS", m_server.ConnectionString }.Concat(args).ToArray());
        }

        private static string Value(XmlElement result, string name)
        {
            return result[name, result.NamespaceURI].InnerText;
        }

        /// <summary>Файл в хранилище первички (AdPD); путь в хранилище</summary>
        private string Upload(string fileName, string text)
        {
            byte[] content = Encoding.UTF8.GetBytes(text);
            XmlElement added = Call("AdPD", "bts", content, "fN", fileName, "hash", MD5.Create().ComputeHash(content));
            Assert.Equal("true", Value(added, "S"));
            return Value(added, "D");
        }

        /// <summary>Первичный документ link к платёжному поручению 20001 с файлом</summary>
        private string Attach(int link, string fileName, string text)
        {
            string path = Upload(fileName, text);
            string save = string.Format("insert into rem1 (link, link_up, object, date, note) values ({0}, 20001, dbo.obj_id('DOCUMENTS_PRIMARY'), '2026-12-15 00:00:00.000', 'скан') "
                + "insert into rem1_app (link_up, object, value) values ({0}, dbo.obj_id('URL_PRIMARY_IMAGE'), '{1}') "
                + "insert into rem1_app (link_up, object, value) values ({0}, dbo.obj_id('ATTR_FILE_NAME'), '{2}') select 1 as saved", link, path, fileName);
            Assert.Equal("true", Value(Call("EPD", "cm", Misc.SerializeAndCompress(save)), "S"));
            return path;
        }

        [Fact]
        public void AttachedFilesListedViewedAndRemoved()
        {
            string act = Attach(20101, @"C:\scans\act5.txt", ACT);
            string invoice = Attach(20102, @"C:\scans\invoice17.txt", INVOICE);
            ClientProcess.Run(m_server, GetType(), nameof(ListViewRemove));
            Assert.Equal("false", Value(Call("GPD", "dcPh", invoice), "S"));
            Assert.Equal("true", Value(Call("RmPDs", "dcLn", "20", "lns", "20101"), "S"));
            Assert.Equal("false", Value(Call("GPD", "dcPh", act), "S"));
        }

        [Fact]
        public void PrimaryDocumentsRefusedWithoutServerDocuments()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        [Fact]
        public void CheckOfPrimaryFilesListsFileAndRemovesIt()
        {
            string lost = Upload(LOST, "файл без первичного документа");
            ClientProcess.Run(m_server, GetType(), nameof(CheckPrimaryFiles));
            Assert.Equal("false", Value(Call("GPD", "dcPh", lost), "S"));
        }

        [Fact]
        public void ScannerFormReportsMissingLibrary()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Scanner));
        }

        private static UltraGrid Grid(Form form)
        {
            return Descendants(form).OfType<UltraGrid>().Single();
        }

        /// <summary>
        /// "Первичные документы" у отмеченного 20-1: список из двух файлов; "Просмотр" открывает страницу primary.html
        /// с загруженным файлом (iexplore.exe здесь - сценарий, записывающий свой аргумент); "Удалить" второй - подтверждение,
        /// протокол, в списке остается первый
        /// </summary>
        private static void ListViewRemove(FormMain main)
        {
            FormDocList orders = OpenFromNavigator(main, "Платёжные поручения");
            Grid(orders).Rows.Single(r => r.Cells["number"].Text == "20-1").Cells["checked"].Value = true;
            Tool(orders, "Первичные документы").PerformClick();
            FormDocList primary = main.MdiChildren.OfType<FormDocList>().Last();
            Assert.NotSame(orders, primary);
            WaitFor(() => Status(primary) == "Всего документов: 2");
            UltraGrid grid = Grid(primary);
            Assert.Equal(new[] { @"C:\scans\act5.txt", @"C:\scans\invoice17.txt" }, grid.Rows.Select(r => r.Cells["filename"].Text));

            string bin = Path.Combine(Path.GetTempPath(), "bin");
            string opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "iexplore.exe"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened\"\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "iexplore.exe")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            grid.ActiveRow = grid.Rows[0];
            Tool(primary, "Просмотр").PerformClick();
            WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim().Length > 0);
            string page = File.ReadAllText(File.ReadAllText(opened).Trim());
            string file = Regex.Match(page, "file:///([^\"]+)\"").Groups[1].Value;
            Assert.Equal(".txt", Path.GetExtension(file));
            Assert.Equal(ACT, File.ReadAllText(file));

            var dialogs = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != main && f.MdiParent == null).ToList())
                {
                    dialogs.Add(DialogText(dialog));
                    Button yes = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "Yes" || b.Text == "Да");
                    if (yes != null)
                    {
                        yes.PerformClick();
                    }
                    else
                    {
                        dialog.Close();
                    }
                }
            };
            timer.Start();
            grid.Rows[1].Cells["checked"].Value = true;
            Tool(primary, "Удалить").PerformClick();
            WaitFor(() => Status(primary) == "Всего документов: 1");
            timer.Stop();
            Assert.Contains("Выбран 1 документ для удаления. Продолжить?", dialogs[0]);
            Assert.Contains("Удалено первичных документов: 1", dialogs[1]);
            Assert.Equal(@"C:\scans\act5.txt", grid.Rows.Single().Cells["filename"].Text);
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
            Grid(orders).ActiveRow = null;
            Tool(orders, "Первичные документы").PerformClick();
            WaitFor(() => dialogs.Count == 1);
            Assert.Contains("Выберите документы для просмотра.", dialogs[0]);

            var list = (DocumentList)typeof(FormDocList).GetField("m_docList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(orders);
            // локальный документ: в кэше клиента, с отрицательным линком
            var local = new Document(list.Schema, "-20", list);
            local.Init();
            local.CheckRequiredFields = false;
            local.SaveToLocal();
            list.AddLocalDocument(local);
            Grid(orders).Rows.Single(r => r.Cells["link"].Text == local.Link).Cells["checked"].Value = true;
            Tool(orders, "Первичные документы").PerformClick();
            WaitFor(() => dialogs.Count == 2);
            timer.Stop();
            Assert.Contains("Для работы с первичными документами необходимо сохранить документ(ы) на сервер.", dialogs[1]);
            Assert.Same(orders, main.MdiChildren.OfType<FormDocList>().Single());
        }

        /// <summary>
        /// Администрирование - проверка файлов первичных документов: в дереве - файл, которого нет в базе; отмеченный,
        /// он удаляется с сервера и из дерева
        /// </summary>
        private static void CheckPrimaryFiles(FormMain main)
        {
            var before = new List<string>();
            var after = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                FormPrimaryTree form = Application.OpenForms.OfType<FormPrimaryTree>().SingleOrDefault();
                if (form == null)
                {
                    return;
                }
                timer.Stop();
                TreeView tree = Descendants(form).OfType<UltraTree>().Single();
                before.AddRange(Nodes(tree.Nodes).Select(n => n.Text));
                foreach (TreeNode node in Nodes(tree.Nodes).Where(n => n.Text.Contains(LOST)))
                {
                    node.Checked = true;
                }
                Descendants(form).OfType<Button>().Single(b => b.Text == "Удалить отмеченные").PerformClick();
                after.AddRange(Nodes(tree.Nodes).Select(n => n.Text));
                form.Close();
            };
            timer.Start();
            Tool(main, "Проверить файлы первичных документов", "Администрирование").PerformClick();
            Assert.Contains(before, n => n.EndsWith("_" + LOST + " (нет в базе данных)"));
            Assert.DoesNotContain(after, n => n.Contains(LOST));
        }

        /// <summary>Ввод со сканера: форма открывается и сообщает, что библиотеку считывателя загрузить не удалось</summary>
        private static void Scanner(FormMain main)
        {
            FormDocList orders = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = WatchDialogs(main, dialogs, f => f is FormDocList || (f is FormScannerInput && dialogs.Count == 0));
            Tool(orders, "Ввод со сканера").PerformClick();
            timer.Stop();
            Assert.StartsWith("Ошибка: Не удалось загрузить библиотеку считывателя платежек BPKnlApi.dll.", dialogs[0]);
            Assert.StartsWith("Ввод со сканера: ", dialogs[1]);
        }
    }
}
