/*
 * Drives a dialog that edits an operation automaton: a tree of operations, functions and
 * conditions held by a DocPropertyOper, with three combo boxes that edit the selected condition.
 * Loading runs on the bwGetOperData worker and ends in DisplayAutomat, which sets m_dataLoaded;
 * until then the toolbar handler ignores every tool except exit. Toolbar and button handlers hand
 * tree edits to m_property and record them through the DataChanged and DataInBuffer properties,
 * which also enable the save, execute and paste controls. Export, import and the stored-procedure
 * rebuild share the single bwLongOperationDo worker, which picks its job from m_asyncOperMode and
 * m_asyncOperFlag, set just before each start. A save by a user allowed to generate SQL chains
 * into the rebuild, and the execute button makes a successful rebuild close the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Structure;
using VALSANO.Web.SmartBudget.KSCommon;

using Infragistics.Win.UltraWinTree;

namespace VALSANO.Web.SmartBudget.Settings
{
    public partial class FormDocumentSettingsOper : BoundsStorableForm
    {
        /// <summary>
        /// Selects the job that bwLongOperationDo_DoWork runs and how its completion handler reads
        /// the result. Degault is the starting value and has no case in either switch.
        /// </summary>
        private enum LongOperationType
        {
            ReBuildAutomat,
            ExportAutomat,
            ImportAutomat,
            Degault
        }

        /// <summary>
        /// Holds the automaton data and performs the rendering, edits, saving, checking, export,
        /// import and search; it is set once, in the constructor.
        /// </summary>
        private readonly DocPropertyOper m_property;
        /// <summary>
        /// Set to true only by a successful DisplayAutomat and cleared at the start of every load.
        /// It gates the toolbar tools, SaveAutomat and the context enabling in operTree_Click.
        /// </summary>
        private bool m_dataLoaded;
        /// <summary>
        /// The node that operTree_Click last took from operTree.ActiveNode. The combo and
        /// dictionary handlers act on it, so it must be refreshed whenever the active node changes.
        /// </summary>
        private UltraTreeNode m_currentNode;
        private bool m_changeFlag; // флаг изменения данных на форме
        private bool m_hasChangedFlag; // флаг изменения данных с момента загрузки формы
        /// <summary>
        /// Outcome of the last SaveAutomat call, read straight after the call by FormClosing and
        /// execButton_Click. It is left unchanged when SaveAutomat returns early because no data is
        /// loaded.
        /// </summary>
        private bool m_saveResult;
        private bool m_isValueInitializing; // флаг заполняемости значения
        /// <summary>
        /// Backing field of DataInBuffer.
        /// </summary>
        private bool m_bufferedData;
        /// <summary>
        /// For export it is true when every root node is checked, or when the user agrees to export
        /// everything. For import it holds the answer to the question about deleting the previous
        /// automaton.
        /// </summary>
        private bool m_asyncOperFlag = false; // модификатор дополнительной логики (полная конверсия/полный экспорт)
        private LongOperationType m_asyncOperMode = LongOperationType.Degault; // тип выполняемой ассинхронной операции
        /// <summary>
        /// Reports progress in the status bar; it is built with IsBusy, so it can query whether
        /// either worker is running.
        /// </summary>
        private readonly StatusBarManager m_statusmanager;
        private bool m_closeAfterGenerate = false; // флаг закрытия формы после генерации хранимой процедуры

        #region Загрузка данных

        /// <summary>
        /// InitializeComponent must run first, because the status manager wraps statusBar, which
        /// only exists after it. The log line reads PropertyDescription[1], so operProp must be
        /// non-null and carry at least two descriptions.
        /// </summary>
        public FormDocumentSettingsOper(DocPropertyOper operProp)
        {
            ClientLogger.Debug(string.Format("Создание экземпляра класса для формы данных типа OPERATION[{0}]", operProp.PropertyDescription[1]));
            InitializeComponent();
            m_property = operProp;
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
            LoadBounds();
        }

        /// <summary>
        /// Runs on form load, from the refresh tool and after a successful import. In every case it
        /// resets the form and reloads the automaton from scratch.
        /// </summary>
        private void FormDocumentSettingsOper_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие(обновление) формы редактирования данных типа OPERATION.");
            // m_dataLoaded is cleared until DisplayAutomat, so this disables all context tools and
            // the condition editors before the tree is filled, and the tools wait for this load.
            m_dataLoaded = false;
            // With m_dataLoaded false, operTree_Click disables every context tool, the three
            // combos and the dictionary button, whatever node is active.
            operTree_Click(null, null);
            // The tree is emptied so that DisplayAutomat renders into a clean tree.
            operTree.Nodes.Clear();
            generateButton.Visible = false; // на первом этапе ожидаем статус администратора
            // сброс индикаторов изменения данных, восстановление кнопки буфера
            DataChanged = false;
            DataInBuffer = false;
            // Refresh calls this method again. It must not run while the previous load is still
            // busy, because the worker throws if it is started twice: the cleared m_dataLoaded
            // blocks the refresh tool until then.
            bwGetOperData.RunWorkerAsync();
            // Progress starts after the worker is queued, and IsBusy reports true while the worker
            // runs.
            m_statusmanager.StartProgress("Получение структуры автомата", false);
        }

        /// <summary>
        /// Renders the loaded automaton into the tree and the three combos through m_property. Only
        /// on success does the data count as loaded, the SQL button appear for users allowed to
        /// generate it, and the caption change. On failure an error is shown and the form closes,
        /// leaving m_dataLoaded false.
        /// </summary>
        private void DisplayAutomat()
        {
            if (m_property.RenderData(operTree, fieldBox, functionBox, valueBox, dictButton))
            {
                m_dataLoaded = true;
                generateButton.Visible = m_property.AllowSqlGen; // если пользователь администратор - отобразить кнопку создания
                Text = m_property.Caption;
            }
            else
            {
                MessageBox.Show("Ошибка вывода данных.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread. The ObjectManager prepared for m_property loads it, and
        /// LoadResult becomes the result. Any exception is logged and wrapped into a result object,
        /// so the completion handler always gets a result rather than e.Error.
        /// </summary>
        private void bwGetOperData_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ObjectManager man = ObjectManager.PrepareManager(m_property);
                man.Load();
                e.Result = m_property.LoadResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки данных для OPERATION. ", ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void bwGetOperData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A reported load error closes the form instead of rendering.
            if (CommonUtils.ShowErrMsg(e.Result as global::KSCommon.Services.ServerResult, "Ошибка получения данных. "))
            {
                Close();
                return;
            }
            DisplayAutomat();
        }

        #endregion

        #region Инструменты

        /// <summary>
        /// Dispatches on the key of the active tool. Exit is checked before the m_dataLoaded gate,
        /// so the form can be closed while data is still loading.
        /// </summary>
        private void ultraToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            if (toolbarsManager.ActiveTool != null && toolbarsManager.ActiveTool.Key.Equals("exitTool", StringComparison.InvariantCultureIgnoreCase))
            {
                Close();
                return;
            }
            // Every other tool, refresh included, does nothing until a load has finished.
            if (!m_dataLoaded)
                return;
            if (toolbarsManager.ActiveTool == null)
                return;
            switch (toolbarsManager.ActiveTool.Key)
            {
                case "newOperTool":
                    // The dialog returns null when cancelled. The active node is assigned in
                    // either case, and operTree_Click then recomputes the tool states for it.
                    UltraTreeNode newNode = m_property.ShowNewOperationForm();
                    // The OR keeps an earlier unsaved change when the dialog is cancelled.
                    DataChanged = DataChanged || newNode != null;
                    operTree.ActiveNode = newNode;
                    if (newNode != null)
                        newNode.Selected = true;
                    operTree_Click(null, null);
                    break;
                // Both keys delete the active node through one DeleteElem call. operTree_Click
                // enables delOperTool on operation nodes and delCondTool on function or condition
                // nodes.
                case "delCondTool":
                case "delOperTool":
                    if (!m_property.DeleteElem(operTree.ActiveNode))
                    {
                        MessageBox.Show("Ошибка удаления элемента.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    DataChanged = true;
                    break;
                case "addCondTool":
                    UltraTreeNode newCondNode = m_property.ShowNewConditionForm(operTree.ActiveNode);
                    DataChanged = DataChanged || newCondNode != null;
                    // A cancelled dialog returns without touching the selection or the tool
                    // states.
                    if (newCondNode == null)
                        return;
                    operTree.ActiveNode = newCondNode;
                    newCondNode.Selected = true;
                    operTree_Click(null, null);
                    break;
                case "editCondTool":
                    // Returns when nothing was edited, so DataChanged stays as it was.
                    if (!DocPropertyOper.ShowEditFunctionForm(operTree.ActiveNode))
                        return;
                    DataChanged = true;
                    operTree_Click(null, null);
                    break;
                // Cut counts as an edit and copy does not; both enable paste through DataInBuffer.
                case "cutTool":
                    if (!m_property.CutNode(operTree.ActiveNode))
                    {
                        MessageBox.Show("Ошибка вырезания элемента.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    DataChanged = true;
                    DataInBuffer = true;
                    break;
                case "copyTool":
                    if (!m_property.CopyNode(operTree.ActiveNode))
                    {
                        MessageBox.Show("Ошибка копирования элемента.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    DataInBuffer = true;
                    break;
                case "pasteTool":
                    ClientLogger.Debug("Вставляем элемент дерева");
                    UltraTreeNode newPlaceNode = operTree.ActiveNode;
                    // An operation whose only child is a function redirects the paste to that
                    // function. For example, an operation with one function child pastes into the
                    // function, while an operation with two children is rejected by the next
                    // check.
                    if (DocPropertyOper.IsOperation(newPlaceNode) && newPlaceNode.Nodes.Count == 1 && DocPropertyOper.IsFunction(newPlaceNode.Nodes[0]))
                    {
                        newPlaceNode = newPlaceNode.Nodes[0];
                    }
                    // Only an operation with no children or a function can receive the paste; any
                    // other target stops without a message.
                    if (!(DocPropertyOper.IsOperation(newPlaceNode)&& newPlaceNode.Nodes.Count==0)&&!DocPropertyOper.IsFunction(newPlaceNode))
                    {
                        break; // дальше ни копировать, ни вставлять нельзя
                    }
                    if (m_property.PasteNode(newPlaceNode))
                    {
                        DataChanged = true;
                        // A successful paste empties the buffer, which disables paste until the
                        // next cut or copy.
                        DataInBuffer = false;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка вставки элемента.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
                case "exportTool":
                    ExportAutomat();
                    break;
                case "importTool":
                    ImportAutomat();
                    break;
                case "saveTool":
                    SaveAutomat();
                    break;
                case "printTool":
                    DocPropertyOper.PrintAutomat();
                    break;
                case "checkTool":
                    CheckAutomat();
                    break;
                case "refreshTool":
                    // Refresh discards unsaved edits without asking, because the load resets
                    // DataChanged and DataInBuffer.
                    FormDocumentSettingsOper_Load(null, null);
                    break;
                case "collapseAllTool":
                    operTree.CollapseAll();
                    break;
                // Both tools move the active node one step, passing its Index within its parent
                // collection and true for down. operTree_Click enables them only on operation
                // nodes.
                case "upTool":
                case "downTool":
                    if (operTree.ActiveNode == null)
                        break;
                    int index = operTree.ActiveNode.Index;
                    if (!m_property.MoveOperationOneStep(index, toolbarsManager.ActiveTool.Key.Equals("downTool", StringComparison.InvariantCultureIgnoreCase)))
                        break;
                    // After the move the active node is selected again and scrolled into view.
                    operTree.ActiveNode.Selected = true; // выделение перенесенного узла
                    operTree.ActiveNode.BringIntoView(true);
                    DataChanged = true;
                    break;
            }
        }

        #endregion
        #region События формы

        private void quitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Recomputes the enabled state of the tools and editors for the active node. It is called
        /// after every action that can change the active node or its content.
        /// </summary>
        private void operTree_Click(object sender, EventArgs e)
        {
            m_currentNode = operTree.ActiveNode;
            bool dataExists = m_currentNode != null && m_dataLoaded;
            bool isOperationContext = dataExists && DocPropertyOper.IsOperation(m_currentNode);
            bool isFunctionContext = dataExists && DocPropertyOper.IsFunction(m_currentNode);
            bool isConditionContext = dataExists && DocPropertyOper.IsCondition(m_currentNode);
            toolbarsManager.Tools["delOperTool"].SharedProps.Enabled = isOperationContext;

            // Adding a condition is allowed on any node of loaded data: operation, function or
            // condition.
            toolbarsManager.Tools["addCondTool"].SharedProps.Enabled = dataExists;
            toolbarsManager.Tools["editCondTool"].SharedProps.Enabled = isFunctionContext;
            toolbarsManager.Tools["delCondTool"].SharedProps.Enabled =
                (isFunctionContext || isConditionContext);

            toolbarsManager.Tools["cutTool"].SharedProps.Enabled =
                (isFunctionContext || isConditionContext);
            toolbarsManager.Tools["copyTool"].SharedProps.Enabled =
                (isFunctionContext || isConditionContext);

            toolbarsManager.Tools["upTool"].SharedProps.Enabled = isOperationContext;
            toolbarsManager.Tools["downTool"].SharedProps.Enabled = isOperationContext;

            fieldBox.Enabled = isConditionContext;
            functionBox.Enabled = isConditionContext;
            valueBox.Enabled = isConditionContext;

            // m_currentNode is assigned before this point because SetConditionCombos fills the
            // combos, and their change handlers fire and read it. While the flag is true those
            // handlers do not count as user edits.
            m_isValueInitializing = true;
            dictButton.Enabled = dataExists && DocPropertyOper.HasDictionary(m_currentNode);
            if (isConditionContext)
                m_property.SetConditionCombos(m_currentNode);
            m_isValueInitializing = false;
        }

        /// <summary>
        /// Ignores changes on nodes other than conditions, including changes raised while the
        /// combos are disabled. The flag passed tells ProcessFieldChange whether the user made the
        /// change.
        /// </summary>
        private void fieldBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!DocPropertyOper.IsCondition(m_currentNode))
                return;
            m_property.ProcessFieldChange(m_currentNode, !m_isValueInitializing);
            dictButton.Enabled = DocPropertyOper.HasDictionary(m_currentNode);
            DataChanged = DataChanged || !m_isValueInitializing;
            // With no operator chosen yet, the first operator is selected and processed, so a
            // condition always ends up with an operator.
            if (functionBox.SelectedIndex < 0)
            {
                functionBox.SelectedIndex = 0;
                m_property.ProcessFunctionChange(m_currentNode);
            }
            // When the value box had a selection, clearing it raises
            // valueBox_SelectedValueChanged. That handler then finds an operator already chosen
            // and returns after processing the value.
            valueBox.SelectedIndex = -1;
        }

        private void functionBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!DocPropertyOper.IsCondition(m_currentNode))
                return;
            m_property.ProcessFunctionChange(m_currentNode);
            DataChanged = DataChanged || !m_isValueInitializing;
        }

        private void valueBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!DocPropertyOper.IsCondition(m_currentNode))
                return;
            m_property.ProcessValueChange(m_currentNode);
            DataChanged = DataChanged || !m_isValueInitializing;

            // On a new condition no operator has been chosen yet, so the first one is set as the
            // default.
            if (functionBox.SelectedIndex >= 0) // новый узел или сменили значение, но был выбран оператор
                return;
            functionBox.SelectedIndex = 0;
            m_property.ProcessFunctionChange(m_currentNode);
        }

        /// <summary>
        /// Each key release processes the current value again, as if the selection had changed.
        /// </summary>
        private void valueBox_KeyUp(object sender, KeyEventArgs e)
        {
            valueBox_SelectedValueChanged(null, null);
        }

        /// <summary>
        /// Bounds are saved on every closing attempt, including ones that are later cancelled. With
        /// unsaved changes, Cancel keeps the form open, Yes saves and keeps it open if the save
        /// fails, and No closes it and discards the changes.
        /// </summary>
        private void FormDocumentSettingsOper_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClientLogger.Debug("Попытка закрытия формы данных типа OPERATION");
            SaveBounds();
            if (!DataChanged)
                return;
            e.Cancel = false;
            DialogResult dr = MessageBox.Show("Сохранить измененные данные?", "Внимание",
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            if (dr == DialogResult.Yes)
            {
                saveButton_Click(null, null);
                e.Cancel = !m_saveResult;
            }
            if (!e.Cancel)
            {
                ClientLogger.Debug("Закрытие формы данных типа OPERATION");
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveAutomat();
        }

        /// <summary>
        /// Execute saves first. m_closeAfterGenerate then tells the rebuild completion to close the
        /// form. For users who cannot generate SQL no rebuild follows, so the form stays open.
        /// </summary>
        private void execButton_Click(object sender, EventArgs e)
        {
            saveButton_Click(null, null);
            m_closeAfterGenerate = m_saveResult; // если данные сохранились - сразу закрываемся
        }

        #endregion

        #region Функции

        /// <summary>
        /// CheckAutomat on the property returns the verdict and sets the error text shown on
        /// failure.
        /// </summary>
        private void CheckAutomat()
        {
            string errText;
            if (m_property.CheckAutomat(out errText))
            {
                MessageBox.Show("Контроль автомата пройден успешно.", "Сообщение",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(errText, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Saves through the web service and stores the S flag of the result in m_saveResult; an
        /// exception counts as a failure. Only a successful save clears DataChanged, which also
        /// sets the flag behind DataHasChanged.
        /// </summary>
        private void SaveAutomat()
        {
            if (!m_dataLoaded)
                return;
            // The rebuild after the save needs the long-operation worker, so the save waits for an
            // export, import or rebuild to finish.
            if (m_property.AllowSqlGen && bwLongOperationDo.IsBusy)
            {
                m_saveResult = false;
                return;
            }
            ClientLogger.Debug("Сохранение данных типа OPER.");
            m_statusmanager.StartProgress("Сохранение автомата", false);
            try
            {
                m_saveResult = m_property.SaveToWebService().S;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Необработанная ошибка сохранения данных типа Refer. ", ex);
                m_saveResult = false;
            }
            if (!m_saveResult)
            {
                ClientLogger.Error(
                    string.Format("Ошибка сохранения автомата операций. {0}", m_property.SaveErrorMessage));
                MessageBox.Show(m_property.SaveErrorMessage, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The rebuild starts asynchronously, so SaveAutomat returns before the rebuild ends.
            if (m_property.AllowSqlGen)
            {
                generateButton_Click(null, null);
            }
            else
            {
                MessageBox.Show("Для пересоздания хранимой процедуры обратитесь к системному администратору.",
                                "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            DataChanged = false;
        }

        /// <summary>
        /// Exports the checked operations, or all of them, on the long-operation worker. The file
        /// is written in the completion handler after the user picks a path.
        /// </summary>
        private void ExportAutomat()
        {
            // RunWorkerAsync throws if the worker is already running.
            if (bwLongOperationDo.IsBusy)
                return;
            if (DataChanged)
            {
                DialogResult result =
                    MessageBox.Show("Внимание! Несохраненные данные экспортированы не будут. Продолжить?", "Внимание",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                    return;
            }
            string[] operArray = m_property.GetCheckedOperations();
            // Full export when every root node is checked; for example, 3 checked of 3 roots sets
            // the flag, and 2 of 3 clears it.
            m_asyncOperFlag = operArray.Length == operTree.Nodes.Count;
            if (operArray.Length == 0)
            {
                // With nothing checked the worker is still started with the empty array. The
                // answer only decides the flag.
                DialogResult result =
                    MessageBox.Show("Не отмечены объекты для экспорта. Экспортировать все объекты?", "Внимание",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                m_asyncOperFlag = (result == DialogResult.Yes);
            }

            ClientLogger.Debug("Выполнение экспорта автомата.");
            m_statusmanager.StartProgress("Экспорт автомата", false);
            m_asyncOperMode = LongOperationType.ExportAutomat;
            // The array travels through e.Argument and is read back as string[] in DoWork.
            bwLongOperationDo.RunWorkerAsync(operArray);
        }

        private void ImportAutomat()
        {
            if (bwLongOperationDo.IsBusy)
                return;
            // The whole chosen file is read as text on the UI thread before any question is asked.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;
            bool readResult;
            // The text is passed on only when the read succeeded; on failure the method returns
            // after the message.
            string fileText = "";
            Stream myStream = null;
            try
            {
                myStream = openFileDialog.OpenFile();
                StreamReader sr = new StreamReader(myStream);
                fileText = sr.ReadToEnd();
                readResult = true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка чтения импортируемых данных. ", ex);
                readResult = false;
            }
            finally
            {
                if (myStream != null)
                    myStream.Close();
            }
            if (!readResult)
            {
                MessageBox.Show("Ошибка чтения импортируемых данных.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Only Yes proceeds. The second answer only decides whether the previous automaton is
            // deleted.
            DialogResult result =
                MessageBox.Show("Произвести импорт автомата? Несохраненные данные будут утеряны.", "Внимание",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
                return;
            result =
                MessageBox.Show("Импортировать с удалением предыдущего автомата?", "Внимание", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            bool importWithDelete = result == DialogResult.Yes;
            ClientLogger.Debug("Выполнение импорта автомата.");
            // Mode and flag must be set before RunWorkerAsync, because DoWork reads them on the
            // worker thread.
            m_asyncOperMode = LongOperationType.ImportAutomat;
            m_asyncOperFlag = importWithDelete;
            bwLongOperationDo.RunWorkerAsync(fileText);
            m_statusmanager.StartProgress("Импорт автомата", false);
        }

        /// <summary>
        /// When the condition edit form is accepted, operTree_Click refills the combos from the
        /// node under m_isValueInitializing, and then the data is marked changed.
        /// </summary>
        private void dictButton_Click(object sender, EventArgs e)
        {
            if (m_property.ShowCondEditForm(m_currentNode))
            {
                operTree_Click(null, null);
                DataChanged = true;
            }
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // Skipped without a message while another long operation runs.
            if (bwLongOperationDo.IsBusy)
                return;
            ClientLogger.Debug("Пересоздание хранимой процедуры автомата.");
            m_asyncOperMode = LongOperationType.ReBuildAutomat;
            // When called from SaveAutomat this reuses the long-operation worker, so no export or
            // import may be running at that moment (SaveAutomat waits for them).
            bwLongOperationDo.RunWorkerAsync();
            m_statusmanager.StartProgress("Пересоздание хранимой процедуры автомата", false);
        }

        #endregion

        #region Асинхронные операции

        /// <summary>
        /// Runs on the worker thread and reads the mode and flag that the UI thread set before
        /// starting it. Degault has no case here, so it leaves Result unset.
        /// </summary>
        private void bwLongOperationDo_DoWork(object sender, DoWorkEventArgs e)
        {
            switch (m_asyncOperMode)
            {
                case LongOperationType.ReBuildAutomat:
                    e.Result = m_property.ReBuildAutomat();
                    break;
                case LongOperationType.ExportAutomat:
                    e.Result = m_property.ExportAutomat(e.Argument as string[], m_asyncOperFlag);
                    break;
                case LongOperationType.ImportAutomat:
                    e.Result = m_property.ImportAutomat(e.Argument as string, m_asyncOperFlag);
                    break;
            }
        }

        private void bwLongOperationDo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ShowErrMsg returns true when it has already shown an error; otherwise Result is
            // taken to be a ServerResult. An exception of the worker is shown as its error, since
            // reading Result would throw it again.
            if (CommonUtils.ShowErrMsg(e.Error != null ? global::KSCommon.Services.ServiceWrapper.GetResultObject(null, e.Error) : e.Result as global::KSCommon.Services.ServerResult, "Ошибка выполнения операции. "))
                return;
            // Reaching this line means ShowErrMsg reported no error, and the result is cast
            // straight to ServerResult.
            global::KSCommon.Services.ServerResult res = (global::KSCommon.Services.ServerResult)e.Result;
            switch (m_asyncOperMode)
            {
                case LongOperationType.ReBuildAutomat:
                    // A false S shows U in the error text.
                    if (!res.S)
                    {
                        MessageBox.Show(string.Format("Ошибка пересоздания автомата. {0}", res.U), "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // The form closes only when the execute button asked for it.
                        if (m_closeAfterGenerate)
                            quitButton_Click(null,null);
                    }
                    break;
                case LongOperationType.ExportAutomat:
                    if (!res.S)
                    {
                        MessageBox.Show(string.Format("Ошибка экспорта автомата. {0}", res.U), "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // On export the result is a ServerQueryResult whose D holds the text to
                        // write. When D equals the marker (ignoring case), no file dialog is
                        // shown.
                        string body = ((global::KSCommon.Services.ServerQueryResult)res).D as string;
                        if (!"$NO_EXPORT$".Equals(body, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Cancelling the dialog leaves the handler without writing.
                            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                                return;
                            StreamWriter sw = null;
                            try
                            {
                                // The stream is wrapped by the writer, so closing sw in finally
                                // also closes the stream.
                                Stream myStream = saveFileDialog.OpenFile();
                                sw = new StreamWriter(myStream);
                                sw.Write(body);
                            }
                            catch (Exception ex)
                            {
                                ClientLogger.Error("Ошибка сохранения экспортируемого файла. ", ex);
                                MessageBox.Show("Ошибка сохранения файла.", "Ошибка",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            finally
                            {
                                if (sw != null)
                                    sw.Close();
                            }
                        }
                    }
                    break;
                case LongOperationType.ImportAutomat:
                    // A successful import reloads the whole form, which clears DataChanged and the
                    // buffer.
                    if (res.S)
                        FormDocumentSettingsOper_Load(null, null);
                    else
                    {
                        MessageBox.Show(string.Format("Ошибка импорта автомата. {0}", res.U), "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The up button passes true and the down button false to Search. When nothing is found, a
        /// message is shown and focus returns to the tree.
        /// </summary>
        private void searchUpButton_Click(object sender, EventArgs e)
        {
            if (!m_property.Search(searchValue.Text, true))
            {
                MessageBox.Show("Текст не найден.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                operTree.Focus();
            }
        }

        private void searchDownButton_Click(object sender, EventArgs e)
        {
            if (!m_property.Search(searchValue.Text, false))
            {
                MessageBox.Show("Текст не найден.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                operTree.Focus();
            }
        }

        /// <summary>
        /// The setter keeps the save button, the execute button and saveTool enabled only while
        /// there are unsaved changes. Clearing it after it was set records in m_hasChangedFlag that
        /// data changed since the form opened; this includes a refresh that discards edits. The
        /// shown code never clears that flag.
        /// </summary>
        public bool DataChanged
        {
            get { return m_changeFlag; }
            private set
            {
                if (m_changeFlag && !value)
                {
                    m_hasChangedFlag = true;
                }
                m_changeFlag = value;
                saveButton.Enabled = m_changeFlag;
                execButton.Enabled = m_changeFlag;
                toolbarsManager.Tools["saveTool"].SharedProps.Enabled = m_changeFlag;
            }
        }

        /// <summary>
        /// Lets callers learn whether anything was changed since the form opened, even if it was
        /// later saved or discarded.
        /// </summary>
        public bool DataHasChanged
        {
            get { return m_hasChangedFlag; }
        }

        /// <summary>
        /// Callback for the status manager. It reports false once statusBar is disposed, and
        /// otherwise whether either worker is running.
        /// </summary>
        bool IsBusy()
        {
            if (statusBar == null || statusBar.IsDisposed)
                return false;
            return bwGetOperData.IsBusy || bwLongOperationDo.IsBusy;
        }

        /// <summary>
        /// The setter mirrors the value into the enabled state of pasteTool, so each load, which
        /// resets it, disables paste.
        /// </summary>
        protected bool DataInBuffer
        {
            get { return m_bufferedData; }
            private set
            {
                m_bufferedData = value;
                toolbarsManager.Tools["pasteTool"].SharedProps.Enabled = value;
            }
        }

        /// <summary>
        /// Keeps the field box ending where the operator box starts, keeps the value box starting
        /// right after it with its right edge fixed, and centres both labels over their boxes. With
        /// the designer layout, fieldBox width is 257 − 7 = 250, valueBox left is 257 + 87 = 344
        /// with width 514 − 344 = 170, and fieldLabel left is 7 + 125 − 59 = 73.
        /// </summary>
        private void FormDocumentSettingsOper_Resize(object sender, System.EventArgs e)
        {
            fieldBox.Width = functionBox.Left - fieldBox.Left;
            // The width uses the old left edge, so it must be computed before valueBox.Left is
            // moved.
            valueBox.Width = (valueBox.Left + valueBox.Width) - (functionBox.Left + functionBox.Width);
            valueBox.Left = functionBox.Left + functionBox.Width;
            fieldLabel.Left = (fieldBox.Left + (fieldBox.Width / 2)) - (fieldLabel.Width / 2);
            valueLabel.Left = (valueBox.Left + (valueBox.Width / 2)) - (valueLabel.Width / 2);
        }

        /// <summary>
        /// Selecting a node by keyboard refreshes the tool states just as a click does.
        /// </summary>
        private void operTree_AfterSelect(object sender, SelectEventArgs e)
        {
            operTree_Click(null, null);
        }

        }
}
