// Stand-in for the back-office host's customer black-list editor (Brarovo.UI.BRDCustomers.Customers.BlackList): a
// dialog that edits whether a customer is in the black list and why (a reason is required there).
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.Validation;

namespace Brarovo.UI.BRDCustomers.Customers.BlackList
{
    public class CustomerBlackListInfoEditModel : EditRecord
    {
        private bool inBlackList;
        private string reason;

        public CustomerBlackListInfoEditModel(bool inBlackList, string reason, bool canEdit)
        {
            this.inBlackList = inBlackList;
            this.reason = reason;
            CanEdit = canEdit;
        }

        public bool CanEdit { get; }

        public bool InBlackList
        {
            get { return inBlackList; }
            set { inBlackList = value; Changed(nameof(InBlackList)); }
        }

        public string Reason
        {
            get { return reason; }
            set { reason = value; Changed(nameof(Reason)); }
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (propertyName == nameof(Reason) && InBlackList && string.IsNullOrWhiteSpace(Reason))
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = "Give the reason the customer is in the black list.";
            }
        }
    }

    /// <summary>Edits the model; OK closes only when the model has no error.</summary>
    public class CustomerBlackListInfoEditForm : XtraForm
    {
        public CustomerBlackListInfoEditForm(CustomerBlackListInfoEditModel model)
        {
            Text = "Black list";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var inBlackList = new CheckBox { Text = "In the black list", AutoSize = true, Checked = model.InBlackList, Enabled = model.CanEdit };
            var reason = new TextBox { Multiline = true, Width = 300, Height = 80, Text = model.Reason, ReadOnly = !model.CanEdit };
            inBlackList.CheckedChanged += (s, e) => model.InBlackList = inBlackList.Checked;
            reason.TextChanged += (s, e) => model.Reason = reason.Text;
            var ok = new Button { Text = "OK", Enabled = model.CanEdit };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                if (model.ValidateDataWithProcessing())
                    DialogResult = DialogResult.OK;
            };
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            layout.Controls.AddRange(new Control[] { inBlackList, new Label { Text = "Reason:", AutoSize = true }, reason, buttons });
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
