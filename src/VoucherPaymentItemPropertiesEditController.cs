using Brarovo.Framework.Common;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
	internal sealed class VoucherPaymentItemPropertiesEditController
	{
		private readonly VoucherPaymentItemPropertiesModel model;

		public VoucherPaymentItemPropertiesEditController(VoucherPaymentItemPropertiesModel model)
		{
			this.model = model;
		}

		/// <summary>
		/// Same rule as the credit and write-off controllers: on a model error the message is shown
		/// before false is returned.
		/// </summary>
		public bool ValidateData()
		{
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
