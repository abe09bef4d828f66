using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using Xunit;

// Классы тестов запускают сервер на одних и тех же портах, поэтому по очереди
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Список документов (FormDocList), открытый из навигатора главной формы, с сервером и его демонстрационными
    /// данными. Форма показывается в отдельном процессе ClientTests.exe (плагины ищутся рядом с SmartBudget.exe):
    /// ClientTests.exe &lt;адрес веб-сервиса&gt; &lt;сценарий&gt;
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class DocumentListTests
    {
        private const int TIMEOUT = 60000;
        private readonly ServedServiceFixture m_server;

        public DocumentListTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ListFromNavigatorShowsSeededDocuments()
        {
            RunClient("list");
        }

        [Fact]
        public void ToolbarPluginGetsCheckedLinks()
        {
            RunClient("plugin");
        }

        [Fact]
        public void UnknownCodeGivesServerError()
        {
            RunClient("unknown");
        }

        /// <summary>Сценарий в отдельном процессе, со своими кэшем и временной папкой</summary>
        private void RunClient(string scenario)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(DocumentListTests).Assembly.Location));
            string home = Path.Combine(Path.GetTempPath(), "doclist-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2}", exe, m_server.Url, scenario));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["XDG_DATA_HOME"] = home;
            info.EnvironmentVariables["TMPDIR"] = home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            try
            {
                using (Process process = Process.Start(info))
                {
                    // вывод читается, пока ждем: зависший процесс (например, модальное окно) снимается по таймауту
                    Task<string> output = process.StandardOutput.ReadToEndAsync();
                    bool exited = process.WaitForExit(120000);
                    if (!exited)
                    {
                        process.Kill();
                    }
                    Assert.True(exited && process.ExitCode == 0, output.Result);
                }
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        /// <summary>Сценарий list, plugin или unknown в главной форме; 0 - успех</summary>
        public static int Run(string appServer, string scenario)
        {
            try
            {
                SmartClientSettings.AppServer = appServer;
                SmartClientSettings.SqlServer = "127.0.0.1,14391";
                SmartClientSettings.DataBase = "budget";
                SmartClientSettings.UserName = "budget";
                SmartClientSettings.Password = "budget";
                using (var main = new FormMain(false))
                {
                    main.Show();
                    Application.DoEvents();
                    if (scenario == "unknown")
                    {
                        UnknownCode(main);
                    }
                    else
                    {
                        FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
                        if (scenario == "list")
                        {
                            SeededDocuments(form);
                        }
                        else
                        {
                            CheckedLinksToPlugin(form);
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>Двойной щелчок по узлу навигатора; ждем, пока список загрузится</summary>
        private static FormDocList OpenFromNavigator(FormMain main, string nodeText)
        {
            TreeView tree = Descendants(main).OfType<TreeView>().Single();
            TreeNode node = Nodes(tree.Nodes).Single(n => n.Text == nodeText);
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            FormDocList form = main.MdiChildren.OfType<FormDocList>().Single();
            WaitFor(() => Status(form).StartsWith("Всего документов"));
            return form;
        }

        private static void SeededDocuments(FormDocList form)
        {
            Assert.Equal("Платёжные поручения", form.Text);
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            Assert.Equal(new[] { "1", "2", "3" }, grid.Rows.Select(r => r.Cells["number"].Text));
            Assert.Equal(new[] { "ООО \"Ромашка\"", "ПАО \"Связь\"", "ИП Иванов" }, grid.Rows.Select(r => r.Cells["corr"].Text));
            Assert.Equal(new[] { "", "Номер", "Дата", "Сумма", "Получатель", "Назначение платежа" }, VisibleCaptions(grid));
            Assert.Equal("Всего документов: 3", Status(form));
            Assert.Equal(new[] { "Обновить", "Отметить", "Снять отметки", "Список в Excel", "Отмеченные в Excel", "Удалить локальные" },
                Tools(form).Select(i => i.Text));

            // Обновить: список заново с сервера
            Tool(form, "Обновить").PerformClick();
            WaitFor(() => Status(form) == "Всего документов: 3");
            Assert.Equal(3, grid.Rows.Count);
        }

        /// <summary>
        /// Отметить все, снять отметку со второго, инвертировать; "Отмеченные в Excel" (PrintLines) выводит строки
        /// отмеченных документов в temp.xls временной папки
        /// </summary>
        private static void CheckedLinksToPlugin(FormDocList form)
        {
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            ((ToolStripDropDownItem)Tool(form, "Отметить")).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Отметить все").PerformClick();
            Assert.Equal(new[] { "True", "True", "True" }, grid.Rows.Select(r => r.Cells["checked"].Text));
            // отметка, снятая в гриде, доходит до списка: инверсия списка отмечает только вторую строку
            grid.Rows[1].Cells["checked"].Value = false;
            Tool(form, "Инвертировать отметки", "Отметить").PerformClick();
            Assert.Equal(new[] { "False", "True", "False" }, grid.Rows.Select(r => r.Cells["checked"].Text));

            Tool(form, "Отмеченные в Excel").PerformClick();
            string file = Path.Combine(Path.GetTempPath(), "temp.xls");
            Assert.True(File.Exists(file), file);
            string text = File.ReadAllText(file);
            Assert.Contains("Оплата услуг связи", text);
            Assert.DoesNotContain("Оплата по договору 12", text);
            Assert.DoesNotContain("Аренда помещения за декабрь", text);
        }

        /// <summary>Список объекта, которого сервер не знает: сообщение об ошибке, а в результате загрузки - ошибка сервера</summary>
        private static void UnknownCode(FormMain main)
        {
            var dialogs = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != main && !(f is FormDocList)).ToList())
                {
                    dialogs.Add(dialog.Text);
                    dialog.Close();
                }
            };
            timer.Start();
            var form = new FormDocList("NO_SUCH_CODE", "") { MdiParent = main };
            form.Show();
            WaitFor(() => dialogs.Count > 0);
            timer.Stop();
            Assert.Equal(new[] { "Ошибка" }, dialogs);
            var list = (DocumentList)typeof(FormDocList).GetField("m_docList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Assert.False(list.LoadResult.S);
            Assert.Contains("Объект NO_SUCH_CODE не найден", list.LoadResult.L);
            Assert.Equal("Нет документов", Status(form));
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < TIMEOUT, "Не дождались загрузки списка документов");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private static string Status(Form form)
        {
            return Descendants(form).OfType<UltraStatusBar>().Single().Panels["status"].Text;
        }

        private static string[] VisibleCaptions(UltraGrid grid)
        {
            var captions = new List<string>();
            for (UltraGridColumn column = grid.DisplayLayout.Bands[0].Columns[0].GetRelatedVisibleColumn(VisibleRelation.First);
                column != null; column = column.GetRelatedVisibleColumn(VisibleRelation.Next))
            {
                captions.Add(column.Header.Caption);
            }
            return captions.ToArray();
        }

        /// <summary>Кнопка панели инструментов (или пункт ее выпадающего меню popup)</summary>
        private static ToolStripItem Tool(Form form, string text, string popup = null)
        {
            IEnumerable<ToolStripItem> items = Tools(form);
            if (popup != null)
            {
                items = ((ToolStripDropDownItem)items.Single(i => i.Text == popup)).DropDownItems.Cast<ToolStripItem>();
            }
            return items.Single(i => i.Text == text);
        }

        private static IEnumerable<ToolStripItem> Tools(Form form)
        {
            return Descendants(form).OfType<ToolStrip>().Where(s => !(s is StatusStrip)).SelectMany(s => s.Items.Cast<ToolStripItem>());
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
