// Stands in for the Infragistics WinForms controls, which can't be had here: the tab control over a
// TabControl, each tab page a TabPage.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    public enum UltraTabControlStyle { Default, Wizard }

    public class UltraTabControl : TabControl, ISupportInitialize
    {
        private UltraTabControlStyle m_style;

        public UltraTabControl()
        {
            Tabs = new TabsCollection(this);
        }

        public TabsCollection Tabs { get; }
        /// <summary>
        /// The control collection below drops this page when it is added, so controls put on it are
        /// never shown in this stub, whereas the library shows them on every tab.
        /// </summary>
        public UltraTabSharedControlsPage SharedControlsPage { get; set; }
        /// <summary>
        /// Only stored: no tab list button ever appears here, while the library shows one when this
        /// is true.
        /// </summary>
        public DefaultableBoolean ShowTabListButton { get; set; }

        /// <summary>The wizard style shows no tab headers; the code switches pages itself.</summary>
        public UltraTabControlStyle Style
        {
            get { return m_style; }
            set
            {
                m_style = value;
                if (value == UltraTabControlStyle.Wizard)
                {
                    Appearance = TabAppearance.FlatButtons;
                    ItemSize = new Size(0, 1);
                    SizeMode = TabSizeMode.Fixed;
                }
            }
        }

        public new UltraTab SelectedTab
        {
            get { return Tabs.Find(base.SelectedTab); }
            set { base.SelectedTab = value?.TabPage; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override Control.ControlCollection CreateControlsInstance() => new PagesCollection(this);

        /// <summary>Keeps the shared-controls page out of the tab pages.</summary>
        private class PagesCollection : ControlCollection
        {
            public PagesCollection(TabControl owner) : base(owner)
            {
            }

            public override void Add(Control value)
            {
                if (!(value is UltraTabSharedControlsPage))
                {
                    base.Add(value);
                }
            }
        }
    }

    public class TabsCollection
    {
        private readonly UltraTabControl m_control;
        private readonly List<UltraTab> m_list = new List<UltraTab>();

        internal TabsCollection(UltraTabControl control)
        {
            m_control = control;
        }

        public UltraTab this[int index] => m_list[index];

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab tab in tabs)
            {
                m_list.Add(tab);
                if (tab.TabPage != null && !m_control.TabPages.Contains(tab.TabPage))
                {
                    m_control.TabPages.Add(tab.TabPage);
                }
            }
        }

        internal UltraTab Find(TabPage page) => m_list.Find(t => t.TabPage == page);
    }

    public class UltraTab
    {
        private UltraTabPageControl m_page;
        private string m_text;

        public UltraTabPageControl TabPage
        {
            get { return m_page; }
            set { m_page = value; Text = m_text; }
        }

        public string Text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                if (m_page != null)
                {
                    m_page.Text = value;
                }
            }
        }
    }

    public class UltraTabPageControl : TabPage
    {
    }

    public class UltraTabSharedControlsPage : Panel
    {
    }
}
