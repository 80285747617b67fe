/*
 * Editor for the customer's gender and birthdate. Both editors are bound two-way to the assigned
 * Customer and write back on every change. The editors become read-only only when the assigned
 * model forbids editing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Edits the customer's gender and birthdate on a <see cref="CustomerAdditionalInfoModel"/>;
    /// read-only when the model may not be edited.
    /// </summary>
    internal sealed class CustomerAdditionalInfoControl : XtraUserControl
    {
        private CustomerAdditionalInfoModel customer;

        private LabelControl labelGender;
        private LookUpEdit lookUpGender;
        private LabelControl labelBirthdate;
        private DateEdit dateBirthdate;
        private BindingSource bindingSource;

        public CustomerAdditionalInfoControl()
        {
            InitializeComponent();
            // The lookup offers every value of the Gender enum, set after the editor exists.
            lookUpGender.Properties.DataSource = Enum.GetValues(typeof(Gender));
        }

        [DefaultValue(null)]
        public CustomerAdditionalInfoModel Customer
        {
            get { return customer; }
            set
            {
                customer = value;
                // With null the source falls back to the model type, so the bindings keep a valid
                // schema and show no data.
                bindingSource.DataSource = (object)value ?? typeof(CustomerAdditionalInfoModel);
                // Read-only only when a model is set and its CanEdit is false; with null both
                // editors stay editable.
                lookUpGender.Properties.ReadOnly = dateBirthdate.Properties.ReadOnly = value != null && !value.CanEdit;
            }
        }

        private void InitializeComponent()
        {
            labelGender = new LabelControl();
            lookUpGender = new LookUpEdit();
            labelBirthdate = new LabelControl();
            dateBirthdate = new DateEdit();
            bindingSource = new BindingSource();
            ((ISupportInitialize)lookUpGender.Properties).BeginInit();
            ((ISupportInitialize)dateBirthdate.Properties).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            SuspendLayout();

            labelGender.Location = new Point(3, 6);
            labelGender.Name = "labelGender";
            labelGender.Text = "Gender:";

            lookUpGender.DataBindings.Add(new Binding("EditValue", bindingSource, "Gender", true, DataSourceUpdateMode.OnPropertyChanged));
            lookUpGender.Location = new Point(90, 3);
            lookUpGender.Name = "lookUpGender";
            lookUpGender.Size = new Size(180, 20);

            labelBirthdate.Location = new Point(3, 32);
            labelBirthdate.Name = "labelBirthdate";
            labelBirthdate.Text = "Birthdate:";

            dateBirthdate.DataBindings.Add(new Binding("EditValue", bindingSource, "Birthdate", true, DataSourceUpdateMode.OnPropertyChanged));
            dateBirthdate.Location = new Point(90, 29);
            dateBirthdate.Name = "dateBirthdate";
            dateBirthdate.Size = new Size(180, 20);

            bindingSource.DataSource = typeof(CustomerAdditionalInfoModel);

            Controls.Add(labelGender);
            Controls.Add(lookUpGender);
            Controls.Add(labelBirthdate);
            Controls.Add(dateBirthdate);
            Name = "CustomerAdditionalInfoControl";
            Size = new Size(280, 56);
            ((ISupportInitialize)lookUpGender.Properties).EndInit();
            ((ISupportInitialize)dateBirthdate.Properties).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ResumeLayout(false);
        }
    }
}
