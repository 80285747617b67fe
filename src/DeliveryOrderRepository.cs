/*
 * Caches delivery orders in a process-wide singleton, loads them from the delivery services and
 * sends saves, moves and cancellations back. Update(from, to) works incrementally:
 * GetKnownRevision gives the highest revision held locally, or -1 to force a full reload, and the
 * returned orders replace cached entries by id. Each load that returns a BRD data response first
 * refreshes cities, customers, streets, terminals and exchange states from it. The loaded orders
 * then pass through EnsureReferencesExist and ResolveReferences before callers see them. A
 * separate set of conflicted orders is refreshed on each Update and kept out of the revision
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.BackApi.Core.BackgroundTask;
using Brarovo.Framework.Common;
using Brarovo.Data;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Repository;
using Brarovo.UI.Common.Repository.Extentions;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Besides caching, it supplies ResolveReferencesCore and ReloadParentRepositories through
    /// IDependentRepository&lt;AbstractDeliveryOrder&gt;, for references from orders to terminals,
    /// customers and streets.
    /// </summary>
    internal class DeliveryOrderRepository: CachedEntityRepository<DeliveryOrder>, IDependentRepository<AbstractDeliveryOrder>
    {
        /// <summary>
        /// Singletons for dependent data: each response is pushed into them, and the KnownRevision
        /// values of the terminal and exchange-state repositories go into every loading request.
        /// </summary>
        private static readonly DeliveryTerminalRepository DeliveryTerminalRepository = DeliveryTerminalRepository.Instance;
        private static readonly DeliveryExchangeStateRepository DeliveryExchangeStateRepository = DeliveryExchangeStateRepository.Instance;
        private static readonly CitiesRepository CitiesRepository = CitiesRepository.Instance;

        /// <summary>
        /// Singleton instance; the constructor is private, so Instance is the only way to reach the
        /// cache.
        /// </summary>
        private static readonly DeliveryOrderRepository instance = new DeliveryOrderRepository();
        public static DeliveryOrderRepository Instance => instance;

        /// <summary>
        /// Date range of the last successful Update; both stay null until one succeeds, so the
        /// first Update is always a full load.
        /// </summary>
        private DateTime? lastUpdateDateFrom;
        private DateTime? lastUpdateDateTo;

        /// <summary>
        /// Orders the server reported as conflicted. They stay in Data but are skipped when the
        /// known revision is computed. The set is replaced on every successful Update.
        /// </summary>
        private readonly HashSet<DeliveryOrder> conflictedOrders = new HashSet<DeliveryOrder>();

        private DeliveryOrderRepository()
        {
        }

        /// <summary>
        /// Removes the cached copy before calling the service, whether or not the save then
        /// succeeds.
        /// </summary>
        public override SaveDataResult Save(DeliveryOrder entity, IBackgroundTaskContext context)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            Data.Remove(entity.Id);
            var call = DeliveryServiceClientFactory.DeliveryOrdersService.SaveDeliveryOrder(entity);
            return Call(context, call);
        }

        /// <summary>
        /// Sends the edited entity together with oldEntity after giving oldEntity and all its child
        /// rows fresh ids. idMappings maps each new id to the id it replaced, so both versions can
        /// travel in one call without id clashes. oldEntity is changed in place by this call.
        /// </summary>
        public SaveDataResult Move(DeliveryOrder entity, IBackgroundTaskContext context, DeliveryOrder oldEntity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (oldEntity == null)
            {
                throw new ArgumentNullException("oldEntity");
            }

            // Only the cache entry under entity's id is removed; oldEntity is renumbered below and
            // not looked up in Data.
            Data.Remove(entity.Id);

            var idMappings = new Dictionary<Guid, Guid>();
            SetNewId(oldEntity, idMappings);
            oldEntity.Items.ForEach(i =>
            {
                SetNewId(i, idMappings);
                // Modifiers are renumbered inline the same way SetNewId does it, with the new id
                // as the key and the old id as the value.
                i.Modifiers.ForEach(m =>
                {
                    var id = Guid.NewGuid();
                    idMappings.Add(id, m.Id);
                    m.Id = id;
                });
            });
            oldEntity.Guests.ForEach(i => SetNewId(i, idMappings));
            oldEntity.PaymentItems.ForEach(i => SetNewId(i, idMappings));
            oldEntity.Discounts.ForEach(i => SetNewId(i, idMappings));
            oldEntity.Combos.ForEach(i => SetNewId(i, idMappings));
            oldEntity.OpinionMarks.ForEach(i => SetNewId(i, idMappings));

            var call = DeliveryServiceClientFactory.DeliveryOrdersService.MoveDeliveryOrderToNewTerminal(new ByValue<DeliveryOrder>(entity),
                new ByValue<DeliveryOrder>(oldEntity),
                idMappings);
            return Call(context, call);
        }

        /// <summary>
        /// Example: an item with id A gets a new id B, the map gains B -&gt; A, and the item now
        /// carries B. Dictionary.Add throws if the new id is already a key.
        /// </summary>
        private void SetNewId(Entity item, Dictionary<Guid, Guid> idMappings)
        {
            var id = Guid.NewGuid();
            idMappings.Add(id, item.Id);
            item.Id = id;
        }

        /// <summary>
        /// Runs the call through the background task context and reduces the reply to three
        /// outcomes: no reply or no value gives SaveDataResult(false), a conflict gives a result
        /// with the server's conflict message, and anything else gives success.
        /// </summary>
        private static SaveDataResult Call(IBackgroundTaskContext context, IServiceMethodCall<DeliveryOrderSaveResult> call)
        {
            var data = call.BackgroundCall(context, true);
            if (data?.HasValue != true)
            {
                return new SaveDataResult(false);
            }

            return data.Value.HasConflict
                ? new SaveDataResult(data.Value.ConflictMessage)
                : new SaveDataResult(true);
        }

        public SaveDataResult CancelDelivery(DeliveryOrder deliveryOrder, IBackgroundTaskContext context)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersService.CancelDeliveryOrder(deliveryOrder);
            return Call(context, call);
        }

        /// <summary>
        /// The check compares Ids, not set equality, so a second instance with the same Id is
        /// ignored and the first one stays in the set.
        /// </summary>
        public void MarkDeliveryOrderAsConflicted(DeliveryOrder deliveryOrder)
        {
            if (conflictedOrders.All(o => o.Id != deliveryOrder.Id))
            {
                conflictedOrders.Add(deliveryOrder);
            }
        }

        /// <summary>
        /// Returns -1 to ask for a full load. That happens when the range differs from the last
        /// successful Update (always true on the first call, since both fields are null) or when no
        /// usable order is cached. Otherwise it returns the maximum Revision among cached orders
        /// that have no problem and are not conflicted. Example: revisions 5, 7, and 8 on an order
        /// with a problem give 7.
        /// </summary>
        private int GetKnownRevision(DateTime from, DateTime to)
        {
            if (lastUpdateDateFrom != from || lastUpdateDateTo != to)
            {
                // Смена даты означает сброс всех локальных заказов.
                return -1;
            }

            var knownCollection = Data.Values.
                Where(o => !o.Problem.HasProblem && !conflictedOrders.Contains(o)).
                ToArray();
            if (!knownCollection.Any())
            {
                return -1;
            }
            return knownCollection.Max(o => o.Revision);
        }

        /// <summary>
        /// The parameterless form cannot be used because loading needs a date range; use
        /// Update(from, to).
        /// </summary>
        public override bool Update(bool fullUpdate)
        {
            throw new NotSupportedException();
        }

        public CallResult Update(DateTime from, DateTime to)
        {
            var knownRevision = GetKnownRevision(from, to);
            // The same -1 decides below whether the cache is replaced outright or patched by id.
            var fullUpdate = knownRevision == -1;
            var deliveryOrdersLoadingRequest = new DeliveryOrdersLoadingRequest(from, to, knownRevision);
            var brdDataLoadingRequest = new DeliveryOrdersBrdDataLoadingRequest(
                null,
                BrdCommonEntitiesManager.Instance.CustomersRevision,
                null,
                BrdCommonEntitiesManager.Instance.StreetsRevision,
                deliveryOrdersLoadingRequest,
                DeliveryTerminalRepository.KnownRevision,
                DeliveryExchangeStateRepository.KnownRevision,
                null);

            var call = DeliveryServiceClientFactory.DeliveryOrdersLoadingService.GetAllDeliveryOrdersBrdData(brdDataLoadingRequest);
            var helper = new AsyncCallHelper<DeliveryOrdersBrdDataLoadingResponse>(MainFormInstance.MainForm);
            // On failure nothing is changed: the range stays unrecorded and the cache is
            // untouched. An exception result is returned only when the helper captured one.
            if (!helper.Call(call))
            {
                return helper.Exception == null ?
                    CallResult.CreateFailed() :
                    CallResult.CreateException(helper.Exception);
            }
            // The range is recorded only after a successful call, so a failed call with a new
            // range still forces a full load next time.
            lastUpdateDateFrom = from;
            lastUpdateDateTo = to;

            var deliveryLoadingResponse = helper.Value;
            var deliveryOrdersLoadingResponse = deliveryLoadingResponse.DeliveryOrdersLoadingResponse;
            // Conflicted orders are cached like normal ones; Union drops entries that are equal
            // under the type's default equality.
            var orders = deliveryOrdersLoadingResponse.DeliveryOrders.Union(deliveryOrdersLoadingResponse.ConflictedOrders).ToList();
            // Dependent repositories are refreshed first so that the lookups in
            // EnsureReferencesExist and ResolveReferences see the customers, streets and terminals
            // that came with this response.
            UpdateAdditionalRepositories(deliveryLoadingResponse);
            EnsureReferencesExist(orders);
            ResolveReferences(orders);

            if (fullUpdate)
            {
                // A full update discards every cached order not in the response.
                Data.Set(orders, o => o.Id);
            }
            else
            {
                // In an incremental update, orders with the same id are removed and re-added, so
                // stale versions are replaced. Cached orders the server did not return are kept.
                Data.RemoveRange(orders.Select(u => u.Id));
                Data.AddRange(orders, o => o.Id);
            }
            conflictedOrders.Set(deliveryOrdersLoadingResponse.ConflictedOrders);
            return CallResult.CreateSuccess();
        }

        public override DeliveryOrder Load(Guid entityId)
        {
            // The orders sub-request is null here, unlike Update, because the service selects the
            // order by entityId.
            var deliveryOrdersLoadingRequest = new DeliveryOrdersBrdDataLoadingRequest(
                null,
                BrdCommonEntitiesManager.Instance.CustomersRevision,
                null,
                BrdCommonEntitiesManager.Instance.StreetsRevision,
                null,
                DeliveryTerminalRepository.KnownRevision,
                DeliveryExchangeStateRepository.KnownRevision,
                null);

            var call = DeliveryServiceClientFactory.DeliveryOrdersService.LoadDeliveryOrder(deliveryOrdersLoadingRequest, entityId);
            var helper = new AsyncCallHelper<DeliveryOrdersBrdDataLoadingResponse>(MainFormInstance.MainForm);
            if (!helper.Call(call))
            {
                // Returns null on failure; the loaded order is never put into Data.
                return null;
            }

            var loadedDeliveryOrderData = helper.Value;
            var orders = loadedDeliveryOrderData.DeliveryOrdersLoadingResponse.DeliveryOrders.ToList();
            UpdateAdditionalRepositories(loadedDeliveryOrderData);

            EnsureReferencesExist(orders);
            // Single throws unless the response holds exactly one order.
            var loadedDeliveryOrder = orders.Single();
            ResolveReferences(loadedDeliveryOrder.AsSequence());
            return loadedDeliveryOrder;
        }

        public bool IsConflictedDelivery(Guid deliveryId)
        {
            return conflictedOrders.Any(d => d.Id == deliveryId);
        }

        /// <summary>
        /// Dependent repositories are not refreshed for drafts; EnsureReferencesExist alone makes
        /// their customers and streets available. An empty list is returned on failure.
        /// </summary>
        public IReadOnlyCollection<DeliveryOrderDraft> GetDeliveryOrderDrafts(Guid deliveryOrderId)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersDraftService.LoadDeliveryOrderDraft(deliveryOrderId);
            var helper = new AsyncCallHelper<ICollection<DeliveryOrderDraft>>(MainFormInstance.MainForm);
            if (helper.Call(call))
            {
                var drafts = helper.Value.ToList();
                EnsureReferencesExist(drafts);
                ResolveReferences(drafts);
                return drafts;
            }

            return new List<DeliveryOrderDraft>();
        }

        /// <summary>
        /// Same as GetDeliveryOrderDrafts but for several orders at once; failure also gives an
        /// empty list.
        /// </summary>
        public IEnumerable<DeliveryOrderDraft> GetDeliveryOrdersDrafts(ICollection<Guid> deliveryOrdersId)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersDraftService.LoadDeliveryOrdersDraft(deliveryOrdersId);
            var helper = new AsyncCallHelper<ICollection<DeliveryOrderDraft>>(MainFormInstance.MainForm);
            if (helper.Call(call))
            {
                var drafts = helper.Value.ToList();
                EnsureReferencesExist(drafts);
                ResolveReferences(drafts);
                return drafts;
            }

            return new List<DeliveryOrderDraft>();
        }

        /// <summary>
        /// Returns the ids reported by the server, or null on failure, which callers can tell apart
        /// from an empty collection.
        /// </summary>
        public ICollection<Guid> DeleteDeliveryOrderDraft(Guid sourceDeliveryOrderId)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersDraftService.DeleteDeliveryOrderDrafts(sourceDeliveryOrderId);
            var helper = new AsyncCallHelper<ICollection<Guid>>(MainFormInstance.MainForm);
            if (helper.Call(call))
            {
                return helper.Value;
            }

            return null;
        }

        /// <summary>
        /// Assigns the current session user. The returned order is resolved but not stored in Data;
        /// null means the call failed.
        /// </summary>
        public DeliveryOrder AssignDeliveryOperator(Guid deliveryId)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersService.AssignOperator(ServerSession.CurrentSession.GetCurrentUser(), deliveryId);

            var helper = new AsyncCallHelper<DeliveryOrder>(MainFormInstance.MainForm);
            if (!helper.Call(call))
            {
                return null;
            }

            var loadedDeliveryOrder = helper.Value;
            EnsureReferencesExist(new[] { loadedDeliveryOrder });
            ResolveReferences(loadedDeliveryOrder.AsSequence());
            return loadedDeliveryOrder;
        }

        public Dictionary<DeliveryTerminal, int> GetActiveDeliveriesCountByTerminals(
            ICollection<DeliveryTerminal> terminals,
            DateTime dateFrom,
            DateTime dateTo)
        {
            // Throws before any service call when terminals is null; a failed call returns null
            // instead of an empty dictionary.
            if (terminals == null)
            {
                throw new ArgumentNullException(nameof(terminals));
            }

            var call = DeliveryServiceClientFactory
                .DeliveryOrdersService
                .GetActiveDeliveriesCountByTerminals(
                    terminals,
                    dateFrom,
                    dateTo);
            var callHelper = new AsyncCallHelper<Dictionary<DeliveryTerminal, int>>(MainFormInstance.MainForm);

            if (!callHelper.Call(call))
            {
                return null;
            }
            return callHelper.Value;
        }

        /// <summary>
        /// Same request shape as Load, with the phone number as the filter. A failed call returns
        /// an empty array.
        /// </summary>
        public IReadOnlyCollection<DeliveryOrder> LoadDeliveryOrdersByPhone(string phone)
        {
            var deliveryOrdersLoadingRequest = new DeliveryOrdersBrdDataLoadingRequest(
                null,
                BrdCommonEntitiesManager.Instance.CustomersRevision,
                null,
                BrdCommonEntitiesManager.Instance.StreetsRevision,
                null,
                DeliveryTerminalRepository.KnownRevision,
                DeliveryExchangeStateRepository.KnownRevision,
                null);

            var call = DeliveryServiceClientFactory.DeliveryOrdersService.LoadDeliveryOrdersByPhone(deliveryOrdersLoadingRequest, phone);
            var helper = new AsyncCallHelper<DeliveryOrdersBrdDataLoadingResponse>(MainFormInstance.MainForm);
            if (helper.Call(call))
            {
                var response = helper.Value;
                var orders = response.DeliveryOrdersLoadingResponse.DeliveryOrders.ToList();
                UpdateAdditionalRepositories(response);
                EnsureReferencesExist(orders);
                ResolveReferences(orders);
                return orders;
            }

            return Array.Empty<DeliveryOrder>();
        }

        /// <summary>
        /// Unlike LoadDeliveryOrdersByPhone, a failed call returns null here rather than an empty
        /// collection.
        /// </summary>
        public IReadOnlyCollection<DeliveryOrder> LoadSplitDeliveryOrders(DeliveryOrder deliveryOrder)
        {
            var call = DeliveryServiceClientFactory.DeliveryOrdersService.LoadSplitDeliveryOrders(deliveryOrder);
            var helper = new AsyncCallHelper<ICollection<DeliveryOrder>>(MainFormInstance.MainForm);
            if (!helper.Call(call))
                return null;

            var orders = helper.Value.ToList();
            EnsureReferencesExist(orders);
            ResolveReferences(orders);
            return orders;
        }

        /// <summary>
        /// Cities are refreshed with a non-full update. Customers and streets, then terminals and
        /// exchange states, are taken from the response.
        /// </summary>
        private static void UpdateAdditionalRepositories(DeliveryOrdersBrdDataLoadingResponse response)
        {
            CitiesRepository.Update(false);
            BrdCommonEntitiesManager.Instance.Apply(response);
            DeliveryTerminalRepository.Update(response.DeliveryTerminals);
            DeliveryExchangeStateRepository.Update(response.DeliveryTerminalsExchangeStates);
        }

        /// <summary>
        /// Gathers the non-null Customer objects and the non-null Address.Street objects, skipping
        /// orders without an address. The manager then makes sure each referenced entity exists
        /// locally. Both sequences are lazy and are only walked inside EnsureEntitiesExist.
        /// </summary>
        private static void EnsureReferencesExist(IReadOnlyCollection<AbstractDeliveryOrder> orders)
        {
            var customersIds = orders
                .Where(order => order.Customer != null)
                .Select(order => order.Customer);
            var streetsIds = orders
                .Where(order => order.Address?.Street != null)
                .Select(order => order.Address.Street);
            BrdCommonEntitiesManager.Instance.EnsureEntitiesExist(customersIds, streetsIds);
        }

        /// <summary>
        /// Swaps each reference for the instance held by its repository. A terminal is resolved
        /// only when present, through GetOrThrowResolveException. A customer is looked up by its
        /// Id, and a null customer stays null. A street is replaced only when both the address and
        /// the street are set.
        /// </summary>
        public void ResolveReferencesCore(AbstractDeliveryOrder abstractDelivery)
        {
            if (abstractDelivery.DeliveryTerminal != null)
            {
                abstractDelivery.DeliveryTerminal =
                    DeliveryTerminalRepository.GetOrThrowResolveException(abstractDelivery, abstractDelivery.DeliveryTerminal);
            }

            abstractDelivery.Customer = abstractDelivery.Customer != null
                ? BrdCommonEntitiesManager.Instance.GetCustomerById(abstractDelivery.Customer.Id)
                : null;
            if (abstractDelivery.Address?.Street !=null)
            {
                abstractDelivery.Address.Street = BrdCommonEntitiesManager.Instance.GetStreetById(abstractDelivery.Address.Street.Id);
            }
        }

        /// <summary>
        /// Reloads the parent repositories in full: all terminals, and every common entity in the
        /// BRD manager.
        /// </summary>
        void IDependentRepository<AbstractDeliveryOrder>.ReloadParentRepositories()
        {
            DeliveryTerminalRepository.Update(true);
            BrdCommonEntitiesManager.Instance.ReloadAll();
        }
    }
}
