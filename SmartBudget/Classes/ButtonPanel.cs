using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Панель кнопок внизу окна диалога (кнопки - справа налево)
    /// </summary>
    public static class ButtonPanel
    {
        /// <summary>Пустая панель кнопок, прижатая к низу окна</summary>
        public static FlowLayoutPanel Create()
        {
            return new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
        }

        /// <summary>Кнопка text на панели panel; click - обработчик нажатия</summary>
        public static Button AddButton(this FlowLayoutPanel panel, string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            panel.Controls.Add(button);
            return button;
        }
    }
}
