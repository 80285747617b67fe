/*
 * Shows a dialog for flagging a delivery as having a problem and describing it, with both editors
 * bound to a DeliveryProblemModel. OK closes the form only after the model validates, and Cancel
 * closes it without any check.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery {
	public partial class DeliveryProblemForm : XtraForm {
		private readonly DeliveryProblemModel model;

		public DeliveryProblemForm(DeliveryProblemModel model) {
			InitializeComponent();
			this.model = model;
			// When the model forbids editing, both editors become read-only and OK is disabled, so
			// the user can only view the values and cancel.
			if (!model.CanEditProblem) {
				checkEditDeliveryHasProblem.Properties.ReadOnly = true;
				checkEditDeliveryHasProblem.Enabled = false;
				memoEditDeliveryProblem.Properties.ReadOnly = true;
				buttonOk.Enabled = false;
			}
			bindingSource.DataSource = model;
			// Caps typing at 1000 characters, the same limit the model's Problem check reports as
			// an error.
			memoEditDeliveryProblem.Properties.MaxLength = 1000;
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			// On a validation error the message is shown and the form stays open; only a model
			// without errors closes it with OK.
			var error = model.ValidateData();
			if (error.HasError()) {
				GuiUtil.ShowErrorMessage(this, error.ErrorText);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
