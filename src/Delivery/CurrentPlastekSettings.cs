/*
 * Looks up Plastek-related configuration for delivery: the product used to replenish a Plastek
 * card, and the connection identity of the virtual Plastek card-processing driver. The product is
 * cached in a static field after the first successful lookup. The identity is recomputed on every
 * call.
 */
using System;
using System.Linq;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Framework.Data;

namespace Brarovo.Plugin.Delivery.Delivery
{
    internal static class CurrentPlastekSettings
    {
        private static Product plastekReplenishProduct;

        /// <summary>
        /// The ?? only caches a non-null product, so a null result is looked up again on the next
        /// access. Single throws InvalidOperationException unless exactly one non-deleted payment
        /// system has IsPlastek set.
        /// </summary>
        public static Product ReplenishProduct
            => plastekReplenishProduct ?? (plastekReplenishProduct = EntityManager.INSTANCE.GetAllNotDeleted<PaymentSystem>().Single(ps => ps.IsPlastek).ReplenishProduct);

        /// <summary>
        /// Возвращает идентификатор <see cref="PlastekService"/>, ассоциированный с правилами доставки.
        /// </summary>
        public static PlastekServiceIdentity GetPlastekIdentity()
        {
            // Single requires exactly one registered CardProcessingDeviceType. From its
            // non-deleted devices, the first whose driver is a VirtualPlastekDriver is used.
            var virtualPlastekDriver = DeviceHierarchy.DeviceTypes.OfType<CardProcessingDeviceType>().Single()
                .GetRegisteredDevices()
                .Where(d => !d.Deleted)
                .Select(d => d.Driver)
                .OfType<VirtualPlastekDriver>()
                .FirstOrDefault();
            if (virtualPlastekDriver == null) return null;

            Uri uri;
            // A configured Uri that is not a valid absolute URI gives null, the same result as
            // having no driver.
            if (!Uri.TryCreate(virtualPlastekDriver.Settings.Uri, UriKind.Absolute, out uri)) return null;

            return new PlastekServiceIdentity(
                virtualPlastekDriver.Settings.MerchantId,
                virtualPlastekDriver.Settings.LocationId,
                virtualPlastekDriver.Settings.PlastekTerminalId,
                virtualPlastekDriver.Settings.Login,
                virtualPlastekDriver.Settings.Password,
                uri);
        }
    }
}
