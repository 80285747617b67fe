/*
 * Reads the address format for geocoding from a server property and caches it in a static field
 * until the server session disconnects, so the server is queried once per session unless the call
 * fails.
 */
using Brarovo.Common.DeliveryRestrictions.Restrictions;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor
{
	/// <summary>
	/// Сервис работы с ограничениями доставки.
	/// </summary>
	internal static class DeliveryRestrictionService
	{
		private static volatile string cachedGeocodeFormat;

		static DeliveryRestrictionService()
		{
			ServerSession.Disconnected += () =>
			{
				cachedGeocodeFormat = null;
			};
		}

		/// <summary>
		/// Возвращает формат адреса, который должен использоваться при геокодировании
		/// </summary>
		public static string GetGeocodeFormat()
		{
			if (cachedGeocodeFormat == null)
			{
				try
				{
					cachedGeocodeFormat = ServiceClientFactory.BrarovoSetupService.GetServerProperty(
						"delivery-restrictions-address-format").CallSync(CommonDeliveryRestrictionService.GeocodingTimeout);
				}
				catch (BrarovoServiceConnectionException)
				{
					// A connection failure is not cached, so the next call queries the server
					// again.
					return string.Empty;
				}
			}

			return cachedGeocodeFormat ?? string.Empty;
		}
	}
}
