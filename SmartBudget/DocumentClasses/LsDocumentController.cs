using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Контроллер документа состояния счета (LsDocument): кнопка представления - действие документа
    /// (OnButtonAction); значение, принятое представлением после проверки (Changed), записывается в документ - проверка
    /// (LsDocumentView) возвращает дату документа на место
    /// </summary>
    public class LsDocumentController : DocumentController
    {
        public override void Init()
        {
            base.Init();
            ((LsDocumentView)m_view).DocumentAction += (sender, e) => ((LsDocument)m_document).OnButtonAction();
            m_view.Changed += view_OnChanged;
        }

        private bool view_OnChanged(IDataCoordinates coord, object value)
        {
            return m_document.SetValue(coord, value);
        }
    }
}
