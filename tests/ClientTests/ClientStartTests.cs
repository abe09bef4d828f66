using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSCore;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Запуск клиента с сервером, запущенным командой README: проверка соединения (LoginManager) и главная форма
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class ClientStartTests
    {
        private readonly ServedServiceFixture m_server;

        public ClientStartTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void TestConnectionSucceeds()
        {
            ClientProcess.Settings(m_server.Url, "budget");
            LoginResult result = LoginManager.TestConnection();
            Assert.True(result.WebServiceAccessible);
            Assert.Equal(SqlConnectResult.Success, result.SqlConnectResult);
        }

        [Fact]
        public void TestConnectionWithWrongPasswordFailsLogin()
        {
            ClientProcess.Settings(m_server.Url, "wrong");
            LoginResult result = LoginManager.TestConnection();
            Assert.True(result.WebServiceAccessible);
            Assert.Equal(SqlConnectResult.LoginFailed, result.SqlConnectResult);
            Assert.Contains("Login failed", result.SqlConnectErrorMessage);
            Assert.False(result.AllowOffline);
        }

        [Fact]
        public void TestConnectionWithWrongAddressFindsNoWebService()
        {
            ClientProcess.Settings("http://127.0.0.1:1/KSSmartService.asmx", "budget");
            LoginResult result = LoginManager.TestConnection();
            Assert.False(result.WebServiceAccessible);
            Assert.False(string.IsNullOrEmpty(result.WebServiceAccessErrorMessage));
            Assert.Equal(SqlConnectResult.Failed, result.SqlConnectResult);
        }

        /// <summary>
        /// Пункты меню "Окно" вызывают SmartBudget.FormMenuCommand через Utils.ExecutePlugin. Плагины ищутся в папке
        /// запуска (Application.StartupPath), а под dotnet test это папка testhost, поэтому форма показывается в
        /// отдельном процессе: ClientTests.exe из папки тестов, рядом с SmartBudget.exe (см. Main)
        /// </summary>
        [Fact]
        public void FormMenuCommandSwitchesTabbedView()
        {
            ClientProcess.Run(m_server, GetType(), nameof(TabbedView));
        }

        /// <summary>Главная форма с окном документа: меню "Окно" - "Вкладки", "Обычные окна"</summary>
        private static void TabbedView(FormMain main)
        {
            var child = new Form { MdiParent = main, Text = "Окно документов" };
            child.Show();
            Application.DoEvents();
            TabControl tabs = main.Controls.OfType<TabControl>().Single();

            MenuItem(main, "Вкладки").PerformClick();
            Assert.True(tabs.Visible);
            Assert.Equal(FormWindowState.Maximized, child.WindowState);
            Assert.Equal(new[] { "Окно документов" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));

            MenuItem(main, "Обычные окна").PerformClick();
            Assert.False(tabs.Visible);
            Assert.Equal(FormWindowState.Normal, child.WindowState);
        }

        [Fact]
        public void MainMenuIsBuiltPastRowWithShortCode()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ShortMenuCode));
        }

        /// <summary>Строка главного меню с кодом короче восьми символов: меню строится без нее и без сообщения об ошибке</summary>
        private static void ShortMenuCode(FormMain main)
        {
            CommonUtils.GetDataSet("insert into doc_menu (link, code, obj_code, parent_code, orders, title) values (20099, 'MAIN_MENU', 'MENU', 'MAIN_MENU', 9, 'Пункт')");
            var dialogs = new List<string>();
            Timer timer = ClientProcess.WatchDialogs(main, dialogs, f => false);
            try
            {
                using (var menu = new FormMain(false))
                {
                    Assert.Equal(new[] { "Окно", "Справка", "Обмен", "Администрирование" }, ClientProcess.Descendants(menu).OfType<MenuStrip>()
                        .SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).Select(i => i.Text));
                }
            }
            finally
            {
                timer.Stop();
                CommonUtils.GetDataSet("delete from doc_menu where link = 20099");
            }
            Assert.Empty(dialogs);
        }

        /// <summary>ClientTests.exe &lt;адрес веб-сервиса&gt; &lt;Класс.Метод&gt;: сценарий ClientProcess</summary>
        [STAThread]
        public static int Main(string[] args)
        {
            return ClientProcess.RunScenario(args[0], args[1]);
        }

        private static ToolStripMenuItem MenuItem(Control control, string text)
        {
            return ClientProcess.Descendants(control).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>())
                .SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>()).Single(i => i.Text == text);
        }
    }

    /// <summary>
    /// Один сервер на все классы тестов клиента (он занимает одни и те же порты): классы коллекции идут по очереди
    /// </summary>
    [CollectionDefinition(NAME)]
    public class ServedServiceCollection : ICollectionFixture<ServedServiceFixture>
    {
        public const string NAME = "Served service";
    }
}
