using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Data;
using Brarovo.Framework.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products
{
    internal static class ProductScaleExtensions
    {
        internal static List<ProductSize> GetAvailableSizes(this ProductScale scale, ICollection<ProductSize> disabledSizes)
        {
            // A missing scale yields an empty list, not an error.
            if (scale == null)
            {
                return new List<ProductSize>();
            }

            if (disabledSizes == null)
            {
                throw new ArgumentNullException("disabledSizes");
            }

            // Keeps the scale's sizes that are neither disabled nor deleted.
            return EntityManager.INSTANCE.GetAll<ProductSize>(
                 size => Equals(size.ProductScale, scale) && !disabledSizes.Contains(size) && !size.Deleted).ToList();
        }

        /// <summary>
        /// Получить доступный размер по-умолчанию
        /// </summary>
        internal static ProductSize GetAvailableDefaultSize(this ProductScale scale, ICollection<ProductSize> disabledSizes)
        {
            if (scale == null)
            {
                throw new ArgumentNullException("scale");
            }

            if (disabledSizes == null)
            {
                throw new ArgumentNullException("disabledSizes");
            }

            // The default size is returned only if it is neither disabled nor deleted.
            var defaultSize = scale.DefaultProductSize;
            if (defaultSize != null && !disabledSizes.Contains(defaultSize) && !defaultSize.Deleted)
            {
                // У шкалы есть размер по-умолчанию и он не запрещен
                return defaultSize;
            }

            // По очереди берем разрешенные размеры (не запрещенные, не удаленные и подходящие под адресную доставку)
            return GetAvailableSizes(scale, disabledSizes).OrderBy(size => size.Priority).FirstOrDefault();
        }
    }
}
