using System;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Связь документа и его представления: значения, введенные в представлении, и вызовы справочников идут в
    /// документ, изменения документа - в представление
    /// </summary>
    public class DocumentController
    {
        protected Document m_document;
        protected DocumentView m_view;

        internal void AssignDocument(Document document, DocumentView view)
        {
            m_document = document;
            m_view = view;
            view.Model = document;
        }

        /// <summary>
        /// Подписывает документ и представление на события друг друга (AssignDocument - до этого)
        /// </summary>
        public virtual void Init()
        {
            m_document.Changed += model_OnChanged;
            m_document.AfterRefresh += model_OnAfterRefresh;
            m_view.Validate += view_OnValidate;
            m_view.CallDictionary += view_OnCallDictionary;
        }

        private bool model_OnChanged(IDataCoordinates coord, object value)
        {
            return m_view.SetValue(coord, value);
        }

        private void model_OnAfterRefresh(object sender, EventArgs e)
        {
            m_view.Refresh();
        }

        private bool view_OnValidate(IDataCoordinates coord, object value)
        {
            return m_document.OnValidate(coord, value);
        }

        private bool view_OnCallDictionary(IDataCoordinates coord, object value)
        {
            return m_document.OnCallDictionary(coord, value);
        }
    }
}
