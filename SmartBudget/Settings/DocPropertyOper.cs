/*
 * Edits one OPER-type setting: a numbered list of operations, each holding a tree of conditions
 * combined by AND, OR and NOT functions. GetFromWebService fills a three-level string array from
 * the service. RenderData turns that array into the tree control and binds the field, function and
 * value combo boxes that the editing handlers then read and write. Each node carries a
 * seven-element string tag: server id, text, kind, parent id, value type, values, and a pending
 * state of "insert", "update" or empty. Edits change only tags, node texts and a list of removed
 * nodes. SaveToWebService then validates the tree, deletes the removed nodes on the server,
 * renumbers operations, sends pending nodes parent before child, and stores the operation texts as
 * the property value.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.Misc;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Interfaces;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Settings
{
    //----------------------------------------------------------------------------------------------------
    //			контроллер редактирования и хранения данных настроек типа OPER
    //----------------------------------------------------------------------------------------------------
    public class DocPropertyOper : DocPropertyBase, ISetable
    {
        const int m_baseLength = 5;     // содержит массив описывающий операцию и массив наименований полей для 
        /// <summary>
        /// Length of every tag array built in this class. Index 0 is the server id, or a random
        /// number ending in "new" for unsaved nodes. Index 1 is the text and 2 the kind
        /// ("OPERATION", "AUTO_EXPR" or "AUTO_OPERATOR_..."). Index 3 is the parent id, 4 the value
        /// type, 5 the value list or dictionary name, and 6 the pending state.
        /// </summary>
        const int m_tagLength = 7;      // этот массив описывает тег элемента дерева операций
        /// <summary>
        /// Placeholder text of a condition that has no field yet. CheckBranch rejects a condition
        /// whose field part still equals it, and ProcessFunctionChange blanks it out.
        /// </summary>
        const string m_newCondText = "Условие";
        /// <summary>
        /// Supplies the current user id sent with save and reset requests.
        /// </summary>
        readonly DocumentSettingsUsers m_users;
        /// <summary>
        /// Setting code passed to the service when reading, saving, deleting or resetting this
        /// property.
        /// </summary>
        readonly string m_settingCode = "";
        /// <summary>
        /// Filled by SaveAutomat during SaveToWebService and read back through SaveErrorMessage.
        /// Empty when no error text was produced.
        /// </summary>
        string m_saveErrMess = "";
        /// <summary>
        /// Data from GetFromWebService. [0][0] is a header row: index 0 is the automat id used in
        /// service calls, 2 and 3 are passed when inserting operations, 4 names the operation
        /// dictionary, 5 is the SQL-generation flag and 6 the caption. [1] lists the fields and [2]
        /// lists the tree rows in parent-before-children order. Null until loaded or after a load
        /// failure.
        /// </summary>
        string[][][] m_operData;
        /// <summary>
        /// Keyed by a field's index in the field combo, as a string. Each value is the field row:
        /// [0] display name, [1] code sent to the server, [2] value type, [3] comma-separated
        /// values.
        /// </summary>
        Dictionary<string, string[]> m_fieldValues;
        /// <summary>
        /// The tree and the three combo boxes and dictionary button are bound by RenderData. They
        /// stay null until it succeeds, and every editing handler uses them without a null check.
        /// </summary>
        UltraTree m_operTree;
        ComboBox m_fieldComboBox;
        ComboBox m_functionComboBox;
        ComboBox m_valueComboBox;
        UltraButton m_dictButton;
        /// <summary>
        /// Operation node created by the latest InsertOperation. It is null when the user declined
        /// to add a duplicate, and ShowNewOperationForm returns it.
        /// </summary>
        UltraTreeNode m_insertedNode;
        /// <summary>
        /// Nodes deleted in the dialog that already exist on the server, sent for deletion by
        /// FinallyDelete. The list exists only while ShowEditForm's dialog is open.
        /// </summary>
        List<UltraTreeNode> m_removedItems;
        /// <summary>
        /// Holds a cut node or a copied subtree until PasteNode attaches it. Each cut or copy
        /// replaces the previous contents.
        /// </summary>
        UltraTreeNode m_bufferNode;
        /// <summary>
        /// Cache of selected dictionary links per condition id, filled by ShowCondEditForm and sent
        /// with conditions by CheckForSave. The cache exists only while ShowEditForm's dialog is
        /// open.
        /// </summary>
        Dictionary<string, string[]> m_conditionChecks;


        public string SaveErrorMessage
        {
            get { return m_saveErrMess; }
        }

        public bool AllowSqlGen
        {
            get
            {
                // True only when data is loaded and header index 5 equals "true", ignoring case.
                return m_operData != null
                    && m_operData[0][0][5].Equals("true", System.StringComparison.InvariantCultureIgnoreCase);
            }
        }
        public string Caption
        {
            get
            {
                if (m_operData != null)
                {
                    // Caption comes from header index 6; it is empty before data is loaded.
                    return m_operData[0][0][6];
                }
                return "";
            }
        }
        //----------------------------------------------------------------------------------------------------
        public DocPropertyOper(string settCode, DocumentSettingsUsers usersLink, string[] propDescr)
            : base(propDescr)
        {
            // The setting code and user link are kept for the later service calls; nothing is
            // loaded here.
            m_users = usersLink;
            m_settingCode = settCode;
            PropertyDescription = propDescr;
        }
        /// <summary>
        /// Показать диалоговое окно для редактирования свойства настроек
        /// </summary>
        public override void ShowEditForm()
        {
            // A fresh removal list and condition cache are made for each dialog session, so
            // deletions and selections from an earlier session are not reused.
            m_dataHasChanged = false;
            m_removedItems = new List<UltraTreeNode>();
            m_conditionChecks = new Dictionary<string, string[]>();
            FormDocumentSettingsOper form = new FormDocumentSettingsOper(this);
            form.ShowDialog();
            // Either of the form's two change flags marks the property as changed.
            m_dataHasChanged = form.DataChanged || form.DataHasChanged;
            // Per-dialog state is released on close. The methods that use it can work only while
            // the dialog is open.
            m_removedItems = null;
            m_conditionChecks = null;
        }
        /// <summary>
        /// Подсчитать значение настройки
        /// </summary>
        protected override void CalcPropertyValue()
        {
            // The value is the raw automat text at description index 5. SmartSave and ResetValue
            // write that same slot.
            m_propValue = PropertyDescription[5];
        }
        /// <summary>
        /// Построить ветку дерева
        /// </summary>
        /// <param name="parentNode">родительский узел</param>
        /// <param name="propArr">массив данных для дерева</param>
        /// <param name="startIndex">индекс, с которого начнется построение дерева</param>
        /// <returns>индекс массива propArr, на котором закончено построение дерева для заданной ветви</returns>
        static int AddSubTree(UltraTreeNode parentNode, string[][] propArr, int startIndex)
        {
            // Builds the children of the row at startIndex from the flat array. Rows following it
            // belong to it while their parent id (index 3) equals its id (index 0). Each child
            // recurses first, so its own descendants are consumed before the loop looks at the
            // next row.
            int curInd = startIndex;
            string cond = propArr[startIndex][0];

            curInd++;
            Image image = AssemblyHandler.GetImage("script");
            Image image2 = AssemblyHandler.GetImage("function");
            string parentCond;

            while (curInd < propArr.Length)
            {
                // Trace: rows A, B(parent A), C(parent B), D(parent B), E(no parent). Called for
                // A, the loop adds B. The call for B adds C and D and returns 4. Row 4 has no
                // parent, so A's call also returns 4.
                parentCond = propArr[curInd][3];
                // если родитель элемента не совпадает с cond, ветка закончена
                if (parentCond != cond || parentCond == null)
                {
                    break;
                }
                // The row index becomes the node key and index 1 the text. The whole row array is
                // the tag that the editing methods later change in place.
                UltraTreeNode node = new UltraTreeNode(curInd.ToString(), propArr[curInd][1]);
                node.Tag = propArr[curInd];
                parentNode.Nodes.Add(node);
                // The returned index already skips this child's descendants, which is why curInd
                // is set from it and not simply incremented.
                int nextInd = AddSubTree(node, propArr, curInd);

                // Conditions get the script image; every other child kind gets the function image.
                if ("AUTO_EXPR".Equals(propArr[curInd][2], System.StringComparison.InvariantCultureIgnoreCase))
                {
                    node.Override.NodeAppearance.Image = image;
                }
                else
                {
                    node.Override.NodeAppearance.Image = image2;
                }

                node.Expanded = true;
                curInd = nextInd;
            }
            // Index of the first row outside this branch, where the caller continues.
            return curInd;
        }
        /// <summary>
        /// Построить дерево операций
        /// </summary>
        /// <param name="tree">дерево</param>
        /// <returns></returns>
        public bool RenderData(UltraTree tree, ComboBox fieldBox, ComboBox funcBox, ComboBox valueBox, UltraButton dictionaryButton)
        {
            // Returns false without touching the controls when nothing was loaded or the header id
            // is the "$OPER_GET_ERROR$" marker.
            ClientLogger.Debug("Строим дерево операций.");
            if (m_operData == null || tree == null || "$OPER_GET_ERROR$".Equals(m_operData[0][0][0], System.StringComparison.InvariantCultureIgnoreCase))
            {
                ClientLogger.Error("Ошибка построения дерева операций.");
                return false;
            }
            try
            {
                // Keeps the controls for the editing handlers. They stay bound even if building
                // the tree fails below.
                m_operTree = tree;
                m_fieldComboBox = fieldBox;
                m_functionComboBox = funcBox;
                m_valueComboBox = valueBox;
                m_dictButton = dictionaryButton;
                // The field map is rebuilt per render, so its keys always match the indices of the
                // field combo that is being refilled.
                m_fieldValues = new Dictionary<string, string[]>();
                // Выводим список полей классификатора
                fieldBox.Items.Clear();
                string[][] fvalues = m_operData[1];
                foreach (string[] fvalue in fvalues)
                {
                    // Items.Add returns the new item's index. That index, as a string, is the key
                    // ProcessFieldChange and CheckForSave later use to find the field row.
                    int ind = fieldBox.Items.Add(fvalue[0]);
                    m_fieldValues.Add(ind.ToString(), fvalue);
                }
                int i = 0;
                tree.Nodes.Clear();
                Image image = AssemblyHandler.GetImage("operation");
                // Each pass adds one root operation. AddSubTree returns the index after its
                // subtree, so i jumps straight to the next operation row.
                while (i < m_operData[2].Length)
                {
                    string[] row = m_operData[2][i];
                    UltraTreeNode node = new UltraTreeNode(i.ToString(), row[1]);
                    node.Tag = row;
                    node.Override.NodeAppearance.Image = image;
                    tree.Nodes.Add(node);
                    i = AddSubTree(node, m_operData[2], i);
                    node.Expanded = true;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while building leaves a partly filled tree and reports false.
                ClientLogger.Error("Ошибка построения дерева операций. ", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Проверить является ли узел операцией
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsOperation(UltraTreeNode node)
        {
            // Each of the four type tests below reads the tag's kind at index 2. They return false
            // for a missing node, a missing or non-array tag, or an exception such as a tag
            // shorter than three items.
            if (node == null || node.Tag == null)
            {
                return false;
            }
            try
            {
                string[] res = node.Tag as string[];
                if (res == null)
                {
                    return false;
                }
                return "OPERATION".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase);
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли операцией). ", ex);
            }
            return false;
        }
        /// <summary>
        /// Проверить является ли узел функцией
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsFunction(UltraTreeNode node)
        {
            // Any kind containing "AUTO_OPERATOR_" counts as a function: AND, OR and NOT alike.
            if (node == null || node.Tag == null)
            {
                return false;
            }
            try
            {
                var res = node.Tag as string[];
                if (res == null)
                {
                    return false;
                }
                return res[2].IndexOf("AUTO_OPERATOR_") >= 0;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли функцией). ", ex);
            }
            return false;
        }
        /// <summary>
        /// Проверить является ли узел условием
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsCondition(UltraTreeNode node)
        {
            // A condition is a node whose kind is "AUTO_EXPR", compared without case.
            if (node == null || node.Tag == null)
            {
                return false;
            }
            try
            {
                var res = node.Tag as string[];
                if (res == null)
                {
                    return false;
                }
                return "AUTO_EXPR".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase);
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием). ", ex);
            }
            return false;
        }
        /// <summary>
        /// Проверить содержит ли условие ссылку на справочник
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool HasDictionary(UltraTreeNode node)
        {
            // Dictionary conditions have value type "Справочник". Their values are chosen through
            // ShowCondEditForm rather than typed into the value combo.
            if (node == null || node.Tag == null)
            {
                return false;
            }
            try
            {
                var res = node.Tag as string[];
                if (res == null)
                {
                    return false;
                }
                return "AUTO_EXPR".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase)
                    && "Справочник".Equals(res[4], System.StringComparison.InvariantCultureIgnoreCase);
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием). ", ex);
            }
            return false;
        }
        /// <summary>
        /// Заполнить комбобоксы для условия
        /// </summary>
        /// <param name="node"></param>
        public void SetConditionCombos(UltraTreeNode node)
        {
            // Loads the combos from a condition node. Other nodes are ignored.
            if (!IsCondition(node))
            {
                return;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                return;
            }
            // StripCondition splits the node text into field, function and value parts, read here
            // as indices 0, 1 and 2.
            string[] exprAr = DocumentSettingsCommon.StripCondition(node.Text);
            // устанавливаем текущее поле
            m_fieldComboBox.SelectedIndex = m_fieldComboBox.Items.IndexOf(exprAr[0].Trim());

            // The value combo starts as free text with only the current value. A list-typed field
            // switches it to a fixed drop-down filled from the comma list at index 5.
            m_valueComboBox.DropDownStyle = ComboBoxStyle.Simple;
            m_valueComboBox.Items.Clear();
            if ("Список значений".Equals(res[4], System.StringComparison.InvariantCultureIgnoreCase))
            {
                string[] values = res[5].Split(',');
                foreach (string value in values)
                {
                    m_valueComboBox.Items.Add(value);
                }
                m_valueComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            else
            {
                m_valueComboBox.Items.Add(exprAr[2]);
            }

            m_functionComboBox.Items.Clear();
            // Every condition offers equality and the two empty checks. Only "Числовое значение"
            // fields also get the four ordering operators.
            string[] funcs = { "=", "<>", "= Пусто", "= Не пусто" };
            foreach (string func in funcs)
            {
                m_functionComboBox.Items.Add(func);
            }

            if ("Числовое значение".Equals(res[4], System.StringComparison.InvariantCultureIgnoreCase))
            {
                string[] maths = { "<", "<=", ">", ">=" };
                foreach (string mat in maths)
                {
                    m_functionComboBox.Items.Add(mat);
                }
            }
            // For an ordinary comparison, the function and value are selected by their text.
            if ((exprAr[2] != "Пусто") && (exprAr[2] != "Не пусто"))
            {
                m_functionComboBox.SelectedIndex = m_functionComboBox.Items.IndexOf(exprAr[1]);
                m_valueComboBox.SelectedIndex = m_valueComboBox.Items.IndexOf(exprAr[2]);
            }
            else
            {
                // For an empty check, the value box holds a single blank entry and is disabled
                // together with the dictionary button.
                m_valueComboBox.Items.Clear();
                m_valueComboBox.Items.Add("");
                m_valueComboBox.SelectedIndex = 0;
                m_valueComboBox.Enabled = false;
                m_dictButton.Enabled = false;
                // The function item is rebuilt from two text parts: "=" and "Пусто" give the combo
                // item "= Пусто".
                m_functionComboBox.SelectedIndex = m_functionComboBox.Items.IndexOf(string.Format("{0} {1}", exprAr[1],
                                                                                          exprAr[2]));
            }
        }
        /// <summary>
        /// реакция на изменение поля
        /// </summary>
        /// <param name="node"></param>
        /// <param name="clearValue"></param>
        public void ProcessFieldChange(UltraTreeNode node, bool clearValue)
        {
            // Handles a new field selection. It rewrites the node text and copies the field's
            // value type and list into the tag. Nothing happens for non-conditions or when no
            // field is selected.
            if (!IsCondition(node))
            {
                return;
            }
            if (m_fieldComboBox.SelectedIndex < 0)
            {
                return;
            }

            string[] res = node.Tag as string[];
            if (res == null)
            {
                return;
            }
            string[] strs = DocumentSettingsCommon.StripCondition(node.Text);
            string field = m_fieldComboBox.Items[m_fieldComboBox.SelectedIndex] as string;
            // Only the field part of the text changes. The function and value stay unless
            // clearValue asks to blank the value.
            strs[0] = field;
            // обнуляем значение
            if (clearValue)
            {
                strs[2] = "";
            }
            node.Text = string.Join(" ", strs);

            // The field row is found by the combo's selected index, using the key scheme set up in
            // RenderData.
            string[] fvalues = m_fieldValues[m_fieldComboBox.SelectedIndex.ToString()];
            if (fvalues == null)
            {
                return;
            }
            // Value type and value list follow the new field, so SetConditionCombos below rebuilds
            // the function and value choices for it.
            res[4] = fvalues[2];
            res[5] = fvalues[3];
            // Unsaved nodes stay "insert"; any node already stored becomes "update" so
            // CheckForSave sends it again.
            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                res[6] = "update";
            }
            SetConditionCombos(node);
        }
        /// <summary>
        /// реакция на изменение функции
        /// </summary>
        /// <param name="node"></param>
        public void ProcessFunctionChange(UltraTreeNode node)
        {
            if (!IsCondition(node))
            {
                return;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                return;
            }
            string[] strs = DocumentSettingsCommon.StripCondition(node.Text);
            // Reads the selected function; a selection index of -1 here would throw.
            string func = m_functionComboBox.Items[m_functionComboBox.SelectedIndex] as string;
            // A node still showing the placeholder gets an empty field part, so the placeholder
            // never ends up in the saved text as a field name.
            if (strs[0].Trim().Equals(m_newCondText, System.StringComparison.InvariantCultureIgnoreCase))
            {
                strs[0] = "";
            }
            strs[1] = func;
            // The empty checks carry no value. The value part is blanked and value entry is locked
            // until another function is chosen.
            if ("= Пусто".Equals(func, System.StringComparison.InvariantCultureIgnoreCase)
                || "= Не пусто".Equals(func, System.StringComparison.InvariantCultureIgnoreCase))
            {
                strs[2] = "";
                m_valueComboBox.Items.Clear();
                m_valueComboBox.Items.Add("");
                m_valueComboBox.SelectedIndex = 0;
                m_valueComboBox.Enabled = false;
                m_dictButton.Enabled = false;
            }
            else
            {
                // For ordinary functions the value can be typed only when the condition is not
                // dictionary-based.
                m_valueComboBox.Enabled = !HasDictionary(node);
            }

            node.Text = string.Join(" ", strs);
            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                res[6] = "update";
            }
        }
        /// <summary>
        /// реакция на изменение значения проверки
        /// </summary>
        /// <param name="node"></param>
        public void ProcessValueChange(UltraTreeNode node)
        {
            // Copies the typed value into the node text. Dictionary conditions are skipped, since
            // their value comes from ShowCondEditForm.
            if (!IsCondition(node))
            {
                return;
            }
            if (HasDictionary(node))
            {
                return;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                return;
            }
            string[] strs = DocumentSettingsCommon.StripCondition(node.Text);
            strs[2] = m_valueComboBox.Text;
            node.Text = string.Join(" ", strs);
            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                res[6] = "update";
            }
        }
        /// <summary>
        /// вставить новый лист операции
        /// </summary>
        /// <param name="selectStr"></param>
        /// <param name="closeCode"></param>
        /// <returns></returns>
        public ServerResult InsertOperation(string selectStr, string closeCode)
        {
            ClientLogger.Debug("Вставляем операцию в дерево. ");
            try
            {
                // Создаем новую операцию
                int maxInd = 0;
                // The new operation number is one more than the number in front of the last root
                // node's first '-'. For example, a last node "3 - 105 Name" gives 4. A root text
                // without a leading number makes int.Parse throw, which is reported as an error
                // result.
                if (m_operTree.Nodes.Count > 0)
                {
                    // получаем индекс последней операции в дереве
                    string[] lastChild = m_operTree.Nodes[m_operTree.Nodes.Count - 1].Text.Split('-');
                    maxInd = int.Parse(lastChild[0].Trim());
                }

                string[] operRow = new string[m_tagLength];
                // The operation text is the close code followed by the display string, and the
                // node text is "number - code text". CheckForSave later parses the number and code
                // back out of this form.
                string opText = string.Format("{0} {1}", closeCode, selectStr);
                operRow[0] = "";
                operRow[1] = string.Format("{0} - {1}", maxInd + 1, opText);
                operRow[2] = "OPERATION";
                operRow[6] = "insert";

                // проверяем нет ли в настройках уже такой операции
                int i = 0;
                bool hasOperation = false;
                // A duplicate is any root node whose text contains the same code-and-name text.
                // Only then is the user asked whether to add it anyway.
                while (i < m_operTree.Nodes.Count && !hasOperation)
                {
                    hasOperation = m_operTree.Nodes[i].Text.IndexOf(opText) >= 0;
                    i++;
                }
                if (!hasOperation
                    || MessageBox.Show("В документе операция уже присутствует. Добавить еще?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    UltraTreeNode node = new UltraTreeNode(operRow[1]);
                    node.Tag = operRow;
                    node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("operation");
                    m_operTree.Nodes.Add(node);
                    // Remembered so ShowNewOperationForm can return the created node. It is
                    // cleared when the user declines.
                    m_insertedNode = node;
                }
                else
                {
                    m_insertedNode = null;
                }
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка вставки операции в дерево. ", ex);
                // Failures come back as an error result built from the exception; success returns
                // a result holding true.
                return ServiceWrapper.GetResultObject(null, ex);
            }
            return ServiceWrapper.GetResultObject(null, true);
        }
        /// <summary>
        /// открыть форму для операции
        /// </summary>
        /// <returns></returns>
        public UltraTreeNode ShowNewOperationForm()
        {
            // The operation dictionary is the schema named at header index 4. A failure to load
            // the schema, load the data or pick a value returns null.
            DocumentSchema schema = new DocumentSchema(m_operData[0][0][4]);
            ObjectManager objectManager = ObjectManager.PrepareManager(schema);
            if (objectManager == null || objectManager.Load() == null)
            {
                ClientLogger.Error("Не удалось загрузить схему справочника.");
                return null;
            }
            Dictionary dict =
                Dictionary.PrepareDictionary(m_operData[0][0][4], new string[] { schema.CloseCode });
            if (!dict.GetDictionaryWithProgress())
            {
                return null;
            }
            dict.MarkerEnabled = false;
            if (!dict.Show())
            {
                return null;
            }

            // Returns null when ShowErrMsg flags the insert result as an error. Otherwise returns
            // the new node, which is null when a duplicate was declined.
            if (CommonUtils.ShowErrMsg(InsertOperation(dict.DisplayString, dict.Values[0]), "Ошибка вставки операции. "))
            {
                return null;
            }
            return m_insertedNode;
        }

        /// <summary>
        /// удалить элемент
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool DeleteElem(UltraTreeNode node)
        {
            ClientLogger.Debug("Удаляем элемент дерева.");
            try
            {
                string[] res = node.Tag as string[];
                // Only elements already stored on the server (empty or "update" state) need deletion
                // there. Unsaved "insert" nodes are simply dropped.
                if (res != null && !"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // Kept with its whole subtree, so FinallyDelete can later send the server id
                    // from its tag.
                    m_removedItems.Add(node);
                }
                // The node leaves the tree at once; the server is only changed when the settings
                // are saved.
                node.Remove();
                return true;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка удаления элемента из дерева. ", ex);
                return false;
            }
        }
        /// <summary>
        /// открыть форму для условия
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public UltraTreeNode ShowNewConditionForm(UltraTreeNode node)
        {
            // Adds under the given node, or wraps nodes in a new NOT function. Returns the created
            // node, or null when there is no tagged target, the user cancels, or an error occurs.
            if (node == null)
            {
                ClientLogger.Warn("Невозможно вставить новое значение, node == null");
                return null;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                ClientLogger.Warn("Невозможно вставить новое значение, node == null");
                return null;
            }

            UltraTreeNode newNode;
            try
            {
                bool isNew;
                // On a function, the user chooses: Yes wraps in NOT, No adds a plain condition as
                // a child, and Cancel aborts.
                if (res[2].IndexOf("AUTO_OPERATOR_", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    FormDocumentSettingsOperAsk form = new FormDocumentSettingsOperAsk(FormDocumentSettingsOperAsk.DialogAskMode.OperAsk);
                    DialogResult dlgRes = form.ShowDialog();
                    isNew = (dlgRes == DialogResult.Yes);
                    if (dlgRes == DialogResult.Cancel)
                    {
                        return null;
                    }
                }
                else
                {
                    // On a condition, or on an operation that already has children, a NOT wrapper
                    // is made. Only an empty operation gets a plain condition directly.
                    isNew = !"OPERATION".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase)
                    || node.Nodes.Count != 0;
                }
                string[] condRow = new string[m_tagLength];
                // A random number with the suffix "new" marks an id the server has not issued.
                // GetConditionChecked returns an empty selection for such ids without asking the
                // service.
                condRow[0] = string.Format("{0}new", new System.Random().Next());
                condRow[6] = "insert";

                // если добавление идет к операции или к условию, входящему в функцию
                if (isNew)
                {
                    // The NOT goes into the operation itself when the target is an operation, and
                    // into the target's parent otherwise.
                    UltraTreeNode parent = node;
                    if (!"OPERATION".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        parent = node.Parent;
                    }
                    // The NOT node takes the target's place in its parent's list (the first place in
                    // an operation's own list) before the existing nodes are moved under it.
                    newNode = parent.Nodes.Insert(ReferenceEquals(parent, node) ? 0 : node.Index, new System.Random().Next().ToString(), "НЕ");
                    condRow[1] = "НЕ";
                    condRow[2] = "AUTO_OPERATOR_NOT";
                    // Unless the target is a condition, every other node in the parent's list
                    // moves under the new NOT. This means all of an operation's children, or all
                    // siblings of a function. A condition target moves alone.
                    if (res[2] != "AUTO_EXPR")
                    {
                        // The children are copied to a list first, because removing nodes from the
                        // collection being enumerated would break the loop.
                        foreach (UltraTreeNode subNode in new List<UltraTreeNode>(System.Linq.Enumerable.Cast<UltraTreeNode>(parent.Nodes)))
                        {
                            if (!ReferenceEquals(newNode, subNode))
                            {
                                subNode.Remove();
                                newNode.Nodes.Add(subNode);
                            }
                        }
                    }
                    else
                    {
                        node.Remove();
                        newNode.Nodes.Add(node);
                    }
                    newNode.Override.NodeAppearance.Image = AssemblyHandler.GetImage("function");
                    newNode.Expanded = true;
                }
                else
                {
                    // A plain condition starts with the placeholder text, no parent id and value
                    // type "CONDITION". CheckBranch keeps it from being saved until a field and
                    // function are chosen.
                    newNode = new UltraTreeNode(new System.Random().Next().ToString(), m_newCondText);
                    newNode.Override.NodeAppearance.Image = AssemblyHandler.GetImage("script");
                    condRow[1] = m_newCondText;
                    condRow[2] = "AUTO_EXPR";
                    condRow[3] = null;
                    condRow[4] = "CONDITION";
                    node.Nodes.Add(newNode);
                }
                // The same tag is used for both kinds, and it is marked "insert" so CheckForSave
                // creates it on the server.
                newNode.Tag = condRow;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка вставки нового элемента. ", ex);
                return null;
            }
            return newNode;
        }

        /// <summary>
        /// Lets the user change a function's operator from the logical-operator dictionary. It
        /// returns false for non-functions or when the pick is cancelled.
        /// </summary>
        public static bool ShowEditFunctionForm(UltraTreeNode node)
        {
            if (!IsFunction(node))
            {
                return false;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                ClientLogger.Error("Ошибка редактирования функции. Tag == null");
                return false;
            }
            Dictionary dict = Dictionary.PrepareDictionary("DICTIONARY_SETTINGS_LOGICAL", new string[] { "CODE" });
            dict.MarkerEnabled = false;
            dict.IsCacheable = false;
            // The offered choices depend on the child count. With two or more children NOT is
            // hidden; with zero or one child AND and OR are hidden. This matches CheckBranch,
            // which allows NOT with one child and AND/OR with several.
            dict.CustomFilter = node.Nodes.Count > 1 ? "CODE<>'AUTO_OPERATOR_NOT'" : "CODE<>'AUTO_OPERATOR_AND' AND CODE<>'AUTO_OPERATOR_OR'";
            if (!dict.GetDictionaryWithProgress())
            {
                return false;
            }
            dict.Filtered = true;
            if (!dict.Show())
            {
                return false;
            }
            string funcText = "";
            // The chosen code replaces the kind. Any code other than the three known ones leaves
            // the text empty.
            res[2] = dict.Values[0];
            if ("AUTO_OPERATOR_AND".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase))
            {
                funcText = "И";
            }
            if ("AUTO_OPERATOR_OR".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase))
            {
                funcText = "ИЛИ";
            }
            if ("AUTO_OPERATOR_NOT".Equals(res[2], System.StringComparison.InvariantCultureIgnoreCase))
            {
                funcText = "НЕ";
            }
            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                res[6] = "update";
            }
            res[1] = funcText;
            // Both the tag text and the node text get the operator word.
            node.Text = funcText;
            return true;
        }
        /// <summary>
        /// вырезать элемент
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool CutNode(UltraTreeNode node)
        {
            ClientLogger.Debug("Вырезаем элемент дерева.");
            try
            {
                // The node is detached but kept whole in the buffer. It is not added to the
                // removal list, so PasteNode can put it back.
                m_bufferNode = node;
                node.Remove();
                string[] res = m_bufferNode.Tag as string[];
                if (res != null)
                {
                    // A cut node keeps its server id. It is marked for update so that saving
                    // re-sends it under its new parent; a node not yet saved stays "insert".
                    if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        res[6] = "update";
                    }
                    return true;
                }
                ClientLogger.Error("Ошибка вырезания элемента. Tag == null.");
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка операции 'Вырезать'. ", ex);
            }
            return false;
        }
        /// <summary>
        /// скопировать элемент
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool CopyNode(UltraTreeNode node)
        {
            ClientLogger.Debug("Копируем элемент дерева");
            try
            {
                // The copy is a separate subtree, so the original stays in the tree.
                m_bufferNode = DocumentSettingsCommon.FullCopyNode(node);
                string[] res = m_bufferNode.Tag as string[];
                if (res != null)
                {
                    // Only the copied top node's tag is set to "insert" here, so saving creates it
                    // rather than updating the original's record.
                    res[6] = "insert";
                    return true;
                }
                ClientLogger.Error("Ошибка копирования элемента. Tag == null.");
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка операции 'Копировать'. ", ex);
            }
            return false;
        }
        /// <summary>
        /// вставить элемент
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public bool PasteNode(UltraTreeNode parentNode)
        {
            try
            {
                // The buffer is emptied after a paste, so each cut or copy can be pasted once.
                parentNode.Nodes.Add(m_bufferNode);
                m_bufferNode = null;
                return true;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка операции 'Вставить'. ", ex);
            }
            return false;
        }
        /// <summary>
        /// переместить операцию
        /// </summary>
        /// <param name="operNodeInd">индекс операции для перемещения</param>
        /// <param name="downMove">указывает в какую сторону переместить операцию: false-вверх, true - вниз</param>
        /// <returns></returns>
        public bool MoveOperationOneStep(int operNodeInd, bool downMove)
        {
            // Swaps an operation with its neighbour both in position and in leading number. It
            // returns false when the index is outside the tree or the operation is already first
            // (moving up) or last (moving down).
            if (operNodeInd < 0 || operNodeInd >= m_operTree.Nodes.Count)
            {
                ClientLogger.Debug("Невозможно переместить операцию. Индекс операции выходит за пределы дерева");
                return false;
            }
            UltraTreeNode node1 = m_operTree.Nodes[operNodeInd];
            UltraTreeNode node2 = null;
            // The leading number is taken from the text before the first '-'. Joining with '-'
            // afterwards restores the rest of the text unchanged.
            string[] splitCur = node1.Text.Split('-');
            int calCurInd = int.Parse(splitCur[0].Trim());
            if (downMove)
            {
                if (operNodeInd < m_operTree.Nodes.Count - 1)
                {
                    node2 = m_operTree.Nodes[operNodeInd + 1];
                    node1.Reposition(m_operTree.Nodes, operNodeInd + 1);
                }
            }
            else
            {
                if (operNodeInd > 0)
                {
                    node2 = m_operTree.Nodes[operNodeInd - 1];
                    node1.Reposition(m_operTree.Nodes, operNodeInd - 1);
                }
            }
            if (node2 == null)
            {
                return false;
            }
            string[] splitNode2 = node2.Text.Split('-');
            int calcNode2Ind = int.Parse(splitNode2[0].Trim());
            // Example: "1 - A" at index 0 moved down past "2 - B" ends as "2 - A" at index 1, and
            // the other becomes "1 - B".
            splitCur[0] = calcNode2Ind.ToString();
            node1.Text = string.Join("-", splitCur);
            splitNode2[0] = calCurInd.ToString();
            node2.Text = string.Join("-", splitNode2);
            return true;
        }
        /// <summary>
        /// проверка ветки дерева
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        static bool CheckBranch(UltraTreeNode node, out UltraTreeNode errNode, out string errorMessage)
        {
            // Validates one subtree. It returns false with the offending node and a message on the
            // first problem found. A node without a tag array, or a kind not listed below, fails
            // with an empty message and no error node.
            string[] res = node.Tag as string[];
            errorMessage = "";
            errNode = null;
            if (res == null)
            {
                ClientLogger.Error("Ошибка проверки. Tag == null");
                return false;
            }
            bool result = false;
            switch (res[2])
            {
                // An operation is valid empty. Otherwise only its first child is checked, as the
                // single top node of its condition tree.
                case "OPERATION":
                    result = true;
                    if (node.HasNodes)
                    {
                        result = CheckBranch(node.Nodes[0], out errNode, out errorMessage);
                    }

                    break;
                case "AUTO_OPERATOR_NOT":
                    if (!node.HasNodes)
                    {
                        errNode = node;
                        errorMessage = "Функция не содержит условий выбора.";
                        break;
                    }
                    // NOT must hold exactly one child, and that child must be valid too.
                    result = node.Nodes.Count == 1;
                    if (result)
                    {
                        result = CheckBranch(node.Nodes[0], out errNode, out errorMessage);
                        break;
                    }
                    errNode = node;
                    errorMessage = "Функция 'Не' содержит более одного условия.";
                    break;
                case "AUTO_OPERATOR_OR":
                case "AUTO_OPERATOR_AND":
                    {
                        if (!node.HasNodes)
                        {
                            errNode = node;
                            errorMessage = "Функция не содержит условий выбора.";
                            break;
                        }
                        // AND and OR need at least two children. Each is checked in order, and the
                        // first invalid child's node and message are passed up.
                        result = node.Nodes.Count > 1;
                        if (result)
                        {
                            foreach (UltraTreeNode node2 in node.Nodes)
                            {
                                if (CheckBranch(node2, out errNode, out errorMessage))
                                {
                                    continue;
                                }
                                result = false;
                                break;
                            }
                            break;
                        }
                        errNode = node;
                        errorMessage = "Функция содержит только одно условие.";
                        break;
                    }
                case "AUTO_EXPR":
                    {
                        string[] strs = DocumentSettingsCommon.StripCondition(node.Text);
                        // A condition needs a chosen field (not blank and not the placeholder) and
                        // a function.
                        if (string.IsNullOrEmpty(strs[0]) || strs[0] == m_newCondText)
                        {
                            errNode = node;
                            errorMessage = "Операция содержит неопределенное условие.";
                            break;
                        }
                        if (string.IsNullOrEmpty(strs[1]))
                        {
                            errNode = node;
                            errorMessage = "Условие содержит неопределенное значение функции.";
                            break;
                        }
                        // With a value present, the condition passes, except that a numeric field
                        // must hold digits only unless the value is an empty-check word.
                        if (!string.IsNullOrEmpty(strs[2]))
                        {
                            result = true;
                            if (!(res[4] != "Числовое значение") && strs[2] != "Пусто" && strs[2] != "Не пусто")
                            {
                                // Digits only: "12" passes, while "-5" and "1.5" fail. The value of an
                                // empty check ("= Пусто", "= Не пусто") is not a number to check.
                                result = Regex.IsMatch(strs[2], @"^\d*$");
                                if (!result)
                                {
                                    errNode = node;
                                    errorMessage = "Строка содержит не только числа.";
                                }
                            }
                            break;
                        }
                        // With no value, only "= Пусто" and "= Не пусто" are accepted.
                        if (!("= Пусто".Equals(strs[1], System.StringComparison.InvariantCultureIgnoreCase)
                            || "= Не пусто".Equals(strs[1], System.StringComparison.InvariantCultureIgnoreCase)))
                        {
                            errNode = node;
                            errorMessage = "В условии не указано значении сравенения.";
                            break;
                        }
                        result = true;
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        /// проверить автомат на корректность заполнения
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool CheckAutomat(out string errorMessage)
        {
            // Checks each operation in tree order. On the first failure, the offending node is
            // made active and selected so the user sees it, and the message is returned.
            errorMessage = "";
            foreach (UltraTreeNode node in m_operTree.Nodes)
            {
                UltraTreeNode errNode;
                if (CheckBranch(node, out errNode, out errorMessage))
                {
                    continue;
                }
                m_operTree.ActiveNode = errNode;
                errNode.Selected = true;
                return false;
            }
            return true;
        }

        public static void PrintAutomat()
        {

        }
        /// <summary>
        /// показать диалоговое окно выбора данных для условия
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool ShowCondEditForm(UltraTreeNode node)
        {
            // Opens the dictionary picker for a dictionary condition, pre-checking its current
            // selection. It stores the new links and shows the chosen display string as the value.
            if (node == null)
            {
                ClientLogger.Error("Ошибка редактирования условия. node == null.");
                return false;
            }
            string[] res = node.Tag as string[];
            if (res == null)
            {
                ClientLogger.Error("Ошибка редактирования условия. tag == null.");
                return false;
            }
            ServerResult cres;
            string[] checks = null;
            // The selection is fetched from the service once per condition id and then cached in
            // m_conditionChecks for the rest of the dialog.
            if (m_conditionChecks.ContainsKey(res[0]))
            {
                checks = m_conditionChecks[res[0]];
            }
            else
            {
                cres = GetConditionChecked(res[0]);
                if (!CommonUtils.ShowErrMsg(cres, "Ошибка получения списка выделенных элементов. "))
                {
                    checks = (cres as ServerQueryResult).D as string[];
                }
                // A failed fetch is not cached, so the next attempt fetches again.
                if (checks == null)
                {
                    return false;
                }
                m_conditionChecks[res[0]] = checks;
            }
            // Index 5 of a dictionary condition names the dictionary. The cached links are passed
            // as one comma-joined string to pre-check them.
            var form = VALSANO.Web.SmartBudget.DocumentClasses.Dictionary.PrepareDictionary(res[5], string.Join(",", checks));
            if (!form.GetDictionaryWithProgress())
            {
                return false;
            }
            if (!form.Show())
            {
                return false;
            }
            // A picker that returns no links leaves the condition and its state untouched.
            if (form.SelectedLinks == null)
            {
                return false;
            }

            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                res[6] = "update";
            }
            // The new links replace the cache entry, which CheckForSave sends with the condition.
            m_conditionChecks[res[0]] = form.SelectedLinks;
            string[] strs = DocumentSettingsCommon.StripCondition(node.Text);
            strs[2] = form.DisplayString;
            node.Text = string.Join(" ", strs);
            // Unlike the combo handlers, this one also copies the new text into the tag at index
            // 1. CheckForSave reads that index when packing a new function's children.
            res[1] = node.Text;
            return true;

        }
        /// <summary>
        /// получить выбранные checkbox-ы условия по WEB
        /// </summary>
        /// <param name="elemLink">ссыдка на родителя условия (функции)</param>
        /// <returns></returns>
        private ServerResult GetConditionCheckedByWebService(string elemLink)
        {
            // Asks the service for the links checked for a condition of this setting and automat.
            // On success the packed bytes are unpacked into a string array in place of the raw
            // data.
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                ServerQueryResult res = cRes.Service.GetConditionCheckedCodes(SmartClientSettings.ConnectionString,
                                                                          m_settingCode, m_operData[0][0][0],
                                                                          elemLink);
                if (res.S)
                {
                    res.D = Misc.UnPackData<string[]>(res.D as byte[]);
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении списка выбранных элементов : {0}",
                                                     res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения выделенных значений условия через WEB-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// получить список выбранных checkbox-ов для справочника
        /// ... для условия
        /// ... для логического узла
        /// </summary>
        /// <param name="elemLink">ссылка для  данных, по которым ведется поиск</param>. Для условия - ссылка на саму функцию, для функции - ссылка на родительскую функцию, для самой функции - null
        /// <returns></returns>
        private ServerResult GetConditionChecked(string elemLink)
        {
            try
            {
                // Ids ending in "new" have never been saved, so an empty selection is returned
                // without a service call.
                if (elemLink.Contains("new"))
                {
                    return ServiceWrapper.GetResultObject(new string[] { }, true);
                }
                ServerResult res = GetConditionCheckedByWebService(elemLink);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении отмеченных элементов : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения выделенных элементов. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// удалить автомат через WEB
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        private ServerResult OperDeleteByWebService(string[] vals)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Deletes one operation; vals carries its id and its number.
                ServerResult res = cRes.Service.OperDelete(SmartClientSettings.ConnectionString, m_operData[0][0][0], m_settingCode, vals);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при удалении операции : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка удаления данных на сервере для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// удалить автомат через WEB
        /// </summary>
        /// <param name="val">идентификатор узла для удаления</param>
        /// <returns></returns>
        private static ServerResult ItemDeleteByWebService(string val)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Deletes a single function or condition by its id.
                ServerQueryResult res = cRes.Service.DeleteOperItem(SmartClientSettings.ConnectionString,val);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при удалении элемента дерева : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных на сервере для условия или функции. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// непосредственное удаление автоматов
        /// </summary>
        /// <returns></returns>
        private ServerResult FinallyDelete()
        {
            ClientLogger.Debug("Удаляем указанные элементы из дерева.");
            // The starting result is success only when there is nothing to delete. Each sent
            // deletion then replaces it, and the loop stops at the first one the service rejects.
            ServerResult cRes = ServiceWrapper.GetResultObject(null, m_removedItems == null || m_removedItems.Count == 0);
            if (m_removedItems == null)
            {
                return cRes;
            }
            foreach (UltraTreeNode node in m_removedItems)
            {
                if (node == null)
                {
                    ClientLogger.Error("Ошибка удаления элемента. node == null.");
                    continue;
                }
                string[] res = node.Tag as string[];
                if (res == null)
                {
                    ClientLogger.Error("Ошибка удаления элемента. Tag == null.");
                    continue;
                }
                try
                {
                    if (IsOperation(node))
                    {
                        // An operation's number is read from its "N - ..." text and sent with its
                        // id; other nodes are deleted by id alone.
                        Regex rg = new Regex(@"^(\d+)\s*-\s*.*$");
                        var m = rg.Match(node.Text);
                        cRes = OperDeleteByWebService(new string[] { res[0], m.Groups[1].Value.Trim() });
                    }
                    else
                    {
                        cRes = ItemDeleteByWebService(res[0]);
                    }
                    if (!cRes.S)
                    {
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    ClientLogger.Error("Ошибка окончательного удаления элемента дерева. ", ex);
                    cRes = ServiceWrapper.GetResultObject(null, ex);
                }
            }
            return cRes;
        }
        /// <summary>
        /// перенумировать операции дерева
        /// </summary>
        /// <returns></returns>
        private bool ReorderOperations()
        {
            try
            {
                // Renumbers root operations 1, 2, 3... in tree order, and fails if any root text
                // does not start with digits. Example: "3 - 105 Name" in first place becomes "1-
                // 105 Name". The save regex still accepts this, since spaces around '-' are
                // optional there.
                Regex rg = new Regex(@"^(\d+)(.*)$");
                int newInd = 0;
                foreach (UltraTreeNode node in m_operTree.Nodes)
                {
                    if (!rg.IsMatch(node.Text))
                    {
                        ClientLogger.Error("Не удалось перенумеровать операции. Ошибка формата названия.");
                        return false;
                    }
                    // newInd is the current node's position at this point, so this reads the same
                    // node as the loop variable.
                    var m = rg.Match(m_operTree.Nodes[newInd].Text);
                    newInd++;
                    node.Text = string.Format("{0}{1}", newInd, m.Groups[2].Value.Trim());
                }
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка перенумерации операций. ", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// непосредственно вставить новую операцию
        /// </summary>
        /// <returns></returns>
        private ServerResult InsertOperationFinally(string opNum, string opCode)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Creates an operation from header indices 2 and 3, with the operation number and
                // code. On success the data holds the new id.
                ServerQueryResult res = cRes.Service.InsertOperation(SmartClientSettings.ConnectionString,
                                                                        m_operData[0][0][2], m_operData[0][0][3],
                                                                        new string[] { opNum, opCode });
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при вставке операции: {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// непосредственно вставить новую функцию
        /// </summary>
        /// <param name="funcType"></param>
        /// <param name="parentLink"></param>
        /// <param name="childObjects"></param>
        /// <returns></returns>
        private static ServerResult InsertFunctionFinally(string funcType, string parentLink, string[] childObjects)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Creates a function of the given type under parentLink; childObjects lists the
                // existing children to attach.
                ServerQueryResult res = cRes.Service.FuncInsert(SmartClientSettings.ConnectionString,
                                                                        funcType, parentLink, childObjects);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при вставке функции : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// непосредственно обновить функцию
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="funcType"></param>
        /// <param name="parentLink"></param>
        /// <returns></returns>
        private static ServerResult UpdateFunctionFinally(string oid, string funcType, string parentLink)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Updates a function's type and parent by its id.
                ServerQueryResult res = cRes.Service.FuncUpdate(SmartClientSettings.ConnectionString,
                                                                        parentLink, oid, funcType);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при обновлении функции : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// непосредственно вставить новое условие
        /// </summary>
        /// <param name="condParams"></param>
        /// <param name="checks"></param>
        /// <param name="parentLink"></param>
        /// <returns></returns>
        private static ServerResult InsertConditionFinally(string[] condParams, string[] checks, string parentLink)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Creates a condition under parentLink from its parameters and selected links. On
                // success the data holds the new id.
                ServerQueryResult res = cRes.Service.InsertCondition(SmartClientSettings.ConnectionString, condParams, checks, parentLink);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при вставке условия : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// непосредственно обновить условие
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="condParams"></param>
        /// <param name="checks"></param>
        /// <param name="parentLink"></param>
        /// <returns></returns>
        private static bool UpdateConditionFinally(string oid, string[] condParams, string[] checks, string parentLink)
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return false;
                }
                // Unlike the other senders, this one reports only success or failure, not the
                // service result.
                ServerQueryResult res = cRes.Service.UpdateCondition(SmartClientSettings.ConnectionString, oid, condParams, checks, parentLink);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при при обновлении условия : {0}", res.L));
                }
                return res.S;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return false;
            }
        }
        /// <summary>
        /// проверять и сохранять данные для автомата
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool CheckForSave(UltraTreeNode node)
        {
            // Sends one node if its state is "insert" or "update", then recurses into its children
            // in order. Because a parent's new id is stored in its tag before the children are
            // visited, children always send their parent's server id. Stops at the first failure.
            bool result = true;
            string[] res = node.Tag as string[];
            if (res == null)
            {
                ClientLogger.Error("Ошибка проверки. Tag == null");
                return false;
            }
            if ("update".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase)
                || "insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
            {
                switch (res[2])
                {
                    case "OPERATION"://  вставка операции
                        {
                            // The number and code are read from "N - code ...". Both the "insert"
                            // and "update" states go through the insert call here, and the
                            // returned id replaces index 0.
                            Regex rg = new Regex(@"^(\d+)\s*-\s*(\d+).*$");
                            var m = rg.Match(node.Text);
                            string opNum = m.Groups[1].Value.Trim();
                            string opCode = m.Groups[2].Value.Trim();
                            result = false;
                            ServerResult cRes = InsertOperationFinally(opNum, opCode);
                            if (CommonUtils.ShowErrMsg(cRes, "Ошибка вставки операции. "))
                            {
                                break;
                            }
                            string newId = (cRes as ServerQueryResult).D as string;
                            if (Misc.IsStringEmpty(newId))
                            {
                                break;
                            }
                            result = true;
                            res[0] = newId;
                            break;
                        }
                    case "AUTO_OPERATOR_AND":
                    case "AUTO_OPERATOR_OR":
                    case "AUTO_OPERATOR_NOT":
                        {
                            // A function's parent id comes from the parent node's tag, which the
                            // recursion has already saved.
                            string[] resParent = (node.Parent).Tag as string[];
                            if (resParent == null)
                            {
                                return false;
                            }
                            string parentId = resParent[0];
                            // The type sent is the third '_' part of the kind: "AUTO_OPERATOR_AND"
                            // gives "AND".
                            string funcType = res[2].Split('_')[2];
                            if (!"insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                result = UpdateFunctionFinally(res[0], funcType, parentId).S;
                                break;
                            }
                            // Packs only children that already exist on the server; "insert"
                            // children are created afterwards under the new function's id. Each
                            // child adds its kind and id, and a condition also adds its field
                            // code. For example: "AUTO_EXPR", "17", field code,
                            // "AUTO_OPERATOR_OR", "22".
                            List<string> childObjects = new List<string>();
                            for (int i = 0; i < node.Nodes.Count; i++)
                            {
                                string[] nres = node.Nodes[i].Tag as string[];
                                if (nres == null)
                                {
                                    continue;
                                }
                                if ("insert".Equals(nres[6], System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    continue;
                                }
                                childObjects.Add(nres[2]);
                                childObjects.Add(nres[0]);
                                if ("AUTO_EXPR".Equals(nres[2], System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    string[] exprAr = DocumentSettingsCommon.StripCondition(nres[1]);
                                    // The field code is found through the field combo's index of
                                    // the field name, matching RenderData's key scheme.
                                    string[] fvalues = m_fieldValues[m_fieldComboBox.Items.IndexOf(exprAr[0]).ToString()];
                                    childObjects.Add(fvalues[1]);
                                }
                            }
                            ServerResult cRes = InsertFunctionFinally(funcType, parentId, childObjects.ToArray());
                            string newId = "";
                            if (!CommonUtils.ShowErrMsg(cRes, "Ошибка вставки функции. "))
                            {
                                newId = (cRes as ServerQueryResult).D as string;
                            }

                            // An empty id or the "$FUNCTION_INSERT_ERROR$" marker counts as
                            // failure even when the call itself succeeded.
                            result = !string.IsNullOrEmpty(newId) && !newId.Equals("$FUNCTION_INSERT_ERROR$", System.StringComparison.InvariantCultureIgnoreCase);
                            if (!result)
                            {
                                break;
                            }
                            res[0] = newId;
                            break;
                        }
                    case "AUTO_EXPR":
                        {
                            string[] exprAr = DocumentSettingsCommon.StripCondition(node.Text);

                            #region формируем массив общих данных
                            // Condition parameters: [0] value type, [1] function, [2] value list
                            // or dictionary name, [3] value, [4] field code.
                            string[] saveparam = new string[5];
                            saveparam[0] = res[4];
                            saveparam[1] = exprAr[1];
                            saveparam[2] = res[5];
                            // For list-typed fields the stored value is the 1-based position in
                            // the comma list. With values "a,b,c" and "b" selected, "2" is sent.
                            // A value that is not a list item (an empty check) is sent as it is.
                            if ("Список значений".Equals(res[4], System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                string[] values = res[5].Split(',');
                                int ii = 0;
                                bool isFin = false;
                                while (!isFin && ii < values.Length)
                                {
                                    isFin = exprAr[2] == values[ii];
                                    ii++;
                                }
                                saveparam[3] = isFin ? ii.ToString() : exprAr[2];
                            }
                            else
                            {
                                saveparam[3] = exprAr[2];
                            }

                            // The field is found by the name in the node text. A name missing from
                            // the combo gives key "-1".
                            string[] fvalues = m_fieldValues[m_fieldComboBox.Items.IndexOf(exprAr[0]).ToString()];
                            if (fvalues == null)
                            {
                                return false;
                            }
                            saveparam[4] = fvalues[1];
                            #endregion
                            // Links are sent only when ShowCondEditForm cached them in this
                            // dialog; otherwise null is sent.
                            string[] checks = m_conditionChecks.ContainsKey(res[0]) ? m_conditionChecks[res[0]] : null;
                            string[] resParent = (node.Parent).Tag as string[];
                            if (resParent == null)
                            {
                                return false;
                            }
                            string parentId = resParent[0];
                            if ("insert".Equals(res[6], System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                ServerResult cRes = InsertConditionFinally(saveparam, checks, parentId);
                                string newId = "";
                                if (cRes.S)
                                {
                                    newId = (cRes as ServerQueryResult).D as string;
                                }
                                // An empty id or the "$CONDITION_INSERT_ERROR$" marker counts as
                                // failure.
                                result = !string.IsNullOrEmpty(newId) && !newId.Equals("$CONDITION_INSERT_ERROR$", System.StringComparison.InvariantCultureIgnoreCase);
                                if (!result)
                                {
                                    break;
                                }
                                res[0] = newId;
                                break;
                            }
                            result = UpdateConditionFinally(res[0], saveparam, checks, parentId);
                            break;
                        }
                    // A pending node of any other kind fails the save.
                    default:
                        result = false;
                        break;
                }
            }
            // A node that saved, or needed no saving, loses its pending state, so a retry does not
            // send it again.
            if (result)
            {
                res[6] = "";
            }
            // Children are visited even when this node was unchanged, because they may carry their
            // own pending state.
            for (int i = 0; result && i < node.Nodes.Count; i++)
            {
                result = CheckForSave(node.Nodes[i]);
            }
            return result;
        }
        /// <summary>
        /// сохранить автомат доп методами
        /// </summary>
        /// <returns></returns>
        bool SmartSave()
        {
            // Saves each operation subtree in tree order, then builds the property value from the
            // root texts, each followed by a newline.
            StringBuilder autValue = new StringBuilder("");
            foreach (UltraTreeNode node in m_operTree.Nodes)
            {
                if (!CheckForSave(node))
                {
                    return false;
                }
                autValue.AppendFormat("{0}\n", node.Text);
            }
            // Written only after every operation saved; a failure leaves the previous value in
            // place.
            PropertyDescription[5] = autValue.ToString();
            return true;
        }
        /// <summary>
        /// сохранить автомат
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        bool SaveAutomat(out string errorMessage)
        {
            // Order matters: validation comes first so nothing is sent for an invalid tree.
            // Deletes come before saves. Renumbering comes before saving, so the numbers sent with
            // new operations match their final positions.
            ServerResult cRes;
            if (!CheckAutomat(out errorMessage))
            {
                return false;
            }
            cRes = FinallyDelete();
            if (!cRes.S)
            {
                errorMessage = string.Format("Ошибка удаления данных на сервере. {0}", cRes.U);
                return false;
            }
            if (!ReorderOperations())
            {
                errorMessage = "Ошибка перенумерования операций.";
                return false;
            }
            if (!SmartSave())
            {
                errorMessage = "Ошибка сохранения данных.";
                return false;
            }
            return true;
        }

        public string[] GetCheckedOperations()
        {
            // Returns the tag ids of the root operations whose check box is checked, in tree
            // order.
            List<string> result = new List<string>();
            foreach (UltraTreeNode node in m_operTree.Nodes)
            {
                if (node.CheckedState == CheckState.Checked)
                {
                    string[] vals = node.Tag as string[];
                    if (vals != null)
                    {
                        result.Add(vals[0]);
                    }
                }
            }
            return result.ToArray();
        }

        public ServerResult ExportAutomat(string[] checks, bool allExport)
        {
            // With nothing checked and no full export, this returns a success result holding
            // "$NO_EXPORT$" without calling the service.
            ServerResult res = ServiceWrapper.GetResultObject("$NO_EXPORT$", true);
            if (allExport || (checks != null && checks.Length > 0))
            {
                res = DoExportAutomat(checks, allExport);
            }
            return res;
        }

        public ServerResult ImportAutomat(string importData, bool replace)
        {

            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {

                    return cRes;
                }
                // Sends the import text for this automat and property; replace is passed through
                // to the service.
                ServerQueryResult res = cRes.Service.ImportAutomat(SmartClientSettings.ConnectionString,
                                                                    m_operData[0][0][0], PropertyDescription[1], importData, replace);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при импорте автомата : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка при импорте автомата. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        public ServerResult ReBuildAutomat()
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                // Asks the service to regenerate the automat's SQL for this automat and property.
                ServerQueryResult res = cRes.Service.GenerateAutomatSql(SmartClientSettings.ConnectionString,
                                                                    m_operData[0][0][0], PropertyDescription[1]);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при пересоздании автомата: {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private ServerResult DoExportAutomat(string[] operLinks, bool allExport)
        {
            // A full export sends no link list, so the selection cannot narrow it.
            if (allExport)
            {
                operLinks = null;
            }
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    return cRes;
                }
                ServerQueryResult res = cRes.Service.ExportAutomat(SmartClientSettings.ConnectionString,
                                                                    m_operData[0][0][0], PropertyDescription[1], operLinks, allExport);
                if (res.S)
                {
                    // On success the packed bytes are unpacked into the export text.
                    res.D = Misc.UnPackData<string>(res.D as byte[]);
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при экспорте автомата: {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для Operation. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        /// <summary>
        /// поиск узла в дереве операций
        /// </summary>
        /// <param name="searchText">текст для поиска</param>
        /// <param name="goUp">направление поиска: вверх(true) или вниз(false)</param>
        /// <returns></returns>
        public bool Search(string searchText, bool goUp)
        {
            // Searches from the active node, or from the tree's start when nothing is active. A
            // match is focused, selected and scrolled into view.
            UltraTreeNode startNode = null;
            if (m_operTree.ActiveNode != null)
            {
                startNode = m_operTree.ActiveNode;
            }
            UltraTreeNode foundNode = DocumentSettingsCommon.SearchInTree(m_operTree, startNode, searchText, goUp, true, true);
            if (foundNode == null)
            {
                return false;
            }
            m_operTree.Focus();
            m_operTree.ActiveNode = foundNode;
            foundNode.Selected = true;
            foundNode.BringIntoView(true);
            return true;

        }

        #region новые методы для сохранения данных и ввода их в режим редактирования

        /// <summary>
        /// сохранить данные через WEB-сервис
        /// </summary>
        /// <returns></returns>
        public ServerResult SaveToWebService()
        {
            ServerQueryResult cRes;
            try
            {
                // The value is written to the service only after SaveAutomat succeeds. When
                // SaveAutomat fails, its message is already in m_saveErrMess and a plain failure
                // result is returned.
                if (SaveAutomat(out m_saveErrMess))
                {
                    // Request key: [0] setting code, [1] property id, [2] current user id; the
                    // automat text from description index 5 is the value.
                    string[] param = new string[3];
                    param[0] = m_settingCode;
                    param[1] = PropertyDescription[1];
                    param[2] = m_users.CurrentUid;
                    ServerGetResult cServer = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                    if (!cServer.S)
                    {
                        return cServer;
                    }
                    cRes = cServer.Service.SaveParamValue(SmartClientSettings.ConnectionString, param, PropertyDescription[5]);
                    if (!cRes.S)
                    {
                        ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении OPER. {0}", cRes.L));
                    }
                }
                else
                {
                    cRes = ServiceWrapper.GetResultObject(null, false);
                }

            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения значения автомата через WEB-сервис", ex);
                cRes = ServiceWrapper.GetResultObject(null, ex);
            }
            // Any failure whose result has no user message gets a generic save error text.
            if (!cRes.S && Misc.IsStringEmpty(cRes.U))
            {
                m_saveErrMess = "Ошибка сохранения значения автомата";
            }
            return cRes;
        }
        /// <summary>
        /// извлечь данные с сервиса
        /// </summary>
        /// <returns></returns>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            try
            {
                // Loads the automat array for this setting and property. It must run before
                // RenderData, which refuses to build without it.
                ServerQueryResult res = service.GetOperData(SmartClientSettings.ConnectionString, m_settingCode,
                                                                       PropertyDescription[1]);
                if (res.S)
                {
                    // The unpacked array replaces both the cached data and the result's raw bytes.
                    m_operData = Misc.UnPackData<string[][][]>(res.D as byte[]);
                    res.D = m_operData;
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении операций : {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных для OPER через WEB-сервис. ", ex);
                // An exception clears the cached data, so a later RenderData reports failure
                // instead of showing stale data.
                m_operData = null;
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сбросить значение свойства пользователя к общему
        /// </summary>
        public override ServerResult ResetUserProperty()
        {
            return ResetValue(false);
        }

        /// <summary>
        /// Сбросить значения свойства всех пользователей к общему
        /// </summary>
        public override ServerResult ResetAll()
        {
            // ResetUserProperty resets only the current user's value (all = false); this method
            // resets every user's value.
            return ResetValue(true);
        }

        /// <summary>
        /// Сброс через WEB-сервис; отображаемое значение - действующее после сброса
        /// </summary>
        ServerResult ResetValue(bool all)
        {
            try
            {
                ServerGetResult cServer = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cServer.S)
                {
                    return cServer;
                }
                // Same request key as SaveToWebService: setting code, property id and current user
                // id.
                string[] param = { m_settingCode, PropertyDescription[1], m_users.CurrentUid };
                ServerQueryResult res = all ? cServer.Service.ResetPropValueAll(SmartClientSettings.ConnectionString, param)
                    : cServer.Service.ResetPropertyValue(SmartClientSettings.ConnectionString, param);
                if (res.S)
                {
                    // On success, the value in effect after the reset becomes the property value
                    // and the property is marked changed.
                    PropertyDescription[5] = res.D as string;
                    m_dataHasChanged = true;
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при сбросе значения OPER. {0}", res.L));
                }
                return res;
            }
            catch (System.Exception ex)
            {
                ClientLogger.Error("Ошибка сброса значения автомата через WEB-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion
    }
}
