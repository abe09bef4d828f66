using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using System;
using System.Drawing;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Доработка представления для документа «Лицевой счет»
    /// </summary>
    class LsDocumentView : DocumentView
    {
        /// <summary>
        /// Событие, связанное с выполняемым действием над документом
        /// </summary>
        public event EventHandler DocumentAction;

        /// <summary>
        /// Кнопка подтверждения блокировки
        /// </summary>
        private ControlButton m_button;

        #region Implements of Parent


        /// <summary>
        /// Инициализация компонентов представления
        /// </summary>
        public override void Init()
        {
            // The base initialisation must run first, since it creates the controls searched
            // below.
            base.Init();

            ControlButton[] btns = CommonUtils.GetControls<ControlButton>(Controls);
            if ((btns == null) || (btns.Length <= 0))
            {
                return;
            }
            // Only the first button found is wired; if there are none, DocumentAction is never
            // raised.
            m_button = btns[0];
            m_button.ButtonAction += button_OnButtonAction;
        }

        private void button_OnButtonAction(object sender, EventArgs e)
        {
            if (DocumentAction != null)
            {
                DocumentAction(sender, e);
            }
        }

        /// <summary>
        /// Anchor point at the button's lower-left corner, or (0,0) when no button is found.
        /// </summary>
        public Point GetAnchorPoint()
        {
            int x = 0;
            int y = 0;

            if (m_button != null)
            {
                Rectangle rect = m_button.Bounds;
                x = rect.Left;
                y = rect.Bottom;
            }

            return new Point(x, y);
        }

        #endregion


        /// <summary>
        /// Обработчик вызова справочника
        /// </summary>
        /// <param name="coord">Координаты вызова справочника</param>
        /// <param name="value">Значения</param>
        public override bool OnCallDictionary(IDataCoordinates coord, object value)
        {
            // The date field is saved before the base handler and put back afterwards, so a
            // dictionary call cannot change it.
            SaveDate();
            bool result = base.OnCallDictionary(coord, value);
            RestoreDate();
            return result;
        }

        /// <summary>
        /// Обработчик события после валидации поля
        /// </summary>
        /// <param name="coord">Координаты вызова справочника</param>
        /// <param name="value">Значения</param>
        public override bool OnValidate(IDataCoordinates coord, object value)
        {
            SaveDate();
            bool result = base.OnValidate(coord, value);
            RestoreDate();
            return result;
        }

        /// <summary>
        /// Holds the date only between SaveDate and RestoreDate within one handler call.
        /// </summary>
        private object m_dateValue;

        /// <summary>
        /// Сохранить дату
        /// </summary>
        private void SaveDate()
        {
            // Takes the first alias pair for "1.date": element 0 is the table alias and element 1
            // is the field.
            string[][] date = Model.GetCallAliases("1.date");
            m_dateValue     = Model.GetValue(new DataCoordinates(date[0][0], date[0][1]));
        }

        /// <summary>
        /// Восстановить дату
        /// </summary>
        private void RestoreDate()
        {
            string[][] date = Model.GetCallAliases("1.date");
            Model.SetValue(new DataCoordinates(date[0][0], date[0][1]), m_dateValue);
        }
    }
}
