using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery {
	partial class DeliveryProblemForm {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryProblemForm));
			this.checkEditDeliveryHasProblem = new DevExpress.XtraEditors.CheckEdit();
			this.bindingSource = new System.Windows.Forms.BindingSource();
			this.memoEditDeliveryProblem = new DevExpress.XtraEditors.MemoEdit();
			this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
			this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
			this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
			((System.ComponentModel.ISupportInitialize)(this.checkEditDeliveryHasProblem.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryProblem.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// checkEditDeliveryHasProblem
			// 
			this.checkEditDeliveryHasProblem.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "HasProblem", true));
			resources.ApplyResources(this.checkEditDeliveryHasProblem, "checkEditDeliveryHasProblem");
			this.checkEditDeliveryHasProblem.Name = "checkEditDeliveryHasProblem";
			this.checkEditDeliveryHasProblem.Properties.Caption = resources.GetString("checkEditDeliveryHasProblem.Properties.Caption");
			// 
			// bindingSource
			// 
			this.bindingSource.DataSource = typeof(DeliveryProblemModel);
			// 
			// memoEditDeliveryProblem
			// 
			this.memoEditDeliveryProblem.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "Problem", true));
			resources.ApplyResources(this.memoEditDeliveryProblem, "memoEditDeliveryProblem");
			this.memoEditDeliveryProblem.Name = "memoEditDeliveryProblem";
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			this.errorProvider.DataSource = this.bindingSource;
			// 
			// DeliveryProblemForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.memoEditDeliveryProblem);
			this.Controls.Add(this.checkEditDeliveryHasProblem);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeliveryProblemForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.checkEditDeliveryHasProblem.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryProblem.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.CheckEdit checkEditDeliveryHasProblem;
		private System.Windows.Forms.BindingSource bindingSource;
		private DevExpress.XtraEditors.MemoEdit memoEditDeliveryProblem;
		private SimpleButton buttonOk;
		private SimpleButton buttonCancel;
		private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;


	}
}
