// Stands in for the Infragistics WinForms controls, which can't be had here: the toolbars manager
// over ToolStrip and MenuStrip. Each toolbar is a strip in the top dock area (a plain panel); each
// tool placed on a toolbar or a popup is a ToolStripItem that its shared props keep in step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition { Left, Right, Top, Bottom }
    public enum ToolbarStyle { Default, WindowsXP, Office2003, Office2007 }
    public enum RuntimeCustomizationOptions { Default, None }
    public enum ToolDisplayStyle { Default, ImageAndText, TextOnlyAlways }
    public enum MenuMergeType { Default, Add, MergeOnce, Remove }
    public enum DropDownArrowStyle { Standard, Segmented }
    public enum StateButtonMenuDisplayStyle { Default, DisplayToolImage }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool)
        {
            Tool = tool;
        }

        public ToolBase Tool { get; }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private readonly List<UltraToolbarsDockArea> m_areas = new List<UltraToolbarsDockArea>();
        private Control m_container;
        private bool m_initializing;
        private bool m_visible = true;
        private ToolStripMenuItem m_windowList;
        private UltraToolbarsDockArea m_autoArea;

        public UltraToolbarsManager(IContainer container)
        {
            container?.Add(this);
            Tools = new ToolsCollection(this, null);
            Toolbars = new ToolbarsCollection(this);
            OptionSets = new OptionSetCollection(this);
        }

        public ToolsCollection Tools { get; }
        public ToolbarsCollection Toolbars { get; }
        public OptionSetCollection OptionSets { get; }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public ToolBase ActiveTool { get; private set; }
        public ImageList ImageListSmall { get; set; }
        public int DesignerFlags { get; set; }
        public Type DockWithinContainerBaseType { get; set; }
        /// <summary>
        /// LockToolbars, the customization options and the quick-customize button are only stored:
        /// the stub offers no runtime customization, unlike the library.
        /// </summary>
        public bool LockToolbars { get; set; }
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
        public bool ShowQuickCustomizeButton { get; set; }
        /// <summary>
        /// Both are only stored: tooltips here never show shortcuts, and menus always show all
        /// their items, whereas the library can add shortcuts to tooltips and delay showing full
        /// menus.
        /// </summary>
        public bool ShowShortcutsInToolTips { get; set; }
        public int ShowFullMenusDelay { get; set; }
        /// <summary>
        /// Only stored: the strips keep their default look here, while the library draws toolbars
        /// in the chosen style.
        /// </summary>
        public ToolbarStyle Style { get; set; }

        public event ToolClickEventHandler ToolClick;

        public Control DockWithinContainer
        {
            get { return m_container; }
            set { m_container = value; Rebuild(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Rebuild(); }
        }

        public void BeginInit()
        {
            m_initializing = true;
        }

        public void EndInit()
        {
            m_initializing = false;
            Rebuild();
        }

        /// <summary>A top area given later replaces the one made for a container that had none.</summary>
        internal void Register(UltraToolbarsDockArea area)
        {
            if (area.DockedPosition == DockedPosition.Top && m_autoArea != null)
            {
                m_areas.Remove(m_autoArea);
                m_autoArea.Controls.Clear();
                m_autoArea.Dispose();
                m_autoArea = null;
            }
            if (!m_areas.Contains(area))
            {
                m_areas.Add(area);
            }
            Rebuild();
        }

        /// <summary>Builds every toolbar's strip anew in the top dock area, making that area in the
        /// container when the form has none.</summary>
        internal void Rebuild()
        {
            if (m_initializing || IsDisposed())
            {
                return;
            }
            UltraToolbarsDockArea top = m_areas.Find(a => a.DockedPosition == DockedPosition.Top);
            if (top == null)
            {
                if (m_container == null)
                {
                    return;
                }
                top = m_autoArea = new UltraToolbarsDockArea(this) { DockedPosition = DockedPosition.Top };
                m_areas.Add(top);
                m_container.Controls.Add(top);
                top.SendToBack();
            }
            foreach (ToolBase tool in Tools)
            {
                tool.SharedProps.Detach();
            }
            int height = 0;
            // Each toolbar gets a full-width row of its own here, stacked in order of row and then
            // column, while the library puts toolbars that share a DockedRow side by side.
            foreach (UltraToolbar toolbar in Toolbars.OrderBy(t => t.DockedRow).ThenBy(t => t.DockedColumn))
            {
                m_windowList = null;
                ToolStrip strip = toolbar.Build();
                AddItems(strip.Items, toolbar.Tools, toolbar.IsMainMenuBar);
                if (strip is MenuStrip menu && m_windowList != null)
                {
                    menu.MdiWindowListItem = m_windowList;
                    if (m_container is Form form && form.IsMdiContainer)
                    {
                        form.MainMenuStrip = menu;
                    }
                }
                bool visible = toolbar.Visible && m_visible;
                strip.Visible = visible;
                if (strip.Parent != top)
                {
                    top.Controls.Add(strip);
                }
                strip.BringToFront();
                height += visible ? strip.GetPreferredSize(Size.Empty).Height : 0;
            }
            top.Height = height;
        }

        private bool IsDisposed() => m_container != null && m_container.IsDisposed;

        private void AddItems(ToolStripItemCollection items, IEnumerable<ToolBase> tools, bool menu)
        {
            foreach (ToolBase tool in tools)
            {
                ToolBase root = tool.Root;
                if (tool.InstanceProps.IsFirstInGroup && items.Count > 0)
                {
                    items.Add(new ToolStripSeparator());
                }
                if (root is MdiWindowListTool)
                {
                    continue;
                }
                ToolStripItem item;
                if (root is PopupMenuTool popup)
                {
                    ToolStripDropDownItem drop = menu ? new ToolStripMenuItem()
                        : popup.DropDownArrowStyle == DropDownArrowStyle.Segmented ? new ToolStripSplitButton() : (ToolStripDropDownItem)new ToolStripDropDownButton();
                    AddItems(drop.DropDownItems, popup.Tools, true);
                    if (popup.Tools.Any(t => t.Root is MdiWindowListTool))
                    {
                        m_windowList = drop as ToolStripMenuItem;
                    }
                    if (drop is ToolStripSplitButton split)
                    {
                        split.ButtonClick += (s, e) => OnToolClick(tool);
                    }
                    item = drop;
                }
                else
                {
                    item = menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
                    item.Click += (s, e) => OnToolClick(tool);
                }
                root.SharedProps.Attach(item, tool.InstanceProps.DisplayStyle, menu, ImageListSmall);
                items.Add(item);
            }
        }

        private void OnToolClick(ToolBase tool)
        {
            if (tool.Root is StateButtonTool state)
            {
                state.Checked = !state.Checked || state.OptionSet != null && !state.OptionSet.AllowAllUp;
            }
            ActiveTool = tool;
            ToolClick?.Invoke(this, new ToolClickEventArgs(tool));
        }
    }

    /// <summary>Holds the strips of the toolbars docked at its side; only the top one gets any.</summary>
    public class UltraToolbarsDockArea : Panel
    {
        private DockedPosition m_position;
        private UltraToolbarsManager m_manager;

        public UltraToolbarsDockArea()
        {
        }

        internal UltraToolbarsDockArea(UltraToolbarsManager manager)
        {
            m_manager = manager;
        }

        public DockedPosition DockedPosition
        {
            get { return m_position; }
            set
            {
                m_position = value;
                Dock = value == DockedPosition.Top ? DockStyle.Top : value == DockedPosition.Bottom ? DockStyle.Bottom
                    : value == DockedPosition.Left ? DockStyle.Left : DockStyle.Right;
            }
        }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return m_manager; }
            set { m_manager = value; value?.Register(this); }
        }
    }

    /// <summary>
    /// These settings are only stored and nothing here reads them, so toolbars can't be floated,
    /// hidden, customized or docked at another side, whereas the library honors them.
    /// </summary>
    public class ToolbarSettings
    {
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public DefaultableBoolean FillEntireRow { get; set; }
        public DefaultableBoolean AllowDockTop { get; set; }
        public DefaultableBoolean AllowDockBottom { get; set; }
        public DefaultableBoolean AllowDockLeft { get; set; }
        public DefaultableBoolean AllowDockRight { get; set; }
    }

    public class UltraToolbarBase
    {
        public ToolbarSettings Settings { get; } = new ToolbarSettings();
    }

    public class UltraToolbar : UltraToolbarBase
    {
        private ToolStrip m_strip;
        private bool m_visible = true;

        public UltraToolbar(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A toolbar needs a key.", nameof(key));
            }
            Key = key;
            Tools = new ToolsCollection(null, this);
        }

        public string Key { get; }
        public string Text { get; set; }
        public bool IsMainMenuBar { get; set; }
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }
        public bool ShowInToolbarList { get; set; }
        public ToolsCollection Tools { get; }
        public ToolsCollection NonInheritedTools => Tools;

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Manager?.Rebuild(); }
        }

        internal UltraToolbarsManager Manager { get; set; }

        /// <summary>An empty strip for the toolbar: a MenuStrip for the main menu bar.</summary>
        internal ToolStrip Build()
        {
            if (m_strip == null || m_strip is MenuStrip != IsMainMenuBar)
            {
                m_strip?.Dispose();
                m_strip = IsMainMenuBar ? new MenuStrip() : new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
                m_strip.Dock = DockStyle.Top;
            }
            m_strip.Text = Text;
            m_strip.Items.Clear();
            return m_strip;
        }
    }

    public class ToolbarsCollection : IEnumerable<UltraToolbar>
    {
        private readonly UltraToolbarsManager m_manager;
        private readonly List<UltraToolbar> m_list = new List<UltraToolbar>();

        internal ToolbarsCollection(UltraToolbarsManager manager)
        {
            m_manager = manager;
        }

        public int Count => m_list.Count;

        public UltraToolbar this[int index] => m_list[index];

        public UltraToolbar this[string key] => m_list.Find(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase))
            ?? throw new KeyNotFoundException("No toolbar with key " + key);

        public void Add(UltraToolbar toolbar)
        {
            AddRange(new[] { toolbar });
        }

        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar toolbar in toolbars)
            {
                if (toolbar == null)
                {
                    throw new ArgumentNullException(nameof(toolbars));
                }
                toolbar.Manager = m_manager;
                m_list.Add(toolbar);
            }
            m_manager.Rebuild();
        }

        public IEnumerator<UltraToolbar> GetEnumerator() => m_list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The manager's tools (one per key), or the tools placed on a toolbar or popup, which
    /// share the props of the manager's tool with their key.</summary>
    public class ToolsCollection : IEnumerable<ToolBase>
    {
        private readonly List<ToolBase> m_list = new List<ToolBase>();
        private readonly UltraToolbarsManager m_manager;
        private readonly object m_owner;

        internal ToolsCollection(UltraToolbarsManager manager, object owner)
        {
            m_manager = manager;
            m_owner = owner;
        }

        internal UltraToolbarsManager Manager => m_manager ?? (m_owner as UltraToolbar)?.Manager ?? (m_owner as ToolBase)?.Manager;

        public ToolBase this[string key] => Find(key) ?? throw new KeyNotFoundException("No tool with key " + key);

        public int IndexOf(string key) => m_list.FindIndex(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase));

        internal ToolBase Find(string key) => m_list.Find(t => string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase));

        public void Add(ToolBase tool)
        {
            AddRange(new[] { tool });
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase tool in tools)
            {
                if (m_manager != null && IndexOf(tool.Key) >= 0)
                {
                    throw new ArgumentException("A tool with key " + tool.Key + " is already there.", nameof(tools));
                }
                tool.Owner = this;
                m_list.Add(tool);
            }
            Manager?.Rebuild();
        }

        /// <summary>Places the manager's tool with this key here.</summary>
        public ToolBase AddTool(string key)
        {
            ToolBase root = Manager?.Tools.Find(key) ?? throw new KeyNotFoundException("No tool with key " + key);
            var tool = (ToolBase)Activator.CreateInstance(root.GetType(), root.Key);
            Add(tool);
            return tool;
        }

        public IEnumerator<ToolBase> GetEnumerator() => m_list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ToolBase
    {
        private readonly SharedProps m_sharedProps;
        private object m_tag;

        protected ToolBase(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A tool needs a key.", nameof(key));
            }
            Key = key;
            m_sharedProps = new SharedProps(this);
        }

        public string Key { get; }
        public InstanceProps InstanceProps { get; } = new InstanceProps();
        public SharedProps SharedProps => Root == this ? m_sharedProps : Root.SharedProps;
        public SharedProps SharedPropsInternal => SharedProps;
        public bool EnabledResolved => SharedProps.Enabled;

        /// <summary>A placed tool without a Tag of its own gives its manager tool's.</summary>
        public object Tag
        {
            get { return m_tag ?? (Root == this ? null : Root.m_tag); }
            set { m_tag = value; }
        }

        internal ToolsCollection Owner { get; set; }
        internal UltraToolbarsManager Manager => Owner?.Manager;
        internal ToolBase Root => Manager?.Tools.Find(Key) ?? this;
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key)
        {
        }
    }

    public class StateButtonTool : ToolBase
    {
        private bool m_checked;

        public StateButtonTool(string key) : base(key)
        {
        }

        /// <summary>
        /// Only stored: a checked tool on a menu always shows the menu item's check mark here,
        /// whereas the library can show the tool's image instead.
        /// </summary>
        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        /// <summary>Checking a tool of an option set unchecks the others in it.</summary>
        public bool Checked
        {
            get { return ((StateButtonTool)Root).m_checked; }
            set
            {
                var root = (StateButtonTool)Root;
                root.m_checked = value;
                if (value && root.OptionSet != null)
                {
                    foreach (StateButtonTool other in root.OptionSet.Tools.Where(t => t != root))
                    {
                        other.Checked = false;
                    }
                }
                root.SharedProps.Refresh();
            }
        }

        internal OptionSet OptionSet { get; set; }
    }

    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key) : base(key)
        {
            Tools = new ToolsCollection(null, this);
        }

        public ToolsCollection Tools { get; }
        public DropDownArrowStyle DropDownArrowStyle { get; set; }
    }

    /// <summary>Its popup becomes the MDI window list of the main menu bar.</summary>
    public class MdiWindowListTool : ToolBase
    {
        public MdiWindowListTool(string key) : base(key)
        {
        }

        /// <summary>
        /// These three are only stored: the window list is whatever the menu strip's own
        /// MdiWindowListItem shows, so they change nothing here.
        /// </summary>
        public bool DisplayCheckmark { get; set; }
        public int MaxItemsToDisplay { get; set; }
        public string MoreItemsText { get; set; }
    }

    public class InstanceProps
    {
        public bool IsFirstInGroup { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }
    }

    public class ToolAppearances
    {
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance AppearanceOnToolbar { get; set; } = new Appearance();
        public Appearance AppearanceOnMenu { get; set; } = new Appearance();
    }

    /// <summary>What all placements of a tool share; a change reaches each of their items.</summary>
    public class SharedProps
    {
        private readonly ToolBase m_tool;
        private readonly List<Placement> m_items = new List<Placement>();
        private string m_caption;
        private string m_toolTipText;
        private bool m_enabled = true;
        private bool m_visible = true;

        internal SharedProps(ToolBase tool)
        {
            m_tool = tool;
        }

        public string CustomizerCaption { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }
        /// <summary>
        /// Merge type and order are only stored: this stub merges no MDI child's toolbars into the
        /// parent's, which the library does by these settings.
        /// </summary>
        public MenuMergeType MergeType { get; set; }
        public int MergeOrder { get; set; }
        public bool AllowMultipleInstances { get; set; }
        public ToolAppearances AppearancesSmall { get; } = new ToolAppearances();
        public ToolAppearances AppearancesLarge { get; } = new ToolAppearances();

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; Refresh(); }
        }

        public string ToolTipText
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; Refresh(); }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; Refresh(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Refresh(); }
        }

        internal void Attach(ToolStripItem item, ToolDisplayStyle style, bool menu, ImageList images)
        {
            var placement = new Placement { Item = item, Style = style, Menu = menu, Images = images };
            m_items.Add(placement);
            Apply(placement);
        }

        internal void Detach()
        {
            m_items.Clear();
        }

        internal void Refresh()
        {
            m_items.ForEach(Apply);
        }

        private void Apply(Placement placement)
        {
            ToolStripItem item = placement.Item;
            item.Text = m_caption;
            item.ToolTipText = m_toolTipText ?? m_caption?.Replace("&", "");
            item.Enabled = m_enabled;
            item.Visible = m_visible;
            item.Image = Image(placement);
            ToolDisplayStyle style = placement.Style != ToolDisplayStyle.Default ? placement.Style : DisplayStyle;
            item.DisplayStyle = style == ToolDisplayStyle.TextOnlyAlways || item.Image == null ? ToolStripItemDisplayStyle.Text
                : placement.Menu || style == ToolDisplayStyle.ImageAndText ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
            bool isChecked = m_tool is StateButtonTool state && state.Checked;
            if (item is ToolStripButton button)
            {
                button.Checked = isChecked;
            }
            else if (item is ToolStripMenuItem menuItem)
            {
                menuItem.Checked = isChecked;
            }
        }

        private Image Image(Placement placement)
        {
            foreach (ToolAppearances set in new[] { AppearancesSmall, AppearancesLarge })
            {
                foreach (Appearance appearance in new[] { placement.Menu ? set.AppearanceOnMenu : set.AppearanceOnToolbar, set.Appearance })
                {
                    Image image = Win.Appearance.ResolveImage(appearance?.Image, placement.Images);
                    if (image != null)
                    {
                        return image;
                    }
                }
            }
            return null;
        }

        private class Placement
        {
            public ToolStripItem Item;
            public ToolDisplayStyle Style;
            public bool Menu;
            public ImageList Images;
        }
    }

    public class OptionSetCollection
    {
        private readonly UltraToolbarsManager m_manager;
        private readonly List<OptionSet> m_list = new List<OptionSet>();

        internal OptionSetCollection(UltraToolbarsManager manager)
        {
            m_manager = manager;
        }

        public OptionSet this[int index] => m_list[index];

        public int Add(bool allowAllUp, string key)
        {
            if (string.IsNullOrEmpty(key) || m_list.Exists(s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException("An option set needs a new key.", nameof(key));
            }
            m_list.Add(new OptionSet(m_manager, key, allowAllUp));
            return m_list.Count - 1;
        }
    }

    /// <summary>State buttons of which at most one is checked.</summary>
    public class OptionSet
    {
        internal OptionSet(UltraToolbarsManager manager, string key, bool allowAllUp)
        {
            Key = key;
            AllowAllUp = allowAllUp;
            Tools = new OptionSetTools(manager, this);
        }

        public string Key { get; }
        public bool AllowAllUp { get; set; }
        public OptionSetTools Tools { get; }
    }

    public class OptionSetTools : IEnumerable<StateButtonTool>
    {
        private readonly UltraToolbarsManager m_manager;
        private readonly OptionSet m_set;
        private readonly List<StateButtonTool> m_list = new List<StateButtonTool>();

        internal OptionSetTools(UltraToolbarsManager manager, OptionSet set)
        {
            m_manager = manager;
            m_set = set;
        }

        public ToolBase AddTool(string key)
        {
            if (!(m_manager.Tools[key] is StateButtonTool tool))
            {
                throw new ArgumentException("Only a state button goes into an option set: " + key, nameof(key));
            }
            tool.OptionSet = m_set;
            m_list.Add(tool);
            return tool;
        }

        public IEnumerator<StateButtonTool> GetEnumerator() => m_list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
