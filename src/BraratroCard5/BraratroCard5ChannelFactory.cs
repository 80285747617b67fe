/*
 * Builds and caches WCF channel factories for the Quarimex POS contracts, keyed by contract type
 * and server address, and hands out opened channels from them. GetChannelFactory creates a factory
 * the first time a key is requested and resolves its address through GetPosServerAddress.
 * GetNewServiceChannel then opens a fresh channel on that cached factory. The constructor prepares
 * factories for the two service contracts up front, and Dispose closes every cached factory that
 * is still open.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Threading;

using Quarimex.Pos.Contracts;

using JetBrains.Annotations;

using log4net;

using Brarovo.Framework.Common;
using Brarovo.Framework.WcfCommon;
using Brarovo.Plugin.Delivery.Configuration;

namespace Brarovo.Plugin.Delivery.BraratroCard5
{
	public sealed class BraratroCard5ChannelFactory : IDisposable
	{
		[NotNull]
		private static readonly ILog Log = LogManager.GetLogger(typeof(BraratroCard5ChannelFactory));

		private static readonly Regex AddressWithPortRegex = new Regex(
			@".+:(\d{1,5})\/?",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		private readonly ReaderWriterLockSlim channelFactoryAccessSyncObj = new
			ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		private readonly ConcurrentDictionary<Pair<Type, string>, ChannelFactory> channelFactories = new
			ConcurrentDictionary<Pair<Type, string>, ChannelFactory>();

		public BraratroCard5ChannelFactory([CanBeNull] string posServerAddress)
		{
			// Creating both factories here makes an endpoint missing from the WCF config fail at
			// construction rather than on the first service call.
			GetChannelFactory<IQuarimexService>(posServerAddress);
			GetChannelFactory<IQuarimexPosConfigurationService>(posServerAddress);
		}

		[NotNull]
		private ChannelFactory<T> GetChannelFactory<T>([CanBeNull] string posServerAddress)
		{
			// Each distinct address gets its own factory, so the same contract used against two
			// servers is cached twice.
			var key = new Pair<Type, string>(typeof(T), posServerAddress);
			return (ChannelFactory<T>)this.channelFactories
				.GetOrAdd(
					key,
					type =>
					{
						// Contract name minus its first letter plus "Endpoint" must match a client
						// endpoint name in the WCF config, e.g. IQuarimexService needs
						// "QuarimexServiceEndpoint"; otherwise the constructor throws.
						var endpointName = typeof(T).Name.Substring(1) + "Endpoint";
						var channelFactory = new ChannelFactory<T>(endpointName);
						var uri = channelFactory.Endpoint.Address;
						var modifiedPosServerAddress = GetPosServerAddress(uri.Uri, posServerAddress);
						// Only the URI is replaced; identity, headers, metadata and extensions
						// from the configured endpoint are carried over into the new address.
						channelFactory.Endpoint.Address = new EndpointAddress(modifiedPosServerAddress, uri.Identity, uri.Headers, uri.GetReaderAtMetadata(), uri.GetReaderAtExtensions());
						// The factory is opened before it enters the cache, so a stored factory
						// starts in the Opened state that CloseChannelFactorySafe checks for.
						channelFactory.Open();
						return channelFactory;
					});
		}

		private void CloseChannelFactorySafe([CanBeNull] ChannelFactory factory)
		{
			// Factories that are faulted, closed or never opened are skipped; a fault raised
			// during Close is only logged, and any other exception propagates out of Dispose.
			if (factory == null || factory.State != CommunicationState.Opened) return;
			try
			{
				factory.Close();
			}
			catch (CommunicationObjectFaultedException ex)
			{
				Log.InfoFormat("Channel factory in fault state: {0}", ex.Message);
			}
		}


		/// <summary>
		///     Освобождает ресурсы перед закрытием
		/// </summary>
		public void Dispose()
		{
			this.channelFactories.Values.ForEach(this.CloseChannelFactorySafe);
		}


		/// <summary>
		///     Используем ChannelFactory, а не прямое создание экземпляра клиентского proxy-класса.
		/// </summary>
		public T GetNewServiceChannel<T>([CanBeNull] string posServerAddress)
		{
			var channelFactory = this.GetChannelFactory<T>(posServerAddress);
			return this.GetNewServiceChannel(channelFactory);
		}

		private TChannel GetNewServiceChannel<TChannel>([NotNull] ChannelFactory<TChannel> channelFactory)
		{
			this.channelFactoryAccessSyncObj.EnterReadLock();
			try
			{
				var channel = channelFactory.CreateChannel();
				// в случае доступа к метаданным (например, импорт номенклатуры) вызовы СОАР-сервиса могут выполняться в течение нескольких минут
				((IClientChannel)channel).OperationTimeout = BraratroCard5Configuration.Instance.OperationTimeoutInSeconds;
				// A channel that fails to open is aborted before the exception is rethrown, so the
				// caller never receives a half-opened channel.
				try
				{
					((IChannel)channel).Open();
				}
				catch (CommunicationException)
				{
					((IChannel)channel).Abort();
					throw;
				}
				catch (TimeoutException)
				{
					((IChannel)channel).Abort();
					throw;
				}
				// The opened channel is not tracked by this class; closing or aborting it is left
				// to the caller.
				return channel;
			}
			finally
			{
				this.channelFactoryAccessSyncObj.ExitReadLock();
			}
		}


		[NotNull]
		private static Uri GetPosServerAddress([NotNull] Uri uriFromWcfConfig, [CanBeNull] string addressFromSettings)
		{
			if (uriFromWcfConfig == null)
				throw new ArgumentNullException("uriFromWcfConfig");

			// Precedence is the plugin's own configured address, then the address passed in, then
			// the URI from the WCF config unchanged.
			var pluginConfigOverridingUri = BraratroCard5Configuration.Instance.PosServerAddress;
			if (!pluginConfigOverridingUri.IsNullOrEmpty())
			{
				// Позволяет удобно переопределить адресную часть коннекта «/a/b/c» → «https://domain:123/a/b/c»
				return WcfConfigHelper.GetPartiallyOverridedUri(uriFromWcfConfig, pluginConfigOverridingUri);
			}

			if (!addressFromSettings.IsNullOrEmpty())
			{
				return WcfConfigHelper.GetPartiallyOverridedUri(uriFromWcfConfig, addressFromSettings);
			}

			return uriFromWcfConfig;
		}
	}
}
