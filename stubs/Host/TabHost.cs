// Stand-in for the back-office host's tab system and main window: the page a menu item opens
// (Brarovo.Framework.UI.Common.BaseTabPage), the tab manager of the main window
// (Brarovo.Framework.UI.Common.TabManager) and the main window used as dialog owner
// (Brarovo.Framework.Common.MainFormInstance). The BackOffice main window registers its TabControl
// (TabManager.Attach) and itself (MainFormInstance.Attach) at start. Without a window (tests) the tab
// manager keeps its pages in a TabControl of its own and the owner is a form of its own, never shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using log4net;

namespace Brarovo.Framework.Common
{
    /// <summary>The host's main window.</summary>
    public static class MainFormInstance
    {
        private static Form mainForm;

        /// <summary>The main window (owner of the plug-in's dialogs).</summary>
        public static Form MainForm => mainForm ?? (mainForm = new Form { ShowInTaskbar = false });

        /// <summary>Called by the host's main window at start.</summary>
        public static void Attach(Form form)
        {
            mainForm = form ?? throw new ArgumentNullException(nameof(form));
        }
    }
}

namespace Brarovo.Framework.UI.Common
{
    /// <summary>
    /// A page the host opens in a tab: <see cref="CreateControl"/> makes its control (null leaves the
    /// tab empty), <see cref="LoadData"/> fills it, <see cref="Focused"/> / <see cref="LostFocus"/>
    /// follow the tab selection and <see cref="Closed"/> is asked when the tab closes (false keeps it).
    /// </summary>
    public abstract class BaseTabPage
    {
        protected BaseTabPage(string name, int imageIndex)
        {
            Name = name;
            ImageIndex = imageIndex;
        }

        public string Name { get; }

        public int ImageIndex { get; }

        public virtual UserControl CreateControl() => null;

        public virtual bool LoadData(UserControl control) => true;

        /// <summary>The tab was selected; <paramref name="closing"/> is true when it got the selection because another tab closed.</summary>
        public virtual void Focused(UserControl control, bool closing)
        {
        }

        public virtual void LostFocus(UserControl control)
        {
        }

        public virtual bool Closed(UserControl control) => true;

        public virtual string GetTabPageName() => Name;

        public virtual string GetTabPageId() => GetType().FullName;
    }

    /// <summary>The tabs of the host's main window, each known by a string id.</summary>
    public sealed class TabManager
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TabManager));

        private readonly List<Tab> tabs = new List<Tab>();
        private TabControl tabControl;
        private Tab focusedTab;
        private bool selectionEventsSuppressed;

        private TabManager()
        {
        }

        public static TabManager INSTANCE { get; } = new TabManager();

        /// <summary>Called by the host's main window at start: the tabs are shown in <paramref name="control"/>.</summary>
        public static void Attach(TabControl control)
        {
            INSTANCE.AttachTo(control ?? throw new ArgumentNullException(nameof(control)));
        }

        /// <summary>The ids of the open tabs, in tab order.</summary>
        public IReadOnlyList<string> TabIds => tabs.Select(tab => tab.Id).ToList().AsReadOnly();

        /// <summary>
        /// Selects the page's tab if one with its id is open; otherwise creates the page's control,
        /// opens it in a new tab, loads its data and selects it.
        /// </summary>
        public void AddOrSelectPage(BaseTabPage page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            var id = page.GetTabPageId();
            var existing = Find(id);
            if (existing != null)
            {
                Select(existing, false);
                return;
            }

            var control = page.CreateControl();
            var tab = new Tab(id, page.GetTabPageName(), control, page, null, null, page.ImageIndex);
            AddTab(tab);
            if (control != null && !page.LoadData(control))
                Log.WarnFormat("Tab '{0}' did not load its data.", id);
            Select(tab, false);
        }

        /// <summary>
        /// Selects the tab <paramref name="id"/> if open; otherwise opens <paramref name="control"/> in
        /// a new tab and selects it. <paramref name="closingHandler"/> is asked when the tab closes
        /// (false keeps it open), <paramref name="closedHandler"/> is told after it closed. The control
        /// is not disposed when its tab closes: it stays its owner's.
        /// </summary>
        public void AddOrSelectPage(UserControl control, string caption, string id,
            Func<UserControl, bool> closingHandler, Action<UserControl> closedHandler, int imageIndex)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            var existing = Find(id);
            if (existing != null)
            {
                Select(existing, false);
                return;
            }

            var tab = new Tab(id, caption, control, null, closingHandler, closedHandler, imageIndex);
            AddTab(tab);
            Select(tab, false);
        }

        public bool ContainsTab(string id) => Find(id) != null;

        /// <summary>Closes the open tab <paramref name="id"/>; false if it refused to close.</summary>
        public bool DeleteTab(string id)
        {
            var tab = Find(id) ?? throw new ArgumentException("No tab is open with id '" + id + "'.", nameof(id));
            return Close(tab);
        }

        /// <summary>Closes the tab <paramref name="id"/> if it is open; false if none is or it refused to close.</summary>
        public bool DeleteTabIfExists(string id)
        {
            var tab = Find(id);
            return tab != null && Close(tab);
        }

        /// <summary>The control of the tab <paramref name="id"/>; null if no such tab is open or it is empty.</summary>
        public UserControl GetControlById(string id) => Find(id)?.Control;

        /// <summary>The id of the tab showing <paramref name="control"/>; null if none does.</summary>
        public string GetTabIdByControl(UserControl control) =>
            control == null ? null : tabs.FirstOrDefault(tab => tab.Control == control)?.Id;

        /// <summary>The ids of the open tabs whose control is a <typeparamref name="T"/>.</summary>
        public List<string> GetTabsIdByControlType<T>() =>
            tabs.Where(tab => tab.Control is T).Select(tab => tab.Id).ToList();

        /// <summary>Selects the tab <paramref name="id"/> if it is open.</summary>
        public void SelectPageById(string id)
        {
            var tab = Find(id);
            if (tab != null)
                Select(tab, false);
        }

        private TabControl Tabs
        {
            get
            {
                if (tabControl == null)
                    AttachTo(new TabControl());
                return tabControl;
            }
        }

        private Tab Find(string id) => id == null ? null : tabs.FirstOrDefault(tab => tab.Id == id);

        private void AttachTo(TabControl control)
        {
            if (control == tabControl)
                return;
            var previous = tabControl;
            selectionEventsSuppressed = true;
            try
            {
                if (previous != null)
                {
                    previous.SelectedIndexChanged -= OnSelectedIndexChanged;
                    foreach (var tab in tabs)
                    {
                        previous.TabPages.Remove(tab.Page);
                        control.TabPages.Add(tab.Page);
                    }
                }

                tabControl = control;
                tabControl.SelectedIndexChanged += OnSelectedIndexChanged;
                if (focusedTab != null)
                    tabControl.SelectedTab = focusedTab.Page;
            }
            finally
            {
                selectionEventsSuppressed = false;
            }
        }

        private void AddTab(Tab tab)
        {
            selectionEventsSuppressed = true;
            try
            {
                Tabs.TabPages.Add(tab.Page);
                tabs.Add(tab);
            }
            finally
            {
                selectionEventsSuppressed = false;
            }
        }

        private void Select(Tab tab, bool closing)
        {
            selectionEventsSuppressed = true;
            try
            {
                Tabs.SelectedTab = tab.Page;
            }
            finally
            {
                selectionEventsSuppressed = false;
            }

            Focus(tab, closing);
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!selectionEventsSuppressed)
                Focus(SelectedTab(), false);
        }

        private Tab SelectedTab()
        {
            var page = tabControl?.SelectedTab;
            return page == null ? null : tabs.FirstOrDefault(tab => tab.Page == page);
        }

        /// <summary>Tells the page that lost the selection and the page that got it.</summary>
        private void Focus(Tab tab, bool closing)
        {
            if (tab == focusedTab)
                return;
            var previous = focusedTab;
            focusedTab = tab;
            if (previous != null && previous.BaseTabPage != null && previous.Control != null && tabs.Contains(previous))
                previous.BaseTabPage.LostFocus(previous.Control);
            if (tab != null && tab.BaseTabPage != null && tab.Control != null)
                tab.BaseTabPage.Focused(tab.Control, closing);
        }

        private bool Close(Tab tab)
        {
            if (tab.Control != null)
            {
                if (tab.ClosingHandler != null && !tab.ClosingHandler(tab.Control))
                    return false;
                if (tab.BaseTabPage != null && !tab.BaseTabPage.Closed(tab.Control))
                    return false;
            }

            selectionEventsSuppressed = true;
            try
            {
                tabs.Remove(tab);
                if (tab.Control != null)
                    tab.Page.Controls.Remove(tab.Control);
                Tabs.TabPages.Remove(tab.Page);
                tab.Page.Dispose();
            }
            finally
            {
                selectionEventsSuppressed = false;
            }

            if (focusedTab == tab)
                focusedTab = null;
            tab.ClosedHandler?.Invoke(tab.Control);
            // A page's control was made for its tab; a control given by the caller stays the caller's.
            if (tab.BaseTabPage != null)
                tab.Control?.Dispose();

            Focus(SelectedTab(), true);
            return true;
        }

        private sealed class Tab
        {
            public Tab(string id, string caption, UserControl control, BaseTabPage baseTabPage,
                Func<UserControl, bool> closingHandler, Action<UserControl> closedHandler, int imageIndex)
            {
                Id = id;
                Control = control;
                BaseTabPage = baseTabPage;
                ClosingHandler = closingHandler;
                ClosedHandler = closedHandler;
                ImageIndex = imageIndex;
                Page = new TabPage(caption ?? id) { Name = id };
                if (control != null)
                {
                    control.Dock = DockStyle.Fill;
                    Page.Controls.Add(control);
                }
            }

            public string Id { get; }

            public TabPage Page { get; }

            public UserControl Control { get; }

            public BaseTabPage BaseTabPage { get; }

            public Func<UserControl, bool> ClosingHandler { get; }

            public Action<UserControl> ClosedHandler { get; }

            public int ImageIndex { get; }
        }
    }
}
