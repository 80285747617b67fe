/*
 * Two small controllers ask their payment-item models to validate, and if the model reports an
 * error they show its text in an error message over the main form and return false, otherwise
 * true.
 */
using Brarovo.Framework.Common;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
	internal sealed class CreditPaymentItemPropertiesEditController
	{
		private readonly CreditPaymentItemPropertiesModel model;

		public CreditPaymentItemPropertiesEditController(CreditPaymentItemPropertiesModel model)
		{
			this.model = model;
		}

		public bool ValidateData()
		{
			var errorInfo = model.ValidateData();
			if (errorInfo.HasError())
			{
				GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, errorInfo.ErrorText);
				// The error text has already been shown to the user by the time false is returned.
				return false;
			}
			return true;
		}
	}

	internal sealed class WriteoffPaymentItemPropertiesEditController
	{
		private readonly WriteoffPaymentItemPropertiesModel model;

		public WriteoffPaymentItemPropertiesEditController(WriteoffPaymentItemPropertiesModel model)
		{
			this.model = model;
		}

		public bool ValidateData()
		{
			// Same check-and-report flow as the credit controller, applied to the write-off model.
			var errorInfo = model.ValidateData();
			if (errorInfo.HasError())
			{
				GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, errorInfo.ErrorText);
				return false;
			}
			return true;
		}
	}
}
