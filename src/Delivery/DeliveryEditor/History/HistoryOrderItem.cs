/*
 * Base for product lines in order history. The title is built from the product and its size.
 * Comments on these lines are always editable.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
	internal abstract class HistoryOrderItem : HistoryOrderItemBase
	{
		internal HistoryOrderItem(System.Guid id, System.Guid parentId, Product product, ProductSize productSize, decimal amount, decimal sum, decimal price, string comment)
			: base(id, parentId, sum, comment)
		{
			Product = product;
			ProductSize = productSize;
			Amount = amount;
			Price = price;
		}

		public override string Title
		{
			get { return ProductSizeKey.AsString(Product, ProductSize); }
		}

		public override bool CanEditComment
		{
			get { return true; }
		}
	}
}
