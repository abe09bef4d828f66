/*
 * Shows the relation tree of one operation. On Load it requests the relations for the operation
 * id; on error it shows a message and closes. Otherwise it makes one node per row and hangs each
 * node under the node whose link equals its link_up, or at the root. An empty result shows a
 * single "not found" node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Дерево связей операции (OperationTree.GetRelation, SELECT_OPER_RELATION): строки link, link_up (линк родителя,
    /// пустой - корень), name
    /// </summary>
    public class FormOperationTree : Form
    {
        private readonly string m_operId;
        private readonly UltraTree m_tree = new UltraTree();

        public FormOperationTree(string operId)
        {
            m_operId = operId;
            // For example, id 77 gives the caption "Дерево операции 77".
            Text = String.Format("Дерево операции {0}", operId);
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 360);
            MinimizeBox = false;
            ShowInTaskbar = false;

            m_tree.Dock = DockStyle.Fill;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Закрыть", Width = 100, DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(close);
            CancelButton = close;
            Controls.Add(m_tree);
            Controls.Add(buttons);
            Load += FormOperationTree_Load;
        }

        /// <summary>Узлы дерева из связей операции; ошибка получения - сообщение, и форма закрывается</summary>
        private void FormOperationTree_Load(object sender, EventArgs e)
        {
            ServerResult result = new OperationTree(m_operId).GetRelation();
            // ShowErrMsg returns true on error; Close is queued rather than called inside the Load
            // handler.
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения дерева операций. "))
            {
                BeginInvoke(new MethodInvoker(Close));
                return;
            }
            // Success means a ServerQueryResult whose payload is a DataSet; its first table holds
            // the rows.
            List<DataRow> rows = ((DataSet)((ServerQueryResult)result).D).Tables[0].Rows.Cast<DataRow>().ToList();
            // Link values must be unique, because ToDictionary throws on a duplicate key.
            Dictionary<string, UltraTreeNode> nodes = rows.ToDictionary(r => r["link"].ToString(), r => new UltraTreeNode(r["link"].ToString(), r["name"].ToString()));
            foreach (DataRow row in rows)
            {
                UltraTreeNode parent;
                (nodes.TryGetValue(row["link_up"].ToString(), out parent) ? parent.Nodes : m_tree.Nodes).Add(nodes[row["link"].ToString()]);
            }
            if (rows.Count == 0)
            {
                // A placeholder node with an empty key tells the user the operation was not found.
                m_tree.Nodes.Add("", String.Format("Операция {0} не найдена.", m_operId));
            }
            m_tree.ExpandAll();
        }
    }
}
