/*
 * Caches delivery stop-list items and indexes the newest non-deleted item for each delivery
 * terminal and product pair. Update refreshes the base cache and then rebuilds that index. Lookups
 * read only the index, so they reflect the last successful Update. Loading from the server also
 * sends the terminal repository's known revision and feeds the returned terminals into that
 * repository before item references are resolved.
 */
namespace Brarovo.Plugin.Delivery
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Data;
	using DeliveryTerminals;
	using UI.Common.Repository;
	using UI.Common.Repository.Extentions;
	using Framework.Common;
	using DeliveryStopList;

	internal sealed class StopListRepository : CachedEntityRevisionRepository<DeliveryStopListItem>, IDependentRepository<DeliveryStopListItem>
	{
		public static StopListRepository Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Declared above the singleton field, so it is already set when the singleton is
		/// constructed.
		/// </summary>
		private static readonly DeliveryTerminalRepository DeliveryTerminalRepository = DeliveryTerminalRepository.Instance;

		private readonly IDictionary<DeliveryTerminalProduct, DeliveryStopListItem> stopListItems = new Dictionary<DeliveryTerminalProduct, DeliveryStopListItem>();

		private static readonly StopListRepository instance = new StopListRepository();

		private StopListRepository()
		{
		}

		public override bool Update(bool fullUpdate = false)
		{
			// If the base update fails, the index keeps its previous contents.
			if (!base.Update(fullUpdate)) {
				return false;
			}

			// Clearing first drops pairs whose items are now deleted or gone.
			stopListItems.Clear();
			// Deleted items are filtered out before grouping. For one pair with live revisions 5
			// and 7 and a deleted revision 8, revision 7 is kept.
			stopListItems.AddRange(Data.Values
				.Where(sli => !sli.Deleted)
				.GroupBy(sli => new DeliveryTerminalProduct(sli.DeliveryTerminal, sli.Product))
				.ToDictionary(g => g.Key, g => g.OrderByDescending(sli => sli.Revision).First()));
			return true;
		}

		public DeliveryStopListItem GetStopListItem(Product product, DeliveryTerminal deliveryTerminal)
		{
			if (product == null) {
				throw new ArgumentNullException(nameof(product));
			}
			if (deliveryTerminal == null) {
				throw new ArgumentNullException(nameof(deliveryTerminal));
			}

			var pair = new DeliveryTerminalProduct(deliveryTerminal, product);
			// The key is built in the same terminal-then-product order used in Update.
			return stopListItems.GetOrDefault(pair);
		}

		public Decimal? GetStopListBalance(Product product, DeliveryTerminal deliveryTerminal)
		{
			if (product == null) {
				throw new ArgumentNullException(nameof(product));
			}
			if (deliveryTerminal == null) {
				throw new ArgumentNullException(nameof(deliveryTerminal));
			}

			var stopListItem = GetStopListItem(product, deliveryTerminal);
			// Null when no stop-list item exists for the pair.
			return stopListItem?.Balance;
		}

		public override SaveDataResult Save(DeliveryStopListItem entity, Brarovo.BackApi.Core.BackgroundTask.IBackgroundTaskContext context)
		{
			throw new NotImplementedException();
		}

		public override DeliveryStopListItem Load(Guid entityId)
		{
			throw new NotImplementedException();
		}

		protected override ICollection<DeliveryStopListItem> LoadDataFromServer(int knownRevision)
		{
			// Both known revisions are sent so the server can return changes for items and
			// terminals in one call.
			var deliveryOrdersBrdDataLoadingRequest = new DeliveryOrdersBrdDataLoadingRequest {
				DeliveryStopListItemsRevision = knownRevision,
				DeliveryTerminalsRevision = DeliveryTerminalRepository.KnownRevision
			};
			var serviceCall = DeliveryServiceClientFactory.DeliveryOrdersLoadingService.GetAllDeliveryOrdersBrdData(deliveryOrdersBrdDataLoadingRequest);
			var call = new UI.Common.AsyncCallHelper<DeliveryOrdersBrdDataLoadingResponse>(MainFormInstance.MainForm);
			// When the call does not succeed, null is returned instead of a collection.
			if (call.Call(serviceCall)) {
				var deliveryOrdersBrdDataLoadingResponse = call.Value;
				// Terminals are updated first so the items resolved below can refer to newly
				// received terminals.
				DeliveryTerminalRepository.Update(deliveryOrdersBrdDataLoadingResponse.DeliveryTerminals);

				var response = deliveryOrdersBrdDataLoadingResponse.DeliveryStopListItems;
				ResolveReferences(response);
				return response;
			}
			return null;
		}

		protected override void UpdateEntity(DeliveryStopListItem entity, DeliveryStopListItem source)
		{
			base.UpdateEntity(entity, source);
			entity.Balance = source.Balance;
			entity.Deleted = source.Deleted;
			entity.DeliveryTerminal = source.DeliveryTerminal;
			entity.DeliveryTerminalId = source.DeliveryTerminalId;
			entity.Product = source.Product;
		}

		void IDependentRepository<DeliveryStopListItem>.ReloadParentRepositories()
		{
			// Forces a full reload of the terminal repository.
			DeliveryTerminalRepository.Update(true);
		}

		void IDependentRepository<DeliveryStopListItem>.ResolveReferencesCore(DeliveryStopListItem stopListItem)
		{
			// Resolving each item's terminal is left to the terminal repository.
			DeliveryTerminalRepository.GetOrThrowResolveException(
				stopListItem,
				stopListItem.DeliveryTerminal);
		}
	}
}
