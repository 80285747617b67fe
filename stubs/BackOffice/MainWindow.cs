// Stand-in for the back-office program's main window: a navigation list (the host's customers tab,
// BrdCustomersTabPage, and each nav-bar plug-in's menu group, under the host's permission and
// visibility rules) and the tabs the pages open in (through TabManager); the customers tab offers the
// delivery extender's action.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Framework.Common;
using Brarovo.Framework.Plugin;
using Brarovo.Framework.UI.Common;
using Brarovo.PluginInterfaces.BrdCustomers;
using Brarovo.PluginInterfaces.PluginsAction;
using Brarovo.UI.BrdCustomers;

namespace BackOffice
{
    internal sealed class MainWindow : Form
    {
        private readonly TreeView navigation = new TreeView { Dock = DockStyle.Fill, HideSelection = false, FullRowSelect = true };
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private LoadedPlugins plugins;
        private BrdCustomersTabPage customersPage;

        public MainWindow()
        {
            Text = "Back office";
            Size = new Size(1280, 800);
            StartPosition = FormStartPosition.CenterScreen;

            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(navigation);
            split.Panel2.Controls.Add(tabs);

            var menu = new MenuStrip();
            var window = new ToolStripMenuItem("&Window");
            window.DropDownItems.Add(new ToolStripMenuItem("&Close tab", null, (s, e) => CloseSelectedTab(), Keys.Control | Keys.F4));
            window.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()));
            menu.Items.Add(window);

            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);

            Controls.Add(split);
            Controls.Add(menu);
            Controls.Add(statusStrip);
            MainMenuStrip = menu;
            split.SplitterDistance = 240;

            navigation.NodeMouseClick += (s, e) => OpenNode(e.Node);
            navigation.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    OpenNode(navigation.SelectedNode);
            };
            tabs.MouseUp += OnTabsMouseUp;

            MainFormInstance.Attach(this);
            TabManager.Attach(tabs);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            plugins = LoadedPlugins.Load();

            var delivery = plugins.DeliveryExtenders.FirstOrDefault();
            BrdCustomersTabPage.DeliveryAction = delivery == null ? null : GetAction(delivery);
            customersPage = BrdCustomersTabPage.CreateDeliveryUsersTabPage();
            BuildNavigation();
            ShowStatus();
            Open(customersPage);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (plugins.PluginErrors.Count > 0)
                ShowError("The plug-in failed:" + Environment.NewLine + string.Join(Environment.NewLine + Environment.NewLine, plugins.PluginErrors));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel)
                return;
            foreach (var id in TabManager.INSTANCE.TabIds.Reverse())
            {
                if (!TryRun(() => TabManager.INSTANCE.DeleteTab(id)))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private PluginAction GetAction(IBrdCustomersDeliveryExtender extender)
        {
            try
            {
                var action = extender.GetDeliveryAction();
                // The button shows the name; a name that cannot be read leaves the button disabled.
                _ = action?.ActionName;
                return action;
            }
            catch (Exception e)
            {
                plugins.PluginErrors.Add(extender.GetType().FullName + " (GetDeliveryAction): " + e);
                return null;
            }
        }

        private void BuildNavigation()
        {
            navigation.BeginUpdate();
            navigation.Nodes.Clear();
            navigation.Nodes.Add(new TreeNode("Customers") { Tag = customersPage });
            foreach (var plugin in plugins.NavBarPlugins)
            {
                MenuGroup group;
                try
                {
                    group = plugin.MenuGroup;
                    if (group == null || !group.IsVisible)
                        continue;
                }
                catch (Exception e)
                {
                    plugins.PluginErrors.Add(plugin.GetType().FullName + " (MenuGroup): " + e);
                    continue;
                }

                var groupNode = new TreeNode(group.Caption) { NodeFont = new Font(navigation.Font, FontStyle.Bold) };
                foreach (var item in group.Items)
                {
                    try
                    {
                        if (item == null || !item.IsVisible)
                            continue;
                        if (item is MenuPermItem pageItem)
                            groupNode.Nodes.Add(new TreeNode(pageItem.Caption) { Tag = pageItem.TabPage, Name = item.Id ?? string.Empty });
                        else
                            groupNode.Nodes.Add(new TreeNode(item.Caption) { ForeColor = SystemColors.GrayText });
                    }
                    catch (Exception e)
                    {
                        plugins.PluginErrors.Add(plugin.GetType().FullName + " (menu item " + item?.Id + "): " + e);
                    }
                }

                // A group with nothing to open is not shown.
                if (groupNode.Nodes.Cast<TreeNode>().Any(node => node.Tag is BaseTabPage))
                    navigation.Nodes.Add(groupNode);
            }

            navigation.ExpandAll();
            navigation.EndUpdate();
        }

        private void ShowStatus()
        {
            var parts = new List<string>();
            parts.AddRange(plugins.LoadProblems);
            parts.Add(plugins.Plugins.Count == 0
                ? "No plug-in classes loaded."
                : "Plug-in classes: " + string.Join(", ", plugins.Plugins.Select(plugin => plugin.GetType().Name)) + ".");
            if (plugins.PluginErrors.Count > 0)
                parts.Add(plugins.PluginErrors.Count + " plug-in error(s).");
            status.Text = string.Join(" | ", parts);
        }

        private void OpenNode(TreeNode node)
        {
            // The Customers entry lists all customers, in place of a call's list of those with its phone.
            if (node?.Tag == customersPage)
                TryRun(() => TabManager.INSTANCE.DeleteTabIfExists(customersPage.GetTabPageId()));
            if (node?.Tag is BaseTabPage page)
                Open(page);
        }

        private void Open(BaseTabPage page) => TryRun(() => TabManager.INSTANCE.AddOrSelectPage(page));

        private void CloseSelectedTab()
        {
            var page = tabs.SelectedTab;
            if (page != null)
                TryRun(() => TabManager.INSTANCE.DeleteTabIfExists(page.Name));
        }

        private void OnTabsMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Middle)
                return;
            for (var i = 0; i < tabs.TabCount; i++)
            {
                if (tabs.GetTabRect(i).Contains(e.Location))
                {
                    var id = tabs.TabPages[i].Name;
                    TryRun(() => TabManager.INSTANCE.DeleteTabIfExists(id));
                    return;
                }
            }
        }

        private bool TryRun(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                ShowError(e.ToString());
                return false;
            }
        }

        private void TryRun(Action action) => TryRun(() =>
        {
            action();
            return true;
        });

        private void ShowError(string text) => MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
