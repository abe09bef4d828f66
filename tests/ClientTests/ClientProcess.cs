using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Сценарий клиента в отдельном процессе ClientTests.exe рядом с SmartBudget.exe (плагины ищутся в папке запуска),
    /// со своими кэшем и временной папкой: ClientTests.exe &lt;адрес веб-сервиса&gt; &lt;Класс.Метод&gt;. Сценарий -
    /// статический метод класса тестов с аргументом FormMain (главная форма уже показана)
    /// </summary>
    public static class ClientProcess
    {
        public const int TIMEOUT = 60000;

        /// <summary>Запуск сценария scenario класса type; тест падает с выводом процесса, если сценарий не прошел</summary>
        public static void Run(ServedServiceFixture server, Type type, string scenario)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(ClientProcess).Assembly.Location));
            string home = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2}.{3}", exe, server.Url, type.Name, scenario));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["XDG_DATA_HOME"] = home;
            info.EnvironmentVariables["TMPDIR"] = home;
            // свое хранилище сертификатов Mono (~/.config/.mono)
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            try
            {
                // Mono изредка (около 1 из 100 запусков) не открывает дисплей Xvfb: тогда процесс запускается еще раз
                for (int attempt = 1; ; attempt++)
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
                        if (attempt < 3 && output.Result.Contains("Could not open display"))
                        {
                            continue;
                        }
                        Assert.True(exited && process.ExitCode == 0, output.Result);
                        return;
                    }
                }
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        /// <summary>Сценарий "Класс.Метод" в главной форме; 0 - успех</summary>
        public static int RunScenario(string appServer, string scenario)
        {
            try
            {
                Settings(appServer, "budget");
                string[] name = scenario.Split('.');
                MethodInfo method = typeof(ClientProcess).Assembly.GetTypes().Single(t => t.Name == name[0]).GetMethod(name[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                using (var main = new FormMain(false))
                {
                    main.Show();
                    Application.DoEvents();
                    method.Invoke(null, new object[] { main });
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex is TargetInvocationException ? ex.InnerException : ex);
                return 1;
            }
        }

        /// <summary>Настройки клиента: веб-сервис appServer и база стенда SQL Server с паролем password</summary>
        public static void Settings(string appServer, string password)
        {
            SmartClientSettings.AppServer = appServer;
            SmartClientSettings.SqlServer = "127.0.0.1,14391";
            SmartClientSettings.DataBase = "budget";
            SmartClientSettings.UserName = "budget";
            SmartClientSettings.Password = password;
        }

        /// <summary>Двойной щелчок по узлу навигатора; ждем, пока список загрузится</summary>
        public static FormDocList OpenFromNavigator(FormMain main, string nodeText)
        {
            TreeView tree = Descendants(main).OfType<TreeView>().Single();
            TreeNode node = Nodes(tree.Nodes).Single(n => n.Text == nodeText);
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            FormDocList form = main.MdiChildren.OfType<FormDocList>().Last();
            WaitFor(() => Status(form).StartsWith("Всего документов"));
            return form;
        }

        /// <summary>
        /// Окна, которые откроются поверх главной формы (сообщения, диалоги) и не пропущены skip: их заголовки
        /// и тексты пишутся в список, и они закрываются, пока таймер не остановлен
        /// </summary>
        public static System.Windows.Forms.Timer WatchDialogs(FormMain main, List<string> dialogs, Func<Form, bool> skip)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != main && f.MdiParent == null && !skip(f)).ToList())
                {
                    dialogs.Add(DialogText(dialog));
                    dialog.Close();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Заголовок окна и его тексты; у сообщения (MessageBox) Mono - и сам текст сообщения</summary>
        public static string DialogText(Form dialog)
        {
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            IEnumerable<string> texts = Descendants(dialog).Select(c => c.Text);
            return dialog.Text + ": " + string.Join(" ", message == null ? texts : new[] { (string)message.GetValue(dialog) }.Concat(texts));
        }

        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < TIMEOUT, "Не дождались");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public static string Status(Form form)
        {
            return Descendants(form).OfType<UltraStatusBar>().Single().Panels["status"].Text;
        }

        /// <summary>Кнопка панели инструментов (или пункт ее выпадающего меню popup)</summary>
        public static ToolStripItem Tool(Form form, string text, string popup = null)
        {
            IEnumerable<ToolStripItem> items = Tools(form);
            if (popup != null)
            {
                items = ((ToolStripDropDownItem)items.Single(i => i.Text == popup)).DropDownItems.Cast<ToolStripItem>();
            }
            return items.Single(i => i.Text == text);
        }

        public static IEnumerable<ToolStripItem> Tools(Form form)
        {
            return Descendants(form).OfType<ToolStrip>().Where(s => !(s is StatusStrip)).SelectMany(s => s.Items.Cast<ToolStripItem>());
        }

        public static UltraGrid Grid(Form form)
        {
            return Descendants(form).OfType<UltraGrid>().Single();
        }

        public static Button Button(Form form, string text)
        {
            return Descendants(form).OfType<Button>().Single(b => b.Text == text);
        }

        public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        public static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        // формы документов - и в тестах их плагинов
        /// <summary>Форма документа с номером number, открытая двойным щелчком в списке платежных поручений</summary>
        public static FormDocument Open(FormMain main, string number)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Grid(list);
            DoubleClick(grid, grid.Rows.Single(r => r.Cells["number"].Text == number));
            return main.MdiChildren.OfType<FormDocument>().Single();
        }

        /// <summary>Двойной щелчок по строке row грида (она становится текущей)</summary>
        public static void DoubleClick(UltraGrid grid, UltraGridRow row)
        {
            grid.ActiveRow = row;
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(1, row.Index) });
        }

        /// <summary>Щелчок мышью по ячейке column строки row грида, как у пользователя: нажатие и отпускание над ее серединой</summary>
        public static void Click(UltraGrid grid, UltraGridRow row, string column)
        {
            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns[column].Index, row.Index, false);
            var args = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            {
                typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { args });
            }
        }

        /// <summary>Поле ввода формы для поля документа</summary>
        public static Control Field(Form form, string field)
        {
            return Descendants(form).Single(c => !(c is UltraGrid) && c.Tag is ColumnDescription && ((ColumnDescription)c.Tag).FieldData == field);
        }

        public static Document Doc(FormDocument form)
        {
            return (Document)typeof(FormDocument).GetField("m_document", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // модальные окна обмена (выбор файла, прием, выгрузка)
        /// <summary>
        /// Модальное окно, которое откроет обработчик (сценарий ждет, пока его не закроют): когда откроется видимое окно,
        /// для которого match - true, с ним выполняется action. Возвращает проверку, которую сценарий вызывает после:
        /// окно открывалось и action прошел (его ошибка закрывает окно и выбрасывается из проверки)
        /// </summary>
        public static Action WhenShown(Func<Form, bool> match, Action<Form> action)
        {
            Exception error = null;
            bool shown = false;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                {
                    return;
                }
                timer.Stop();
                shown = true;
                try
                {
                    action(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                    form.Close();
                }
            };
            timer.Start();
            return () =>
            {
                timer.Stop();
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
                Assert.True(shown, "Окно не открылось");
            };
        }

        /// <summary>
        /// Открывает модальное окно (open) и, пока оно открыто, по таймеру выполняет шаги по порядку: шаг
        /// выполнен, когда вернул true. Ошибка шага или таймаут закрывают модальные окна; тест падает с ошибкой шага
        /// или если не все шаги выполнены
        /// </summary>
        public static void Modal(Action open, params Func<bool>[] steps)
        {
            int done = 0;
            Exception error = null;
            var watch = Stopwatch.StartNew();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                try
                {
                    if (done < steps.Length && steps[done]())
                    {
                        done++;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                if (error != null || watch.ElapsedMilliseconds > TIMEOUT)
                {
                    Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                }
            };
            timer.Start();
            open();
            timer.Stop();
            Assert.Null(error);
            Assert.True(done == steps.Length, "Не выполнен шаг " + done);
        }

        /// <summary>Стандартный диалог выбора файла (OpenFileDialog) или папки (FolderBrowserDialog) отвечает OK с путем path</summary>
        public static Action AnswerFileDialog(string path)
        {
            return WhenShown(f => DialogOf(f) != null, f =>
            {
                CommonDialog dialog = DialogOf(f);
                if (dialog is FileDialog)
                {
                    // закрываясь, диалог Mono ждет поток эскизов файлов, а тот может ждать окно (Invoke): кнопка
                    // нажимается, когда поток не занят, и занять его, пока она работает, поток не может
                    object view = Field(dialog, typeof(FileDialog), "mwfFileView");
                    object thumbnails = Field(view, view.GetType(), "thumbCreator");
                    object sync = thumbnails == null ? new object() : Field(thumbnails, thumbnails.GetType(), "lockobject");
                    while (!Monitor.TryEnter(sync))
                    {
                        Application.DoEvents();
                    }
                    try
                    {
                        ((ComboBox)Field(dialog, typeof(FileDialog), "fileNameComboBox")).Text = path;
                        typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    }
                    finally
                    {
                        Monitor.Exit(sync);
                    }
                    return;
                }
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, path);
                f.DialogResult = DialogResult.OK;
            });
        }

        private static object Field(object target, Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Текст окна сообщения MessageBox (Mono рисует его сам, без элемента управления)</summary>
        public static string MessageText(Form form)
        {
            return (string)Field(form, form.GetType(), "msgbox_text");
        }

        /// <summary>Стандартный диалог (окно CommonDialog в Mono), которому принадлежит окно; null - окно не такое</summary>
        public static CommonDialog DialogOf(Form form)
        {
            FieldInfo owner = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
            return owner == null ? null : owner.GetValue(form) as CommonDialog;
        }

        // список формы, строка документа, перезагрузка списка, ответы
        // на окна
        /// <summary>Список документов формы</summary>
        public static DocumentList List(FormDocList form)
        {
            return (DocumentList)typeof(FormDocList).GetField("m_docList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Строка документа с номером number в гриде списка</summary>
        public static UltraGridRow Row(FormDocList form, string number)
        {
            return Grid(form).Rows.Single(r => r.Cells["number"].Text == number);
        }

        /// <summary>Действие, после которого список загружается заново; ждем конца загрузки</summary>
        public static void Reloaded(FormDocList form, Action act)
        {
            bool done = false;
            EventHandler handler = (s, e) => done = true;
            List(form).AfterRefresh += handler;
            act();
            WaitFor(() => done);
            List(form).AfterRefresh -= handler;
        }

        /// <summary>
        /// Окна поверх главной формы: их заголовки, текст сообщения и тексты элементов пишутся в dialogs; окно, которое
        /// не взял на себя handle, отвечается кнопкой "Yes" или закрывается
        /// </summary>
        public static System.Windows.Forms.Timer Answer(FormMain main, List<string> dialogs, Func<Form, bool> handle)
        {
            var seen = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != main && f.MdiParent == null && f.Visible && seen.Add(f)).ToList())
                {
                    dialogs.Add(DialogText(dialog));
                    if (handle(dialog))
                    {
                        continue;
                    }
                    Button yes = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "Yes");
                    dialog.BeginInvoke(new Action(() =>
                    {
                        if (yes != null)
                        {
                            yes.PerformClick();
                        }
                        else
                        {
                            dialog.Close();
                        }
                    }));
                }
            };
            timer.Start();
            return timer;
        }

        // книги Excel (печать реестра, вывод отмеченных строк)
        /// <summary>Тексты ячеек строк книги</summary>
        public static string[][] Rows(string book)
        {
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            return XDocument.Load(book).Descendants(ss + "Row").Select(r => r.Elements(ss + "Cell").Select(c => c.Value).ToArray()).ToArray();
        }
    }
}
