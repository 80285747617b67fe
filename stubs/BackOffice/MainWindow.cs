// Stand-in for the back-office program's main window: a navigation list (the host's own Customers
// page and each nav-bar plug-in's menu group, under the host's permission and visibility rules), the
// tabs the pages open in (through TabManager) and the host's Customers page, which offers the
// delivery extender's action.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Data;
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
        private CustomersTabPage customersPage;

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
            customersPage = new CustomersTabPage(delivery == null ? null : GetAction(delivery));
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

    /// <summary>The host's own Customers page.</summary>
    internal sealed class CustomersTabPage : BaseTabPage
    {
        private readonly PluginAction deliveryAction;

        public CustomersTabPage(PluginAction deliveryAction) : base("Customers", 0)
        {
            this.deliveryAction = deliveryAction;
        }

        public override string GetTabPageId() => "customers";

        public override UserControl CreateControl() => new CustomersControl(deliveryAction);

        public override bool LoadData(UserControl control)
        {
            ((CustomersControl)control).Reload();
            return true;
        }

        public override void Focused(UserControl control, bool closing) => ((CustomersControl)control).Reload();
    }

    /// <summary>
    /// The customers list with a phone box and the delivery extender's action, which gets the
    /// selected customer (if any) and the typed phone.
    /// </summary>
    internal sealed class CustomersControl : UserControl
    {
        private readonly ListView list = new ListView
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            MultiSelect = false,
            HideSelection = false,
        };

        private readonly TextBox phone = new TextBox { Width = 200 };
        private readonly PluginAction deliveryAction;

        public CustomersControl(PluginAction deliveryAction)
        {
            this.deliveryAction = deliveryAction;
            list.Columns.Add("Name", 200);
            list.Columns.Add("Surname", 200);
            list.Columns.Add("Card", 150);
            list.Columns.Add("Comment", 300);

            var actionButton = new Button { AutoSize = true, Text = deliveryAction?.ActionName ?? "Create delivery", Enabled = deliveryAction != null };
            actionButton.Click += (s, e) => RunDeliveryAction();
            var deselectButton = new Button { AutoSize = true, Text = "No customer" };
            deselectButton.Click += (s, e) => list.SelectedItems.Cast<ListViewItem>().ToList().ForEach(item => item.Selected = false);
            var refreshButton = new Button { AutoSize = true, Text = "Refresh" };
            refreshButton.Click += (s, e) => Reload();

            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, WrapContents = false, Padding = new Padding(4) };
            bar.Controls.Add(new Label { Text = "Phone:", AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 8, 3, 3) });
            bar.Controls.Add(phone);
            bar.Controls.Add(actionButton);
            bar.Controls.Add(deselectButton);
            bar.Controls.Add(refreshButton);
            if (deliveryAction == null)
                new ToolTip().SetToolTip(actionButton, "No delivery plug-in action is loaded.");

            Controls.Add(list);
            Controls.Add(bar);
        }

        /// <summary>Lists the host's customers again, keeping the selection.</summary>
        public void Reload()
        {
            var selectedId = SelectedCustomer()?.Id;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (var customer in BrdCommonEntitiesManager.Instance.GetAllCustomers()
                         .OrderBy(c => c.Surname, StringComparer.CurrentCultureIgnoreCase)
                         .ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                var item = new ListViewItem(new[] { customer.Name ?? "", customer.Surname ?? "", customer.CardNumber ?? "", customer.Comment ?? "" }) { Tag = customer };
                list.Items.Add(item);
                if (customer.Id == selectedId)
                    item.Selected = true;
            }

            list.EndUpdate();
        }

        private Customer SelectedCustomer() => list.SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).OfType<Customer>().FirstOrDefault();

        private void RunDeliveryAction()
        {
            var typedPhone = phone.Text.Trim();
            try
            {
                deliveryAction.ExecuteAction(new CreateDeliveryData
                {
                    CustomerId = SelectedCustomer()?.Id,
                    SearchString = typedPhone.Length == 0 ? null : typedPhone,
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(FindForm(), e.ToString(), deliveryAction.ActionName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
