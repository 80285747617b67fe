/*
 * Wizard page that binds the guest name and phone labels and the editable authorization code box
 * to the model's AuthorizationInfo through one BindingSource. The designer code gives the source a
 * type, so the bindings can be built before the constructor puts the real object in.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views
{
    /// <summary>
    /// Wizard page where staff enter the code (phone or card) the guest is authorized by.
    /// </summary>
    internal sealed class CheckinWizardAuthorizationControl : CheckinWizardControl.WizardPage
    {
        private readonly CheckinWizardModel model;

        private IContainer components;
        private BindingSource bsAuthorizationInfo;
        private LabelControl lblGuestName;
        private LabelControl lblGuestPhone;
        private LabelControl lblAuthorizationCode;
        private TextEdit textAuthorizationCode;

        public CheckinWizardAuthorizationControl(CheckinWizardModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.model = model;

            InitializeComponent();

            // Must follow InitializeComponent. Replacing the type placeholder with the model
            // object makes the existing bindings show the real values and write edits back to
            // them.
            bsAuthorizationInfo.DataSource = model.AuthorizationInfo;
        }

        /// <inheritdoc />
        public override string GetPageTitle()
        {
            // The title is built from the name of the payment type actually chosen.
            return string.Format(Resources.CheckinWizardPageAuthorizationTitleFormat, model.RealPaymentType.Name);
        }

        protected override void Dispose(bool disposing)
        {
            // The container owns the binding source created with it, so disposing it releases that
            // too.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(CheckinWizardAuthorizationControl));
            bsAuthorizationInfo = new BindingSource(components);
            lblGuestName = new LabelControl();
            lblGuestPhone = new LabelControl();
            lblAuthorizationCode = new LabelControl();
            textAuthorizationCode = new TextEdit();
            ((ISupportInitialize)bsAuthorizationInfo).BeginInit();
            SuspendLayout();

            // bsAuthorizationInfo
            bsAuthorizationInfo.DataSource = typeof(AuthorizationInfo);

            // lblGuestName
            resources.ApplyResources(lblGuestName, "lblGuestName");
            lblGuestName.DataBindings.Add(new Binding("Text", bsAuthorizationInfo, "Name", true));
            lblGuestName.Name = "lblGuestName";

            // lblGuestPhone
            resources.ApplyResources(lblGuestPhone, "lblGuestPhone");
            lblGuestPhone.DataBindings.Add(new Binding("Text", bsAuthorizationInfo, "MainPhone", true));
            lblGuestPhone.Name = "lblGuestPhone";

            // lblAuthorizationCode
            resources.ApplyResources(lblAuthorizationCode, "lblAuthorizationCode");
            lblAuthorizationCode.Name = "lblAuthorizationCode";

            // textAuthorizationCode
            resources.ApplyResources(textAuthorizationCode, "textAuthorizationCode");
            textAuthorizationCode.DataBindings.Add(new Binding("EditValue", bsAuthorizationInfo, "AuthorizationCode", true));
            textAuthorizationCode.Name = "textAuthorizationCode";

            // CheckinWizardAuthorizationControl
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Controls.Add(lblGuestName);
            Controls.Add(lblGuestPhone);
            Controls.Add(lblAuthorizationCode);
            Controls.Add(textAuthorizationCode);
            Name = "CheckinWizardAuthorizationControl";

            ((ISupportInitialize)bsAuthorizationInfo).EndInit();
            ResumeLayout(false);
        }
    }
}
