// Stand-in for the back-office host's list-tab contracts and customers screen (Brarovo.UI.BrdCustomers): a list
// record, the controller a list tab talks to, and the customers tab (BrdCustomersTabPage), which lists the
// customers (all, or those with a phone) and offers the delivery action a plug-in registered (DeliveryAction).
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Framework.UI.Common;
using Brarovo.PluginInterfaces.PluginsAction;

namespace Brarovo.UI.BrdCustomers
{
    /// <summary>A row of a host list tab.</summary>
    public class BrdListRecord
    {
        public Guid Id { get; set; }

        public int Revision { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>What a list tab asks of its controller.</summary>
    public interface IBrdController
    {
        /// <summary>Refreshes the records from the entities: adds new ones, refreshes changed ones, drops gone ones.</summary>
        void LoadRecords(IList records);

        /// <summary>Deletes the record's entity, or restores it when it is deleted; false when that failed.</summary>
        bool DeleteOrRestore(BrdListRecord record);
    }

    /// <summary>
    /// The host's customers tab (id "customers"): the customers with a phone box and the delivery action
    /// (<see cref="DeliveryAction"/>, which the host takes from the plug-in's customers extender).
    /// </summary>
    public class BrdCustomersTabPage : BaseTabPage
    {
        private readonly string phoneNumber;

        private BrdCustomersTabPage(string phoneNumber) : base("Customers", 0)
        {
            this.phoneNumber = phoneNumber;
        }

        /// <summary>The delivery action the host got from a plug-in; null when none is loaded.</summary>
        public static PluginAction DeliveryAction { get; set; }

        /// <summary>The customers tab as the delivery screens open it: the customers with the phone (and the phone typed), or all.</summary>
        public static BrdCustomersTabPage CreateDeliveryUsersTabPage(string phoneNumber = null) => new BrdCustomersTabPage(phoneNumber);

        public override string GetTabPageId() => "customers";

        public override UserControl CreateControl() => new CustomersControl(DeliveryAction, phoneNumber);

        public override bool LoadData(UserControl control)
        {
            ((CustomersControl)control).Reload();
            return true;
        }

        public override void Focused(UserControl control, bool closing) => ((CustomersControl)control).Reload();

        /// <summary>
        /// The customers list (all, or those with the phone) with a phone box and the delivery action,
        /// which gets the selected customer (if any) and the typed phone.
        /// </summary>
        private sealed class CustomersControl : UserControl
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
            private readonly string phoneNumber;

            public CustomersControl(PluginAction deliveryAction, string phoneNumber)
            {
                this.deliveryAction = deliveryAction;
                this.phoneNumber = phoneNumber;
                phone.Text = phoneNumber;
                list.Columns.Add("Name", 200);
                list.Columns.Add("Surname", 200);
                list.Columns.Add("Phones", 250);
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

            /// <summary>Lists the customers (all, or those with the phone) again, keeping the selection.</summary>
            public void Reload()
            {
                var selectedId = SelectedCustomer()?.Id;
                list.BeginUpdate();
                list.Items.Clear();
                var customers = phoneNumber == null ? BrdCommonEntitiesManager.Instance.GetAllCustomers() : BrdCommonEntitiesManager.Instance.GetCustomersByPhone(phoneNumber);
                foreach (var customer in customers.Where(c => !c.Deleted)
                             .OrderBy(c => c.Surname, StringComparer.CurrentCultureIgnoreCase)
                             .ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    var phones = string.Join(", ", customer.ValidPhones.Select(p => p.PhoneNumber));
                    var item = new ListViewItem(new[] { customer.Name ?? "", customer.Surname ?? "", phones, customer.CardNumber ?? "", customer.Comment ?? "" }) { Tag = customer };
                    list.Items.Add(item);
                    if (customer.Id == selectedId)
                        item.Selected = true;
                }

                list.EndUpdate();
            }

            private Data.Customer SelectedCustomer() => list.SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).OfType<Data.Customer>().FirstOrDefault();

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
}
