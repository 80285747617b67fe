/*
 * Immutable view model that pairs a product with text values for its code, price, description,
 * group path, category and stop-list balance; the constructor copies each argument into a
 * read-only property unchanged.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor
{
	public sealed class DeliveryProductModel
	{
		public Product Product { get; }

		public string Code { get; }

		public string Price { get; }

		public string Description { get; }

		public string GroupsHierarchy { get; }

		public string Category { get; }

		public string StopListBalance { get; }

		/// <summary>
		/// Arguments are stored as given, without null checks.
		/// </summary>
		public DeliveryProductModel(Product product, string code, string price, string description, string groupsHierarchy, string category, string stopListBalance)
		{
			Product = product;
			Code = code;
			Price = price;
			Description = description;
			GroupsHierarchy = groupsHierarchy;
			Category = category;
			StopListBalance = stopListBalance;
		}
	}
}
