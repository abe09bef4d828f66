/*
 * Runs a two-stage electronic import of one file into a document list, then shows the HTML
 * protocol the server returns. On load, a background worker parses the file into an SQL script and
 * sends it to the server, which returns a DataSet of candidate documents for the grid. Every row
 * starts checked, and the user may change the marks. OK appends a temp table of the checked links
 * to the same script held in m_script and starts a second worker that saves them. The protocol
 * then appears in the browser tab, where the toolbar can save, convert, print or close. Closing
 * cancels any running worker, refreshes the document list if the save succeeded and the setting
 * asks for it, and stores the window bounds.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms.Properties;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Settings;
using KSCommon.Services;
using Allabex.CellConvert;
using DateTime=System.DateTime;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Форма отображения окна с информацией о ходе электронного приема документов и
    /// кнопкой отмены
    /// </summary>
    public class FormEDE : BaseMDIChildForm
    {
        #region Константы

        /// <summary>
        /// Имя поля в грида FormEDE.ultraGrid, содержащего ссылку на документ
        /// </summary>
        private const string LINK_FIELD = "link";

        /// <summary>
        /// Имя поля в грида FormEDE.ultraGrid, содержащее состояние флажка "Проводить этот документ"
        /// </summary>
        private const string CHECKED_FIELD = "checked";
        #endregion // Константы


        #region Свойства
        /// <summary>
        /// Успешен ли прием документов?
        /// </summary>
        public bool Success { get; private set; }
        #endregion // Свойства


        #region Поля

        /// <summary>
        /// Полное имя импортируемого файла
        /// </summary>
        private readonly string m_fileName;

        /// <summary>
        // BackgroundWorker который выполняет текущую задачу
        /// </summary>
        private BackgroundWorker m_currentWorker;

        /// <summary>
        /// часть с создания и заполнением временной таблицы
        /// состоящей из одного поля типа varchar и названия файла и схемы таблицы документа (DDL)
        /// В нее будет приклеиваться скрипт для сохранения или первоначального получения списка документов
        /// </summary>
        private string m_script;

        /// <summary>
        /// Статус бар для информации о текущей активности
        /// </summary>
        private readonly StatusBarManager m_statusmanager;

        /// <summary>
        /// Список документов, по которому происходит прием,
        /// по сути он и передается в файле проводки
        /// </summary>
        private readonly DocumentList m_docList;

        /// <summary>
        /// true - документы успешно сохранены и стоит флаг, что 
        /// необходимо перечитать транспорт
        /// </summary>
        private bool m_hasSaved;

        /// <summary>
        /// html-протокол сохранения документов
        /// </summary>
        private string m_protocol = "";
        #endregion // Поля


        #region Компоненты формы
        private System.ComponentModel.IContainer components;
        internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid;
        private System.Windows.Forms.WebBrowser webBrowser;
        private Infragistics.Win.Misc.UltraButton ubInvertSelection;
        private Infragistics.Win.Misc.UltraButton ubUncheckAll;
        private Infragistics.Win.Misc.UltraButton ubCheckAll;
        private Infragistics.Win.Misc.UltraButton ubOK;
        private Infragistics.Win.Misc.UltraButton ubClose;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormEDE_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormEDE_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormEDE_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormEDE_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.SaveFileDialog saveDialog;
        #endregion // Компоненты формы


        #region Конструкторы
        /// <summary>
        /// Конструктор для создания формы
        /// </summary>
        /// <param name="fileName">Имя файла для электронного приема</param>
        /// <param name="docList">Список докментов, по которому происходит прием</param>
        /// <param name="isDialogForm">Признак диалоговой формы</param>
        public FormEDE(string fileName, DocumentList docList, bool isDialogForm) : base(isDialogForm)
        {
            // Runs first so that statusBar exists before the StatusBarManager is built from it
            // below.
            InitializeComponent();

            // The list is checked before the file name, so with both missing the docList exception
            // is the one thrown.
            if (docList == null)
            {
                throw new ArgumentNullException("docList", "Не инициализирован параметр списка документов");
            }
            m_docList = docList;

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName", "Не задано имя файля для электронного приема");
            }
            // Logs the import request with the object code of the list's schema.
            ClientLogger.Debug(string.Format("Прием файла: {0}, код документа: {1}", fileName, m_docList.Schema.ObjectCode));

            m_fileName = fileName;

            // The status manager drives the "progress" panel of statusBar for both background
            // stages.
            m_statusmanager = new StatusBarManager(statusBar, null);

            // загрузим размеры и позицию формы
            LoadBounds();
        }
        #endregion // Конструкторы


        #region Обработчики событий формы
        private void FormEDE_Load(object sender, EventArgs e)
        {
            #region Инициализация формы
            // The toolbar stays hidden until the save stage has a protocol to act on; the save
            // completion handler shows it.
            toolbarsManager.Visible = false;
            // OK stays disabled until the document list has been loaded into the grid.
            ubOK.Enabled = false;

            Text = string.Format("Электронный прием: {0}", m_docList.Schema.ObjectName);
            m_statusmanager.ShowProgress = true;
            // The returned worker is kept so that FormClosing can cancel it while it is still
            // busy.
            m_currentWorker = Utils.StartToWork(bwEDEGetDocumentList_DoWork,
                                                bwEDEGetDocumentList_RunWorkerCompleted,
                                                null);
            m_statusmanager.StartProgress(Resources.ProgressEDEAnalyze, false);
            #endregion // Инициализация формы
        }
        #region ubOK_Click

        /// <summary>
        /// Нажата кнопка "Ок"
        /// </summary>
        private void ubOK_Click(object sender, EventArgs e)
        {
            #region Формирование скрипта по отобранным документам

            // проверим грид на наличие колонки, содержащей ссылку на документ
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_FIELD) == -1)
            {
                // Without the link column, checked rows cannot be turned into document references,
                // so OK does nothing beyond logging.
                ClientLogger.Error("Грид не содержит колонки " + LINK_FIELD + ", не возможно получить список отобранных документов");
                return;
            }

            // теперь обходим грид, для получения списка отобранных документов
            StringCollection listOfDocuments = new StringCollection();
            // A row counts as selected when its checkbox cell text reads "True" in any letter
            // case.
            foreach (UltraGridRow row in ultraGrid.Rows)
            {
                // получим значение из колонки "маркерной"
                if (row.Cells[CHECKED_FIELD].Text.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    // добавим ссылку в список
                    listOfDocuments.Add(row.Cells[LINK_FIELD].Value.ToString());
                }
            }
            // With nothing checked the form closes without saving; m_hasSaved stays false, so
            // closing does not refresh the list.
            if (listOfDocuments.Count < 1)
            {
                // отмена проведения электронного приема
                ClientLogger.Debug("Не выбрали ни одного документа для приема, закроем форму.");
                Close();
                return;
            }


            // Logs how many rows were checked, before any links are parsed as numbers.
            ClientLogger.Debug(string.Format("Отобрано {0} документов для электронного приема", listOfDocuments.Count));

            #region Создание временной таблицы
            // Builds a temp table of the chosen links for the server-side save script to read.
            StringBuilder tableScript = new StringBuilder();
            tableScript.AppendLine("create table #smartedelinks (link int)");
            foreach (string link in listOfDocuments)
            {
                // Links that do not parse as a number are skipped silently, so they are never sent
                // to the server.
                long linkValue;
                if (!long.TryParse(link, out linkValue))
                {
                    continue;
                }
                // Each link becomes its own insert, for example link 42 yields "insert
                // #smartedelinks select 42".
                tableScript.AppendFormat("insert #smartedelinks select {0}{1}\r\n", linkValue, Environment.NewLine);
            }
            #endregion // Создание временной таблицы

            // Appends to the script built during the load stage, so the save request carries the
            // schema DDL, file data, file name and selected links together.
            m_script = string.Concat(m_script, Environment.NewLine, tableScript);
            #endregion // Формирование скрипта по отобранным документам

            #region Измененения интерфейса
            // Disabling OK again stops a second save from starting while this one runs.
            ubOK.Enabled = false;
            m_statusmanager.ShowProgress = true;
            #endregion // Измененения интерфейса
            
            // The save result is handled by bwEDESaveDocuments_RunWorkerCompleted, which fills the
            // protocol tab.
            m_currentWorker = Utils.StartToWork(bwEDESaveDocuments_DoWork,
                                                bwEDESaveDocuments_RunWorkerCompleted,
                                                null);
            m_statusmanager.StartProgress(Resources.ProgressEDEApply, false);            
        }
        #endregion

        /// <summary>
        /// Формирование скрипта, добавление строки с именем файла и получение списка документов
        /// </summary>
        private void bwEDEGetDocumentList_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it only builds data and e.Result; all grid work waits
            // for the completion handler.
            try
            {    
                // создадим парсер заказанного типа
                IParser parser = ParserBuilder.GetParser(m_fileName);

                // создаем временную таблицу в которой будут находиться построчно данные из файла
                string createScript = parser.SqlScriptCreate;
                    // The file name table is created in the same script as the parser's own temp
                    // table.
                    createScript += "\r\n create table #eod_filename ([filename] varchar(100))";

                // заполняем временную таблицу - вместе с ней заполняем другую временную таблицу
                string fileScript = parser.SqlScriptInsert;
                // Quotes are doubled to keep the name a valid SQL literal, for example o'k.txt
                // becomes 'o''k.txt'.
                fileScript += string.Format("\r\n insert #eod_filename ([filename]) values ('{0}')", Path.GetFileName(m_fileName).Replace("'", "''")); // добавляет имя файла
                // приклеиваем к схеме документа
                m_script = string.Format("{0}{3}{1}{3}{2}", m_docList.Schema.TableSchemas.SqlScriptCreate, createScript, fileScript, Environment.NewLine);

                // запрашиваем список документов на сервере
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // If the service cannot be obtained, the lookup result itself becomes the worker
                // result, so the completion handler reports the error.
                if (!sgr.S)
                {
                    e.Result = sgr;
                    return;
                }

                // The script travels to the server serialized and compressed, not as plain text.
                byte[] buffer=Misc.SerializeAndCompress(m_script);

                // The server runs the script and returns the candidate documents for this object
                // code.
                ServerQueryResult sr = sgr.Service.EDEGetDocumentList(SmartClientSettings.ConnectionString, buffer, m_docList.Schema.ObjectCode);
                // Drops the service reference once the call has returned.
                sgr = null;

                // запишем результат автомату
                e.Result = sr;

                // что-то не в порядке с автоматом
                if (!sr.S)
                {
                    // The failed result is already in e.Result, so the completion handler shows
                    // the error and closes the form.
                    ClientLogger.Error(string.Format("Ошибка на сервисе при электронном приеме : {0}", sr.L));
                    return;
                }

                // The server sends the DataSet packed as bytes; it is unpacked here, off the UI
                // thread, and replaces D so the grid can bind to it directly.
                sr.D = Misc.UnPackData<DataSet>(sr.D as byte[]);
            }
            catch (SmartException se)
            {
                ClientLogger.Error("Ошибка при электронном приеме документов. ", se);
                // Exceptions become failed result objects, so the completion handler reports them
                // in the same way as server errors.
                e.Result = ServiceWrapper.GetResultObject(null, false, se.UserMessage, se.Message);
            }
            catch (Exception ee)
            {
                ClientLogger.Error("Ошибка при электронном приеме документов. ", ee);
                // Any other exception is wrapped into a failed result in the same way.
                e.Result = ServiceWrapper.GetResultObject(null, ee);
            }
            finally
            {
                // A worker whose form closed meanwhile reports Cancelled, so its completion handler
                // leaves the form alone.
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }
        
        /// <summary>
        /// Скрипт получения списка документов отработал. Если все хорошо,
        /// загоняем список документов в гридину.
        /// </summary>
        private void bwEDEGetDocumentList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            #region Проверка на наличие критических ошибок
            // Progress is hidden and the worker reference cleared before any early return, so a
            // later close does not try to cancel a finished worker.
            m_statusmanager.ShowProgress = false;
            m_currentWorker = null;

            // Reading e.Result of a cancelled BackgroundWorker throws, so a cancelled run must
            // return before the result is touched.
            if (e.Cancelled)
            {// загрузка списка была отменена пользователем
                return;
            }

            // проанализируем возвращенные данные
            ServerResult sr = (ServerResult) e.Result;

            // A true return is treated as an error: the form closes, since there is no list to
            // choose from.
            if (CommonUtils.ShowErrMsg(sr, "Произошла ошибка при приеме документов. "))
            {
                Close();
                return;
            }
            #endregion // Проверка на наличие критических ошибок

            #region Заполнение грида и наведение лоска
            // D now holds the DataSet unpacked in bwEDEGetDocumentList_DoWork.
            ultraGrid.DataSource = ((ServerQueryResult) sr).D;

            // добавим в начало колонку для выправки чеков
            UltraGridColumn column = ultraGrid.DisplayLayout.Bands[0].Columns.Insert(0, CHECKED_FIELD);
            // The checkbox column is inserted at position 0 so it shows first, before the server's
            // columns.
            column.Header.Caption = "M"; // пришлось так
            column.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            // The grid disallows updates in InitializeComponent; this column-level override makes
            // the checkbox the only editable cell.
            column.Layout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;

            // спрячем колонку, содержащую ссылку на документ
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_FIELD) > -1)
            {
                // The link stays in the data for ubOK_Click to read but is not shown.
                ultraGrid.DisplayLayout.Bands[0].Columns[LINK_FIELD].Hidden = true;
            }

            // проставим в грид всем отмеченным документам
            foreach (UltraGridRow row in ultraGrid.Rows)
            {
                // Every document starts selected, so pressing OK at once imports all of them.
                row.Cells[CHECKED_FIELD].Value = true;
            }
            // OK is enabled only here, once the grid holds rows with both the link and checkbox
            // columns.
            ubOK.Enabled = true;
            #endregion // Заполнение грида и наведение лоска
        }

        /// <summary>
        /// Сохранение выбранных документов
        /// </summary>
        private void bwEDESaveDocuments_DoWork(object sender, DoWorkEventArgs e)
        {
            // Unlike the load stage, failures here leave e.Result unset and are only logged; the
            // completion handler then sees no protocol and sets Success to false.
            try
            {
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    // Returning without a result leaves e.Result null.
                    return;
                }

                // Sends the whole script: the load-stage part plus the #smartedelinks table
                // appended in ubOK_Click.
                ServerResult sr = sgr.Service.EDESaveDocuments(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(m_script), m_docList.Schema.ObjectCode);
                sgr = null;

                // The protocol is only read when the result is a ServerQueryResult; otherwise sq
                // is null and nothing is unpacked.
                ServerQueryResult sq = sr as ServerQueryResult;
                if (sr.S)
                {
                    if (sq != null && sq.D != null)
                    {
                        // Unpacks the packed protocol bytes into the HTML string that the
                        // completion handler displays.
                        sq.D = Misc.UnPackData<string>(sq.D as byte[]);
                    }
                }
                else
                {
                    // The protocol is unpacked on failure too, so the server's account of what
                    // went wrong can still be shown.
                    ClientLogger.Error(string.Format("Ошибка на сервисе при приеме. {0}", sr.L));
                    if (sq != null && sq.D != null)
                    {
                        sq.D = Misc.UnPackData<string>(sq.D as byte[]);
                    }
                }

                // Read by FormClosing to decide whether the document list needs a refresh.
                m_hasSaved = sr.S;

                e.Result = sr;
            }
            catch (WebException webexc)
            {
                ClientLogger.Error(string.Format("WebException при электронном приеме документов [{0}]. ", SmartClientSettings.ConnectionString), webexc);
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка при электронном приеме документов, сохранение. ", exc);
            }
            finally
            {
                // Set even after an early return or a logged exception.
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        /// <summary>
        /// Заполнение прогрессбара, когда закончилось сохранение
        /// </summary>
        private void bwEDESaveDocuments_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clearing the worker first means FormClosing will not cancel a worker that has
            // already finished.
            m_currentWorker = null;
			m_statusmanager.ShowProgress = false;

			// Must return before e.Result is read, which throws for a cancelled worker.
			if (e.Cancelled)
            {// загрузка списка была отменена пользователем
                return;
            }

            // A missing result or a non-query result both give an empty protocol.
            ServerQueryResult sr = e.Result as ServerQueryResult;
            string jornal = sr != null ? sr.D as string : "";

            // если вдруг чего
            Success = !Misc.IsStringEmpty(jornal);
            // Success depends on receiving a protocol, not on the server's status flag: a failed
            // save that still returns HTML counts as success here.
            if (!Success)
            {
                ClientLogger.Error("Строка с html-протоколом не инициализирована");
                CommonUtils.ShowErrMsg(sr, "Произошла ошибка при приеме документов. ");
            }

	        // The toolbar appears even without a protocol, in which case its commands act on an
	        // empty string.
	        toolbarsManager.Visible = true;
	        // Kept apart from the browser so SaveProtocol can write it after the browser has been
	        // disposed at close.
	        m_protocol = jornal;
            webBrowser.DocumentText = jornal;
            // Tab index 1 is the page holding webBrowser and the Close button.
            ultraTabControl.SelectedTab = ultraTabControl.Tabs[1];
        }
        #endregion // Обработчики событий формы


        /// <summary>
        /// Обработка закрытия формы, отказ от выполняемых действий
        /// </summary>
        private void FormEDE_FormClosing(object sender, FormClosingEventArgs e)
        {
	        // прервем выполнение не законченной операции
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                // Cancelling makes the worker's DoWork set e.Cancel, so its completion handler
                // returns without touching the closing form.
                m_currentWorker.CancelAsync();
            }

	        // обновим список документов
	        if (m_hasSaved && SmartClientSettings.RefreshDocumentList)
			{
				if(m_docList==null)
				{
					ClientLogger.Error("Невозможно обновить список документов m_docListForm == null");
				}
				else
				{
                    // Refreshes the document list asynchronously, passing true.
                    m_docList.RefreshAsync(true);
				}
			}

            // The browser is disposed here at closing rather than left to Dispose.
            if (!webBrowser.IsDisposed)
            {
                webBrowser.Dispose();
            }

            // запомним размер и положение формы
			SaveBounds();
	    }
        #region _Приведение выборки документов к нужному состоянию_

        #region Выделить все - ubCheckAll_Click

        /// <summary>
        /// Установить статус "Выделить все"
        /// </summary>
        private void ubCheckAll_Click(object sender, EventArgs e)
        {
            // Checks every row; this and the two buttons below act only on the checkbox column.
            SetCheckStates(true);
        }
        #endregion

        #region Сбросить - ubUncheckAll_Click
        /// <summary>
        /// Сбросить выделить со всех документов
        /// </summary>
        private void ubUncheckAll_Click(object sender, EventArgs e)
        {
            // Clears every checkbox; with all cleared, OK closes the form without importing.
            SetCheckStates(false);
        }
        
        /// <summary>
        /// Получить/сбросить выборку всех документов в списке
        /// </summary>
        /// <param name="checkState">true - выбрать все документы, 
        /// false - снять выборку со всех документов</param>
        private void SetCheckStates(bool checkState)
        {
            // если не найдена колонка, содержащая состояния документов - уходим
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_FIELD) == -1)
            {
                // Returns when the grid has no link column, for example before the list has
                // loaded.
                return;
            }

            foreach (UltraGridRow row in ultraGrid.Rows)
            {
                // Writes the same state to each row's checkbox cell.
                row.Cells[CHECKED_FIELD].Value = checkState;
            }
        }
        #endregion // Выделить все - ubUncheckAll_Click

        #region Инвертировать - ubInvertSelection_Click
        /// <summary>
        /// Нажата кнопка "Инвертировать" выборку
        /// </summary>
        private void ubInvertSelection_Click(object sender, EventArgs e)
        {
            // Does nothing when the grid has no link column, as in SetCheckStates.
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_FIELD) < 0)
            {
                // Leaves any existing marks unchanged in that case.
                return;
            }

            foreach (UltraGridRow row in ultraGrid.Rows)
            {
                // Uses the cell text, so a row counts as checked only when its text reads "true"
                // in any case; any other text becomes checked.
                row.Cells[CHECKED_FIELD].Value = !row.Cells[CHECKED_FIELD].Text.Equals("true", StringComparison.InvariantCultureIgnoreCase);
            }
        }        
        #endregion // Инвертировать - ubInvertSelection_Click
        #endregion

        #region Закрытие формы - ubClose_Click
        /// <summary>
        /// Просто закроем форму
        /// </summary>
        private void ubClose_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, so a busy worker is cancelled and the window bounds are
            // saved.
            Close();
        }
        #endregion

        private void toolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // The keys match the ButtonTool keys created in InitializeComponent.
            switch (e.Tool.Key)
            {
                case "btSave":
                    // Asks the user where to save; the returned name is not used further.
                    SaveProtocol(true);
                    break;
				#region Excel
                case "btExcel":
					// сохраним файл
					string htmlFile = SaveProtocol(false);
					// An empty name means the save failed, so there is no file to convert.
					if (Misc.IsStringEmpty(htmlFile))
					{
						break;
					}
					// появилось имя файла - преобразуем его в excel
					string excelFile = Utils.GetUtcAppendedFileName(htmlFile);
					// Opens the file name from GetUtcAppendedFileName, built from the saved HTML
					// path.
					ExcelWrapper.OpenFile(excelFile);
					break;
                #endregion //Excel
                #region Word
                case "btWord":
					// сохраним файл
					string htmlFile2 = SaveProtocol(false);
					// An empty name means the save failed, so Word is not started.
					if (Misc.IsStringEmpty(htmlFile2))
					{
						break;
					}

					// преобразуем в MS Word файл
                    FormTransferDocumets.OpenWithWord(htmlFile2);

					break;
                #endregion //Word
				#region печать
                case "btPrint":
					// отобразим диалог печати страницы
					webBrowser.ShowPrintDialog();
					break;
                #endregion // печать
				#region Выход
                case "btExit":
					// просто закроем окно
					Close();
					break;
                #endregion // Выход
            }
        }

		/// <summary>
		/// Метод сохраняет html-протокол
		/// </summary>
		/// <param name="showSaveDialog">Отображать или нет окно, выбора файла для сохранения</param>
		/// <returns>Полное имя сохраненного файла или string.empty</returns>
		private string SaveProtocol(bool showSaveDialog)
		{
			// полный путь к файлу
            string fileName = string.Empty;
			
			// Declared outside the try so the finally block can close it after an early return or
			// an exception.
			StreamWriter file = null;
			try
			{
				#region Формирование имени файла
				fileName = Path.GetFileName(m_fileName);
				// The name comes from the imported file with its dots replaced, for example in.txt
				// gives ede_save_protocol_in_txt.html.
				fileName = string.Format("ede_save_protocol_{0}.html", fileName.Replace('.', '_'));
				#endregion // Формирование имени файла

				#region Выбор файла
				if (showSaveDialog)
				{
					saveDialog.FileName = fileName;
					// A cancelled dialog or an empty chosen name returns an empty string, the same
					// value callers treat as failure.
					if (saveDialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(saveDialog.FileName))
					{
						return "";
					}
					fileName = saveDialog.FileName;
				}
				else
				{// сохранение файла в папку протоколов
                    // Without a dialog the file goes to the protocols folder, for example
                    // <ProtocolsPath>\ede_save_protocol_in_txt.html, silently replacing any older
                    // file of the same name.
                    fileName = string.Format("{0}{1}{2}", Mapper.ProtocolsPath, Path.DirectorySeparatorChar, fileName);
				}
				#endregion // Выбор файла

				#region Сохранение файла
				// Opens in overwrite mode (append is false) and writes the text in the
				// windows-1251 code page.
				file = new StreamWriter(fileName, false, Encoding.GetEncoding("windows-1251"));
				file.Write(m_protocol);
				// The finally block still runs after this return, so the writer is closed before
				// the caller opens the file.
				return fileName;
				#endregion // Сохранение файла
			}
			catch (Exception ee)
			{
				// Errors are logged and shown to the user, and the method falls through to return
				// an empty string.
				ClientLogger.Error(string.Format("Ошибка сохранения протокола {0}. ", fileName), ee);
				MessageBox.Show(string.Format("Ошибка сохранения протокола. {0}", ee.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}
			// Reached only after an exception.
			return "";
		}

        #region Код конструктора форм

        /// <summary>
        /// Освобождение используемых ресурсов
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container, which owns toolbarsManager; base disposal follows
            // in every case.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Создание и размещение элементов управления формы
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btPrint");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExcel");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btWord");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExit");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExcel");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btWord");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btSave");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btPrint");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExit");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEDE));
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ubInvertSelection = new Infragistics.Win.Misc.UltraButton();
            this.ubUncheckAll = new Infragistics.Win.Misc.UltraButton();
            this.ubCheckAll = new Infragistics.Win.Misc.UltraButton();
            this.ubOK = new Infragistics.Win.Misc.UltraButton();
            this.ultraGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ubClose = new Infragistics.Win.Misc.UltraButton();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.ultraTabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormEDE_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormEDE_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormEDE_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormEDE_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.saveDialog = new System.Windows.Forms.SaveFileDialog();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid)).BeginInit();
            this.ultraTabPageControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl)).BeginInit();
            this.ultraTabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.ubInvertSelection);
            this.ultraTabPageControl1.Controls.Add(this.ubUncheckAll);
            this.ultraTabPageControl1.Controls.Add(this.ubCheckAll);
            this.ultraTabPageControl1.Controls.Add(this.ubOK);
            this.ultraTabPageControl1.Controls.Add(this.ultraGrid);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(0, 0);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(692, 422);
            // 
            // ubInvertSelection
            // 
            this.ubInvertSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ubInvertSelection.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ubInvertSelection.Location = new System.Drawing.Point(118, 393);
            this.ubInvertSelection.Name = "ubInvertSelection";
            this.ubInvertSelection.Size = new System.Drawing.Size(100, 23);
            this.ubInvertSelection.TabIndex = 15;
            this.ubInvertSelection.Text = "Инвертировать";
            this.ubInvertSelection.Click += new System.EventHandler(this.ubInvertSelection_Click);
            // 
            // ubUncheckAll
            // 
            this.ubUncheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ubUncheckAll.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ubUncheckAll.Location = new System.Drawing.Point(224, 393);
            this.ubUncheckAll.Name = "ubUncheckAll";
            this.ubUncheckAll.Size = new System.Drawing.Size(100, 23);
            this.ubUncheckAll.TabIndex = 14;
            this.ubUncheckAll.Text = "Сбросить";
            this.ubUncheckAll.Click += new System.EventHandler(this.ubUncheckAll_Click);
            // 
            // ubCheckAll
            // 
            this.ubCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ubCheckAll.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ubCheckAll.Location = new System.Drawing.Point(12, 393);
            this.ubCheckAll.Name = "ubCheckAll";
            this.ubCheckAll.Size = new System.Drawing.Size(100, 23);
            this.ubCheckAll.TabIndex = 13;
            this.ubCheckAll.Tag = "";
            this.ubCheckAll.Text = "Выделить все";
            this.ubCheckAll.Click += new System.EventHandler(this.ubCheckAll_Click);
            // 
            // ubOK
            // 
            this.ubOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubOK.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ubOK.Location = new System.Drawing.Point(605, 393);
            this.ubOK.Name = "ubOK";
            this.ubOK.Size = new System.Drawing.Size(75, 23);
            this.ubOK.TabIndex = 12;
            this.ubOK.Text = "OK";
            this.ubOK.Click += new System.EventHandler(this.ubOK_Click);
            // 
            // ultraGrid
            // 
            this.ultraGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.ultraGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ultraGrid.Location = new System.Drawing.Point(0, 0);
            this.ultraGrid.Name = "ultraGrid";
            this.ultraGrid.Size = new System.Drawing.Size(692, 387);
            this.ultraGrid.TabIndex = 0;
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.ubClose);
            this.ultraTabPageControl2.Controls.Add(this.webBrowser);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(692, 424);
            // 
            // ubClose
            // 
            this.ubClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ubClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            this.ubClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ubClose.Location = new System.Drawing.Point(705, 446);
            this.ubClose.Name = "ubClose";
            this.ubClose.Size = new System.Drawing.Size(75, 23);
            this.ubClose.TabIndex = 13;
            this.ubClose.Text = "Закрыть";
            this.ubClose.Click += new System.EventHandler(this.ubClose_Click);
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(692, 424);
            this.webBrowser.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 450);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = "status";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel2.Key = "progress";
            ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            ultraStatusPanel2.Width = 300;
            ultraStatusPanel3.Key = "period";
            ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel3.ToolTipText = "Расчетный период";
            ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.statusBar.Size = new System.Drawing.Size(692, 23);
            this.statusBar.TabIndex = 7;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2003;
            // 
            // ultraTabControl
            // 
            this.ultraTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
            this.ultraTabControl.Controls.Add(this.ultraTabPageControl1);
            this.ultraTabControl.Controls.Add(this.ultraTabPageControl2);
            this.ultraTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTabControl.Location = new System.Drawing.Point(0, 28);
            this.ultraTabControl.Name = "ultraTabControl";
            this.ultraTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.ultraTabControl.ShowTabListButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTabControl.Size = new System.Drawing.Size(692, 422);
            this.ultraTabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.Wizard;
            this.ultraTabControl.TabIndex = 12;
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "tab1";
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Text = "tab2";
            this.ultraTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(692, 422);
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BaseMDIChildForm);
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4,
            buttonTool5});
            ultraToolbar1.Text = "UltraToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.toolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.True;
            appearance1.Image = resources.GetObject("appearance1.Image");
            buttonTool6.SharedProps.AppearancesSmall.Appearance = appearance1;
            buttonTool6.SharedProps.Caption = "Преобразовать в MS Excel";
            buttonTool6.SharedProps.CustomizerCaption = "Преобразовать в MS Excel";
            appearance2.Image = resources.GetObject("appearance2.Image");
            buttonTool7.SharedProps.AppearancesSmall.Appearance = appearance2;
            buttonTool7.SharedProps.Caption = "Преобразовать в MS Word";
            buttonTool7.SharedProps.CustomizerCaption = "Преобразовать в MS Word";
            appearance3.Image = resources.GetObject("appearance3.Image");
            buttonTool8.SharedProps.AppearancesSmall.Appearance = appearance3;
            buttonTool8.SharedProps.Caption = "Сохранить";
            buttonTool8.SharedProps.CustomizerCaption = "Сохранить";
            appearance4.Image = resources.GetObject("appearance4.Image");
            buttonTool9.SharedProps.AppearancesSmall.Appearance = appearance4;
            buttonTool9.SharedProps.Caption = "Печать";
            appearance5.Image = resources.GetObject("appearance5.Image");
            buttonTool10.SharedProps.AppearancesSmall.Appearance = appearance5;
            buttonTool10.SharedProps.Caption = "Выход";
            buttonTool10.SharedProps.CustomizerCaption = "Выход";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool6,
            buttonTool7,
            buttonTool8,
            buttonTool9,
            buttonTool10});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // _FormEDE_Toolbars_Dock_Area_Left
            // 
            this._FormEDE_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormEDE_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormEDE_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormEDE_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormEDE_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormEDE_Toolbars_Dock_Area_Left.Name = "_FormEDE_Toolbars_Dock_Area_Left";
            this._FormEDE_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 422);
            this._FormEDE_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormEDE_Toolbars_Dock_Area_Right
            // 
            this._FormEDE_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormEDE_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormEDE_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormEDE_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormEDE_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(692, 28);
            this._FormEDE_Toolbars_Dock_Area_Right.Name = "_FormEDE_Toolbars_Dock_Area_Right";
            this._FormEDE_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 422);
            this._FormEDE_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormEDE_Toolbars_Dock_Area_Top
            // 
            this._FormEDE_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormEDE_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormEDE_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormEDE_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormEDE_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormEDE_Toolbars_Dock_Area_Top.Name = "_FormEDE_Toolbars_Dock_Area_Top";
            this._FormEDE_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(692, 28);
            this._FormEDE_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormEDE_Toolbars_Dock_Area_Bottom
            // 
            this._FormEDE_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormEDE_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormEDE_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormEDE_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormEDE_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 450);
            this._FormEDE_Toolbars_Dock_Area_Bottom.Name = "_FormEDE_Toolbars_Dock_Area_Bottom";
            this._FormEDE_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(692, 0);
            this._FormEDE_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // saveDialog
            // 
            this.saveDialog.DefaultExt = "html";
            this.saveDialog.Filter = "Html страница|*.html";
            this.saveDialog.Title = "Сохранить протокол";
            // 
            // FormEDE
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ubClose;
            this.ClientSize = new System.Drawing.Size(692, 473);
            this.Controls.Add(this.ultraTabControl);
            this.Controls.Add(this._FormEDE_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormEDE_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormEDE_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormEDE_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 200);
            this.Name = "FormEDE";
            this.Text = "Электронный прием";
            this.Load += new System.EventHandler(this.FormEDE_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEDE_FormClosing);
            this.ultraTabPageControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid)).EndInit();
            this.ultraTabPageControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl)).EndInit();
            this.ultraTabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion // Код конструктора форм
    }
}
