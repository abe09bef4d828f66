/*
 * Shows the primary document files from a check result as a tree of folders with checkboxes, built
 * from their paths. Files with no stored file or no database record are marked in their text.
 * Removal gathers every file that is checked or lies under a checked folder, deletes their paths
 * on the server in one call and, on success, drops those nodes and any folders left empty. The
 * count at the top is recomputed by walking the tree with ApplyState.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Файлы первичных документов, найденные проверкой (MakeWork): дерево папок хранилища с отметками;
    /// отмеченные файлы (или все файлы отмеченной папки) удаляются с сервера
    /// </summary>
    public class FormPrimaryTree : Form
    {
        private readonly UltraTree m_tree = new UltraTree();
        private readonly Label m_info = new Label();
        /// <summary>Узлы папок по их пути</summary>
        private readonly Dictionary<string, UltraTreeNode> m_folders = new Dictionary<string, UltraTreeNode>();

        /// <summary>
        /// files: таблица с колонками path (путь в хранилище), nofile (нет файла), nodb (нет записи в базе)
        /// </summary>
        public FormPrimaryTree(DataSet files)
        {
            Text = "Файлы первичных документов";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(560, 420);

            m_tree.Dock = DockStyle.Fill;
            // Every node, folder or file, gets a checkbox.
            m_tree.Override.NodeStyle = NodeStyle.CheckBox;
            m_info.Dock = DockStyle.Top;
            m_info.Height = 24;
            m_info.TextAlign = ContentAlignment.MiddleLeft;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Закрыть", Width = 100, DialogResult = DialogResult.Cancel };
            var remove = new Button { Text = "Удалить отмеченные", Width = 150 };
            remove.Click += (s, e) => RemoveChecked();
            buttons.Controls.Add(close);
            buttons.Controls.Add(remove);
            // Esc closes the form; the remove button has no DialogResult, so the form stays open
            // after a removal.
            CancelButton = close;

            Controls.Add(m_tree);
            Controls.Add(m_info);
            Controls.Add(buttons);

            // A null set or a set with no table gives an empty tree and the text "Файлов нет".
            if (files != null && files.Tables.Count > 0)
            {
                foreach (DataRow row in files.Tables[0].Rows)
                {
                    // A flag counts only when its text is exactly "1".
                    AddFile(row["path"].ToString(), row["nofile"].ToString() == "1", row["nodb"].ToString() == "1");
                }
            }
            m_tree.ExpandAll();
            UpdateInfo();
        }

        /// <summary>Узел файла в ветке его папок; Tag файла - путь в хранилище</summary>
        private void AddFile(string path, bool noFile, bool noDb)
        {
            // Both separators split the path: "docs\box/scan.pdf" gives folders keyed "docs/" and
            // "docs/box/" and a file node "scan.pdf" keyed by the full path.
            string[] parts = path.Split('\\', '/');
            NodesCollection nodes = m_tree.Nodes;
            string key = "";
            for (int i = 0; i < parts.Length - 1; i++)
            {
                // Keys hold the whole prefix, so same-named folders in different branches stay
                // separate, while "\" and "/" spellings of one path share folders.
                key += parts[i] + "/";
                UltraTreeNode folder;
                if (!m_folders.TryGetValue(key, out folder))
                {
                    m_folders[key] = folder = nodes.Add(key, parts[i]);
                }
                nodes = folder.Nodes;
            }
            string text = parts[parts.Length - 1];
            if (noFile)
            {
                text += " (нет файла)";
            }
            if (noDb)
            {
                text += " (нет в базе данных)";
            }
            // Only file nodes carry a Tag; removal and counting use it to tell files from folders.
            // A path with no separator is put at the root.
            nodes.Add(path, text).Tag = path;
        }

        /// <summary>Состояние каждого узла ветки: отмеченный узел и все под ним - на удаление</summary>
        private static void ApplyState(NodesCollection nodes, NodeState parentState, NodeStateHandler handler)
        {
            foreach (UltraTreeNode node in nodes)
            {
                // A checked node marks itself and everything beneath it for deletion, including
                // unchecked children; other nodes inherit their parent's state.
                NodeState state = node.CheckedState == CheckState.Checked ? NodeState.Delete : parentState;
                handler(node, state);
                ApplyState(node.Nodes, state, handler);
            }
        }

        private void RemoveChecked()
        {
            var files = new List<UltraTreeNode>();
            ApplyState(m_tree.Nodes, NodeState.None, (node, state) =>
            {
                // Only file nodes are collected; folder nodes only pass their state down.
                if (state == NodeState.Delete && node.Tag is string)
                {
                    files.Add(node);
                }
            });
            if (files.Count == 0)
            {
                MessageBox.Show("Отметьте файлы для удаления.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // On failure the tree is left unchanged.
            if (!Administrative.RemovePrimaries(files.ConvertAll(node => (string)node.Tag).ToArray()))
            {
                MessageBox.Show("Ошибка удаления первичных файлов.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            foreach (UltraTreeNode node in files)
            {
                // вместе с файлом уходят опустевшие папки
                UltraTreeNode parent = node.Parent;
                node.Remove();
                // Climbs upward, removing each folder that the removal left empty.
                while (parent != null && !parent.HasNodes)
                {
                    UltraTreeNode up = parent.Parent;
                    parent.Remove();
                    parent = up;
                }
            }
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            int count = 0;
            // Counts file nodes whatever their check state.
            ApplyState(m_tree.Nodes, NodeState.None, (node, state) => count += node.Tag is string ? 1 : 0);
            m_info.Text = count == 0 ? "Файлов нет" : string.Format("Файлов: {0}", count);
        }
    }
}
