/*
 * Runs editing commands on a tree control. The first argument string selects the command: cut,
 * copy, paste, delete, new or edit. A first parameter that is not an UltraTree ends the call
 * quietly, and an unknown command does nothing. The new command adds an empty node under the first
 * selected node, or at root level when nothing is selected, and then opens the node for editing.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин редактирования элемента управления
    /// </summary>
    [CallParameters("CUR_CONTROL, ARGS")]
    public class EditControl : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Запуск плагина
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Результат вызова</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            UltraTree tree = callParameters[0] as UltraTree;
            if (tree == null)
            {
                return null;
            }

            // Only the first element is read. A non-array parameter throws on the cast, and an
            // empty array throws IndexOutOfRangeException.
            string command = ((string[])callParameters[1])[0];
            switch (command)
            {
                case "cut":
                    tree.CutSelectedNodes();
                    break;
                case "copy":
                    tree.CopySelectedNodes();
                    break;
                case "paste":
                    tree.PasteNodes();
                    break;
                case "delete":
                    tree.PerformAction(UltraTreeAction.DeleteSelectedNodes, false, false);
                    break;
                case "new":
                    // Adding nodes depends on the tree's paste permission, so a tree that does not
                    // allow paste gets no new nodes.
                    if (tree.Override.AllowPaste != Infragistics.Win.DefaultableBoolean.True)
                    {
                        break;
                    }

                    UltraTreeNode newNode;
                    if (tree.SelectedNodes != null && tree.SelectedNodes.Count > 0)
                    {
                        // New nodes get no key: keys must be unique in the whole tree, so a fixed
                        // one would collide with the node added before.
                        newNode = tree.SelectedNodes[0].Nodes.Add(null, "");
                    }
                    else
                    {
                        newNode = tree.Nodes.Add(null, "");
                    }
                    // Selecting the node first makes it the target of the cut, copy and delete
                    // commands that act on the selection.
                    newNode.Selected = true;
                    newNode.BeginEdit();
                    break;
                case "edit":
                    tree.PerformAction(UltraTreeAction.EnterEditMode, false, false);
                    break;
            }

            return null;
        }
        #endregion
    }
}
