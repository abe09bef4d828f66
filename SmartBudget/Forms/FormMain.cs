/*
 * Main MDI window. Unless it is offline, the constructor gets the server service once and loads
 * the navigator tree and the main menu from it; failures only show a message and the form still
 * opens. Double-clicking a navigator node that has a code opens its document list. A menu click
 * looks up its key in m_mainMenu and runs that row's plugin. In tabbed mode a tab strip mirrors
 * the MDI children and is rebuilt when a child activates, changes caption or is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Главная форма: MDI-контейнер с навигатором и главным меню
    /// </summary>
    public class FormMain : Form
    {
        private const string MAIN_MENU_CODE = "MAIN_MENU";

        /// <summary>Строки главного меню (GET_DOC_MENU 'MAIN_MENU'): OBJ_CODE - ключ пункта, script - строка вызова плагина, tool_code - код команды</summary>
        private DataTable m_mainMenu;
        /// <summary>
        /// True while tabs are being rebuilt: it blocks nested rebuilds and stops selection changes
        /// made during a rebuild from activating windows.
        /// </summary>
        private bool m_refreshingTabs;

        private UltraToolbarsManager toolbarsManager;
        private UltraTree navigatorTree;
        private Splitter navigatorSplitter;
        private TabControl mdiTabs;

        /// <summary>
        /// Главная форма; offline - без соединения с сервером (навигатор и меню не загружаются)
        /// </summary>
        public FormMain(bool offline)
        {
            InitializeComponent();
            if (offline)
            {
                // m_mainMenu stays null and the navigator stays empty.
                Text += " (автономный режим)";
                return;
            }
            try
            {
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    // If no service is available, its message is shown and nothing is loaded.
                    ShowError(sgr.U);
                    return;
                }
                LoadNavigator(sgr.Service);
                // Still runs when the navigator fails, because LoadNavigator reports its own error
                // and returns.
                LoadMainMenu(sgr.Service);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки навигатора и главного меню", ex);
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Вид MDI: вкладки (true) или обычные окна (false)
        /// </summary>
        public void ShowMDITabbed(bool tabbed)
        {
            mdiTabs.Visible = tabbed;
            foreach (Form child in MdiChildren)
            {
                // In tab mode each window is maximized so that one fills the client area.
                child.WindowState = tabbed ? FormWindowState.Maximized : FormWindowState.Normal;
            }
            // When tabs are hidden this returns at once, leaving the old pages in the hidden
            // control.
            RefreshMdiTabs();
        }

        /// <summary>Дерево навигатора (GNT): link, link_up, orders, name, code; узел с кодом открывает список документов</summary>
        private void LoadNavigator(KSSmartService service)
        {
            ServerQueryResult result = service.GetNavigatorTree(SmartClientSettings.ConnectionString);
            if (!result.S)
            {
                ShowError(string.Format("Ошибка получения навигатора. {0}", result.U));
                return;
            }
            DataTable table = Misc.UnPackData<DataTable>((byte[])result.D);
            var nodes = new Dictionary<string, UltraTreeNode>();
            // A first pass creates every node keyed by link, so the second pass finds parents
            // whatever the row order; a row with a repeated link overwrites the earlier node in
            // the map. Tag gets the code, or null when the value is not a string.
            foreach (DataRow row in table.Rows)
            {
                nodes[row["link"].ToString()] = new UltraTreeNode(row["link"].ToString(), row["name"].ToString()) { Tag = row["code"] as string };
            }
            foreach (DataRow row in table.Rows)
            {
                UltraTreeNode parent;
                // An unknown or empty link_up puts the node at the root; for example, link 5 with
                // link_up 2 goes under node 2.
                nodes.TryGetValue(row["link_up"].ToString(), out parent);
                (parent == null ? navigatorTree.Nodes : parent.Nodes).Add(nodes[row["link"].ToString()]);
            }
            navigatorTree.ExpandAll();
        }

        /// <summary>Главное меню из строк MAIN_MENU (GTB)</summary>
        private void LoadMainMenu(KSSmartService service)
        {
            ServerQueryResult result = service.GetToolBar(SmartClientSettings.ConnectionString, MAIN_MENU_CODE, "0", "0", "");
            if (!result.S)
            {
                ShowError(string.Format("Ошибка получения главного меню. {0}", result.U));
                return;
            }
            // The first table is kept, because menu clicks look up their rows in it.
            m_mainMenu = Misc.UnPackData<DataSet>((byte[])result.D).Tables[0];
            UToolbarsBuilder.BuildAllOld(toolbarsManager, m_mainMenu);
        }

        /// <summary>
        /// Открыть список документов узла навигатора (FormDocList) - появится вместе со списком документов
        /// </summary>
        private void OpenDocumentList(string code, string link)
        {
            new FormDocList(code, link).Show();
        }

        private void navigatorTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Nodes without a code do nothing; the node's Name is passed as the link.
            string code = e.Node.Tag as string;
            if (!Misc.IsStringEmpty(code))
            {
                OpenDocumentList(code, e.Node.Name);
            }
        }

        /// <summary>Пункт главного меню вызывает свой плагин; код команды (tool_code) передается как нажатая кнопка</summary>
        private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Apostrophes are doubled so the key stays one filter literal; O'K becomes 'O''K'.
            // Only the first matching row is used.
            DataRow[] rows = m_mainMenu.Select(string.Format("OBJ_CODE = '{0}'", e.Tool.Key.Replace("'", "''")));
            if (rows.Length == 0 || Misc.IsStringEmpty(rows[0]["script"]))
            {
                ClientLogger.Error(string.Format("Ошибка вызова модуля, у пункта меню нет плагина. [{0}]", e.Tool.Key));
                return;
            }
            // An empty tool_code falls back to the menu item key.
            string toolCode = Misc.IsStringEmpty(rows[0]["tool_code"]) ? e.Tool.Key : rows[0]["tool_code"].ToString();
            Utils.ExecutePlugin(rows[0]["script"].ToString(), toolCode, ArgResolver);
        }

        /// <summary>Аргументы плагинов главного меню: "FORM" - имя главной формы, "KEY" - код нажатой команды</summary>
        private object ArgResolver(string arg, string pressedToolKey, string[] args)
        {
            switch (arg)
            {
                case "FORM":
                    // Returns the form's Name string, not the form object.
                    return Name;
                case "KEY":
                    return pressedToolKey;
                default:
                    return null;
            }
        }

        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            Form child = ActiveMdiChild;
            if (child != null)
            {
                // заголовок вкладки меняется с заголовком окна; закрытое окно уходит из вкладок
                child.TextChanged -= MdiChild_Changed;
                child.TextChanged += MdiChild_Changed;
                child.Disposed -= MdiChild_Changed;
                child.Disposed += MdiChild_Changed;
                if (mdiTabs.Visible)
                {
                    // окно, которое только открывается, разворачивается после показа
                    BeginInvoke((MethodInvoker)(() => child.WindowState = FormWindowState.Maximized));
                }
            }
            RefreshMdiTabs();
        }

        private void MdiChild_Changed(object sender, EventArgs e)
        {
            RefreshMdiTabs();
        }

        /// <summary>Вкладки по открытым MDI-окнам</summary>
        private void RefreshMdiTabs()
        {
            if (!mdiTabs.Visible || m_refreshingTabs)
            {
                return;
            }
            m_refreshingTabs = true;
            // Pages are rebuilt from scratch; disposed or hidden children get no tab.
            mdiTabs.TabPages.Clear();
            foreach (Form child in MdiChildren)
            {
                if (!child.IsDisposed && child.Visible)
                {
                    var page = new TabPage(child.Text) { Tag = child };
                    mdiTabs.TabPages.Add(page);
                    if (child == ActiveMdiChild)
                    {
                        // This raises SelectedIndexChanged, which the flag keeps from activating
                        // the window again.
                        mdiTabs.SelectedTab = page;
                    }
                }
            }
            m_refreshingTabs = false;
        }

        private void mdiTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each tab's Tag holds its window.
            if (!m_refreshingTabs && mdiTabs.SelectedTab != null)
            {
                ((Form)mdiTabs.SelectedTab.Tag).Activate();
            }
        }

        private void ShowError(string message)
        {
            MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// mdiTabs, the splitter and the tree are added in that order, so the tab strip spans the
        /// top of the area to the right of the tree.
        /// </summary>
        private void InitializeComponent()
        {
            toolbarsManager = new UltraToolbarsManager(null);
            navigatorTree = new UltraTree();
            navigatorSplitter = new Splitter();
            mdiTabs = new TabControl();

            Name = "FormMain";
            Text = "SmartBudget";
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;
            // MdiClient первым в Controls: он занимает место, оставшееся после навигатора и вкладок
            IsMdiContainer = true;

            mdiTabs.Dock = DockStyle.Top;
            mdiTabs.Height = 22;
            mdiTabs.Visible = false;
            mdiTabs.SelectedIndexChanged += mdiTabs_SelectedIndexChanged;

            navigatorSplitter.Dock = DockStyle.Left;

            navigatorTree.Dock = DockStyle.Left;
            navigatorTree.Width = 250;
            navigatorTree.HideSelection = false;
            navigatorTree.NodeMouseDoubleClick += navigatorTree_NodeMouseDoubleClick;

            Controls.Add(mdiTabs);
            Controls.Add(navigatorSplitter);
            Controls.Add(navigatorTree);

            toolbarsManager.DockWithinContainer = this;
            toolbarsManager.ToolClick += toolbarsManager_ToolClick;
        }
    }
}
