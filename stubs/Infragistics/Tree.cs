// Stands in for the Infragistics WinForms controls, which can't be had here: the tree over a
// TreeView, its nodes over TreeNode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Maps the Infragistics tree API onto a WinForms TreeView. NodesCollection wraps
    /// TreeNodeCollection, and cut, copy and paste go through one static clipboard node. Node
    /// images are registered in the tree's ImageList, keyed by object identity.
    /// </summary>
    public enum NodeStyle { Default, CheckBox }
    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
    public enum UltraTreeAction { DeleteSelectedNodes, EnterEditMode }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    public class SelectEventArgs : EventArgs
    {
    }

    public class Override
    {
        private NodeStyle m_nodeStyle;

        internal Action Changed;

        /// <summary>
        /// PasteNodes never reads AllowPaste, so in this stub pasting works whatever it is set to.
        /// </summary>
        public DefaultableBoolean AllowPaste { get; set; }
        public Appearance NodeAppearance { get; } = new Appearance();

        public NodeStyle NodeStyle
        {
            get { return m_nodeStyle; }
            set { m_nodeStyle = value; Changed?.Invoke(); }
        }
    }

    public class UltraTree : TreeView, ISupportInitialize
    {
        private static UltraTreeNode s_clipboard;
        private Override m_override = new Override();

        public UltraTree()
        {
            Nodes = new NodesCollection(base.Nodes);
            Override = m_override;
        }

        public new NodesCollection Nodes { get; }
        /// <summary>
        /// The value is stored but never read, so in this stub it changes no scrolling.
        /// </summary>
        public ScrollBounds ScrollBounds { get; set; }
        public new event AfterNodeSelectEventHandler AfterSelect;

        public Override Override
        {
            get { return m_override; }
            set
            {
                m_override = value ?? new Override();
                m_override.Changed = () => CheckBoxes = m_override.NodeStyle == NodeStyle.CheckBox;
                m_override.Changed();
            }
        }

        public UltraTreeNode ActiveNode
        {
            get { return SelectedNode as UltraTreeNode; }
            set { SelectedNode = value; }
        }

        /// <summary>The TreeView selects one node at a time.</summary>
        public IList<UltraTreeNode> SelectedNodes => ActiveNode == null ? new UltraTreeNode[0] : new[] { ActiveNode };

        public void CutSelectedNodes()
        {
            if (ActiveNode != null)
            {
                s_clipboard = ActiveNode;
                ActiveNode.Remove();
            }
        }

        public void CopySelectedNodes()
        {
            if (ActiveNode != null)
            {
                s_clipboard = ActiveNode.Copy();
            }
        }

        public void PasteNodes()
        {
            if (s_clipboard == null)
            {
                return;
            }
            UltraTreeNode node = s_clipboard.TreeView == null ? s_clipboard : s_clipboard.Copy();
            (ActiveNode == null ? Nodes : ActiveNode.Nodes).Add(node);
            s_clipboard = node.Copy();
        }

        public void PerformAction(UltraTreeAction action, bool shift, bool control)
        {
            if (action == UltraTreeAction.DeleteSelectedNodes)
            {
                ActiveNode?.Remove();
            }
            else
            {
                ActiveNode?.BeginEdit();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            AfterSelect?.Invoke(this, new SelectEventArgs());
        }

        internal string ImageKey(Image image)
        {
            if (ImageList == null)
            {
                ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
                ImageList.Images.Add("", new Bitmap(16, 16));
            }
            string key = RuntimeHelpers.GetHashCode(image).ToString();
            if (!ImageList.Images.ContainsKey(key))
            {
                ImageList.Images.Add(key, image);
            }
            return key;
        }
    }

    public class UltraTreeNode : TreeNode
    {
        public UltraTreeNode(string key, string text) : base(text)
        {
            Name = key;
            Nodes = new NodesCollection(base.Nodes);
            Override.NodeAppearance.Changed = ApplyImage;
        }

        /// <summary>The key doubles as the text until the text is set.</summary>
        public UltraTreeNode(string key) : this(key, key)
        {
        }

        public new NodesCollection Nodes { get; }
        public Override Override { get; } = new Override();
        public new UltraTreeNode Parent => base.Parent as UltraTreeNode;
        public bool HasNodes => base.Nodes.Count > 0;
        /// <summary>
        /// This is never Indeterminate here, because the TreeView has only two check states. The
        /// Infragistics node can report a third, indeterminate state.
        /// </summary>
        public CheckState CheckedState => Checked ? CheckState.Checked : CheckState.Unchecked;

        public bool Expanded
        {
            get { return IsExpanded; }
            set { if (value) Expand(); else Collapse(); }
        }

        public bool Selected
        {
            get { return IsSelected; }
            set { if (value && TreeView != null) TreeView.SelectedNode = this; }
        }

        public void Reposition(NodesCollection nodes, int index)
        {
            bool active = IsSelected;
            Remove();
            nodes.Insert(Math.Min(index, nodes.Count), this);
            Selected = active;
        }

        /// <summary>
        /// In this stub the top argument is ignored and EnsureVisible only scrolls as far as
        /// needed. In Infragistics, true brings the node to the top of the view.
        /// </summary>
        public void BringIntoView(bool top)
        {
            EnsureVisible();
        }

        public new void BeginEdit()
        {
            if (TreeView != null)
            {
                TreeView.LabelEdit = true;
                base.BeginEdit();
            }
        }

        internal UltraTreeNode Copy()
        {
            var node = new UltraTreeNode(Name, Text) { Tag = Tag };
            node.Override.NodeAppearance.Image = Override.NodeAppearance.Image;
            foreach (UltraTreeNode child in Nodes)
            {
                node.Nodes.Add(child.Copy());
            }
            return node;
        }

        internal void ApplyImage()
        {
            if (TreeView is UltraTree tree && Override.NodeAppearance.Image is Image image)
            {
                ImageKey = SelectedImageKey = tree.ImageKey(image);
            }
            foreach (UltraTreeNode child in Nodes)
            {
                child.ApplyImage();
            }
        }
    }

    public class NodesCollection : IEnumerable<UltraTreeNode>
    {
        private readonly TreeNodeCollection m_nodes;

        internal NodesCollection(TreeNodeCollection nodes)
        {
            m_nodes = nodes;
        }

        public int Count => m_nodes.Count;

        public UltraTreeNode this[int index] => (UltraTreeNode)m_nodes[index];

        public UltraTreeNode Add(UltraTreeNode node)
        {
            m_nodes.Add(node);
            node.ApplyImage();
            return node;
        }

        public UltraTreeNode Add(string key, string text) => Add(new UltraTreeNode(key, text));

        public UltraTreeNode Insert(int index, string key, string text) => Insert(index, new UltraTreeNode(key, text));

        internal UltraTreeNode Insert(int index, UltraTreeNode node)
        {
            m_nodes.Insert(index, node);
            node.ApplyImage();
            return node;
        }

        public void Clear() => m_nodes.Clear();

        /// <summary>Runs over a copy, so the loop body may move the nodes elsewhere.</summary>
        public IEnumerator<UltraTreeNode> GetEnumerator()
        {
            var copy = new UltraTreeNode[m_nodes.Count];
            m_nodes.CopyTo(copy, 0);
            return ((IEnumerable<UltraTreeNode>)copy).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
