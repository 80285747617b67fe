/*
 * Wizard page for choosing how a guest is looked up and by which code. The type lookup and the
 * code box bind to the model's CustomerAuthorizationInfo and push edits on every property change,
 * not only when the field is left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;
using BraratroNetExternalIdType = braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Страница авторизации гостя: чем и по какому коду искать гостя в braratroNet.
    /// </summary>
    internal sealed class BraratroNetWizardAuthorizationControl : BraratroNetWizardControl.WizardPage
    {
        private readonly BraratroNetWizardModel model;

        private LabelControl lblCustomer;
        private LabelControl lblAuthorizationType;
        private LookUpEdit lookUpAuthorizationType;
        private LabelControl lblAuthorizationCode;
        private TextEdit textAuthorizationCode;
        private BindingSource customerBindingSource;

        public BraratroNetWizardAuthorizationControl(BraratroNetWizardModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            this.model = model;
            InitializeComponent();
            // The customer label is filled once, from name and phone, when the page is built. It
            // does not follow later changes.
            lblCustomer.Text = model.CustomerAuthorizationInfo.CustomerName + " " + model.CustomerAuthorizationInfo.CustomerPhone;
            // Set after InitializeComponent so the bindings created there against the type switch
            // to the live object.
            customerBindingSource.DataSource = model.CustomerAuthorizationInfo;
        }

        public override string GetPageTitle()
        {
            return string.Format(Resources.CheckinWizardPageAuthorizationTitleFormat, model.RealPaymentType.Name);
        }

        /// <summary>
        /// The lookup offers four search kinds. The model maps each of them to the service's id
        /// type in ExternalIdType.
        /// </summary>
        private void InitializeComponent()
        {
            lblCustomer = new LabelControl();
            lblAuthorizationType = new LabelControl();
            lookUpAuthorizationType = new LookUpEdit();
            lblAuthorizationCode = new LabelControl();
            textAuthorizationCode = new TextEdit();
            customerBindingSource = new BindingSource();
            SuspendLayout();
            // 
            // customerBindingSource
            // 
            customerBindingSource.DataSource = typeof(WizardCustomerAuthorizationInfo);
            // 
            // lblCustomer
            // 
            lblCustomer.Location = new Point(12, 12);
            lblCustomer.Name = "lblCustomer";
            // 
            // lblAuthorizationType
            // 
            lblAuthorizationType.Location = new Point(12, 42);
            lblAuthorizationType.Name = "lblAuthorizationType";
            lblAuthorizationType.Text = "Search by:";
            // 
            // lookUpAuthorizationType
            // 
            lookUpAuthorizationType.Location = new Point(120, 39);
            lookUpAuthorizationType.Name = "lookUpAuthorizationType";
            lookUpAuthorizationType.Size = new Size(200, 20);
            lookUpAuthorizationType.Properties.DataSource = new[]
            {
                BraratroNetExternalIdType.Phone, BraratroNetExternalIdType.ServerCard,
                BraratroNetExternalIdType.Barcode, BraratroNetExternalIdType.SourceKey,
            };
            lookUpAuthorizationType.DataBindings.Add(new Binding("EditValue", customerBindingSource, "AuthorizationType", true, DataSourceUpdateMode.OnPropertyChanged));
            // 
            // lblAuthorizationCode
            // 
            lblAuthorizationCode.Location = new Point(12, 68);
            lblAuthorizationCode.Name = "lblAuthorizationCode";
            lblAuthorizationCode.Text = "Code:";
            // 
            // textAuthorizationCode
            // 
            textAuthorizationCode.Location = new Point(120, 65);
            textAuthorizationCode.Name = "textAuthorizationCode";
            textAuthorizationCode.Size = new Size(200, 20);
            textAuthorizationCode.DataBindings.Add(new Binding("EditValue", customerBindingSource, "AuthorizationCode", true, DataSourceUpdateMode.OnPropertyChanged));
            // 
            // BraratroNetWizardAuthorizationControl
            // 
            Controls.Add(lblCustomer);
            Controls.Add(lblAuthorizationType);
            Controls.Add(lookUpAuthorizationType);
            Controls.Add(lblAuthorizationCode);
            Controls.Add(textAuthorizationCode);
            Name = "BraratroNetWizardAuthorizationControl";
            Size = new Size(483, 300);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
