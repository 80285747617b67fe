/*
 * Decides whether a product may be offered in a delivery order by checking it against a list of
 * predicates built in the constructor, all of which must hold. Predicates are evaluated in the
 * order added and stop at the first failure, so the cheap deleted and cashdesk checks run before
 * the price-list lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Data;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products
{
	internal sealed class DeliveryProductFilter
	{
		private readonly List<Func<Product, bool>> filters = new List<Func<Product, bool>>();

		public DeliveryProductFilter(DeliveryOrderEditRecord editRecord, ModifierSchema schema = null, ProductScale scale = null)
		{
			if (editRecord == null)
			{
				throw new ArgumentNullException("editRecord");
			}
			filters.Add(p => !p.Deleted);
			filters.Add(p => !p.CanBuyFromCashdesk);
			// Captures the edit record itself, so the terminal and delivery time are read each
			// time a product is matched rather than fixed at construction.
			filters.Add(
				p =>
				p.ProductSizes.Any(
					ps => PriceListsRepository.Instance.IncludedInMenu(p, editRecord.DeliveryTerminal, ps, editRecord.GetDeliveryDateTime(), false)) &&
				p.PlaceType != null && CheckProductType(p.Type) && !p.IsTimePayProduct);
			filters.Add(p => !IsAutoAdditionalProduct(p));
			// The modifier-schema restriction applies only when the schema is splittable;
			// otherwise any schema passes.
			if (schema != null && schema.SplittableProduct)
			{
				filters.Add(p => schema.Equals(p.ModifierSchema));
			}
			if (scale != null)
			{
				// Products without a default size are rejected whenever a scale is given.
				filters.Add(p => p.DefaultSize != null && scale.Equals(p.DefaultSize.ProductScale));
			}
		}

		public DeliveryProductFilter(DeliveryTerminal deliveryTerminal, DateTime deliveryDateTime, 
            ModifierSchema schema = null, ProductScale scale = null)
		{
			filters.Add(p => !p.Deleted);
			filters.Add(p => !p.CanBuyFromCashdesk);
			filters.Add(
				p =>
				p.ProductSizes.Any(ps => PriceListsRepository.Instance.IncludedInMenu(p, deliveryTerminal, ps, deliveryDateTime, false)) &&
				p.PlaceType != null && CheckProductType(p.Type) && !p.IsTimePayProduct);
			filters.Add(p => !IsAutoAdditionalProduct(p));
			if (schema != null && schema.SplittableProduct)
			{
				filters.Add(p => schema.Equals(p.ModifierSchema));
			}
			if (scale != null)
			{
				filters.Add(p => p.DefaultSize != null && scale.Equals(p.DefaultSize.ProductScale));
			}
		}

		public bool IsMatch(Product p)
		{
			return filters.All(isMatchFunction => isMatchFunction(p));
		}

		private static bool CheckProductType(ProductType productType)
		{
			return productType == ProductType.DISH || productType == ProductType.GOODS || productType == ProductType.PREPARED || productType == ProductType.SERVICE;
		}

		private bool IsAutoAdditionalProduct(Product product)
		{
			// Without auto-addition settings no product counts as auto-added, so this check
			// excludes nothing.
			if (AutoAdditionSettings.Instance == null)
			{
				return false;
			}
			return product.Id.In(AutoAdditionSettings.Instance.AutoAdditionProductIds.ToArray());
		}
	}
}
