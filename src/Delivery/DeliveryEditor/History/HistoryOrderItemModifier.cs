/*
 * A modifier line in order history, built from a delivery order item modifier and linked to its
 * parent dish by parentId. It adds min and max amount checks on the Amount column. It can be
 * turned back into an order-editor modifier record.
 */
using System;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
	internal class HistoryOrderItemModifier : HistoryOrderItem, IHistoryItemModifier
	{
		internal HistoryOrderItemModifier(DeliveryOrderItemModifier modifier, Guid parentId)
			: base(modifier.Id, parentId, modifier.Product, modifier.Size, modifier.Amount, modifier.Sum, modifier.Price, string.Empty)
		{
			ProductGroup = modifier.ModifierGroup;
		}

        public ProductGroup ProductGroup { get;  set; }

	    public decimal? MinAmount { get; set; }

	    public decimal? MaxAmount { get; set; }

	    public OrderItemModifierRecord CreateModifier(OrderItemParentProductRecord parentRecord)
		{
			// The new record takes this row's product, group and amount, and is attached to the
			// given parent record.
			var modifer = new OrderItemModifierRecord(Product, ProductGroup, Amount, parentRecord, false, 0M);
			return modifer;
		}

	    public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
	    {
	        // Min is checked before max, and only one of the two messages is written. Null limits
	        // are skipped.
	        if (propertyName == nameof(Amount))
	        {
	            if (MinAmount.HasValue && Amount < MinAmount)
	            {
	                info.ErrorText = string.Format(Resources.MinModificatorAmountError, MinAmount);
	                info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
	            }
	            else if (MaxAmount.HasValue && Amount > MaxAmount)
	            {
                    info.ErrorText = string.Format(Resources.MaxModificatorAmountError, MaxAmount);
                    info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
                }
	        }

	        // The base class only reacts to Title, so for Amount the message set above is left
	        // unchanged.
	        base.GetPropertyError(propertyName, info);
	    }
    }
}
