/*
 * Caches price list items per business day, keyed by product, department and size, and answers
 * price and menu-inclusion queries from that cache. The private constructor starts an asynchronous
 * load of today's prices for the call-center department and the registered terminals. A timer then
 * repeats the refresh every minute, based on the revisions already known per day. A lookup for a
 * day not yet cached fetches that day synchronously through UpdatePrices while holding the shared
 * lock. Server replies are applied as full replacements or partial deltas, and both update the
 * per-day revision map and the set of loaded departments; the modifier-sum methods work only from
 * their arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using log4net;
using Brarovo.Common;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.UI.Common;

namespace Brarovo.Plugin.Delivery
{
    internal class PriceListsRepository
    {
        /// <summary>
        /// Values stored in updateInProgress through Interlocked.Exchange, so only one background
        /// refresh runs at a time.
        /// </summary>
        private const int IsUpdating = 1;
        private const int IsNotUpdating = 0;

        /// <summary>
        /// Timer interval in milliseconds: one refresh attempt per minute.
        /// </summary>
        private const int UpdateInterval = 60000;
        
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof (PriceListsRepository));

        /// <summary>
        /// Sole instance, created by the static initializer; the constructor's first load therefore
        /// starts when the type is initialized.
        /// </summary>
        private static readonly PriceListsRepository instance = new PriceListsRepository();

        /// <summary>
        /// Guards prices, knownDocumentRevisions and knownDepartments while lookups and server
        /// results touch them; it is static but effectively belongs to the single instance.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Holds IsUpdating while a background refresh request is outstanding and IsNotUpdating
        /// otherwise; it is reset only by the reply callbacks or by the failure path.
        /// </summary>
        private int updateInProgress;

        /// <summary>
        /// Last applied revision per business day; the key set decides between a first full load
        /// and a refresh by known revisions, and it supplies the base for partial updates.
        /// </summary>
        private readonly Dictionary<DateTime, int> knownDocumentRevisions = new Dictionary<DateTime, int>();

        /// <summary>
        /// Price list items per business day, grouped in PricesForDay by SimplePriceListItemKey; a
        /// key may hold several items, for example periodic and non-periodic ones.
        /// </summary>
        private readonly IDictionary<DateTime, PricesForDay> prices = new Dictionary<DateTime, PricesForDay>();

        /// <summary>
        /// Departments whose prices have been received in a full update; only the Full branch of
        /// ProcessServerResult adds to it, and UpdatePrices requests a forced full load for any
        /// department missing here.
        /// </summary>
        private readonly HashSet<DepartmentEntity> knownDepartments = new HashSet<DepartmentEntity>();

        /// <summary>
        /// Captured once at construction; used as the pricing department when a terminal has no
        /// department, and always checked for menu inclusion.
        /// </summary>
        private readonly DepartmentEntity callCenterDepartment = CompanySetup.INSTANCE.Department;
        
        /// <summary>
        /// With no synchronizing object set, Elapsed is raised on a thread-pool thread, so
        /// refreshes run off the UI thread.
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer();

        public static PriceListsRepository Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The first load is requested before the timer starts, so the first tick comes a minute
        /// later. If that load is still pending, the tick returns at once because of the
        /// in-progress flag.
        /// </summary>
        private PriceListsRepository()
        {
            GetAllPriceListUpdateAsync();
            timer.Interval = UpdateInterval;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// Takes the terminal and the delivery date-time from the order, so the period schedule is
        /// matched against the delivery time rather than the current time.
        /// </summary>
        public decimal GetPrice(Product product, DeliveryOrderEditRecord delivery, ProductSize size,
            bool isChoiceBinding)
        {
            return GetPrice(product, delivery.DeliveryTerminal, size, delivery.GetDeliveryDateTime(),
                isChoiceBinding);
        }

        public decimal GetPrice(Product product, DeliveryTerminal deliveryTerminal, ProductSize size, DateTime date,
            bool isChoiceBinding)
        {
            if (isChoiceBinding)
            {
                size = product.IsProductSizeAvailable(size) ? size : product.GetAvailableDefaultSize();
            }
            var sizeId = size?.Id;
            var priceListItem = deliveryTerminal?.DepartmentEntityId != null
                ? GetPriceListItem(product.Id, deliveryTerminal.DepartmentEntityId.Value, sizeId, date)
                : GetPriceListItem(product.Id, callCenterDepartment.Id, sizeId, date);

            if (deliveryTerminal?.ClientPriceCategory != null && priceListItem != null)
            {
                return priceListItem.GetPriceForCategory(deliveryTerminal.ClientPriceCategory);
            }
            return CurrencyHelper.CurrencySpecificMoneyRound(priceListItem?.Price ?? product.DefaultSalePrice ?? 0m);
        }

        /// <summary>
        /// The business day is derived from DateTime.Now for the department, so the cache day is
        /// today's, and date is used only for matching schedule periods. Within the lock, a missing
        /// day is loaded, and the matching list is copied with ToList so it can be scanned after
        /// the lock is released. Periodic items are tried first in list order, and the first whose
        /// periods contain date wins. Otherwise the single item without a schedule is returned;
        /// more than one such item makes SingleOrDefault throw.
        /// </summary>
        private SimplePriceListItem GetPriceListItem(Guid productId, Guid terminalDepartmentId, Guid? sizeId,
            DateTime date)
        {
            var calendarOfWork = DateTime.Now;
            var department = EntityManager.INSTANCE.Get<DepartmentEntity>(terminalDepartmentId);
            var businessDay = DateTimeUtils.GetBusinessDay(department.AsSequence(), calendarOfWork);
            List<SimplePriceListItem> priceListItems;
            PricesForDay pricesForDay;
            lock (Locker)
            {
                if (!prices.ContainsKey(businessDay))
                {
                    // Runs a synchronous server call while holding Locker, so other lookups wait
                    // for it. The nested lock taken later by ProcessServerResult on this same
                    // thread succeeds because Monitor locks are reentrant.
                    UpdatePrices(department.AsSequence(), businessDay);
                }

                priceListItems = prices.TryGetValue(businessDay, out pricesForDay)
                    ? pricesForDay.TryGetPriceLists(
                        new SimplePriceListItemKey(productId, terminalDepartmentId, sizeId))?.ToList()
                    : null;
            }

            // Null means the day could not be loaded or no list exists for this product,
            // department and size; callers then fall back to product defaults.
            if (priceListItems == null)
            {
                return null;
            }

            foreach (var priceListItem in priceListItems.Where(
                pli => pli.PeriodScheduleInfo != null))
            {
                if (IsDateFitPeriod(priceListItem.PeriodScheduleInfo, date))
                {
                    return priceListItem;
                }
            }

            return priceListItems.SingleOrDefault(
                nonPeriodicalPriceListItems => nonPeriodicalPriceListItems.PeriodScheduleInfo == null);
        }

        /// <summary>
        /// A period matches when one of its weekdays equals the date's weekday and the time falls
        /// in [Begin, End); an End of zero means open until midnight. For example, Monday
        /// 10:00–14:00 does not match Monday 14:00, while 10:00–00:00 matches Monday 23:30.
        /// </summary>
        private static bool IsDateFitPeriod(PeriodScheduleInfo periodScheduleInfo, DateTime currentDate)
        {
            return periodScheduleInfo.Periods.Any(
                period => period.DaysOfWeek.Any(periodDayOfWeek => periodDayOfWeek.ToDayOfWeek().Equals(currentDate.DayOfWeek)) && 
                period.Begin <= currentDate.TimeOfDay && (period.End > currentDate.TimeOfDay || period.End.Equals(TimeSpan.Zero)));
        }

        /// <summary>
        /// Prices modifiers on an item split between two component products. Common modifiers are
        /// priced against each product and averaged, and component-specific modifiers are charged
        /// at half their price. For example, a common modifier costing 40 under the primary and 60
        /// under the secondary becomes 50, and a primary-only modifier costing 30 becomes 15.
        /// Without a secondary product, all values are used in full. A wrapper present in two lists
        /// makes Add throw.
        /// </summary>
        public Dictionary<ModifierWrapper, decimal> CalculateCompoundItemModifiersSum(
            Product primaryComponentProduct, Product secondaryComponentProduct, decimal amount,
            List<ModifierWrapper> commonModifiers,
            List<ModifierWrapper> primaryComponentModifiers, List<ModifierWrapper> secondaryComponentModifiers)
        {
            if (primaryComponentProduct == null)
                throw new ArgumentNullException("primaryComponentProduct");
            if (commonModifiers == null)
                throw new ArgumentNullException("commonModifiers");
            if (primaryComponentModifiers == null)
                throw new ArgumentNullException("primaryComponentModifiers");
            // Secondary modifiers are required only when a secondary product is given; they are
            // ignored otherwise.
            if (secondaryComponentProduct != null && secondaryComponentModifiers == null)
                throw new ArgumentNullException("secondaryComponentModifiers");

            var result = new Dictionary<ModifierWrapper, decimal>();

            // The returned sums are keyed by wrapper Id and always contain every wrapper passed
            // in, because CalculateModifiersSum adds unmatched ones at the end; the [m.Id] lookups
            // below depend on that.
            var commonModifiersPricesByPrimaryProduct = CalculateModifiersSum(primaryComponentProduct, amount, commonModifiers);
            if (secondaryComponentProduct != null)
            {
                var commonModifiersPricesBySecondaryProduct = CalculateModifiersSum(secondaryComponentProduct, amount, commonModifiers);
                commonModifiers.ForEach( m =>
                {
                    result.Add(m, (commonModifiersPricesByPrimaryProduct[m.Id] + commonModifiersPricesBySecondaryProduct[m.Id]) / 2);
                });
            }
            else
            {
                commonModifiers.ForEach(m =>
                {
                    result.Add(m, commonModifiersPricesByPrimaryProduct[m.Id]);
                });
            }

            var primaryComponentModifiersPrices = CalculateModifiersSum(primaryComponentProduct, amount,
                primaryComponentModifiers);
            if (secondaryComponentProduct != null)
            {
                var secondaryComponentModifiersPrices = CalculateModifiersSum(secondaryComponentProduct, amount,
                    secondaryComponentModifiers);
                primaryComponentModifiers.ForEach(m => { result.Add(m, primaryComponentModifiersPrices[m.Id] / 2); });
                secondaryComponentModifiers.ForEach(m =>
                {
                    result.Add(m, secondaryComponentModifiersPrices[m.Id]/2);
                });
            }
            else
            {
                primaryComponentModifiers.ForEach(m =>
                {
                    result.Add(m, primaryComponentModifiersPrices[m.Id]);
                });
            }

            return result;
        }

        /// <summary>
        /// Sums are keyed by wrapper Id and computed in three passes: simple modifiers from the
        /// product's schema, group modifiers sharing a free allowance, then any wrapper matched by
        /// neither. A wrapper matches a simple modifier only when it has no parent group, and a
        /// group child only when it has one. Two wrappers for the same product in either category
        /// make SingleOrDefault throw.
        /// </summary>
        public Dictionary<Guid, decimal> CalculateModifiersSum(Product parent, decimal parentAmount,
            IEnumerable<ModifierWrapper> modifierWrappers)
        {
            var simpleModifiers = parent.GetMergedSimpleModifiersFromSchemaAndAdditions();
            var groupModifiers = parent.GetMergedGroupModifiersFromSchemaAndAdditions();
            var resultModifiersSum = new Dictionary<Guid, decimal>();
            // обрабатываются простые модификаторы
            simpleModifiers.ForEach(simple =>
            {
                var wrapper = modifierWrappers.SingleOrDefault(
                    m => m.Product.Equals(simple.Product) && m.ParentGroup == null);
                if (wrapper != null)
                {
                    // Example: wrapper amount 2 with parentAmount 3 gives 6 unless the modifier's
                    // amount is independent of the parent. With FreeOfChargeAmount 1, 3 are free,
                    // so 3 × price is charged. The free amount is always scaled by parentAmount
                    // here.
                    var amount = simple.Product.AmountIndependentOfParentAmount
                        ? wrapper.Amount
                        : wrapper.Amount*parentAmount;
                    var modifierAmount = amount - simple.FreeOfChargeAmount*parentAmount;
                    if (modifierAmount <= 0)
                        resultModifiersSum.Add(wrapper.Id, 0);
                    else
                        resultModifiersSum.Add(wrapper.Id, modifierAmount*wrapper.Price);
                }
            });

            // обработка модикаторов из группы
            groupModifiers.ForEach(group =>
            {
                // The group's free units are a shared pool, consumed below from the most expensive
                // chosen child downward; product Id breaks price ties so the order is stable.
                var remainingCountOfFreeModifiers = group.FreeOfChargeAmount * parentAmount;
                var dictionary = group.ChildBindings.ToDictionary(child => child,
                    child => modifierWrappers.SingleOrDefault(
                        m => m.Product.Equals(child.Product) && m.ParentGroup != null));
                dictionary.Where(pair => pair.Value != null)
                    .OrderByDescending(pair => pair.Value.Price)
                    .ThenBy(pair => pair.Value.Product.Id)
                    .ForEach(pair =>
                    {
                        var childChoice = pair.Key;
                        var g = pair.Value;
                        var amountOfModifiers = childChoice.Product.AmountIndependentOfParentAmount
                            ? g.Amount
                            : g.Amount*parentAmount;
                        // Each child can take at most its own free allowance, and no more than
                        // what remains in the pool.
                        var countOfFreeModifiers =
                            Math.Min(
                                childChoice.Product.AmountIndependentOfParentAmount
                                    ? childChoice.FreeOfChargeAmount
                                    : childChoice.FreeOfChargeAmount*parentAmount, remainingCountOfFreeModifiers);
                        // Example: pool 2 with parentAmount 1. Child A (price 100, amount 1, free
                        // 2) takes min(2, 2) = 2 and is charged 0, leaving the pool at 2 - 1 = 1.
                        // Child B (price 50, amount 3, free 2) takes min(2, 1) = 1 and is charged
                        // 2 × 50 = 100, leaving 0.
                        var modifierAmount = amountOfModifiers - countOfFreeModifiers;
                        if (modifierAmount > 0)
                        {
                            resultModifiersSum.Add(g.Id, modifierAmount*g.Price);
                            remainingCountOfFreeModifiers -= countOfFreeModifiers;
                        }
                        else
                        {
                            resultModifiersSum.Add(g.Id, 0);
                            // When all units are free, only the units actually used leave the
                            // pool, so unused allowance passes to cheaper children.
                            remainingCountOfFreeModifiers -= amountOfModifiers;
                        }
                    });
            });

            // обработка модификаторов, которых нет в pd
            modifierWrappers
                .Where(m => !resultModifiersSum.Keys.Contains(m.Id))
                .ForEach(wrapper =>
                {
                    // Unmatched wrappers are charged their Price once, without multiplying by
                    // amount or applying any free allowance.
                    resultModifiersSum.Add(wrapper.Id, wrapper.Price);
                });

            return resultModifiersSum;
        }

        /// <summary>
        /// Normalizes the size as GetPrice does. With a client price category, only the terminal
        /// department's item decides; otherwise both the call-center and terminal items must allow
        /// it.
        /// </summary>
        public bool IncludedInMenu(Product product, DeliveryTerminal deliveryTerminal, ProductSize size, DateTime date,
            bool isChoiceBinding)
        {
            if (isChoiceBinding)
            {
                size = product.IsProductSizeAvailable(size) ? size : product.GetAvailableDefaultSize();
            }
            var sizeId = size?.Id;
            if (deliveryTerminal?.ClientPriceCategory != null)
            {
                return IncludedForPriceCategory(product, deliveryTerminal.DepartmentEntityId, sizeId, date,
                    deliveryTerminal.ClientPriceCategory, isChoiceBinding);
            }
            return IncludedInMenu(product, deliveryTerminal?.DepartmentEntityId, sizeId, date, isChoiceBinding);
        }

        /// <summary>
        /// A missing item falls back to isChoiceBinding or the product's DefaultIncludedInMenu.
        /// Without a terminal department, only the call-center value counts. For example, call
        /// center included but terminal item excluded gives false.
        /// </summary>
        private bool IncludedInMenu(Product product, Guid? terminalDepartmentId, Guid? sizeId, DateTime date, bool isChoiceBinding)
        {
            var forCallCenter = GetPriceListItem(product.Id, callCenterDepartment.Id, sizeId, date);
            var forTerminal = terminalDepartmentId != null
                ? GetPriceListItem(product.Id, terminalDepartmentId.Value, sizeId, date)
                : null;
            var terminalDepartmentValue = forTerminal?.Included ?? (isChoiceBinding || product.DefaultIncludedInMenu);
            var callCenterValue = forCallCenter?.Included ?? (isChoiceBinding || product.DefaultIncludedInMenu);
            return callCenterValue && (terminalDepartmentId == null || terminalDepartmentValue);
        }

        /// <summary>
        /// With no department, or no item for it, the product default decides; the call-center list
        /// is not consulted on this path.
        /// </summary>
        private bool IncludedForPriceCategory(Product product, Guid? departmentId, Guid? sizeId, DateTime date, ClientPriceCategory clientPriceCategory, bool isChoiceBinding)
        {
            var priceListItem = departmentId != null
                ? GetPriceListItem(product.Id, departmentId.Value, sizeId, date)
                : null;
            if (priceListItem == null)
            {
                return isChoiceBinding || product.DefaultIncludedInMenu;
            }
            return priceListItem.IsIncludedForCategory(clientPriceCategory);
        }

        /// <summary>
        /// Trims the date to the day and finds departments not loaded yet. If the day already has a
        /// revision, only those new departments get a forced full load. Otherwise the day is first
        /// requested for the known departments, possibly as a delta from an earlier day, and then
        /// fully for the new ones. On the very first lookup, knownDepartments may still be empty,
        /// so only the new departments are fetched.
        /// </summary>
        public void UpdatePrices(IEnumerable<DepartmentEntity> departments, DateTime date)
        {
            var businessDay = date.Date;

            var newDepartments = departments.Where(department => !knownDepartments.Contains(department)).ToHashSet();

            if (knownDocumentRevisions.ContainsKey(businessDay))
            {
                ForceFullPriceListUpdateBy(newDepartments, businessDay);
                return;
            }
            GetPriceListUpdate(businessDay, knownDepartments);
            ForceFullPriceListUpdateBy(newDepartments, businessDay);
        }

        private void ForceFullPriceListUpdateBy(HashSet<DepartmentEntity> newDepartments, DateTime roundedDate)
        {
            if (newDepartments.IsEmpty())
                return;
            GetPriceListUpdate(roundedDate, newDepartments, true);
        }

        /// <summary>
        /// With an earlier known day and no force, that day's revision is sent so the server can
        /// reply with a partial update. Otherwise revision -1 and a null date request a full one.
        /// The call is synchronous through AsyncCallHelper; if it fails, the cache stays unchanged.
        /// </summary>
        private void GetPriceListUpdate(DateTime date, HashSet<DepartmentEntity> requestDepartments, bool forceFullUpdate = false)
        {
            if (requestDepartments.IsEmpty())
                return;
            int revision;
            DateTime? knownPrevRevisionDate;
            var knownPrevRevision = GetPrevKnownRevision(date);
            // The default pair (DateTime.MinValue, 0) serves as the marker for no earlier known
            // revision.
            if (!(knownPrevRevision.Equals(new KeyValuePair<DateTime, int>())) && !forceFullUpdate)
            {
                knownPrevRevisionDate = knownPrevRevision.Key;
                revision = knownPrevRevision.Value;
            }
            else
            {
                knownPrevRevisionDate = null;
                revision = -1;
            }

            var asyncCallHelper = new AsyncCallHelper<PriceListUpdateDto>();
            var getPriceListUpdateCall = ServiceClientFactory.PriceListUpdateService.GetPriceListUpdate(revision,
                knownPrevRevisionDate, date, 
                requestDepartments: requestDepartments);

            if (!asyncCallHelper.Call(getPriceListUpdateCall))
            {
                return;
            }

            ProcessServerResult(requestDepartments, asyncCallHelper.Value, forceFullUpdate, knownPrevRevision);
        }

        /// <summary>
        /// Picks the latest known day strictly before date. For example, with known days the 1st
        /// (rev 5) and the 3rd (rev 8), the 4th gives (3rd, 8) and the 1st gives the default pair.
        /// </summary>
        private KeyValuePair<DateTime, int> GetPrevKnownRevision(DateTime date)
        {
            var prevKnownRevisions = knownDocumentRevisions
                .Where(pair => pair.Key < date)
                .ToDictionary(pair => pair.Key, pair => pair.Value);
            if (prevKnownRevisions.IsEmpty())
            {
                return new KeyValuePair<DateTime, int>();
            }
            var prevRevisionMaxKey = prevKnownRevisions.Keys.Max();
            return new KeyValuePair<DateTime, int>(prevRevisionMaxKey, prevKnownRevisions[prevRevisionMaxKey]);
        }

        /// <summary>
        /// Exchange sets the flag and returns its old value, so a second caller sees IsUpdating and
        /// leaves. With no revisions yet, the call-center department and each registered, undeleted
        /// terminal department are fully loaded for today. Later runs send the known revisions for
        /// the known departments. The flag is cleared by the success callback or by
        /// PriceListUpdateExceptionHandler.
        /// </summary>
        private void GetAllPriceListUpdateAsync()
        {
            if (Interlocked.Exchange(ref updateInProgress, IsUpdating) == IsUpdating)
            {
                return;
            }
            Log.Info("Price list updating has been started.");
            // The request uses a snapshot of the revisions, so reply processing that changes the
            // live map cannot alter the argument.
            var knownRevisions = new Dictionary<DateTime, int>(knownDocumentRevisions);
            HashSet<DepartmentEntity> requestDepartments;
            if (knownDocumentRevisions.IsEmpty())
            {
                requestDepartments = new HashSet<DepartmentEntity> {callCenterDepartment};
                HashSet<DepartmentEntity> terminalDepartments;
                try
                {
                    terminalDepartments = ServiceClientFactory.DeliveryTerminalService
                        .GetAllDeliveryTerminals(-1).CallSync()
                        .Where(terminal => terminal.Registered && !terminal.Deleted && terminal.DepartmentEntityId != null)
                        .Select(terminal => EntityManager.INSTANCE.Get<DepartmentEntity>(terminal.DepartmentEntityId.GetValueOrDefault())).ToHashSet();
                }
                catch
                {
                    // Clears the flag before rethrowing, so a later tick can retry the terminal
                    // lookup.
                    Interlocked.Exchange(ref updateInProgress, IsNotUpdating);
                    throw;
                }
                requestDepartments.AddRange(terminalDepartments);

                ServiceClientFactory.PriceListUpdateService.GetPriceListUpdate(-1, null, DateTime.Now.Date, 
                        requestDepartments: requestDepartments).CallAsync(
                    updateResult => ProcessServerResult(updateResult.AsSequence(), requestDepartments),
                    PriceListUpdateExceptionHandler);
            }
            else
            {
                requestDepartments = new HashSet<DepartmentEntity>(knownDepartments);
                ServiceClientFactory.PriceListUpdateService
                    .GetPriceListUpdateByKnownRevisions(knownRevisions, requestDepartments).CallAsync(
                        updateResult => ProcessServerResult(updateResult, requestDepartments),
                        PriceListUpdateExceptionHandler);
            }
        }

        /// <summary>
        /// Shows an error form only when both an error and an exception are reported, and always
        /// clears the in-progress flag so the next tick can refresh again.
        /// </summary>
        private void PriceListUpdateExceptionHandler(bool error, Exception exception)
        {
            if (error && exception != null)
            {
                GuiExceptionHandler.ShowExceptionForm(exception, MainFormInstance.MainForm);
            }
            Interlocked.Exchange(ref updateInProgress, IsNotUpdating);
        }

        /// <summary>
        /// Clears the flag only after every day in the reply has been applied.
        /// </summary>
        private void ProcessServerResult(IEnumerable<PriceListUpdateDto> results, HashSet<DepartmentEntity> requestDepartments)
        {
            foreach (var singleResult in results)
            {
                ProcessServerResult(requestDepartments, singleResult);
            }
            Interlocked.Exchange(ref updateInProgress, IsNotUpdating);
        }

        /// <summary>
        /// Under Locker, a Full reply replaces the day's cache unless it is forced for new
        /// departments, in which case it merges into the existing entries. The stored revision
        /// keeps the lower of the old and new values, so a forced load never moves the day past
        /// what the older departments received. For example, known 12 and reply 15 keeps 12. A
        /// Partial reply first seeds the day if needed, then removes stale items, applies the new
        /// ones, and raises the revision only upward.
        /// </summary>
        private void ProcessServerResult(IEnumerable<DepartmentEntity> requestDepartments, PriceListUpdateDto result, 
            bool forceFullUpdate = false, KeyValuePair<DateTime, int> knownPrevRevision = new KeyValuePair<DateTime, int>())
        {
            lock (Locker)
            {
                // TargetDay is read with .Value, so every reply must carry a target day.
                var targetDay = result.TargetDay.Value;
                switch (result.UpdateType)
                {
                    case PriceListUpdateType.Full:
                        if (!forceFullUpdate && prices.ContainsKey(targetDay))
                        {
                            prices.Remove(targetDay);
                        }
                        UpdateCurrentPrices(result);
                        var revisionValue = result.RevisionTo;
                        if (knownDocumentRevisions.ContainsKey(targetDay))
                        {
                            revisionValue = Math.Min(knownDocumentRevisions[targetDay], result.RevisionTo);
                        }
                        knownDocumentRevisions[targetDay] = revisionValue;
                        knownDepartments.AddRange(requestDepartments);
                        break;
                    case PriceListUpdateType.Partial:
                        AddNewByKnownRevisionIfNeed(knownPrevRevision, targetDay);
                        CleanCachePartially(result);
                        UpdateCurrentPrices(result);
                        if (result.RevisionTo > knownDocumentRevisions[targetDay])
                        {
                            knownDocumentRevisions[targetDay] = result.RevisionTo;
                        }
                        break;
                    default:
                        throw new UnsupportedEnumValueException<PriceListUpdateType>(result.UpdateType);
                }
            }
        }

        /// <summary>
        /// When a delta arrives for an uncached day that was based on an earlier known day, that
        /// day's lists are copied into the new day with the earlier revision. The delta then lands
        /// on a full base. Lists are new per key, so removals here leave the earlier day intact,
        /// though the items themselves are shared.
        /// </summary>
        private void AddNewByKnownRevisionIfNeed(KeyValuePair<DateTime, int> knownPrevRevision, DateTime newDate)
        {
            if (knownPrevRevision.Equals(new KeyValuePair<DateTime, int>()) || prices.ContainsKey(newDate))
            {
                return;
            }
            if (knownDocumentRevisions.ContainsKey(knownPrevRevision.Key) &&
                prices.ContainsKey(knownPrevRevision.Key))
            {
                var pricesForTargetDay = new PricesForDay();
                var pricesForRequiredDay = prices[knownPrevRevision.Key].Prices
                    .ToDictionary(pair => pair.Key, pair => (IList<SimplePriceListItem>) new List<SimplePriceListItem>(pair.Value));
                pricesForTargetDay.Prices.AddRange(pricesForRequiredDay);
                prices.Add(newDate, pricesForTargetDay);
                knownDocumentRevisions.Add(newDate, knownPrevRevision.Value);
            }
        }

        /// <summary>
        /// Removes items that the reply deletes or lists as expired, and items whose DateTo is on
        /// or before the target day. Keys whose lists become empty are collected and removed after
        /// the loop, because removing dictionary entries while enumerating it would throw.
        /// </summary>
        private void CleanCachePartially(PriceListUpdateDto result)
        {
            var priceForTargetDay = prices.Single(pair => pair.Key == result.TargetDay).Value;
            var forDelete = new List<SimplePriceListItemKey>();
            foreach (var price in priceForTargetDay.Prices)
            {
                var toDelete =
                    price.Value.Where(value => result.DeletedItemIds.Contains(value.Id)).ToList();
                toDelete.AddRange(
                    price.Value.Where(value => result.ExpiredPrices.Values.Select(dto => dto.Id).Contains(value.Id)));
                toDelete.AddRange(
                    price.Value.Where(value => value.DateTo != null && value.DateTo <= result.TargetDay));
                toDelete.ForEach(item => price.Value.Remove(item));
                if (price.Value.IsEmpty())
                {
                    forDelete.Add(price.Key);
                }
            }
            forDelete.ForEach(key => priceForTargetDay.Prices.Remove(key));
        }

        /// <summary>
        /// Creates the day entry if it is missing. Each current price is then keyed by product,
        /// department and size (null when sizeless), with its scheduled document header attached
        /// when the reply includes one. An item equal to an existing one under
        /// SimplePriceListItem's equality replaces it in place; otherwise it is appended.
        /// </summary>
        private void UpdateCurrentPrices(PriceListUpdateDto result)
        {
            PricesForDay pricesForTargetDay;
            var targetDay = result.TargetDay.Value;
            prices.TryGetValue(targetDay, out pricesForTargetDay);
            if (pricesForTargetDay == null)
            {
                pricesForTargetDay = new PricesForDay();
                prices.Add(targetDay, pricesForTargetDay);
            }
            foreach (var updatedPrice in result.CurrentPrices)
            {
                TreeMenuChangeDocumentHeaderDto documentHeader = null;
                if (updatedPrice.Key.ScheduledDocumentId != null)
                {
                    result.Documents.TryGetValue(updatedPrice.Key.ScheduledDocumentId.GetValueOrDefault(),
                        out documentHeader);
                }
                var sizeId = updatedPrice.Key.ProductSize != null ? updatedPrice.Key.ProductSize.Id : (Guid?) null;
                var newPriceListItemKey = new SimplePriceListItemKey(updatedPrice.Key.Product.Id,
                    updatedPrice.Key.Department.Id, sizeId);
                var newPriceListItemValue = new SimplePriceListItem(updatedPrice.Key, updatedPrice.Value,
                    documentHeader);
                var priceListItems = pricesForTargetDay.TryGetPriceLists(newPriceListItemKey);
                if (priceListItems == null)
                {
                    pricesForTargetDay.Prices.Add(newPriceListItemKey,
                        new List<SimplePriceListItem> {newPriceListItemValue});
                }
                else
                {
                    var index = priceListItems.IndexOf(newPriceListItemValue);
                    if (index < 0)
                    {
                        priceListItems.Add(newPriceListItemValue);
                    }
                    else
                    {
                        priceListItems[index] = newPriceListItemValue;
                    }
                }
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            GetAllPriceListUpdateAsync();
        }

        /// <summary>
        /// Value key for the per-day dictionaries. Equality compares all three ids, and a null
        /// SizeId equals only another null.
        /// </summary>
        internal struct SimplePriceListItemKey
        {
            private Guid ProductId { get; set; }

            private Guid DepartmentId { get; set; }

            private Guid? SizeId { get; set; }

            /// <summary>
            /// Chains to this() so the auto-property backing fields are definitely assigned before
            /// the setters run, as older C# struct rules require.
            /// </summary>
            public SimplePriceListItemKey(Guid productId, Guid departmentId, Guid? sizeId) : this()
            {
                ProductId = productId;
                DepartmentId = departmentId;
                SizeId = sizeId;
            }

            public bool Equals(SimplePriceListItemKey other)
            {
                return ProductId.Equals(other.ProductId) && DepartmentId.Equals(other.DepartmentId) &&
                       SizeId.Equals(other.SizeId);
            }

            public override bool Equals(object obj)
            {
                // Null or a boxed value of another type is never equal.
                if (ReferenceEquals(null, obj)) return false;
                return obj is SimplePriceListItemKey && Equals((SimplePriceListItemKey) obj);
            }

            public override int GetHashCode()
            {
                // The 397 multiplier mixes the three hashes, and unchecked lets the multiplication
                // wrap on overflow instead of throwing; a null SizeId hashes as 0.
                unchecked
                {
                    var hashCode = ProductId.GetHashCode();
                    hashCode = (hashCode*397) ^ DepartmentId.GetHashCode();
                    hashCode = (hashCode*397) ^ SizeId.GetHashCode();
                    return hashCode;
                }
            }
        }
    }
}
