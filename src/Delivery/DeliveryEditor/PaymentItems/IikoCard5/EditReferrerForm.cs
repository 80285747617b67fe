/*
 * Dialog for a guest's referrer. It shows the current referrer's name, phone and e-mail, joined
 * and skipping blanks. It takes a new phone or e-mail, or a request to delete. OK copies the
 * editors into properties and closes with DialogResult.OK. Cancel leaves them null and false.
 * Layout and captions come from the form's resources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5
{
    /// <summary>
    /// Диалог реферера гостя: показывает текущего реферера и принимает телефон или e-mail нового (или удаление).
    /// </summary>
    internal sealed class EditReferrerForm : XtraForm
    {
        private LabelControl labelCurrentReferrer;
        private LabelControl labelCurrentReferrerValue;
        private LabelControl labelPhone;
        private TextEdit textPhone;
        private LabelControl labelEmail;
        private TextEdit textEmail;
        private CheckEdit checkDelete;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;

        public EditReferrerForm(CustomerReferrerInfo referrerInfo)
        {
            InitializeComponent();
            // With no referrer the value label keeps the text from resources.
            if (referrerInfo != null)
            {
                // Blank parts are skipped: a name and an e-mail with a whitespace phone give
                // "name, e-mail" with no empty slot.
                labelCurrentReferrerValue.Text = string.Join(", ",
                    new[] { referrerInfo.FullName, referrerInfo.Phone, referrerInfo.Email }.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }

        /// <summary>Values entered, kept when the dialog is confirmed (they are read after it is closed).</summary>
        public string ReferrerPhone { get; private set; }

        public string ReferrerEmail { get; private set; }

        /// <summary>
        /// False unless OK was pressed with the box ticked.
        /// </summary>
        public bool Delete { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The as cast yields null when the editor holds no string.
            ReferrerPhone = textPhone.EditValue as string;
            ReferrerEmail = textEmail.EditValue as string;
            Delete = checkDelete.Checked;
            // Setting DialogResult on a modal form closes it, so the properties are set just
            // before the form goes away.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(EditReferrerForm));
            labelCurrentReferrer = new LabelControl();
            labelCurrentReferrerValue = new LabelControl();
            labelPhone = new LabelControl();
            textPhone = new TextEdit();
            labelEmail = new LabelControl();
            textEmail = new TextEdit();
            checkDelete = new CheckEdit();
            buttonOk = new SimpleButton();
            buttonCancel = new SimpleButton();
            SuspendLayout();
            // labelCurrentReferrer
            resources.ApplyResources(labelCurrentReferrer, "labelCurrentReferrer");
            labelCurrentReferrer.Name = "labelCurrentReferrer";
            // labelCurrentReferrerValue
            resources.ApplyResources(labelCurrentReferrerValue, "labelCurrentReferrerValue");
            labelCurrentReferrerValue.Name = "labelCurrentReferrerValue";
            // labelPhone
            resources.ApplyResources(labelPhone, "labelPhone");
            labelPhone.Name = "labelPhone";
            // textPhone
            resources.ApplyResources(textPhone, "textPhone");
            textPhone.Name = "textPhone";
            // labelEmail
            resources.ApplyResources(labelEmail, "labelEmail");
            labelEmail.Name = "labelEmail";
            // textEmail
            resources.ApplyResources(textEmail, "textEmail");
            textEmail.Name = "textEmail";
            // checkDelete
            resources.ApplyResources(checkDelete, "checkDelete");
            checkDelete.Name = "checkDelete";
            // buttonOk
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.Click += buttonOk_Click;
            // buttonCancel
            buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            // EditReferrerForm
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(labelCurrentReferrer);
            Controls.Add(labelCurrentReferrerValue);
            Controls.Add(labelPhone);
            Controls.Add(textPhone);
            Controls.Add(labelEmail);
            Controls.Add(textEmail);
            Controls.Add(checkDelete);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditReferrerForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
