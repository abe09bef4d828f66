/*
 * Defines document deletion choices, tree node state flags and a callback taking a node with its
 * state.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Forms
{
    public enum DeleteDocumentsAction
    {
        LocalOnly,
        ServerOnly,
        All,
        None
    }

    [Flags]
    enum NodeState
    {
        /// <summary>
        /// None is 1, so Base is 7 and AllNotEdit 15.
        /// </summary>
        None = 1,
        Delete = 2,
        Unload = 4,
        Update = 8,
        Edit = 16,
        Base = None | Delete | Unload,
        AllNotEdit = Base | Update,
    }

    internal delegate void NodeStateHandler(Infragistics.Win.UltraWinTree.UltraTreeNode node, NodeState state);
}
