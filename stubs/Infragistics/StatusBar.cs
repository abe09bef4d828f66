// Stands in for the Infragistics WinForms controls, which can't be had here: the status bar over a
// StatusStrip, each panel a label or a progress bar.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    public enum ViewStyle { Default, XP, Office2003, Office2007, VisualStudio2005 }
    public enum PanelSizingMode { Default, Automatic, Spring }
    public enum PanelStyle { Text, Progress, ProgressBar }

    public class UltraStatusBar : StatusStrip
    {
        public UltraStatusBar()
        {
            Panels = new PanelsCollection(this);
            SizingGrip = false;
        }

        public PanelsCollection Panels { get; }

        /// <summary>
        /// Only stored: the bar is drawn as a plain strip whatever the value, while the library
        /// renders the status bar in the chosen view style.
        /// </summary>
        public ViewStyle ViewStyle { get; set; }
    }

    public class PanelsCollection
    {
        private readonly UltraStatusBar m_bar;
        private readonly List<UltraStatusPanel> m_list = new List<UltraStatusPanel>();

        internal PanelsCollection(UltraStatusBar bar)
        {
            m_bar = bar;
        }

        public UltraStatusPanel this[int index] => m_list[index];

        public UltraStatusPanel this[string key]
        {
            get
            {
                UltraStatusPanel panel = m_list.Find(p => string.Equals(p.Key, key, System.StringComparison.OrdinalIgnoreCase));
                if (panel == null)
                {
                    throw new KeyNotFoundException("No status panel with key " + key);
                }
                return panel;
            }
        }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (UltraStatusPanel panel in panels)
            {
                m_list.Add(panel);
                m_bar.Items.Add(panel.CreateItem());
            }
        }
    }

    public class UltraStatusPanel
    {
        private ToolStripItem m_item;
        private string m_text;
        private string m_toolTip;
        private int m_width;
        private bool m_visible = true;

        public UltraStatusPanel()
        {
            ProgressBarInfo = new ProgressBarInfo(this);
            Appearance.Changed = Apply;
        }

        public string Key { get; set; }
        public PanelStyle Style { get; set; }
        public PanelSizingMode SizingMode { get; set; }
        /// <summary>
        /// Only stored: no line here reads it, whereas the library wraps a panel's text onto more
        /// lines when it is set.
        /// </summary>
        public DefaultableBoolean WrapText { get; set; }
        public ProgressBarInfo ProgressBarInfo { get; }
        public Appearance Appearance { get; } = new Appearance();

        public string Text
        {
            get { return m_text; }
            set { m_text = value; Apply(); }
        }

        public string ToolTipText
        {
            get { return m_toolTip; }
            set { m_toolTip = value; Apply(); }
        }

        public int Width
        {
            get { return m_width; }
            set { m_width = value; Apply(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Apply(); }
        }

        internal ToolStripItem CreateItem()
        {
            m_item = Style == PanelStyle.Text ? (ToolStripItem)new ToolStripStatusLabel() : new ToolStripProgressBar();
            Apply();
            return m_item;
        }

        internal void Apply()
        {
            if (m_item == null)
            {
                return;
            }
            m_item.Visible = m_visible;
            m_item.ToolTipText = m_toolTip;
            if (m_item is ToolStripStatusLabel label)
            {
                label.Text = m_text;
                label.Image = Appearance.Image as System.Drawing.Image;
                label.Spring = SizingMode == PanelSizingMode.Spring;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                label.AutoSize = SizingMode != PanelSizingMode.Default || m_width <= 0;
            }
            else if (m_item is ToolStripProgressBar bar)
            {
                ProgressBarInfo info = ProgressBarInfo;
                bar.Maximum = System.Math.Max(info.Maximum, 0);
                bar.Value = System.Math.Min(System.Math.Max(info.Value, 0), bar.Maximum);
                bar.ToolTipText = m_toolTip ?? info.Label;
            }
            if (m_width > 0 && !(m_item is ToolStripStatusLabel l && l.AutoSize))
            {
                m_item.Width = m_width;
            }
        }
    }

    public class ProgressBarInfo
    {
        private readonly UltraStatusPanel m_panel;
        private int m_maximum = 100;
        private int m_value;
        private string m_label;

        internal ProgressBarInfo(UltraStatusPanel panel)
        {
            m_panel = panel;
        }

        public int Maximum
        {
            get { return m_maximum; }
            set { m_maximum = value; m_panel.Apply(); }
        }

        public int Value
        {
            get { return m_value; }
            set { m_value = value; m_panel.Apply(); }
        }

        public string Label
        {
            get { return m_label; }
            set { m_label = value; m_panel.Apply(); }
        }
    }
}
