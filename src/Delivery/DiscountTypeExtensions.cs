using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery
{
    internal static class DiscountTypeExtensions
    {
        /// <summary>
        /// Является <paramref name="discountType"/> скидкой округления цены за порцию.
        /// </summary>
        public static bool IsRoundingPricePerInit(this DiscountType discountType)
        {
            // The method name reads "PerInit", but the check is against the price-per-unit
            // rounding type.
            return discountType.Id.Equals(PredefinedGuids.DISCOUNT_TYPE_ROUNDING_PRICE_PER_UNIT_GUID.Id);
        }

        /// <summary>
        /// Является <paramref name="discountType"/> скидкой округления суммы.
        /// </summary>
        public static bool IsRoundingSum(this DiscountType discountType)
        {
            return discountType.Id.Equals(PredefinedGuids.DISCOUNT_TYPE_ROUNDING_DOWN_GUID.Id);
        }
    }
}
