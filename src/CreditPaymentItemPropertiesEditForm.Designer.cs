namespace Brarovo.Plugin.Delivery
{
    partial class CreditPaymentItemPropertiesEditForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private System.Windows.Forms.BindingSource bindingSource;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;
        private DevExpress.XtraEditors.LabelControl labelCounteragent;
        private DevExpress.XtraEditors.SimpleButton buttonSave;
        private Brarovo.UI.Common.BrarovoCompletion rcCounteragent;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreditPaymentItemPropertiesEditForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.buttonSave = new DevExpress.XtraEditors.SimpleButton();
            this.labelCounteragent = new DevExpress.XtraEditors.LabelControl();
            this.rcCounteragent = new Brarovo.UI.Common.BrarovoCompletion();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rcCounteragent.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.DataSource = this.bindingSource;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(CreditPaymentItemPropertiesModel);
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // labelCounteragent
            // 
            resources.ApplyResources(this.labelCounteragent, "labelCounteragent");
            this.labelCounteragent.Name = "labelCounteragent";
            // 
            // rcCounteragent
            // 
            this.rcCounteragent.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "Counteragent", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.rcCounteragent.EnterMoveNextControl = true;
            resources.ApplyResources(this.rcCounteragent, "rcCounteragent");
            this.rcCounteragent.Name = "rcCounteragent";
            this.rcCounteragent.Properties.AddIfNotExists = false;
            this.rcCounteragent.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.rcCounteragent.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("rcCounteragent.Properties.Buttons")))),
                new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("rcCounteragent.Properties.Buttons1"))), resources.GetString("rcCounteragent.Properties.Buttons2"), ((int)(resources.GetObject("rcCounteragent.Properties.Buttons3"))), ((bool)(resources.GetObject("rcCounteragent.Properties.Buttons4"))), ((bool)(resources.GetObject("rcCounteragent.Properties.Buttons5"))), ((bool)(resources.GetObject("rcCounteragent.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("rcCounteragent.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("rcCounteragent.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("rcCounteragent.Properties.Buttons9"), resources.GetObject("rcCounteragent.Properties.Buttons10"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("rcCounteragent.Properties.Buttons11"))), ((bool)(resources.GetObject("rcCounteragent.Properties.Buttons12"))))});
            this.rcCounteragent.Properties.CurrentObject = null;
            this.rcCounteragent.Properties.DataModel = null;
            this.rcCounteragent.Properties.DropDownRows = 13;
            this.rcCounteragent.Properties.ExactNameDeletedITemsShow = true;
            this.rcCounteragent.Properties.FirstColumnWidth = 20;
            this.rcCounteragent.Properties.HotTrackItems = false;
            this.rcCounteragent.Properties.ImmediatePopup = true;
            this.rcCounteragent.Properties.NullText = resources.GetString("rcCounteragent.Properties.NullText");
            this.rcCounteragent.Properties.ShowAddButton = true;
            this.rcCounteragent.Properties.ShowEditButton = true;
            this.rcCounteragent.Properties.ShowFooter = false;
            this.rcCounteragent.Properties.ShowHeader = false;
            this.rcCounteragent.Properties.ShowPopupShadow = false;
            this.rcCounteragent.Properties.SortData = true;
            this.rcCounteragent.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.rcCounteragent.Properties.ValidateOnEnterKey = true;
            // 
            // CreditPaymentItemPropertiesEditForm
            // 
            this.AcceptButton = this.buttonSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.rcCounteragent);
            this.Controls.Add(this.labelCounteragent);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Header", true));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreditPaymentItemPropertiesEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rcCounteragent.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
