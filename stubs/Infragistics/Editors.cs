// Stands in for the Infragistics WinForms controls, which can't be had here: buttons, labels, group
// boxes, editors and the tool tip manager over their plain WinForms counterparts.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraButton : Button
    {
        /// <summary>
        /// In this stub the style is only stored and does not change how the button is drawn,
        /// unlike Infragistics, where it sets the button's look.
        /// </summary>
        public UIElementButtonStyle ButtonStyle { get; set; }
    }

    public class UltraLabel : Label
    {
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraCheckEditor : CheckBox
    {
    }

    public class UltraTextEditor : TextBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class UltraDateTimeEditor : DateTimePicker, ISupportInitialize
    {
        public DateTime DateTime
        {
            get { return Value; }
            set { Value = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace Infragistics.Win.UltraWinToolTip
{
    public class UltraToolTipManager : Component
    {
        private readonly ToolTip m_toolTip = new ToolTip();
        private ToolTipImage m_image;

        public UltraToolTipManager(IContainer container)
        {
            container?.Add(this);
        }

        public int AutoPopDelay
        {
            get { return m_toolTip.AutoPopDelay; }
            set { m_toolTip.AutoPopDelay = value; }
        }

        public Control ContainingControl { get; set; }

        public string ToolTipTitle
        {
            get { return m_toolTip.ToolTipTitle; }
            set { m_toolTip.ToolTipTitle = value; }
        }

        public ToolTipImage ToolTipImage
        {
            get { return m_image; }
            set
            {
                m_image = value;
                // Only Info shows an icon here; any other image shows none, unlike Infragistics.
                m_toolTip.ToolTipIcon = value == ToolTipImage.Info ? ToolTipIcon.Info : ToolTipIcon.None;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
