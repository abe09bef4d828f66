/*
 * Connects a document list model to its view in both directions: row additions, value changes and
 * refreshes from the model are passed to the view, and cell edits in the view are written back to
 * the model. AssignDocList must run before Init, since Init subscribes to events on both stored
 * objects.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    class DocumentListController
    {
        private DocumentList m_doclist;
        private DocumentListView m_view;

        internal void AssignDocList(DocumentList list, DocumentListView view)
        {
            m_doclist = list;
            m_view = view;
        }

        /// <summary>
        /// Initialize controller.
        /// </summary>
        public void Init()
        {
            m_doclist.AfterAddRow += new ColumnHandler(model_OnAddRow);
            m_doclist.Changed += new ColumnHandler(model_OnChanged);
            m_doclist.AfterRefresh += new EventHandler(model_OnAfterRefresh);

            m_view.CellChange += new ColumnHandler(view_OnCellChange);
        }

        /// <summary>
        /// Each handler returns the bool result of the call it forwards to.
        /// </summary>
        private bool model_OnAddRow(IDataCoordinates coord, object value)
        {
            return m_view.OnAfterAddRow(coord);
        }

        private bool model_OnChanged(IDataCoordinates coord, object value)
        {
            return m_view.SetValue(coord, value);
        }

        private void model_OnAfterRefresh(object sender, EventArgs e)
        {
            m_view.Refresh();
        }

        private bool view_OnCellChange(IDataCoordinates coord, object value)
        {
            return m_doclist.SetValue(coord, value);
        }
    }
}
