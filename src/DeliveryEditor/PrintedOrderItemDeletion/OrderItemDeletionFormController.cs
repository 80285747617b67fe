/*
 * Checks a DeletionMethodModel before its dialog accepts, turning the model's validation result
 * into a shown error message and a boolean answer.
 */
using Brarovo.Framework.Common;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery.DeliveryEditor.PrintedOrderItemDeletion
{
    internal sealed class OrderItemDeletionFormController
    {
        private readonly DeletionMethodModel model;

        public OrderItemDeletionFormController(DeletionMethodModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// On a model error the message is shown before false is returned.
        /// </summary>
        public bool ValidateData()
        {
            var errorInfo = model.ValidateData();
            if (errorInfo.HasError())
            {
                // The message is parented to the main form, not to the open dialog.
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, errorInfo.ErrorText);
                return false;
            }
            return true;
        }
    }
}
