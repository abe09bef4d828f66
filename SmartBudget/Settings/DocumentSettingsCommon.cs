using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Общие функции форм настроек документа: грид выбора из справочного списка (REFER), разбор текста условия
    /// автомата, копирование и поиск узлов дерева автомата
    /// </summary>
    public static class DocumentSettingsCommon
    {
        /// <summary>Функции сравнения условия автомата</summary>
        static readonly string[] m_functions = { "=", "<>", "<", "<=", ">", ">=" };

        /// <summary>Свойство колонки таблицы: ее номер в описании колонок с сервера</summary>
        const string SOURCE = "source";

        /// <summary>
        /// Колонки таблицы и грида по описанию {ключ, заголовок, вид: check - отметка, key - скрытый ключ, text}:
        /// видимые по порядку, скрытый ключ - последним (индексы видимых колонок - их порядок на экране).
        /// res: [0] число видимых колонок, [1] индекс колонки отметок, [2] индекс колонки ключа
        /// </summary>
        public static bool BuildTableColumns(UltraGrid grid, DataTable table, string[][] cols, int[] res)
        {
            try
            {
                table.Rows.Clear();
                table.Columns.Clear();
                foreach (int source in Enumerable.Range(0, cols.Length).OrderBy(i => "key".Equals(cols[i][2])))
                {
                    DataColumn dataColumn = table.Columns.Add(cols[source][0], "check".Equals(cols[source][2]) ? typeof(bool) : typeof(string));
                    dataColumn.ExtendedProperties[SOURCE] = source;
                }
                grid.DataSource = table;
                res[0] = 0;
                res[1] = res[2] = -1;
                for (int i = 0; i < cols.Length; i++)
                {
                    string[] col = cols[(int)table.Columns[i].ExtendedProperties[SOURCE]];
                    UltraGridColumn column = grid.DisplayLayout.Bands[0].Columns[i];
                    column.Header.Caption = col[1];
                    column.Hidden = "key".Equals(col[2]);
                    if (column.Hidden)
                    {
                        res[2] = i;
                        continue;
                    }
                    res[0]++;
                    if ("check".Equals(col[2]))
                    {
                        res[1] = i;
                        column.Style = ColumnStyle.CheckBox;
                    }
                    else
                    {
                        column.CellActivation = Activation.ActivateOnly;
                    }
                }
                return res[1] >= 0 && res[2] >= 0;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка построения колонок грида. ", ex);
                return false;
            }
        }

        /// <summary>
        /// Строки таблицы; res[3] - индекс первой отмеченной строки (-1 - нет)
        /// </summary>
        public static bool BuildTableBody(DataTable table, string[][] rows, int[] res)
        {
            try
            {
                res[3] = -1;
                foreach (string[] row in rows)
                {
                    DataRow dataRow = table.NewRow();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        string value = row[(int)table.Columns[i].ExtendedProperties[SOURCE]];
                        dataRow[i] = table.Columns[i].DataType == typeof(bool) ? (object)"true".Equals(value, StringComparison.InvariantCultureIgnoreCase) : value;
                        if (i == res[1] && (bool)dataRow[i] && res[3] < 0)
                        {
                            res[3] = table.Rows.Count;
                        }
                    }
                    table.Rows.Add(dataRow);
                }
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка построения строк грида. ", ex);
                return false;
            }
        }

        /// <summary>
        /// Текст выбора одной строки: формат в кавычках, {КОЛОНКА} заменяется значением колонки строки
        /// </summary>
        public static string GetByMsgSelOne(UltraGridRow row, string fmt)
        {
            string text = fmt.Substring(1, fmt.Length - 2);
            return Regex.Replace(text, @"\{(\w+)\}", m => row.Cells[m.Groups[1].Value].Text);
        }

        /// <summary>
        /// Части текста условия "поле функция значение": поле, функция сравнения, значение ("" - нет)
        /// </summary>
        public static string[] StripCondition(string text)
        {
            string[] words = text.Split(' ');
            int i = Array.FindIndex(words, w => m_functions.Contains(w));
            if (i < 0)
            {
                return new[] { text.Trim(), "", "" };
            }
            return new[] { string.Join(" ", words, 0, i).Trim(), words[i], string.Join(" ", words, i + 1, words.Length - i - 1).Trim() };
        }

        /// <summary>
        /// Копия узла с вложенными; описания узлов (Tag) копируются и помечаются новыми ("insert")
        /// </summary>
        public static UltraTreeNode FullCopyNode(UltraTreeNode node)
        {
            var copy = new UltraTreeNode(Guid.NewGuid().ToString(), node.Text);
            string[] tag = node.Tag as string[];
            if (tag != null)
            {
                tag = (string[])tag.Clone();
                tag[6] = "insert";
            }
            copy.Tag = tag;
            copy.Override.NodeAppearance.Image = node.Override.NodeAppearance.Image;
            foreach (UltraTreeNode child in node.Nodes)
            {
                copy.Nodes.Add(FullCopyNode(child));
            }
            copy.Expanded = true;
            return copy;
        }

        /// <summary>
        /// Узел дерева после (up - перед) start в порядке обхода в глубину, текст которого содержит text
        /// (partial = false - совпадает с ним); null - не найден
        /// </summary>
        public static UltraTreeNode SearchInTree(UltraTree tree, UltraTreeNode start, string text, bool up, bool ignoreCase, bool partial)
        {
            var nodes = new List<UltraTreeNode>();
            AddNodes(tree.Nodes, nodes);
            int from = start == null ? (up ? nodes.Count : -1) : nodes.IndexOf(start);
            StringComparison comparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
            for (int i = from + (up ? -1 : 1); i >= 0 && i < nodes.Count; i += up ? -1 : 1)
            {
                if (partial ? nodes[i].Text.IndexOf(text, comparison) >= 0 : nodes[i].Text.Equals(text, comparison))
                {
                    return nodes[i];
                }
            }
            return null;
        }

        static void AddNodes(NodesCollection nodes, List<UltraTreeNode> result)
        {
            foreach (UltraTreeNode node in nodes)
            {
                result.Add(node);
                AddNodes(node.Nodes, result);
            }
        }
    }
}
