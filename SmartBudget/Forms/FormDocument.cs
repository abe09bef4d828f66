/*
 * Shows one document in a child window. The constructor sets the caption and, for non-modal
 * windows, restores bounds saved under a key per object code; closing saves them under the same
 * key. Load builds the toolbar from the object code and access level, loads the values and draws
 * the view into documentContainer. A toolbar click runs the plugin stored in the tool's Tag,
 * answering its argument requests through ArgResolver, and a DataTable the plugin returns replaces
 * the active grid's table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Форма документа: представление документа (поля и гриды из его схемы) и панель инструментов документа (GTB),
    /// кнопки которой вызывают плагины с аргументами формы. Дочернее окно главной формы, если не модальная
    /// </summary>
    public class FormDocument : BaseMDIChildForm
    {
        private readonly Document m_document;
        /// <summary>
        /// Also passed to the base form; a modal window never restores or saves its bounds.
        /// </summary>
        private readonly bool m_modal;

        private System.ComponentModel.IContainer components;
        private UltraToolbarsManager toolbarsManager;
        private UltraToolbarsDockArea _FormDocument_Toolbars_Dock_Area_Top;
        private Panel documentContainer;

        /// <summary>Документ link схемы schema из списка docList</summary>
        public FormDocument(IDocumentSchema schema, string link, IDocumentList docList)
            : this(new Document(schema, link, docList), false)
        {
        }

        public FormDocument(Document document, bool modal)
            : base(modal)
        {
            InitializeComponent();
            m_document = document;
            m_modal = modal;
            // Set before the values are loaded; Load sets it again afterwards.
            UpdateText();
            if (!modal)
            {
                LoadBounds(BoundsKey);
            }
        }

        private string BoundsKey
        {
            // For example, object code PLAN gives PLAN_FORM, so all windows of one schema share
            // one saved position.
            get { return m_document.Schema.ObjectCode + "_FORM"; }
        }

        /// <summary>Заголовок: название объекта и линк документа</summary>
        protected void UpdateText()
        {
            // For example, a document "Plan" with link 15 reads "Plan [15]"; a new document shows
            // "новый" instead of the link.
            Text = String.Format("{0} [{1}]", m_document.Schema.ObjectName, m_document.IsNewDocument ? "новый" : m_document.Link);
        }

        /// <summary>
        /// Панель инструментов документа и его значения (новый - пустые), затем его представление
        /// </summary>
        private void FormDocument_Load(object sender, EventArgs e)
        {
            Cursor cursor = Cursor.Current;
            // The finally block restores the previous cursor even if building the toolbar, loading
            // or drawing throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ToolBarManager toolbarManager = ToolBarManager.PrepareToolBarManager(m_document.Schema.ObjectCode, true, m_document.Link);
                ObjectManager manager = ObjectManager.PrepareManager(toolbarManager);
                // The toolbar is built only if the manager is prepared and its Load returns
                // something; otherwise the document still opens, just without tools.
                if (manager != null && manager.Load() != null)
                {
                    var schema = m_document.Schema as DocumentSchema;
                    // A schema that is not a DocumentSchema is given access level 0.
                    toolbarManager.BuildToolBar(toolbarsManager, schema == null ? 0 : schema.ObjectAccess);
                }
                if (!m_document.LoadValues())
                {
                    CommonUtils.ShowErrMsg(m_document, "Ошибка загрузки документа. ");
                    // Close is queued rather than called inside the Load handler; the caption
                    // update below is skipped.
                    BeginInvoke(new MethodInvoker(Close));
                    return;
                }
                m_document.Draw(documentContainer);
            }
            finally
            {
                Cursor.Current = cursor;
            }
            UpdateText();
        }

        private void FormDocument_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_modal)
            {
                SaveBounds(BoundsKey);
            }
        }

        /// <summary>
        /// Кнопка панели вызывает свой плагин (строка вызова - в Tag); код команды - как нажатая кнопка. Таблица, которую
        /// вернул плагин, заменяет строки таблицы активного грида
        /// </summary>
        private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            ToolBase tool = toolbarsManager.Tools[e.Tool.Key];
            // A missing tool or an empty Tag is only logged, and no plugin runs.
            if (tool == null || Misc.IsStringEmpty(tool.Tag))
            {
                ClientLogger.Error(String.Format("Ошибка вызова модуля, у кнопки нет плагина. [{0}]", e.Tool.Key));
                return;
            }
            // The command code comes from the ToolProps in Tag when it is non-empty; otherwise the
            // tool key is used.
            var props = tool.Tag as ToolProps;
            // Pending grid edits are committed so the plugin sees current values.
            m_document.View.EndEdit();
            object result = Utils.ExecutePlugin(tool.Tag.ToString(), props != null && !Misc.IsStringEmpty(props.ToolCode) ? props.ToolCode : e.Tool.Key, ArgResolver);
            // таблица, которую вернул плагин (InitRaspExtendEdit, RaspExtendEdit), - в таблицу активного грида
            IDataCoordinates grid = m_document.View.GetActiveGridCoord();
            // Replaces only if a DataTable came back, a grid is active and the result is not the
            // table GetTable(alias, false) returns; a plugin that changed that table in place and
            // returned it leaves it as it is.
            if (result is DataTable && grid != null && result != m_document.GetTable(grid.Alias, false))
            {
                m_document.SmartReplace(grid.Alias, (DataTable)result);
            }
            // Runs after every plugin, including ones that return nothing.
            UpdateText();
        }

        /// <summary>
        /// Аргументы плагинов формы: DOCUMENT - документ, FORM - форма, ARGS (и TEST_ARG) - аргументы вызова, KEY - код
        /// команды, CUR_COORD - координаты активного элемента, ACTIVE_GRID_COORD - активного грида, CUR_CONTROL - активный
        /// элемент, VIEW_TABLE / SRC_TABLE - таблица активного грида (значения документа / загруженные),
        /// NASTR_SINGLE_ORDER - настройка пользователя
        /// </summary>
        protected virtual object ArgResolver(string arg, string pressedToolCode, string[] args)
        {
            // Any unrecognised name resolves to null.
            switch (arg)
            {
                case "DOCUMENT":
                    return m_document;
                case "FORM":
                    return this;
                case "ARGS":
                case "TEST_ARG":
                    return args;
                case "KEY":
                    return pressedToolCode;
                case "CUR_COORD":
                    return m_document.GetActiveCoord();
                case "ACTIVE_GRID_COORD":
                    return m_document.View.GetActiveGridCoord();
                case "CUR_CONTROL":
                    return m_document.View.ActiveControl;
                case "VIEW_TABLE":
                case "SRC_TABLE":
                    IDataCoordinates coord = m_document.View.GetActiveGridCoord();
                    // SRC_TABLE passes true and VIEW_TABLE passes false to GetTable; with no
                    // active grid both give null.
                    return coord == null ? null : m_document.GetTable(coord.Alias, arg == "SRC_TABLE");
                case "NASTR_SINGLE_ORDER":
                    return GetSetting(arg);
                default:
                    return null;
            }
        }

        /// <summary>Значение настройки пользователя (GANN: свойство CASE_VALUE объекта code); "0" - настройки нет</summary>
        private static string GetSetting(string code)
        {
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            ServerQueryResult result = sgr.S ? sgr.Service.GetAutoNumNastr(SmartClientSettings.ConnectionString, code, "CASE_VALUE") : null;
            // Gives "0" when the service can't be obtained, the query fails or the value is empty;
            // otherwise gives the value as a string.
            return result != null && result.S && !Misc.IsStringEmpty(result.D) ? result.D.ToString() : "0";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var toolbar = new UltraToolbar("mainToolbar");
            toolbarsManager = new UltraToolbarsManager(components);
            documentContainer = new Panel();
            _FormDocument_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)toolbarsManager).BeginInit();
            SuspendLayout();
            toolbarsManager.DockWithinContainer = this;
            toolbarsManager.DockWithinContainerBaseType = typeof(BaseMDIChildForm);
            toolbarsManager.LockToolbars = true;
            toolbarsManager.ShowQuickCustomizeButton = false;
            toolbarsManager.Style = ToolbarStyle.Office2007;
            toolbar.DockedColumn = 0;
            toolbar.DockedRow = 0;
            toolbar.Text = "mainToolbar";
            toolbarsManager.Toolbars.AddRange(new[] { toolbar });
            toolbarsManager.ToolClick += toolbarsManager_ToolClick;
            documentContainer.Dock = DockStyle.Fill;
            documentContainer.Name = "documentContainer";
            _FormDocument_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            _FormDocument_Toolbars_Dock_Area_Top.Name = "_FormDocument_Toolbars_Dock_Area_Top";
            _FormDocument_Toolbars_Dock_Area_Top.ToolbarsManager = toolbarsManager;
            ClientSize = new System.Drawing.Size(640, 480);
            Controls.Add(documentContainer);
            Controls.Add(_FormDocument_Toolbars_Dock_Area_Top);
            KeyPreview = true;
            Name = "FormDocument";
            ShowInTaskbar = false;
            Load += FormDocument_Load;
            FormClosing += FormDocument_FormClosing;
            ((System.ComponentModel.ISupportInitialize)toolbarsManager).EndInit();
            ResumeLayout(false);
        }
    }
}
