/*
 * Shows the documents of one object code in an Infragistics grid and runs the actions started from
 * its toolbar and context menu. Loading is a chain of three asynchronous steps begun in
 * FormDocList_Load: the toolbar, then the document schema, then the list. Each completion handler
 * starts the next step and keeps its BackgroundWorker in m_currentWorker, so closing the form can
 * cancel it. Toolbar buttons run plugins through ArgResolver, which maps argument names such as
 * LINK or GRID onto this form's state, and plugins call the public methods here to copy, delete,
 * move, export or view documents. Those operations run on background workers, report through the
 * status bar manager and then refresh the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Classes;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using Infragistics.Excel;
using Infragistics.Win;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    ///     Список документов
    /// </summary>
    public class FormDocList : BaseMDIChildForm
    {
        #region Fields

        /// <summary>
        /// Worker of the load or operation now running. Most completion handlers set it back to
        /// null, and FormDocList_FormClosing cancels it if it is still busy. Only one reference is
        /// held, so starting a new operation replaces the previous one.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        /// <summary>Код объекта</summary>
        private readonly string m_objectCode;
        /// <summary>
        /// Link the form was opened for. It is passed to the toolbar manager and to DocumentList,
        /// and ArgResolver returns it for the NAVIGATOR argument.
        /// </summary>
        private readonly string m_link;
        /// <summary>
        /// Set once closing begins. ListLoadComplete and DeleteDocumentsComplete check it before
        /// drawing or reloading.
        /// </summary>
        private bool m_hasClosed;
        /// <summary>
        /// Copy mode read from this field by CopyDocumentWorkHandler and by each step of the
        /// draft-copy chain, not from a method argument.
        /// </summary>
        private LinkCopyMode m_prevLinkCopyMode = LinkCopyMode.None;

        /// <summary>Имена колонок с первычными документами</summary>
        private readonly string[] m_primaryLinks = new string[] {};
        /// <summary>
        /// Schema passed to a constructor, or created from m_objectCode in ToolbarLoadComplete when
        /// the form was opened with only an object code.
        /// </summary>
        private IDocumentSchema m_schema;
        /// <summary>Менеджер статус бара</summary>
        private StatusBarManager m_statusManager;
        /// <summary>Менеджер панели инструментов</summary>
        private ToolBarManager m_toolbarManager;

        /// <summary>Список документов</summary>
        private DocumentList m_docList;

        /// <summary>Список линков для последовательного копирования в черновики</summary>
        private List<string> m_linksToCopy;

        /// <summary>
        /// Components built by the designer; InitializeComponent creates them and Dispose releases
        /// the container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager;
        internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private System.Windows.Forms.Panel formTestContainer;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTest_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTest_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTest_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTest_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Grid the list draws into. Its 'checked' column marks selected rows, and the column named
        /// by the schema's CloseCode holds each row's link.
        /// </summary>
        private Infragistics.Win.UltraWinGrid.UltraGrid documentListGrid;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem unloadToolStripMenuItem;

        #endregion Fields

        #region ctor

        /// <summary>
        /// Инициализация формы
        /// </summary>
        /// <param name="objectCode">код объекта</param>
        /// <param name="link">указывает какие документы(линки) будут отображены линк может быть полностью навигатором либо ноды суффиксом или префиксом</param>
        public FormDocList(string objectCode, string link)
        {
            // Controls are created before the fields are set, and the saved window bounds for this
            // object code are loaded last; FormDocList_FormClosing saves them back under the same
            // code.
            InitializeComponent();
            m_objectCode = objectCode;
            m_link = link;
            LoadBounds(objectCode);
        }

        /// <summary>
        /// Инициализация формы
        /// </summary>
        /// <param name="schema">Схема объекта</param>
        /// <param name="link">указывает какие документы(линки) будут отображены линк может быть полностью навигатором либо ноды суффиксом или префиксом</param>
        public FormDocList(IDocumentSchema schema, string link)
        {
            // The schema is kept here, so ToolbarLoadComplete uses it and does not build a new one
            // from the object code.
            InitializeComponent();
            m_schema = schema;
            m_objectCode = schema.ObjectCode;
            m_link = link;
            LoadBounds(schema.ObjectCode);
        }

        /// <summary>
        /// Инициализация формы
        /// </summary>
        /// <param name="schema">Схема объекта</param>
        /// <param name="links">массив линков для первичных документов</param>
        public FormDocList(IDocumentSchema schema, string[] links)
        {
            // Only the first link becomes m_link, and the whole array goes to m_primaryLinks. With
            // more than one link, SchemaLoadComplete restricts the first toolbar and hands the
            // array to PrimaryDocumentList.
            InitializeComponent();
            m_objectCode = schema.ObjectCode;
            m_schema = schema;
            //Задаем первый линк (по идее между ними не должно быть разницы)
            m_link = links[0];
            //Сохраняем полученные линки
            m_primaryLinks = links;
            LoadBounds(m_objectCode);
        }

        #endregion ctor

        #region Обработчики окна

        /// <summary>
        /// Загружаем окно со списком документов
        /// </summary>
        private void FormDocList_Load(object sender, EventArgs e)
        {
            // Применяем локализацию компонента UltraGrid
            GridUtilities.LocalizeUltraGridStrings();

            //Создаем менеджер статусбара
            m_statusManager = new StatusBarManager(statusBar, null);
            
            // Создаем менеджер панели инструментов
            m_toolbarManager = ToolBarManager.PrepareToolBarManager(m_objectCode, false, m_link);
            // Создаем объект загрузки
            var om = ObjectManager.PrepareManager(m_toolbarManager);
            // With no manager the chain stops here, so neither the schema nor the list is loaded
            // and the status bar keeps its designer state.
            if (om == null)
                return;
            // Подписываемся на событие выполнения загрузки
            om.Loaded += ToolbarLoadComplete;
            // Запускаем загрузку
            m_currentWorker = om.LoadAsync();

            // The status text and the progress bar are set after LoadAsync has started;
            // ToolbarLoadComplete hides the progress again.
            statusBar.Panels["status"].Text = "Нет документов";
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Загрузка панели инструментов", true, true);
        }

        /// <summary>
        /// Обработчик события завершения загрузки панели инструментов
        /// </summary>
        private void ToolbarLoadComplete(object managedObject, object data)
        {
            // The toolbar step is finished, so there is nothing left to cancel on close until the
            // next worker starts.
            m_currentWorker = null;
            m_statusManager.ShowProgress = false;
            // Проверяем схему (если открыли форму на чистом линке (заранее не зная схемы), будут были transfer)
            if (m_schema == null)
                m_schema = new DocumentSchema(m_objectCode);
            // Создаем объект загрузки
            var om = ObjectManager.PrepareManager(m_schema as ILoadResult);
            // The schema is passed as ILoadResult. If no manager can be prepared for it, the list
            // is never loaded.
            if (om == null)
                return;
            // Подписываемся на событие выполнения загрузки
            om.Loaded += SchemaLoadComplete;
            // Запускаем загрузку
            m_currentWorker = om.LoadAsync();
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Загрузка схемы документа", true, true);
        }

        /// <summary>
        /// Обработчик события завершения загрузки схемы документа
        /// </summary>
        private void SchemaLoadComplete(object managedObject, object data)
        {
            // Clearing the worker and hiding the progress come before any check, so a failed
            // schema load still leaves the status bar idle.
            m_currentWorker = null;
            m_statusManager.ShowProgress = false;

            if (managedObject == null) //null - не будет, схема загрузится или не загрузится по любому
                return;

            //Если ошибка - показываем ее и ничего не отображаем
            if (CommonUtils.ShowErrMsg(managedObject as ILoadResult, "Ошибка загрузки схемы документа. "))
                return;

            // The object is cast to DocumentSchema here. The later test for PrimaryDocumentSchema
            // decides which kind of list is built.
            var ds = (DocumentSchema)managedObject;
            // Присваиваем заголовок формы
            Text = ds.ObjectName;

            // Создаем панель инструментов
            m_toolbarManager.BuildToolBar(toolbarsManager, ds.ObjectAccess);
            //Если есть привязанные документы - выводим в первом тулбаре только кнопки работы с первичкой
            if (m_primaryLinks != null && m_primaryLinks.Length > 1)
            {
                // With more than one primary link, every tool in the first toolbar is disabled.
                // Then only the tools keyed BUTTON_ plus a name from blockPrimary are enabled
                // again, so BUTTON_REFRESH stays usable while any other button of that toolbar
                // stays greyed out.
                foreach (var tool in toolbarsManager.Toolbars[0].Tools)
                {
                    tool.SharedProps.Enabled = false;
                }
                string[] blockPrimary = new string[]{"GALKA", "UNMARK", "SCAN", "REFRESH", "EDS"};
                foreach (var toolName in blockPrimary)
                {
                    var toolKey = String.Format("BUTTON_{0}", toolName);
                    // IndexOf skips names that this object's toolbar does not define, so the
                    // indexer is used only for keys that exist.
                    if (toolbarsManager.Tools.IndexOf(toolKey) >= 0)
                        toolbarsManager.Tools[toolKey].SharedProps.Enabled = true;
                }
            }

            // Создаем список документов
            m_docList = ds is PrimaryDocumentSchema ? new PrimaryDocumentList((PrimaryDocumentSchema)ds, m_primaryLinks) : new DocumentList(ds, m_link);
            // Создаем объект загрузки
            var om = ObjectManager.PrepareManager(m_docList);
            // A primary schema gets a PrimaryDocumentList built from all primary links; any other
            // schema gets a DocumentList for m_link.
            if (om == null)
                return;
            // Подписываемся на событие выполнения загрузки
            om.Loaded += ListLoadComplete;
            // Запускаем загрузку
            m_currentWorker = om.LoadAsync();
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Загрузка списка документов", true, true);
        }

        /// <summary>
        /// Обработчик события завершения загрузки списка документов
        /// </summary>
        private void ListLoadComplete(object managedObject, object data)
        {
            // The worker is cleared before the close check, so a list that finishes loading after
            // the form closed leaves no worker to cancel.
            m_currentWorker = null;

            // This check comes before any UI work, so nothing is drawn and the progress bar is
            // left as it is.
            if (m_hasClosed) //Если успели закрыть форму - ничего не делаем
                return;
            m_statusManager.ShowProgress = false;

            //Если ошибка - показываем ее и ничего не отображаем
            if (CommonUtils.ShowErrMsg(managedObject as ILoadResult, "Ошибка загрузки списка документов. "))
                return;

            // The status image shows whether the list came from the service.
            CommonUtils.SetStatusImage(statusBar, m_docList.IsFromService);

            // Рисуем список
            m_docList.BeforeRefresh -= DocList_OnBeforeRefresh;
            // Each handler is removed before it is added, so a repeated completion does not
            // subscribe it twice and run it twice per event.
            m_docList.BeforeRefresh += DocList_OnBeforeRefresh;
            m_docList.AfterRefresh -= DocList_OnAfterRefresh;
            m_docList.AfterRefresh += DocList_OnAfterRefresh;

            // The grid is filled first. The grid and list events are then subscribed with the same
            // remove-then-add pattern.
            m_docList.Draw(documentListGrid);
            documentListGrid.DoubleClickRow -= grid_OnDoubleClickRow;
            documentListGrid.DoubleClickRow += grid_OnDoubleClickRow;
            
            m_docList.AfterAddRow -= docList_AfterAddRow;
            m_docList.AfterAddRow += docList_AfterAddRow;

            documentListGrid.AfterRowActivate -= grid_DocumentListGridOnAfterRowActivate;
            documentListGrid.AfterRowActivate += grid_DocumentListGridOnAfterRowActivate;

            // Shows the row count for the list just drawn.
            UpdateDocumentsString();
        }

        /// <summary>
        /// двойной щелчок по строке в гриде
        /// </summary>
        private void grid_OnDoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            // Нет строки, строка заблокирована или грид недоступен
            if (e.Row == null || e.Row.Activation == Activation.Disabled || !documentListGrid.Enabled)
                return;

            // A schema edit method takes precedence over the edit button. It runs as an XML plugin
            // with ArgResolver, and the edit plugin is not called.
            if (!Misc.IsStringEmpty(m_schema.ObjectInitEditMethod))
            {
                //Если у схемы указан метод (обычно огранизация), вызываем его
                CommonUtils.ExecuteXmlPlugins(null, m_schema.ObjectInitEditMethod, ArgResolver);
                // Returning here keeps the edit plugin below from also opening the document.
                return;
            }

            //Если кнопки редактирования нет - вызываем модуль редактирования напрямую, иначе через кнопку
            if (toolbarsManager.Tools.IndexOf("BUTTON_EDIT") < 0)
                Utils.ExecutePlugin("SmartBudget.EditDocument", "", ArgResolver);
            else
                Utils.ExecutePlugin(toolbarsManager, "BUTTON_EDIT", ArgResolver);
        }

        /// <summary>
        /// Runs for each row the list adds, keeping the status count current. It returns true in
        /// every case.
        /// </summary>
        private bool docList_AfterAddRow(IDataCoordinates coord, object value)
        {
            UpdateDocumentsString();
            return true;
        }

        /// <summary>
        /// Before a refresh the progress starts, and AfterAddRow is detached so the count is not
        /// recomputed for every added row.
        /// </summary>
        private void DocList_OnBeforeRefresh(object sender, EventArgs e)
        {
            // Рисуем статуск бар о том что началась перерисовка
            m_statusManager.StartProgress("Обновление списка документов", true, true);
            m_statusManager.ShowProgress = true;
            
            m_docList.AfterAddRow -= docList_AfterAddRow;
        }
        /// <summary>
        /// After a refresh the progress is hidden, the source image and count are updated once, and
        /// AfterAddRow is attached again.
        /// </summary>
        private void DocList_OnAfterRefresh(object sender, EventArgs e)
        {
            // Если все успешно и перерисовали продуем все на место
            m_statusManager.ShowProgress = false; // Перестаем отображать прогресс бар
            // Если по какой то причине список был получен не из сервиса, то пишем об этом в статус бар
            CommonUtils.SetStatusImage(statusBar, m_docList.IsFromService);

            UpdateDocumentsString();

            // Added without a prior removal, so this relies on DocList_OnBeforeRefresh having
            // removed it at the start of the same refresh.
            m_docList.AfterAddRow += docList_AfterAddRow;
        }

        /// <summary>
        /// Закрываем форму со списком документов
        /// </summary>
        private void FormDocList_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only sets the worker's CancellationPending flag. The reference is
            // dropped, and m_hasClosed tells later completions that the form is closing.
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                m_currentWorker.CancelAsync();
                m_currentWorker = null;
            }
            m_hasClosed = true;
            // Bounds are saved under the same object code that the constructor loaded them from.
            SaveBounds(m_objectCode);
        }

        #endregion

        /// <summary> ToolClick, обработка нажатий кнопок ПИ </summary>
        private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The sender must be an UltraToolbarsManager and the tool must have a key. Otherwise
            // the error is logged, a message is shown and no plugin runs.
            if (!(sender is UltraToolbarsManager toolsManager) || Misc.IsStringEmpty(e.Tool.Key))
            {
                ClientLogger.Error("Ошибка вызова модуля, в кнопке не прописан код.");
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The tool is looked up again in the manager by key, so its Tag comes from the
            // manager's shared tool.
            var toolItem = toolsManager.Tools[e.Tool.Key];
            if (toolItem == null)
            {
                ClientLogger.Error($"Ошибка вызова модуля, не найдена кнопка. [{e.Tool.Key}]");
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            // The Tag is the plugin call. Its ToString is the string executed, so an empty Tag
            // ends in the same error message.
            var pluginCallString = toolItem.Tag;
            if (Misc.IsStringEmpty(pluginCallString))
            {
                ClientLogger.Debug("Не вызываем плагин, строка вызова плагина пуста.");
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var pluginString = pluginCallString.ToString();
            // The general settings plugin is swapped for the document-settings one, compared
            // without regard to case.
            if (pluginString.Equals("SmartBudget.Settings", StringComparison.InvariantCultureIgnoreCase))
                pluginString = "SmartBudget.ShowDocumentSettings";

            var pressedToolCode = e.Tool.Key;
            // The tool key is the default tool code. A ToolProps Tag that has its own ToolCode
            // overrides it, and that value reaches plugins as TOOL_CODE.
            if (toolItem.Tag is ToolProps toolProps && !Misc.IsStringEmpty(toolProps.ToolCode))
                pressedToolCode = toolProps.ToolCode;

            // The plugin runs before the count is refreshed below.
            ExecutePlugin(pluginString, pressedToolCode);

            //Тем или иным образом меняет текст строки состояния, так что обновим его независимо от того, какую кнопку в тулбаре нажали
            UpdateDocumentsString();
        }

        /// <summary>Вызывает модуль</summary>
        /// <param name="pluginCallString">Название вызываемого модуля</param>
        /// <param name="pressedToolCode">код тула, на котором было событие</param>
        private void ExecutePlugin(string pluginCallString, string pressedToolCode)
        {
            // ArgResolver is passed along, so the plugin's named arguments resolve to this form's
            // links, grid, list and schema.
            Utils.ExecutePlugin(pluginCallString, pressedToolCode, ArgResolver);
        }

        /// <summary>Обработка аргументов вызова модулей. Аргумент "NAVIGATOR" меняется на линк формы,
        /// Аргумент "CODE" - код текущей схемы, Аргумент "FORM" замен на текущую форму, "
        /// Аргумент "GRID" - на текущую таблицу DocumentListGrid.</summary>
        /// <param name="arg">Тег кнопки из тулбара</param>
        /// <param name="pressedToolCode">код тула, на котором было событие</param>
        /// <param name="args">все аргументы</param>
        private object ArgResolver(string arg, string pressedToolCode, string[] args)
        {
            // Unknown names resolve to null. LINK is the active row's link and LINKS the checked
            // rows joined by commas. ACTIVE_LINKS uses the checked rows and falls back to the
            // active row, so with nothing checked and one row active it returns that row's link.
            switch (arg)
            {
                case "NAVIGATOR":
                    return m_link;
                case "LINK":
                    return GetActiveLink();
                case "LINKS":
                    return GetSelectedLinks();
                case "ACTIVE_LINKS":
                {
                    var links = GetSelectedLinks();
                    if (Misc.IsStringEmpty(links))
                        links = GetActiveLink();
                    return links;
                }
                case "CODE":
                    return m_objectCode;
                case "FORM":
                    return this;
                case "DOC_SCHEMA":
                    // DOC_SCHEMA and DOC_LIST read m_docList, which is set only once the schema
                    // has loaded.
                    return m_docList.Schema;
                case "GRID":
                    return documentListGrid;
                case "DOC_LIST":
                    return m_docList;
                case "TOOL_CODE":
                    return pressedToolCode;
                case "ARGS":
                    return args;
                default:
                    return null;
            }
        }

        /// <summary>Обновляет количество в строке статуса</summary>
        private void UpdateDocumentsString()
        {
            // Called from list events and after toolbar clicks. A disposed grid or zero rows gives
            // 'no documents', written only while the status bar is not disposed.
            if (documentListGrid.IsDisposed || documentListGrid.Rows.Count == 0)
            {
                if (!statusBar.IsDisposed)
                {
                    statusBar.Panels["status"].Text = "Нет документов";
                }
                return;
            }                
            // Otherwise the text shows the grid's row count.
            statusBar.Panels["status"].Text = $"Всего документов: {documentListGrid.Rows.Count}";
        }

        /// <summary>Возвращает линк текущей активной строки</summary>
        private string GetActiveLink()
        {
            // Returns an empty string, not null, when no row is active. Otherwise the list maps
            // the row's ListIndex to its link.
            return documentListGrid.ActiveRow == null ? "" : m_docList.GetRowLink(documentListGrid.ActiveRow.ListIndex);
        }

        /// <summary>Возвращает линки выделенных строк через запятую</summary>
        private string GetSelectedLinks()
        {
            // Scans every grid row and keeps those whose 'checked' cell text is '1' or 'true' in
            // any case.
            var retVal = new StringBuilder("");
            
            foreach (UltraGridRow row in documentListGrid.Rows)
            {
                if (row.Cells["checked"].Text.Equals("1") || row.Cells["checked"].Text.Equals("true", StringComparison.InvariantCultureIgnoreCase ))
                {
                    retVal.Append(m_docList.GetRowLink(row.ListIndex));
                    retVal.Append(",");
                }
            }

            // Each link is followed by a comma and the commas at the ends are trimmed. Checked
            // rows A and C give 'A,C', and no checked rows give an empty string.
            return retVal.ToString().Trim(',');
        }

        /// <summary>
        /// Проверяет, можно ли копировать документ со связью (копирование документа по услуге для ГОС задания)
        /// </summary>
        /// <param name="link"></param>
        /// <returns></returns>
        private bool CopyLinkedAllowed(string link)
        {
            //Проверки, для копирования документов
            if (!m_docList.Schema.ObjectCode.Equals("DOCUMENTS_GOS_NEED", StringComparison.InvariantCultureIgnoreCase))
                return true;

            //Если есть дети - не разрешаем копировать.
            var dl = new DocumentList(m_schema, m_docList.Link);
            // Only DOCUMENTS_GOS_NEED lists are checked; any other object code allows the copy.
            // For that code a new DocumentList for the same link is loaded synchronously and asked
            // whether the document already has a linked class.
            var mngr = ObjectManager.PrepareManager(dl);

            // If no manager can be prepared or Load returns null, the copy is refused without a
            // message.
            if (mngr == null)
                return false;

            if (mngr.Load() == null)
                return false;

            // Without a linked class the copy is allowed. Otherwise the user is warned and false
            // is returned.
            if (!dl.HasLinkClass(link))
                return true;
            
            MessageBox.Show("Данный документ уже имеет последующий документ. Копирование не выполнено.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;

        }

        /// <summary>Копирует документ, заданный линком. В результате работы метода открывается форма
        /// созданного копированием документа.</summary>
        /// <param name="link">Линк копируемого документа</param>
        /// <param name="linkPrevDocument">Режим связи копии с исходным документом</param>
        public void CopyDocumentAsync(string link, LinkCopyMode linkPrevDocument)
        {
            // Progress is shown before the linked-copy check, so a refusal has to hide it again.
            ClientLogger.Debug($"Создаем копию документа [{m_schema.ObjectCode}][{link}].");
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Копирование документа", true, true);
            
            // The mode is stored before the check because CopyDocumentWorkHandler reads it from
            // this field.
            m_prevLinkCopyMode = linkPrevDocument;
            if ((linkPrevDocument == LinkCopyMode.Linked) && (!CopyLinkedAllowed(link)))
            {
                ClientLogger.Debug("Копирование документа не разрешено");
                m_statusManager.ShowProgress = false;
                return;
            }

            // The link is the worker argument. CopyDocumentCompleteHandler opens the copy in its
            // own form.
            m_currentWorker = Utils.StartToWork(CopyDocumentWorkHandler, CopyDocumentCompleteHandler, link);
        }

        private void CopyDocumentWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The copy runs on the worker thread. A null copy yields a failed result object
                // rather than an exception.
                var copiedDoc = m_docList.CopyDocument(e.Argument as string, m_prevLinkCopyMode);
                // The copied document and a success flag equal to copiedDoc != null are wrapped
                // for the completion handler.
                e.Result = ServiceWrapper.GetResultObject(copiedDoc, copiedDoc != null); //если пустая ошибка может быть другая, если не пустая то очев что ок
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка копирования документа. ", ex);
                // An exception becomes a failed result, so the completion handler's ShowErrMsg
                // reports it.
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void CopyDocumentCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            // On cancellation it returns before hiding the progress bar.
            if (e.Cancelled)
                return;
            m_statusManager.ShowProgress = false;
            var sr = e.Result as global::KSCommon.Services.ServerResult;
            if (CommonUtils.ShowErrMsg(sr, "Ошибка копирования документа. "))
                return;
            // Reached only when ShowErrMsg found no error. The result is then read as a
            // ServerQueryResult whose D is the new Document.
            var copiedDoc = (Document)((global::KSCommon.Services.ServerQueryResult)sr).D;

            ClientLogger.Debug($@"Документ созданный копированием [{copiedDoc.Schema.ObjectCode}][{copiedDoc.Link}]");

            // Создаем форму для копии документа
            var frmDocument = new FormDocument(copiedDoc, false);
            // The copy opens in a new FormDocument; this list is not refreshed here.
            frmDocument.Show();            
        }

        /// <summary>
        /// Копирует выделенную строку из черновиков обучения в черновик ПП
        /// </summary>
        /// <param name="links"></param>
        public void CopyBoToPpAsync(string[] links)
        {
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Копирование документа(ов) в черновик ПП", true, true);
            // This worker is not kept in m_currentWorker, so closing the form does not cancel it.
            Utils.StartToWork(CopyBoToPp_DoWork, CopyBoToPp_Complete, links);
        }

        private void CopyBoToPp_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Errors are only logged. The completion handler just hides the progress, so the
                // user sees no result.
                m_docList.CopyBoToPp((string[])e.Argument);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка копирования БО в черновик ПП. ", ex);
            }
        }

        private void CopyBoToPp_Complete(object sender, RunWorkerCompletedEventArgs args)
        {
            m_statusManager.ShowProgress = false;
        }

        /// <summary>
        /// Refreshes only when ObjectManager reports the list cached. This path passes false to
        /// RefreshAsync, while LoadDocumentListFromServer passes true.
        /// </summary>
        public void LoadDocumentListFromCache()
        {
            if (!ObjectManager.IsCached(m_docList))
                return;
            m_docList.RefreshAsync(false);
        }

        public void LoadDocumentListFromServer()
        {
            m_docList.RefreshAsync(true);
        }

        /// <summary>Удаляет документы из списка загруженных документов. Локальные документы удаляются на
        /// клиенте, серверные - с сервера, после чего список обновляется.</summary>
        public void DeleteDocuments(string[] links)
        {
            // Null or empty input throws rather than being ignored.
            if ((links == null) || (links.Length == 0))
            {
                throw new ArgumentNullException(nameof(links), @"Для удаления передан не инициализированный список линков документов");
            }

            string question;
            // Picks the Russian plural from the count: last digit 1 gives the singular form, 2 to
            // 4 the few form, anything else the many form, with 11 to 14 forced to many. So 21
            // gives the singular, 23 the few form and 12 the many form.
            var ending = links.Length % 10;
            if (links.Length == 11 || links.Length == 12 || links.Length == 13 || links.Length == 14)
                ending = 5;
            switch (ending)
            {
                case 1:
                    question = $"Выбран {links.Length} документ для удаления";
                    break;
                case 2:
                case 3:
                case 4:
                    question = $"Выбрано {links.Length} документа для удаления";
                    break;
                default:
                    question = $"Выбрано {links.Length} документов для удаления";
                    break;
            }

            // Any answer other than Yes ends the deletion before anything is blocked or deleted.
            if (MessageBox.Show(
                $"{question}. Продолжить?", 
                "Внимание", 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // Local documents are detected through the schema. The server links are whatever
            // Utils.FilterNegativeLinks returns.
            var hasLocal = CommonUtils.HasLocalDocuments(m_docList.Schema, links);
            var serverLinks = Utils.FilterNegativeLinks(links);
            var hasServer = serverLinks != null && serverLinks.Length > 0;

            // With both kinds present the user chooses in FormDeleteDocumentsDialog. Otherwise the
            // action follows from what is present, and with neither it stays None.
            var deleteAction = DeleteDocumentsAction.None;
            //Спрашиваем пользователя, что удалять
            if (hasLocal && hasServer)
            {
                var form = new FormDeleteDocumentsDialog();
                form.ShowDialog();
                deleteAction = form.DeleteAction;
            }
            else
            {
                if (hasLocal)
                    deleteAction = DeleteDocumentsAction.LocalOnly;
                if (hasServer)
                    deleteAction = DeleteDocumentsAction.ServerOnly;
            }

            // None, from the dialog or from having nothing to delete, ends here before any row is
            // blocked.
            if (deleteAction == DeleteDocumentsAction.None)
                return;

            //Запрещаем редактирование на время удаления
            BlockRowsByLinks(documentListGrid, m_docList.Schema.CloseCode, links);

            // If local deletion doesn't run, only the server links (the local ones filtered out) are
            // sent to the server.
            var serverLinksToDelete = serverLinks;
            // DeleteLocalDocuments can set this to true to ask only for a cache refresh after
            // local deletion.
            var refreshOnly = false;
            // Local deletion replaces serverLinksToDelete with the links it leaves for the server
            // and reports whether a refresh alone is enough.
            if ((deleteAction == DeleteDocumentsAction.LocalOnly) || (deleteAction == DeleteDocumentsAction.All))
            {
                m_docList.DeleteLocalDocuments(links, out serverLinksToDelete, out refreshOnly);
            }

            // With no server links left, or with LocalOnly chosen, the server step is skipped. The
            // list is refreshed from cache only when DeleteLocalDocuments asked for it.
            if ((serverLinksToDelete.Length == 0) || (deleteAction == DeleteDocumentsAction.LocalOnly))
            {
                ClientLogger.Debug("Документы с сервера не удаляем.");
                if (refreshOnly)
                    m_docList.RefreshAsync(false);
                return;
            }

            m_statusManager.ShowProgress = true;
            // Only the remaining server links go to the worker; DeleteDocumentsComplete handles
            // the outcome.
            m_currentWorker = Utils.StartToWork(DeleteDocumentsDoWork, DeleteDocumentsComplete, serverLinksToDelete);
            m_statusManager.StartProgress("Удаляем документ с сервера", true, true);
        }

        private void DeleteDocumentsDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The server call runs on the worker thread, and its result object becomes the
                // completion's Result.
                e.Result = m_docList.DeleteDocumentsFromServer(e.Argument as string[]);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка удаления документов с сервера. ", ex);
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void DeleteDocumentsComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            if (e.Cancelled)
                return;
            m_statusManager.ShowProgress = false;

            var res = e.Result as global::KSCommon.Services.ServerResult;
            var queryResult = res as global::KSCommon.Services.ServerQueryResult;
            // The report is D of a query result when it is a string, otherwise empty. A non-empty
            // report is shown in a modal FormPrint before any error handling.
            var report = queryResult == null ? "" : queryResult.D as string;

            if (!Misc.IsStringEmpty(report))
            {
                ClientLogger.Debug("Выводим отчет о результатах удаления документов с сервера.");
                new FormPrint(report) { Text = @"Отчет" }.ShowDialog();
            }

            //Если плагин вернул ошибку или пустой отчет без ошибки - выводим ошибку
            if ((res != null && !res.S && (!Misc.IsStringEmpty(report) || Misc.IsStringEmpty(res.L))) ||
                CommonUtils.ShowErrMsg(res, "Ошибка удаления. "))
            {
                // The list reloads from cache, not the server, when the result failed and either a
                // report exists or L is empty, or when ShowErrMsg finds an error. Because of ||,
                // ShowErrMsg runs only when the first test fails, so a failure already shown in
                // the report is not repeated as a message.
                LoadDocumentListFromCache();
                return;
            }

            // After a successful delete the server reload is skipped once the form is closing.
            if (m_hasClosed)
                return;

            ClientLogger.Debug("Обновляем список документов с сервера после удаления.");
            LoadDocumentListFromServer();
        }

        /// <summary>Возвращает ряды грида, линки которых передали</summary>
        /// <param name="grid">грид, в котором нужно получить строки</param>
        /// <param name="linkColumn">имя колонки со ссылками</param>
        /// <param name="links">список ссылок</param>
        private static UltraGridRow[] GetRowsByLinks(UltraGridBase grid, string linkColumn, ICollection<string> links)
        {
            // A null grid, an empty column name or null links throw. An empty collection returns
            // an empty array without scanning.
            if (grid == null)
                throw new ArgumentNullException(nameof(grid), @"Передан не инициализированный параметр grid");
            if (Misc.IsStringEmpty(linkColumn))
                throw new ArgumentNullException(nameof(linkColumn), @"Передан не инициализированный параметр linkColumn");
            if (links == null)
                throw new ArgumentNullException(nameof(links), @"Передан не инициализированный параметр links");

            if (links.Count == 0)
                return new UltraGridRow[] { };

            var rows = new List<UltraGridRow>();
            // A working copy of the links is used up as rows match, so each link matches at most
            // one row and the scan stops once all are found. With links A and B and rows A, A, B,
            // the result is the first A row and the B row.
            var linkList = new List<string>();
            linkList.AddRange(links);

            foreach (UltraGridRow row in grid.Rows)
            {
                var rowLink = row.Cells[linkColumn].Value.ToString();
                if (linkList.IndexOf(rowLink) >= 0)
                {
                    rows.Add(row);
                    linkList.Remove(rowLink);
                }
                if (linkList.Count == 0)
                    break;
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Блокирует строки грида, линки которых передали, от редактирования
        /// </summary>
        /// <param name="grid">грид, в котором нужно заблокировать строки</param>
        /// <param name="linkColumn">имя колонки со ссылками</param>
        /// <param name="links">список ссылок</param>
        private static void BlockRowsByLinks(UltraGridBase grid, string linkColumn, ICollection<string> links)
        {
            // Returns without changes when none of the links has a row in the grid.
            var rows = GetRowsByLinks(grid, linkColumn, links);
            if (rows == null || rows.Length == 0)
                return;
            
            UltraGridColumn uncheckCol = null;
            // The 'checked' column is optional. When present, each blocked row is also unchecked
            // so GetSelectedLinks no longer returns it.
            if (grid.DisplayLayout.Bands[0].Columns.IndexOf("checked") >= 0)
                uncheckCol = grid.DisplayLayout.Bands[0].Columns["checked"];

            for (var i = 0; i < rows.Length; i++)
            {
                var row = rows[i];

                // Disabled rows are ignored by grid_OnDoubleClickRow.
                row.Activation = Activation.Disabled;
                if (uncheckCol != null)
                    row.Cells[uncheckCol].Value = false;
                // Update commits the cell change of the row.
                row.Update();
            }
        }

        /// <summary>Вывод в Excel</summary>
        public bool PrintLinesToExcel(string[] links)
        {
            // Returns false with no output when no links are given. It returns true only after the
            // workbook was written and handed to ExcelWrapper.
            if ((links == null) || (links.Length == 0))
                return false;
            try
            {
                // Sheet layout: the object name in bold in row 0, headers with borders and grey
                // fill in row 3, data from row 4, and one sheet column per visible grid column
                // that is not a checkbox.
                var wb = new Workbook();
                var ew = wb.Worksheets.Add(@"Лист");
                var colIndex = 0;
                ew.Rows[0].Cells[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                // Height is in twentieths of a point, so 200 is 10 pt.
                ew.Rows[0].Cells[0].CellFormat.Font.Height = 200;
                ew.Rows[0].Cells[0].Value = m_docList.Schema.ObjectName;
                UltraGridColumn col = null;
                // Выводим названия столбцов
                if (documentListGrid.DisplayLayout.Bands[0].Columns.Count > 0)
                    col = documentListGrid.DisplayLayout.Bands[0].Columns[0].GetRelatedVisibleColumn(VisibleRelation.First);
                // Columns are walked in visible order from the first visible one. Checkbox and
                // hidden columns are skipped without using an output column index.
                while (col != null)
                {
                    if ((col.Style == ColumnStyle.CheckBox) || col.Hidden)
                    {
                        col = col.GetRelatedVisibleColumn(VisibleRelation.Next);
                        continue;
                    }
                    ew.Rows[3].Cells[colIndex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thin;
                    ew.Rows[3].Cells[colIndex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Thin;
                    ew.Rows[3].Cells[colIndex].CellFormat.RightBorderStyle = CellBorderLineStyle.Thin;
                    ew.Rows[3].Cells[colIndex].CellFormat.TopBorderStyle = CellBorderLineStyle.Thin;
                    ew.Rows[3].Cells[colIndex].CellFormat.FillPattern = FillPatternStyle.Solid;
                    ew.Rows[3].Cells[colIndex].CellFormat.FillPatternForegroundColor = Color.LightGray;
                    ew.Rows[3].Cells[colIndex].Value = col.Header.Caption;
                    var maxLength = col.Header.Caption.Length;
                    // Выводим данные
                    var rowIndex = 4;
                    // Each column pass scans all grid rows and writes only those whose CloseCode
                    // cell text is among the links, so rows come out in grid order, not link
                    // order.
                    for (var r = 0; r < documentListGrid.Rows.Count; r++)
                    {
                        var row = documentListGrid.Rows[r];
                        // Проверяем, что это строка нужного нам документа
                        if (Array.IndexOf(links, row.Cells[m_docList.Schema.CloseCode].Text) <= -1)
                            continue;
                        ew.Rows[rowIndex].Cells[colIndex].Value = row.Cells[col].Text;
                        if (!Misc.IsStringEmpty(row.Cells[col].Text) && (row.Cells[col].Text.Length > maxLength))
                            maxLength = row.Cells[col].Text.Length;
                        ew.Rows[rowIndex].Cells[colIndex].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thin;
                        ew.Rows[rowIndex].Cells[colIndex].CellFormat.LeftBorderStyle = CellBorderLineStyle.Thin;
                        ew.Rows[rowIndex].Cells[colIndex].CellFormat.RightBorderStyle = CellBorderLineStyle.Thin;
                        ew.Rows[rowIndex].Cells[colIndex].CellFormat.TopBorderStyle = CellBorderLineStyle.Thin;
                        rowIndex++;
                    }
                    // Width is in 1/256 of a character, based on the longest header or cell text
                    // plus one. A 12-character value gives 13 * 256 = 3328.
                    ew.Columns[colIndex].Width = (maxLength + 1) * 256;
                    col = col.GetRelatedVisibleColumn(VisibleRelation.Next);
                    colIndex++;
                }
                // Tries temp.xls in the temp folder first. While the name exists it tries temp
                // plus the clock ticks modulo one million, for example temp123456.xls.
                var tempPath = Path.GetTempPath().TrimEnd('\\');
                var fileName = $@"{tempPath}\temp.xls";
                while (File.Exists(fileName))
                    fileName = $@"{tempPath}\temp{DateTime.Now.Ticks % 1000000}.xls";
                BIFF8Writer.WriteWorkbookToFile(wb, fileName);
                ExcelWrapper.OpenFile(fileName);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(@"Ошибка при выводе {0} в Excel. ", ex);
                // Any failure is logged, the user is told, and false is returned.
                MessageBox.Show(string.Format("Не удалость вывести {0} в Excel. ", Text), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works only for primary-document lists. It unchecks the document's row, reads its path
        /// and filename cells, and either shows a local file directly or downloads a remote one
        /// first.
        /// </summary>
        public void ShowPrimaryDocument(string link)
        {
            // Если это не первичка - не работаем
            if (!(m_docList.Schema is PrimaryDocumentSchema))
                return;

            // Получаем сроку нужного документа
            var rows = GetRowsByLinks(documentListGrid, m_docList.Schema.CloseCode, new[] { link });
            if ((rows == null) || (rows.Length == 0))
            {
                ClientLogger.Error("Не возможно отобразить первичный документ, найденных рядов == 0.");
                return;
            }
            // Удаляем выделения у найденных строк
            foreach (var row in rows)
                m_docList.SetCheck(row.ListIndex, false);
            // Index 0 holds the path and index 1 the filename. A missing column is only logged and
            // leaves its entry null.
            var paths = new string[2]; // Массив для двух параметров (путь к упакованному архиву и имя файла)
            // Получаем имя файла и путь из строки
            if (rows[0].Cells.IndexOf("filename") >= 0)
                paths[1] = rows[0].Cells["filename"].Text;
            else
                ClientLogger.Error("Отсутствует колонка filename в списке первичных документов.");
            if (rows[0].Cells.IndexOf("path") >= 0)
                paths[0] = rows[0].Cells["path"].Text;
            else
                ClientLogger.Error("Отсутствует колонка path в списке первичных документов.");
            // Если она локальная - отображаем
            if (link.StartsWith("-"))
            {
                // A link starting with '-' is treated as local and shown from its filename cell
                // without contacting the server.
                ShowPrimary(paths[1]);
                return;
            }
            // Если удаленная нужно загрузить
            if (Misc.IsStringEmpty(paths[0]))
            {
                ClientLogger.Error("Не указан путь для первичного документа.");
                MessageBox.Show("Ошибка просмотра первичного документа.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            m_statusManager.ShowProgress = true;
            // Both entries go to the worker for DocumentList.LoadPrimaryDocument. The completion
            // handler shows the string returned in the result's D.
            m_currentWorker = Utils.StartToWork(BwGetPrimaryDocument_DoWork, BwGetPrimaryDocument_RunWorkerCompleted, paths);
            m_statusManager.StartProgress("Получение первичного документа", true, true);
        }

        private static void BwGetPrimaryDocument_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A non-array argument leaves Result null.
                if (e.Argument is string[] paths)
                    e.Result = DocumentList.LoadPrimaryDocument(paths);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения первичного документа. ", ex);
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void BwGetPrimaryDocument_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            if (e.Cancelled)
                return;
            m_statusManager.ShowProgress = false;
            var res = e.Result as global::KSCommon.Services.ServerResult;
            if (CommonUtils.ShowErrMsg(res, "Не удалось загрузить указанный файл с сервера. "))
                return;
            // Reached only when ShowErrMsg found no error. D is read as the path to show, and a
            // non-string D becomes null.
            ShowPrimary(((global::KSCommon.Services.ServerQueryResult)res).D as string);
        }

        private static void ShowPrimary(string primpath)
        {
            // An empty path, or a page that could not be prepared, ends in the same error message.
            var currPagePath = Misc.IsStringEmpty(primpath) ? "" : PreparePrimaryPage(primpath);
            if (Misc.IsStringEmpty(currPagePath))
            {
                MessageBox.Show("Ошибка просмотра первичного документа.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            ShowDocument(currPagePath);
        }

        /// <summary>Подготавливает страницу для загрузки первичного документа. Страница получается загрузкой
        /// html-шаблона из локального каталога. Шаблон имеет специальные метки которые заменяются на необходимые
        /// значения.</summary>
        /// <param name="primaryPath">путь к первичному документу без имени файла</param>
        /// <returns>путь к сформированному файлу с подготовленной страницей для загрузки первичного документа. Если
        /// файл не сформирован, то возвращается пустая строка</returns>
        private static string PreparePrimaryPage(string primaryPath)
        {
            FileStream fs = null;
            StreamReader sr = null;

            try
            {
                var templatePath = $@"{Application.StartupPath}\primary.html";
                sr = new StreamReader(templatePath);
                var sHtmlPage = sr.ReadToEnd();
                sHtmlPage = sHtmlPage.Replace("%%IMAGE_PATH%%", "file:///" + primaryPath);
                // Для перехода на 8.0.0.1 заменяем формат строки сервиса на без имени файла
                var servParts = SmartClientSettings.AppServer.Split('/');
                servParts[servParts.Length - 1] = "";
                sHtmlPage = sHtmlPage.Replace("%%SERVER_URL%%", string.Join("/", servParts));
                servParts = null;

                // Writes to a name from Utils.GetUniqueFileName based on the template path,
                // encoded with Encoding.Default.
                var fileName = Utils.GetUniqueFileName(templatePath);

                fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);

                var bytes = Encoding.Default.GetBytes(sHtmlPage);
                fs.Write(bytes, 0, bytes.Length);

                // The streams are closed in finally after the return value has been set.
                return fileName;

            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка подготовки страницы первичного документа. ", e);
            }
            finally
            {
                // Закрываем поток чтения
                sr?.Close();

                // Закрываем поток записи
                fs?.Close();
            }

            // Any failure is logged and returns an empty string, which ShowPrimary turns into the
            // error message.
            return "";
        }

        private static void ShowDocument(string fileName)
        {
            ClientLogger.Debug($@"Открываем первичный документ. {fileName}");
            Utils.ShowDocument("Ошибка просмотра первичного документа.", fileName);
        }

        /// <summary>Копирует документ в черновик</summary>
        /// <param name="links"></param>
        public void CopyToDraftAsync(string[] links, LinkCopyMode linkPrevDocument)
        {
            // Null links throw, while an empty array is only logged.
            if (links == null)
                throw new ArgumentNullException(nameof(links), @"Не инициализированы линки документов для копирования");
            if (links.Length == 0)
            {
                ClientLogger.Debug("Ничего не копируем в черновики. Число переданных линков == 0");
                return;
            }

            // In Linked mode every link is checked before anything is copied, and the first
            // refusal stops the whole batch.
            if (linkPrevDocument == LinkCopyMode.Linked)
            {
                for (var i = 0; i < links.Length; i++)
                {
                    if (!CopyLinkedAllowed(links[i]))
                        return;
                }
            }
            
            m_prevLinkCopyMode = linkPrevDocument;
            // The queue is a copy of the array that CopyToDraftCompleted consumes from the front.
            m_linksToCopy = new List<string>(links);

            // Calling the completion handler directly starts the chain by copying the first queued
            // link. Each document's Copied event then calls back for the next one.
            CopyToDraftCompleted(null, OperationResult.SaveFailed);
            // Progress is turned on here and off by the handler once the queue is empty.
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Копируем в черновики", true, true);
        }

        /// <summary>Обрабатывает завершение копирования документа в черновики. Если не все документы
        /// копированы, копирует следующий документ.</summary>
        /// <param name="sender">копируемый документ</param>
        /// <param name="result">результат копирования</param>
        private void CopyToDraftCompleted(object sender, OperationResult result)
        {
            // Only a copied document's results other than Success are logged, so the first manual
            // call in CopyToDraftAsync, which passes no document, writes nothing to the log.
            if (result != OperationResult.Success)
            {
                if (result == OperationResult.Canceled)
                    ClientLogger.Debug("Документ в черновики скопирован не был. Отменено пользователем");
                else if (sender is Document document)
                    ClientLogger.Error($"Ошибка копирования документа [{document.Schema.ObjectCode}, {document.Link}]");
            }

            // An empty or missing queue means the batch is done.
            if ((m_linksToCopy == null) || (m_linksToCopy.Count == 0))
            {
                m_statusManager.ShowProgress = false;
                // The link mode is kept for the whole batch and reset once it is done.
                m_prevLinkCopyMode = LinkCopyMode.None;
                return;
            }

            // The row of the next link is unchecked before copying, so it no longer counts as
            // selected.
            var row = GetRowsByLinks(documentListGrid, m_docList.Schema.CloseCode, new List<string>(new[] { m_linksToCopy[0] }));
            if ((row != null) && (row.Length > 0))
                m_docList.SetCheck(row[0].ListIndex, false);
            var docToCopy = new Document(m_docList.Schema, m_linksToCopy[0], m_docList);
            // The link leaves the queue before the copy starts, so when Copied calls back the
            // queue holds only the remaining links.
            m_linksToCopy.RemoveAt(0);
            // Documents are copied one at a time: the next copy starts only from this document's
            // Copied event.
            docToCopy.Copied += CopyToDraftCompleted;
            docToCopy.CopyToDraftAsync(m_prevLinkCopyMode);
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu opens only when the checked rows, or else the active row, include at least
            // one local document. With no selection it is cancelled.
            var str = GetSelectedLinks();
            if (Misc.IsStringEmpty(str))
                str = GetActiveLink();
            if (Misc.IsStringEmpty(str))
                e.Cancel = true;
            else
            {
                var links = str.Split(',');
                var hasLocal = CommonUtils.HasLocalDocuments(m_docList.Schema, links);
                if (!hasLocal)
                    e.Cancel = true;
            }
        }

        private void unloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same selection rule as contextMenuStrip_Opening: checked rows, or else the active
            // row, with at least one local document.
            var str = GetSelectedLinks();
            if (Misc.IsStringEmpty(str))
                str = GetActiveLink();
            if (Misc.IsStringEmpty(str))
                return;
            var links = str.Split(',');

            if (!CommonUtils.HasLocalDocuments(m_docList.Schema, links))
                return;

            var docFilenameList = new List<string>();

            // Only documents that report IsCached add a path from Mapper.GetObjectPath; the rest
            // are skipped.
            for (var i = 0; i < links.Length; i++)
            {
                var doc = new Document(m_docList.Schema, links[i], null);
                if (doc.IsCached)
                    docFilenameList.Add(Mapper.GetObjectPath(doc));
            }
            // The collected paths go to FormSelectTemporary.UnloadFiles; the form is not shown
            // from this method.
            var form = new FormSelectTemporary(false, false);
            form.UnloadFiles(docFilenameList.ToArray());
        }

        private void FormDocList_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// Начинает асинхронную операцию перемещения документов
        /// </summary>
        /// <param name="argument">Тип операции: "DOWN", "UP", "UP_TOP: </param>
        /// <param name="link">линк за которым смещаем</param>
        public void MoveDS(string argument, string link)
        {
            // Direction and link travel as a two-element array that the worker splits back into
            // the MoveDS arguments.
            m_currentWorker = Utils.StartToWork(MoveDSWorkHandler, MoveDSCompleteHandler, new[]{argument, link});

            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Сдвиг документа", true, true);
        }

        private void MoveDSWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                var args = (string[])e.Argument;
                // The list's MoveDS runs on the worker thread, and an exception becomes a failed
                // result.
                e.Result = m_docList.MoveDS(args[0], args[1]);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сдвига документа. ", ex);
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }
        private void MoveDSCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            if (e.Cancelled)
                return;
            m_statusManager.ShowProgress = false;

            var sr = e.Result as global::KSCommon.Services.ServerResult;
            if (CommonUtils.ShowErrMsg(sr, "Ошибка сдвига документа. "))
                return;

            // On success the list is reloaded from the server.
            m_docList.RefreshAsync(true);
        }

        /// <summary>
        /// Сохранение списка документов в кэше.
        /// </summary>
        /// <returns></returns>
        public bool SaveDocumentListToCache()
        {
            // Returns whatever the list's own cache save reports.
            return m_docList.SaveDocumentListToCache();
        }
        private void grid_DocumentListGridOnAfterRowActivate(object sender, EventArgs e)
        {
            // Returns early unless a row with a 'levels' cell is active, a toolbar exists and the
            // schema is known. Tool states change only for primary-document schemas.
            if ((documentListGrid.ActiveRow == null) || (documentListGrid.ActiveRow.Cells.IndexOf("levels") < 0) ||
                (toolbarsManager.Toolbars.Count == 0) || m_schema == null)
                return; // Проверяем, что форма отображена (условия для открытых документов и списка, который не был отображен, но был создан)
            // Не разрешаем удалять иерархию
            if (!(m_schema is PrimaryDocumentSchema))
                return;
            int level;
            // An unparsable level counts as 0. At level 0 every first-toolbar tool with ToolProps
            // is enabled. At deeper levels only tools whose AccessMask is 0 stay enabled, so at
            // level 2 a tool with mask 4 is disabled. This also overrides the states
            // SchemaLoadComplete set for tools that carry ToolProps.
            if (!int.TryParse(documentListGrid.ActiveRow.Cells["levels"].Text, out level))
                level = 0;
            var res = level == 0;
            
            foreach (var tool in toolbarsManager.Toolbars[0].Tools)
            {
                if (tool.Tag is ToolProps accessData)
                    tool.SharedProps.Enabled = res || accessData.AccessMask == 0;
            }
        }

        private void documentListGrid_BeforeColumnChooserDisplayed(object sender, BeforeColumnChooserDisplayedEventArgs e)
        {
            // Не выводим меню выбора колонок, пользователи ломают интерфейс
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: status panels keyed image, status, progress and period, one locked main
        /// toolbar, and the grid with its context menu. It also wires the form's Load, KeyPress and
        /// FormClosing handlers and the ToolClick, column-chooser and menu events.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocList));
            this.ultraToolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.formTestContainer = new System.Windows.Forms.Panel();
            this.documentListGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.unloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._FormTest_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormTest_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormTest_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormTest_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            this.formTestContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.documentListGrid)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraToolTipManager
            // 
            this.ultraToolTipManager.AutoPopDelay = 15000;
            this.ultraToolTipManager.ContainingControl = this;
            this.ultraToolTipManager.ToolTipImage = Infragistics.Win.ToolTipImage.Info;
            this.ultraToolTipManager.ToolTipTitle = "Информация";
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 328);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = "image";
            ultraStatusPanel1.Width = 20;
            ultraStatusPanel2.Key = "status";
            ultraStatusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel3.Key = "progress";
            ultraStatusPanel3.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel3.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            ultraStatusPanel3.Width = 300;
            ultraStatusPanel4.Key = "period";
            ultraStatusPanel4.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel4.ToolTipText = "Расчетный период";
            ultraStatusPanel4.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3,
            ultraStatusPanel4});
            this.statusBar.Size = new System.Drawing.Size(900, 23);
            this.statusBar.TabIndex = 1;
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BaseMDIChildForm);
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowQuickCustomizeButton = false;
            this.toolbarsManager.ShowShortcutsInToolTips = true;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.Text = "mainToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.toolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // formTestContainer
            // 
            this.formTestContainer.Controls.Add(this.documentListGrid);
            this.formTestContainer.Cursor = System.Windows.Forms.Cursors.Default;
            this.formTestContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formTestContainer.Location = new System.Drawing.Point(0, 20);
            this.formTestContainer.Name = "formTestContainer";
            this.formTestContainer.Size = new System.Drawing.Size(900, 308);
            this.formTestContainer.TabIndex = 2;
            // 
            // documentListGrid
            // 
            this.documentListGrid.ContextMenuStrip = this.contextMenuStrip;
            appearance1.BackColor = System.Drawing.Color.White;
            this.documentListGrid.DisplayLayout.Appearance = appearance1;
            this.documentListGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.documentListGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.documentListGrid.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.documentListGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.documentListGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.True;
            this.documentListGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.documentListGrid.DisplayLayout.Override.AllowRowSummaries = Infragistics.Win.UltraWinGrid.AllowRowSummaries.True;
            this.documentListGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            appearance2.BackColor = System.Drawing.Color.Transparent;
            this.documentListGrid.DisplayLayout.Override.CardAreaAppearance = appearance2;
            appearance3.TextHAlignAsString = "Right";
            this.documentListGrid.DisplayLayout.Override.CellAppearance = appearance3;
            appearance4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance4.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance4.FontData.BoldAsString = "True";
            appearance4.FontData.Name = "Arial";
            appearance4.FontData.SizeInPoints = 10F;
            appearance4.ForeColor = System.Drawing.Color.White;
            appearance4.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            this.documentListGrid.DisplayLayout.Override.HeaderAppearance = appearance4;
            appearance5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.documentListGrid.DisplayLayout.Override.RowAppearance = appearance5;
            appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance6.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(111)))), ((int)(((byte)(145)))));
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.documentListGrid.DisplayLayout.Override.RowSelectorAppearance = appearance6;
            appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(230)))), ((int)(((byte)(148)))));
            appearance7.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(149)))), ((int)(((byte)(21)))));
            appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance7.ForeColor = System.Drawing.Color.Black;
            this.documentListGrid.DisplayLayout.Override.SelectedRowAppearance = appearance7;
            this.documentListGrid.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.ExtendedAutoDrag;
            this.documentListGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.documentListGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.documentListGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.documentListGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentListGrid.Location = new System.Drawing.Point(0, 0);
            this.documentListGrid.Name = "documentListGrid";
            this.documentListGrid.Size = new System.Drawing.Size(900, 308);
            this.documentListGrid.TabIndex = 1;
            this.documentListGrid.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
            this.documentListGrid.BeforeColumnChooserDisplayed += new Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventHandler(this.documentListGrid_BeforeColumnChooserDisplayed);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.unloadToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(199, 26);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // unloadToolStripMenuItem
            // 
            this.unloadToolStripMenuItem.Name = "unloadToolStripMenuItem";
            this.unloadToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.unloadToolStripMenuItem.Text = "Выгрузить локальные";
            this.unloadToolStripMenuItem.Click += new System.EventHandler(this.unloadToolStripMenuItem_Click);
            // 
            // _FormTest_Toolbars_Dock_Area_Left
            // 
            this._FormTest_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTest_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormTest_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormTest_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormTest_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 20);
            this._FormTest_Toolbars_Dock_Area_Left.Name = "_FormTest_Toolbars_Dock_Area_Left";
            this._FormTest_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 308);
            this._FormTest_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormTest_Toolbars_Dock_Area_Right
            // 
            this._FormTest_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTest_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormTest_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormTest_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormTest_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(900, 20);
            this._FormTest_Toolbars_Dock_Area_Right.Name = "_FormTest_Toolbars_Dock_Area_Right";
            this._FormTest_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 308);
            this._FormTest_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormTest_Toolbars_Dock_Area_Top
            // 
            this._FormTest_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTest_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormTest_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormTest_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormTest_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormTest_Toolbars_Dock_Area_Top.Name = "_FormTest_Toolbars_Dock_Area_Top";
            this._FormTest_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(900, 20);
            this._FormTest_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormTest_Toolbars_Dock_Area_Bottom
            // 
            this._FormTest_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTest_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormTest_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormTest_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormTest_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 328);
            this._FormTest_Toolbars_Dock_Area_Bottom.Name = "_FormTest_Toolbars_Dock_Area_Bottom";
            this._FormTest_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(900, 0);
            this._FormTest_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // FormDocList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 351);
            this.Controls.Add(this.formTestContainer);
            this.Controls.Add(this._FormTest_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormTest_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormTest_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormTest_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormDocList";
            this.ShowInTaskbar = false;
            this.Text = "Список документов";
            this.Load += new System.EventHandler(this.FormDocList_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormDocList_KeyPress);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocList_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            this.formTestContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.documentListGrid)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
