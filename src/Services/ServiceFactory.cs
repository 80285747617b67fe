/*
 * Hands out one process-wide ServiceFactory and one shared DiscountsService, each built on first
 * access.
 */
using System;

namespace Brarovo.Plugin.Delivery.Services {
	internal sealed class ServiceFactory {
		private ServiceFactory() {}

		private static readonly Lazy<ServiceFactory> instance = new Lazy<ServiceFactory>(() => {
			return new ServiceFactory();
		});

		public static ServiceFactory Instance {
			get {
				return instance.Value;
			}
		}

		/// <summary>
		/// Static, so every caller gets the same DiscountsService; Lazy's default thread-safe mode
		/// runs this constructor once even when first accessed concurrently.
		/// </summary>
		private static readonly Lazy<DiscountsService> discountsService = new Lazy<DiscountsService>(() => {
			return new DiscountsService();
		});

		public DiscountsService DiscountsService {
			get {
				return discountsService.Value;
			}
		}
	}
}
