/*
 * Builds and runs the edit form of a document. Init lays out a scrolling panel from top to bottom
 * using the schema's form fields. Each grid element gets a grid bound to its table, each plain
 * field gets a label and an editor chosen by class, and fields of a table that has a grid get no
 * editors of their own. Editor changes go through Commit, which raises OnValidate and then
 * OnChanged. Document changes come back through SetValue and Refresh into ShowValue. m_updating
 * stops values written by ShowValue from being committed again, and m_source stops the committing
 * editor from being overwritten while its own change is processed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Представление документа: элементы управления полей формы из схемы (подпись и поле ввода по классу: TEXT_CLASS,
    /// NUMBER_CLASS, DATE_CLASS, CHECK_CLASS, DICT_CLASS - поле со справочником) и грид на каждую таблицу с элементом
    /// GRID_CLASS (его колонки - поля формы этой таблицы). Введенное значение проверяется документом (Validate),
    /// кнопка справочника вызывает его (CallDictionary); изменения документа показываются (SetValue, Refresh)
    /// </summary>
    public class DocumentView : BaseEventsProvider
    {
        public const string GRID_CLASS = "GRID_CLASS";
        public const string NUMBER_CLASS = "NUMBER_CLASS";
        public const string DATE_CLASS = "DATE_CLASS";
        public const string CHECK_CLASS = "CHECK_CLASS";
        public const string DICT_CLASS = "DICT_CLASS";
        /// <summary>Выпадающий список (пункты - из справочника поля)</summary>
        public const string COMBO_CLASS = "COMBO_CLASS";
        /// <summary>Дерево (узлы - строки значения поля)</summary>
        public const string TREE_CLASS = "TREE_CLASS";
        /// <summary>Кнопка действия над документом (ControlButton)</summary>
        public const string BUTTON_CLASS = "BUTTON_CLASS";

        /// <summary>
        /// Editors start at x = LABEL_WIDTH, and labels to their left are 12 px narrower than that.
        /// </summary>
        private const int LABEL_WIDTH = 150;
        /// <summary>
        /// Minimum vertical step per row. A taller editor, such as a tree, pushes the next row down
        /// by its own height instead.
        /// </summary>
        private const int ROW_HEIGHT = 26;

        private Panel m_panel;
        /// <summary>Поля ввода по координатам (алиас, поле)</summary>
        private readonly CoordCollection<Control> m_fields = new CoordCollection<Control>();
        /// <summary>Гриды по алиасам таблиц</summary>
        private readonly Dictionary<string, UltraGrid> m_grids = new Dictionary<string, UltraGrid>(StringComparer.InvariantCultureIgnoreCase);
        private Control m_activeControl;
        private UltraGrid m_activeGrid;
        /// <summary>В элемент пишется значение документа - не передавать его обратно</summary>
        private bool m_updating;
        /// <summary>Элемент, значение которого передается документу - его не перезаписывать</summary>
        private Control m_source;

        /// <summary>Документ представления</summary>
        public Document Model { get; internal set; }

        /// <summary>Элементы управления представления (после Init)</summary>
        public Control.ControlCollection Controls
        {
            get { return m_panel.Controls; }
        }

        /// <summary>Элемент управления, последним получивший фокус</summary>
        public Control ActiveControl
        {
            get { return m_activeControl; }
        }

        /// <summary>
        /// Создает элементы управления полей формы из схемы документа
        /// </summary>
        public virtual void Init()
        {
            // A new panel is created on each Init. The size is only the starting size for layout,
            // because Draw docks the panel to fill its container.
            m_panel = new Panel { Size = new Size(600, 400), AutoScroll = true };
            m_fields.Clear();
            m_grids.Clear();
            List<ColumnDescription> controls = Model.Schema.ControlsList.Cast<ColumnDescription>().ToList();
            // Aliases that have a grid. Their fields become grid columns in BindGrid instead of
            // separate editors.
            var gridAliases = new HashSet<string>(controls.Where(cd => cd.ClassName == GRID_CLASS).Select(Model.GetAlias), StringComparer.InvariantCultureIgnoreCase);
            // Running y position. Each Add method returns the y of the next row.
            int top = 8;
            foreach (ColumnDescription cd in controls)
            {
                string alias = Model.GetAlias(cd);
                if (cd.ClassName == GRID_CLASS)
                {
                    top = AddGrid(cd, alias, top);
                }
                else if (cd.ClassName == BUTTON_CLASS)
                {
                    // Buttons sit in the editor column and are 120 px wide unless a width
                    // attribute is set.
                    m_panel.Controls.Add(new ControlButton { Text = cd.Title, Location = new Point(LABEL_WIDTH, top), Width = GetSize(cd, "width", 120) });
                    top += ROW_HEIGHT;
                }
                else if (!gridAliases.Contains(alias))
                {
                    top = AddField(cd, alias, top);
                }
            }
        }

        /// <summary>Показывает представление в контейнере со значениями документа</summary>
        public void Draw(Control container)
        {
            m_panel.Dock = DockStyle.Fill;
            container.Controls.Add(m_panel);
            // Refresh needs m_panel.Parent, so values appear only after the panel has been added
            // to the container here.
            Refresh();
        }

        private static int GetSize(ColumnDescription cd, string name, int size)
        {
            int value;
            // Only a positive integer attribute overrides the default; for example, width "0" or
            // "abc" keeps an editor's 250.
            return int.TryParse(cd.Attributes[name], out value) && value > 0 ? value : size;
        }

        private int AddField(ColumnDescription cd, string alias, int top)
        {
            m_panel.Controls.Add(new Label { Text = cd.Title, Location = new Point(8, top + 3), Size = new Size(LABEL_WIDTH - 12, 20) });
            Control editor;
            switch (cd.ClassName)
            {
                case DATE_CLASS:
                    var date = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true };
                    // A date commits both on every value change and on leaving the control.
                    date.ValueChanged += (sender, e) => Commit(date);
                    date.Leave += (sender, e) => Commit(date);
                    editor = date;
                    break;
                case CHECK_CLASS:
                    var check = new CheckBox();
                    check.CheckedChanged += (sender, e) => Commit(check);
                    editor = check;
                    break;
                case COMBO_CLASS:
                    var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    combo.Items.AddRange(ComboItems(cd));
                    combo.SelectedIndexChanged += (sender, e) => Commit(combo);
                    editor = combo;
                    break;
                case TREE_CLASS:
                    var tree = new UltraTree { Height = GetSize(cd, "height", 80), HideSelection = false };
                    tree.Override.AllowPaste = DefaultableBoolean.True;
                    tree.Leave += (sender, e) => Commit(tree);
                    // The commit is posted with BeginInvoke, so it runs after the AfterLabelEdit
                    // handling has finished.
                    tree.AfterLabelEdit += (sender, e) => tree.BeginInvoke(new MethodInvoker(() => Commit(tree)));
                    editor = tree;
                    break;
                default:
                    // Dictionary fields and fields with readonly="true" become read-only text
                    // boxes, and number fields are right-aligned.
                    var text = new TextBox { ReadOnly = cd.ClassName == DICT_CLASS || cd.Attributes["readonly"] == "true", TextAlign = cd.ClassName == NUMBER_CLASS ? HorizontalAlignment.Right : HorizontalAlignment.Left };
                    // Commits on every keystroke, so the document validates partial input as it is
                    // typed.
                    text.TextChanged += (sender, e) => Commit(text);
                    // введенное, но не принятое документом, заменяется его значением
                    text.Leave += (sender, e) => ShowValue(text, Model.GetValue(Coord(text)));
                    editor = text;
                    break;
            }
            // The tag holds the field description. Coord, TryGetValue, Refresh and FindControl all
            // rely on it to find the alias and the field.
            editor.Tag = cd;
            editor.Location = new Point(LABEL_WIDTH, top);
            editor.Width = GetSize(cd, "width", 250);
            editor.Enter += (sender, e) => m_activeControl = editor;
            m_panel.Controls.Add(editor);
            if (cd.ClassName == DICT_CLASS)
            {
                var button = new Button { Text = "...", Location = new Point(editor.Right + 2, top), Size = new Size(28, 22) };
                // The dictionary call receives the field's coordinates and its current document
                // value, not the editor's text.
                button.Click += (sender, e) => OnCallDictionary(Coord(editor), Model.GetValue(Coord(editor)));
                // The button follows the editor's Enabled state, so disabling the field through
                // OnSubMessage or SetEnabled also disables the button.
                editor.EnabledChanged += (sender, e) => button.Enabled = editor.Enabled;
                m_panel.Controls.Add(button);
            }
            m_fields.SetValue(alias, cd.FieldData, editor);
            // The next row starts ROW_HEIGHT lower, or 4 px below a taller editor. For example, a
            // tree 80 px high at top 8 ends at 88, so the next row starts at 92.
            return Math.Max(top + ROW_HEIGHT, editor.Bottom + 4);
        }

        private int AddGrid(ColumnDescription cd, string alias, int top)
        {
            if (!Misc.IsStringEmpty(cd.Title))
            {
                m_panel.Controls.Add(new Label { Text = cd.Title, Location = new Point(8, top + 3), Size = new Size(m_panel.Width - 16, 20) });
                top += 22;
            }
            // The default width fills the panel minus margins (600 - 16 = 584 at the initial
            // size), and the default height is 150.
            var grid = new UltraGrid { Tag = cd, Location = new Point(8, top), Size = new Size(GetSize(cd, "width", m_panel.Width - 16), GetSize(cd, "height", 150)) };
            // The resize handler lets grids with extend attributes grow with the panel.
            m_panel.Resize += (sender, e) => Extend(grid);
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            grid.Enter += (sender, e) => m_activeControl = m_activeGrid = grid;
            // Grids are keyed by alias, ignoring case, and this is the map Refresh rebinds from.
            m_grids[alias] = grid;
            m_panel.Controls.Add(grid);
            return grid.Bottom + 8;
        }

        /// <summary>Грид с атрибутами extendtoright, extendtobottom - до правого, нижнего края (не меньше заданного размера)</summary>
        private void Extend(UltraGrid grid)
        {
            var cd = (ColumnDescription)grid.Tag;
            if (cd.Attributes["extendtoright"] == "true")
            {
                // Subtracting AutoScrollPosition.X, which is zero or negative, gives the grid's
                // unscrolled left. For example, client width 800, Left 8 and no scroll give
                // max(200, 800 - 8 - 8) = 784.
                grid.Width = Math.Max(GetSize(cd, "width", 200), m_panel.ClientSize.Width - (grid.Left - m_panel.AutoScrollPosition.X) - 8);
            }
            if (cd.Attributes["extendtobottom"] == "true")
            {
                grid.Height = Math.Max(GetSize(cd, "height", 150), m_panel.ClientSize.Height - (grid.Top - m_panel.AutoScrollPosition.Y) - 8);
            }
        }

        /// <summary>Таблица алиаса в гриде: видны колонки - поля формы этой таблицы, с их заголовками</summary>
        private void BindGrid(UltraGrid grid, string alias)
        {
            grid.DataSource = Model.GetTable(alias, false);
            // Titles come from the non-grid form fields of the same alias, so the visible columns
            // are exactly those fields. Other table columns are hidden and keep their key as the
            // caption.
            var titles = Model.Schema.ControlsList.Cast<ColumnDescription>().Where(cd => cd.ClassName != GRID_CLASS && Model.GetAlias(cd).Equals(alias, StringComparison.InvariantCultureIgnoreCase))
                .ToDictionary(cd => cd.FieldData, cd => cd.Title, StringComparer.InvariantCultureIgnoreCase);
            foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
            {
                string title;
                column.Hidden = !titles.TryGetValue(column.Key, out title);
                column.Header.Caption = title ?? column.Key;
                // Grid edits go into the bound table through data binding and do not pass through
                // Commit.
                column.CellActivation = Activation.AllowEdit;
            }
        }

        private IDataCoordinates Coord(Control editor)
        {
            var cd = (ColumnDescription)editor.Tag;
            return new DataCoordinates(Model.GetAlias(cd), cd.FieldData);
        }

        /// <summary>
        /// Значение поля ввода: пустое - null, число - decimal (в текущей культуре или инвариантной); false - текст
        /// числового поля не число
        /// </summary>
        private static bool TryGetValue(Control editor, out object value)
        {
            var date = editor as DateTimePicker;
            var check = editor as CheckBox;
            var tree = editor as UltraTree;
            // A tree's text is its indented outline from TreeText without the final newline, while
            // other editors use their trimmed Text.
            string text = tree != null ? TreeText(tree.Nodes, 0).TrimEnd('\n') : editor.Text.Trim();
            // The cases are checked in this order: an unchecked date gives null and a checked one
            // its date part; a check box gives 1 or 0; empty text gives null; a tree gives its
            // outline; other editors give their untrimmed Text.
            value = date != null ? (date.Checked ? (object)date.Value.Date : null) : check != null ? (object)(check.Checked ? 1 : 0) : text.Length == 0 ? null : tree != null ? text : editor.Text;
            if (value == null || ((ColumnDescription)editor.Tag).ClassName != NUMBER_CLASS)
            {
                return true;
            }
            decimal number;
            // The current culture is tried first, then the invariant culture. If both fail, false
            // is returned and Commit drops the input.
            bool parsed = decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
            value = number;
            return parsed;
        }

        /// <summary>Введенное значение - документу: проверка (Validate), затем обработка изменения (Changed)</summary>
        private void Commit(Control editor)
        {
            object value;
            if (m_updating || !TryGetValue(editor, out value))
            {
                return;
            }
            IDataCoordinates coord = Coord(editor);
            // Marks the editor whose value is being sent, so a SetValue caused by this very change
            // does not rewrite it while typing. The mark is cleared in finally even if a handler
            // throws.
            m_source = editor;
            try
            {
                // OnChanged is raised only when validation accepts the value.
                if (OnValidate(coord, value))
                {
                    OnChanged(coord, value);
                }
            }
            finally
            {
                m_source = null;
            }
        }

        private void ShowValue(Control editor, object value)
        {
            // Raised while writing, so the editor's change events, which call Commit, return at
            // once.
            m_updating = true;
            try
            {
                var date = editor as DateTimePicker;
                var check = editor as CheckBox;
                if (date != null)
                {
                    // Any value that is not a DateTime leaves the picker unchecked and keeps its
                    // previous Value.
                    date.Checked = value is DateTime;
                    if (value is DateTime)
                    {
                        date.Value = (DateTime)value;
                    }
                }
                else if (check != null)
                {
                    // Checked unless the value is empty, "0" or "false" in any letter case; for
                    // example, 1 or "Y" checks it.
                    check.Checked = !Misc.IsStringEmpty(value) && value.ToString() != "0" && !value.ToString().Equals("false", StringComparison.InvariantCultureIgnoreCase);
                }
                else if (editor is ComboBox)
                {
                    ((ComboBox)editor).SelectedIndex = ((ComboBox)editor).FindStringExact(Convert.ToString(value));
                }
                else if (editor is UltraTree)
                {
                    FillTree((UltraTree)editor, Convert.ToString(value));
                }
                else
                {
                    // Uses the current culture, matching the first parse attempt in TryGetValue.
                    editor.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
                }
            }
            finally
            {
                m_updating = false;
            }
        }

        /// <summary>Значение документа изменено - показать его в поле ввода</summary>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            var editor = m_fields.GetValue(coord.Alias, coord.Field) as Control;
            // Only row 0 is shown in editors, and the editor that is currently committing is
            // skipped. The method always returns true.
            if (editor != null && editor != m_source && coord.GetRowNum() == 0)
            {
                ShowValue(editor, value);
            }
            return true;
        }

        /// <summary>Значения документа заменены - показать их заново (если представление показано)</summary>
        public void Refresh()
        {
            // Does nothing until Draw has attached the panel.
            if (m_panel == null || m_panel.Parent == null)
            {
                return;
            }
            foreach (KeyValuePair<string, UltraGrid> grid in m_grids)
            {
                // Grids are rebound rather than updated, so their column setup is reapplied each
                // time.
                BindGrid(grid.Value, grid.Key);
            }
            foreach (Control editor in m_panel.Controls)
            {
                // Every tagged editor is rewritten from the document. Labels and buttons have no
                // ColumnDescription tag and are skipped.
                if (editor.Tag is ColumnDescription && !(editor is UltraGrid))
                {
                    ShowValue(editor, Model.GetValue(Coord(editor)));
                }
            }
        }

        /// <summary>Завершает редактирование: значение активного поля ввода и ячеек гридов - в документ</summary>
        public void EndEdit()
        {
            if (m_activeControl != null && !(m_activeControl is UltraGrid))
            {
                // Commits the field that last had focus even though the user has not left it, so
                // its Leave event has not fired yet.
                Commit(m_activeControl);
            }
            foreach (UltraGrid grid in m_grids.Values)
            {
                if (grid.ActiveRow != null)
                {
                    // Pushes a pending cell edit of the active row into the bound table.
                    grid.ActiveRow.Update();
                }
            }
        }

        /// <summary>
        /// Координаты активного элемента: поля ввода - его алиас и поле, грида - алиас, колонка активной ячейки и
        /// активная строка; null - фокуса не было
        /// </summary>
        public IDataCoordinates GetActiveCoord()
        {
            var grid = m_activeControl as UltraGrid;
            // An active grid gives row-aware coordinates, and any other active control gives its
            // alias and field.
            return grid != null ? GridCoord(grid) : m_activeControl == null ? null : Coord(m_activeControl);
        }

        /// <summary>Координаты последнего активного грида (как у GetActiveCoord); null - фокуса в гриде не было</summary>
        public IDataCoordinates GetActiveGridCoord()
        {
            return m_activeGrid == null ? null : GridCoord(m_activeGrid);
        }

        /// <summary>Без активной строки - строка за последней</summary>
        private IDataCoordinates GridCoord(UltraGrid grid)
        {
            string alias = Model.GetAlias((ColumnDescription)grid.Tag);
            // For example, 3 rows with no active row give row number 3, and the field is empty
            // when no cell is active.
            return new MultiRowCoord(alias, grid.ActiveCell == null ? "" : grid.ActiveCell.Column.Key,
                grid.ActiveRow == null ? Model.GetRowCount(alias) : grid.ActiveRow.ListIndex);
        }

        // сообщения документа, доступность полей ввода, выпадающие списки и деревья
        /// <summary>
        /// Сообщение документа (Document.SendMessage): AliasReadOnly - поле ввода только для чтения (или нет),
        /// AliasComboEmptyRow - у выпадающего списка пустой пункт первым (или его нет); true - обработано
        /// </summary>
        public virtual bool OnSubMessage(GUISubMessage message, GUISubMessageArg arg)
        {
            Control editor = FindControl(arg.Alias);
            var combo = editor as ComboBox;
            if (message == GUISubMessage.AliasReadOnly && editor != null)
            {
                // Text boxes become read-only but stay selectable, while other editors are
                // disabled instead.
                if (editor is TextBox)
                {
                    ((TextBox)editor).ReadOnly = arg.Value;
                }
                else
                {
                    editor.Enabled = !arg.Value;
                }
                return true;
            }
            if (message == GUISubMessage.AliasComboEmptyRow && combo != null)
            {
                // The empty item is recognized only in first position, so inserting and removing
                // it stay symmetric.
                bool hasEmpty = combo.Items.Count > 0 && "".Equals(combo.Items[0]);
                if (arg.Value && !hasEmpty)
                {
                    combo.Items.Insert(0, "");
                }
                else if (!arg.Value && hasEmpty)
                {
                    combo.Items.RemoveAt(0);
                }
                return true;
            }
            // Unknown messages, and messages whose alias matches no suitable editor, are logged
            // and reported as unhandled.
            ClientLogger.Debug(String.Format("Сообщение {0} [{1}, {2}] представлением документа не обработано.", message, arg.Alias, arg.Value));
            return false;
        }

        /// <summary>Поле ввода алиаса (как в OnSubMessage) доступно или нет; false - нет такого поля</summary>
        public bool SetEnabled(string alias, bool enabled)
        {
            Control editor = FindControl(alias);
            if (editor != null)
            {
                editor.Enabled = enabled;
            }
            return editor != null;
        }

        /// <summary>Поле ввода по алиасу "номер_таблицы.ПОЛЕ" или по коду поля формы (OBJ_CODE); null - нет такого</summary>
        private Control FindControl(string alias)
        {
            // Only the first pair from GetCallAliases is used, as the alias and the field for the
            // m_fields lookup.
            string[] coord = Model.GetCallAliases(alias).FirstOrDefault();
            var editor = coord == null ? null : m_fields.GetValue(coord[0], coord[1]) as Control;
            // Fallback: the first tagged control that is not a grid and whose field code matches,
            // ignoring case.
            return editor ?? m_panel.Controls.Cast<Control>().FirstOrDefault(c => !(c is UltraGrid) && c.Tag is ColumnDescription
                && alias.Equals(((ColumnDescription)c.Tag).ObjCode, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>Пункты выпадающего списка: значения первого из полей dictfields (или note) строк справочника поля</summary>
        private static object[] ComboItems(ColumnDescription cd)
        {
            // Only the first name in a comma-separated dictfields is used; for example, "name,
            // code" gives "name". Without the attribute, note is used.
            string field = (cd.Attributes["dictfields"] ?? "note").Split(',')[0].Trim();
            Dictionary dictionary = Dictionary.PrepareDictionary(cd.Attributes["dictionary"], new[] { field });
            // An empty dictionary attribute or a failed load gives an empty item list.
            return !Misc.IsStringEmpty(cd.Attributes["dictionary"]) && dictionary.GetDictionaryWithProgress() ? dictionary.GetColumn(field) : new object[0];
        }

        /// <summary>Узлы дерева - строки текста; отступ в два пробела - уровень вложенности</summary>
        private static void FillTree(UltraTree tree, string text)
        {
            tree.Nodes.Clear();
            var levels = new List<NodesCollection> { tree.Nodes };
            foreach (string line in text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0))
            {
                // Two leading spaces make one level, capped at one level deeper than the previous
                // line. For example, a line with 6 spaces right after a top-level line becomes
                // that line's child at level 1.
                int level = Math.Min((line.Length - line.TrimStart(' ').Length) / 2, levels.Count - 1);
                // Drops the deeper levels, so the node is added under the nearest previous line of
                // the level above.
                levels.RemoveRange(level + 1, levels.Count - level - 1);
                // The trimmed line is passed as both arguments of Add, and the new node's child
                // collection becomes the next level.
                levels.Add(levels[level].Add(line.Trim(), line.Trim()).Nodes);
            }
            tree.ExpandAll();
        }

        private static string TreeText(NodesCollection nodes, int level)
        {
            // The inverse of FillTree: each node goes on its own line, indented two spaces per
            // level, with its children following it.
            return String.Concat(nodes.Select(n => new string(' ', 2 * level) + n.Text + "\n" + TreeText(n.Nodes, level + 1)));
        }
    }
}
