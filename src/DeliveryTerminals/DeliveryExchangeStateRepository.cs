/*
 * Keeps one process-wide, read-only cache of delivery terminal exchange states, which the base
 * CachedEntityRevisionRepository refreshes by revision; Save and Load by id always throw, so
 * reading the cache is the only supported use. LoadDataFromServer sends the known revisions of
 * states and terminals and loads terminals into DeliveryTerminalRepository before returning the
 * states. The base then merges them into cached entities through UpdateEntity, and
 * GetDeliveryTerminalExchangeState looks a state up by terminal id.
 */
namespace Brarovo.Plugin.Delivery.DeliveryTerminals
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Data;
	using Framework.Common;
	using UI.Common.Repository;

	/// <summary>
	/// Кэш состояний обмена терминалов доставки (до какой ревизии заказов терминал их получил), обновляемый по ревизии.
	/// </summary>
	internal sealed class DeliveryExchangeStateRepository : CachedEntityRevisionRepository<DeliveryTerminalExchangeState>
	{
		/// <summary>
		/// The private constructor makes this the only instance, so all callers share one cache.
		/// </summary>
		private static readonly DeliveryExchangeStateRepository instance = new DeliveryExchangeStateRepository();

		public static DeliveryExchangeStateRepository Instance
		{
			get
			{
				return instance;
			}
		}

		private DeliveryExchangeStateRepository()
		{
		}

		/// <summary>
		/// Состояние обмена терминала; null, если терминал его ещё не сообщал.
		/// </summary>
		public DeliveryTerminalExchangeState GetDeliveryTerminalExchangeState(DeliveryTerminal deliveryTerminal)
		{
			// A linear scan over the cached values that returns the first state whose
			// DeliveryTerminalId equals the terminal's Id; states marked Deleted are not skipped
			// here.
			return deliveryTerminal == null
				? null
				: Data.Values.FirstOrDefault(state => state.DeliveryTerminalId == deliveryTerminal.Id);
		}

		public override SaveDataResult Save(DeliveryTerminalExchangeState entity, Brarovo.BackApi.Core.BackgroundTask.IBackgroundTaskContext context)
		{
			throw new NotSupportedException();
		}

		public override DeliveryTerminalExchangeState Load(Guid entityId)
		{
			throw new NotSupportedException();
		}

		protected override ICollection<DeliveryTerminalExchangeState> LoadDataFromServer(int knownRevision)
		{
			// Both known revisions travel in one request: the one passed in by the base for
			// states, and the terminal repository's own for terminals.
			var request = new DeliveryOrdersBrdDataLoadingRequest
			{
				DeliveryTerminalsExchangeStatesRevision = knownRevision,
				DeliveryTerminalsRevision = DeliveryTerminalRepository.Instance.KnownRevision
			};
			var serviceCall = DeliveryServiceClientFactory.DeliveryOrdersLoadingService.GetAllDeliveryOrdersBrdData(request);
			var call = new UI.Common.AsyncCallHelper<DeliveryOrdersBrdDataLoadingResponse>(MainFormInstance.MainForm);
			if (!call.Call(serviceCall))
			{
				// A failed or cancelled call yields null, not an empty collection.
				return null;
			}

			// Terminals come with the states, so a state of a new terminal finds it.
			DeliveryTerminalRepository.Instance.Update(call.Value.DeliveryTerminals);
			return call.Value.DeliveryTerminalsExchangeStates;
		}

		protected override void UpdateEntity(DeliveryTerminalExchangeState entity, DeliveryTerminalExchangeState source)
		{
			base.UpdateEntity(entity, source);
			// Copies the state's own fields onto the cached entity in place, after the base
			// update.
			entity.DeliveryTerminalId = source.DeliveryTerminalId;
			entity.KnownRevision = source.KnownRevision;
			entity.Deleted = source.Deleted;
		}
	}
}
