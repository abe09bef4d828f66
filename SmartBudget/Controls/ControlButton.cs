using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Controls
{
    /// <summary>
    /// Кнопка действия над документом в его представлении (поле формы класса BUTTON_CLASS): нажатие - ButtonAction
    /// </summary>
    public class ControlButton : Button
    {
        public event EventHandler ButtonAction;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ButtonAction != null)
            {
                ButtonAction(this, e);
            }
        }
    }
}
