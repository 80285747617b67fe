/*
 * Works out delivery durations, stop-list and menu availability, and order history for the
 * delivery order editor, and runs the regions map and customer black list dialogs. At save time
 * the delivery duration comes from the zone-check result first, then from a terminal value, and
 * only then from the terminal duration service or the configured defaults. The regions map path
 * checks the map settings and geocodes the order address. It then builds a Google or Yandex model
 * from the delivery restrictions that fit the order's date and sum, and copies the terminal picked
 * on the map back into the edit record. The methods share the stop-list, price-list, terminal and
 * order repositories, and several of them set flags on the edit record that mark values as chosen
 * automatically rather than by the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using JetBrains.Annotations;
using log4net;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.DeliveryRestrictions.Restrictions;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BRDCustomers.Customers.BlackList;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common;
using Brarovo.Data;
using Brarovo.Common;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.ExternalMapper.UI;

// ReSharper disable once CheckNamespace

namespace Brarovo.Plugin.Delivery
{
    internal sealed partial class DeliveryEditController : CachedEntityEditController<Data.DeliveryOrder, DeliveryOrderEditRecord>
    {
        /// <summary>
        /// Вычисляет фактическое время доставки (с учётом данных с проверки зоны доставки, с терминала)
        /// </summary>
        /// <remarks>Имеет смысл использовать в момент сохранения заказа</remarks>
        private static long CalculateDeliveryDuration(DeliveryOrderEditRecord editRecord, long? checkRestrictionsResultDeliveryDuration, long? terminalDeliveryDuration)
        {
            // The zone-check result wins even when a terminal value also exists: 45 from the check
            // and 60 from the terminal gives 45.
            if (checkRestrictionsResultDeliveryDuration.HasValue)
            {
                return checkRestrictionsResultDeliveryDuration.Value;
            }
            if (terminalDeliveryDuration.HasValue)
            {
                return terminalDeliveryDuration.Value;
            }
            // With neither value known, the terminal duration service is asked; it falls back to
            // configured defaults, so a number is returned unless the service type is neither
            // courier nor pickup, in which case it throws.
            return CalculateTerminalDeliveryDurationOrDefault(
                editRecord.OrderType.OrderServiceType,
                editRecord.DeliveryTerminal);
        }

        /// <summary>
        /// Выполняет ли проверку ошибок при оформлении с терминала (пока проверка только для самовывоза) и
        /// возможность указать терминал/адрес доставки
        /// </summary>
        private static bool CanCheckDeliveryTerminalRestrictions(DeliveryOrderEditRecord editRecord)
        {
            // Without a terminal nothing can be checked, whatever the service type.
            if (editRecord.DeliveryTerminal == null)
            {
                return false;
            }
            // Pickup needs only the terminal; any other type also needs both street and house,
            // since && binds tighter than ||.
            return
                editRecord.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP ||
                editRecord.DeliveryStreet != null && editRecord.DeliveryHouse != null;
        }

        /// <summary>
        /// В зависимости от типа доставки возвращает время - доставка курьером или самовывоз
        /// </summary>
        private static long CalculateTerminalDeliveryDurationOrDefault(OrderServiceType orderServiceType, DeliveryTerminal terminal)
        {
            // A null terminal and a null answer from the service both end up at the delivery
            // restrictions default.
            if (orderServiceType == OrderServiceType.DELIVERY_BY_COURIER)
            {
                var courierDuration =
                    terminal != null
                        ? ServiceClientFactory.TerminalDeliveryDurationService.GetCourierDeliveryDurationInMinutes(terminal).CallSync()
                        : null;
                return courierDuration ?? DeliveryRestrictions.Instance.DefaultDeliveryDurationInMinutes;
            }
            if (orderServiceType == OrderServiceType.DELIVERY_PICKUP)
            {
                var pickupDuration =
                    terminal != null
                        ? ServiceClientFactory.TerminalDeliveryDurationService.GetSelfServiceDeliveryDurationInMinutes(terminal).CallSync()
                        : null;
                // The pickup default comes from the cafe delivery settings, not from the delivery
                // restrictions used for courier orders.
                return pickupDuration ?? CafeSetup.INSTANCE.DeliverySettings.DefaultSelfServiceDeliveryDurationInMinutes;
            }
            // Any service type other than courier or pickup gets no duration and raises an
            // exception.
            throw new UnsupportedEnumValueException<OrderServiceType>(orderServiceType);
        }

        /// <summary>
        /// Unlike CalculateTerminalDeliveryDurationOrDefault, this returns null when there is no
        /// terminal or the service has no value, so callers can tell "unknown" from a default;
        /// every non-courier type is treated as pickup here instead of throwing.
        /// </summary>
        public static long? GetTerminalDeliveryDuration(DeliveryOrderEditRecord editRecord)
        {
            var terminal = editRecord.DeliveryTerminal;
            if (terminal == null)
            {
                return null;
            }

            if (editRecord.OrderType.OrderServiceType != OrderServiceType.DELIVERY_BY_COURIER)
            {
                return ServiceClientFactory.TerminalDeliveryDurationService.GetSelfServiceDeliveryDurationInMinutes(terminal).CallSync();
            }
            return ServiceClientFactory.TerminalDeliveryDurationService.GetCourierDeliveryDurationInMinutes(terminal).CallSync();
        }

        /// <summary>
        /// Обновляет признак наличия в стоп-листе у регистрационных записей товаров.
        /// </summary>
        public void UpdateItemRecordsStopListStatus(DeliveryOrderItemRecords itemRecords, DeliveryTerminal deliveryTerminal)
        {
            // Only records that are not deleted are refreshed, nested child records included, each
            // against the given terminal.
            foreach (var record in itemRecords.GetAllNotDeletedItemsWithChildren())
            {
                record.UpdateStopListProductBalance(deliveryTerminal);
            }
        }

        public bool ModifiersCanBeEdited(OrderItemRecordBase record, DeliveryOrderEditRecord order)
        {
            // Delegates to the record and passes the price list repository so it can consult the
            // price lists.
            return record.ModifiersCanBeEdited(order, priceListsRepository);
        }

        [CanBeNull]
        public string GetStopListBalanceString(Product product, DeliveryTerminal deliveryTerminal)
        {
            // Null means "nothing to show", the same result as a product that has no stop-list
            // entry.
            if (product == null || deliveryTerminal == null)
            {
                return null;
            }

            var item = stopListRepository.GetStopListItem(product, deliveryTerminal);
            if (item != null)
            {
                // A zero or negative balance shows the in-stop-list text; a positive one is
                // formatted with two decimals and group separators of the current culture, e.g.
                // 1234.5 gives "1,234.50" under en-US.
                if (item.Balance <= 0)
                {
                    return Resources.InStopList;
                }

                return item.Balance.ToString("n2");
            }

            return null;
        }

        public void TryResetDeliveryDateWasSettedByUser(DeliveryOrderEditRecord editRecord)
        {
            // The delivery date goes back to being treated as automatic only for a new order or
            // after the service type changed; otherwise the user's choice is kept.
            if (editRecord.IsNotSavedDeliveryOrder || editRecord.IsOrderServiceTypeChanged)
            {
                editRecord.IsDeliveryDateSetByUser = false;
            }
        }
        
        public void ResetPaymentSumWasSetByUser(DeliveryOrderEditRecord editRecord)
        {
            // With exactly one non-empty payment the sum is treated as automatic again; with none
            // or several the flag stays as it is.
            if (editRecord.PaymentItemRecords.GetNotEmpty().Count() == 1)
            {
                editRecord.PaymentSumWasSetByUser = false;
            }
        }

        public void OnConceptionChanged(DeliveryOrderEditRecord editRecord)
        {
            // The list is refreshed first so the count check below sees the terminals of the new
            // conception.
            editRecord.UpdateAvailableDeliveryTerminals();

            // A terminal is picked only when none is chosen and exactly one is available; it is
            // marked as automatic and prices are recalculated for it.
            if (editRecord.DeliveryTerminal == null && editRecord.AvailableDeliveryTerminals.Count == 1)
            {
                editRecord.DeliveryTerminal = editRecord.AvailableDeliveryTerminals[0];
                editRecord.DeliveryTerminalWasSetByUser = false;
                UpdatePrices(editRecord);
            }
        }

        public void LoadHistory(
            DeliveryOrderEditRecord editRecord,
            out HistoryOrdersModel historyOrdersModel,
            out PreferredDishesModel preferredDishesModel)
        {
            // History is loaded by customer id, so a customer is required.
            if (editRecord.Customer == null)
            {
                throw new ArgumentException("Delivery.Customer cannot be null");
            }
            var callHelper = new AsyncCallHelper<CustomerOrdersHistoryResult>(MainFormInstance.MainForm);
            var historyService = DeliveryServiceClientFactory.CustomerOrdersHistoryService.LoadCustomerOrdersHistory(editRecord.Customer.Id);
            // If the call reports failure both outputs are null, so callers must check them before
            // use; on success both models are passed to ValidateProductList with the edit record.
            if (callHelper.Call(historyService))
            {
                historyOrdersModel = new HistoryOrdersModel(callHelper.Value.DeliveryOrders);
                preferredDishesModel = new PreferredDishesModel(callHelper.Value.CustomerPreferredDishes);
                ValidateProductList(editRecord, historyOrdersModel);
                ValidateProductList(editRecord, preferredDishesModel);
            }
            else
            {
                historyOrdersModel = null;
                preferredDishesModel = null;
            }
        }

        private void UpdateStopListOfItemsModel(IHistoryItemsModel model, DeliveryTerminal deliveryTerminal)
        {
            // Without a terminal the balances are left as they were; items without a product are
            // skipped.
            if (deliveryTerminal == null)
            {
                return;
            }

            foreach (var item in model.Items)
            {
                if (item.Product != null)
                {
                    item.StopListProductBalance = stopListRepository.GetStopListBalance(item.Product, deliveryTerminal);
                }
            }
        }

        public void OnOpenRegionsMap(DeliveryOrderEditControl parentControl, DeliveryOrderEditRecord editRecord)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException(nameof(parentControl));
            }
            if (editRecord == null)
            {
                throw new ArgumentNullException(nameof(editRecord));
            }

            // The map needs both a configured URL and at least one delivery zone; either failure
            // shows the same message and stops before geocoding.
            if (DeliveryRestrictions.Instance.DeliveryRegionsMapUrl.IsNullOrEmpty())
            {
                GuiUtil.ShowErrorMessage(parentControl, Resources.DeliveryRegionsMapUrlIsNullOrEmpty);
                return;
            }

            if (!DeliveryRestrictions.Instance.DeliveryZones.Any())
            {
                GuiUtil.ShowErrorMessage(parentControl, Resources.DeliveryRegionsMapUrlIsNullOrEmpty);
                return;
            }

            // The address is geocoded synchronously, with the timeout taken from the restriction
            // service.
            var geocodeResponse = ServiceClientFactory
                .DeliveryOrderGeocodeService
                .GetSinglePoint(editRecord.GetAddressForGeocoding())
                .CallSync(CommonDeliveryRestrictionService.GeocodingTimeout);

            // A general geocoding error and an unknown address are reported separately; only the
            // second message includes the address text.
            if (geocodeResponse.Error)
            {
                GuiUtil.ShowErrorMessage(
                    parentControl,
                    Resources.AddressGeolocationIsUnavailable);
                return;
            }
            if (geocodeResponse.AddressNotFoundError)
            {
                GuiUtil.ShowErrorMessage(
                    parentControl,
                    string.Format(Brarovo.Common.DeliveryRestrictions.Properties.Resources.AddressIsIncorrect, editRecord.GetAddressForGeocoding()));
                return;
            }

            try
            {
                // The Google model gets the zones themselves, the Yandex model gets the map URL;
                // both get the filtered terminal polygons, the conception-filtered terminals, all
                // terminals, the current selection and the geocoded point.
                var mapProvider = DeliveryRestrictions.Instance.MapType;
                IDeliveryRegionsMapModel model;
                switch (mapProvider)
                {
                    case MapProvider.Google:
                        model = new GoogleDeliveryRegionsMapModel(
                            editRecord.CanChangeDeliveryTerminal.Item1,
                            deliveryRegions: DeliveryRestrictions.Instance.DeliveryZones,
                            allowedTerminals: GetGoogleAllowedPoligons(editRecord),
                            address: editRecord.GetAddressForGeocoding(),
                            filteredByCurrentConceptionTerminals: editRecord.AvailableDeliveryTerminals,
                            allActiveRegisteredTerminals: editRecord.DeliveryTerminals,
                            selectedTerminal: editRecord.DeliveryTerminal,
                            coordinates: geocodeResponse.ToPoint());
                        break;
                    case MapProvider.Yandex:
                        model = new YandexDeliveryRegionsMapModel(
                            editRecord.CanChangeDeliveryTerminal.Item1,
                            DeliveryRestrictions.Instance.DeliveryRegionsMapUrl,
                            GetYandexAllowedPoligons(editRecord),
                            editRecord.GetAddressForGeocoding(),
                            editRecord.AvailableDeliveryTerminals,
                            editRecord.DeliveryTerminals,
                            editRecord.DeliveryTerminal,
                            geocodeResponse.ToPoint());
                        break;
                    default:
                        // An unknown provider shows an error and returns before any form is
                        // created.
                        GuiUtil.ShowErrorMessage(parentControl, Resources.DeliveryRegionsMapUrlIsNullOrEmpty);
                        return;
                }
                var controller = new DeliveryRegionsMapController(model);
                using (var form = new DeliveryRegionsMapForm(model, controller))
                {
                    // Only an OK result applies the map selection; the terminal is then stored
                    // with the user-set flag cleared.
                    if (form.ShowDialog(parentControl) == DialogResult.OK)
                    {
                        editRecord.DeliveryTerminal = model.SelectedTerminal;
                        editRecord.DeliveryTerminalWasSetByUser = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown unchanged, so the caller still receives it.
                Log.Error("Exception while displaying regions map form: ", ex);
                //Сырое исключение DevExpress.XtraMap.MapUIComponentInitializationException, поэтому обработка ошибки пробрасывается дальше.
                throw;
            }
        }

        /// <summary>
        /// Lazy iterator: the restriction filters run each time the result is enumerated. It keeps
        /// restrictions with a zone that fit the delivery date and duration and pass the minimum
        /// sum check, in ascending Priority. It yields nothing for restrictions without a terminal
        /// id, with an unknown terminal, or with a terminal from another conception; an order
        /// without a conception accepts every terminal.
        /// </summary>
        private IEnumerable<YandexAllowedDeliveryTerminal> GetYandexAllowedPoligons(DeliveryOrderEditRecord record)
        {
            var deliveryDate = record.GetDeliveryDateTime();
            var restrictions = DeliveryRestrictions.Instance;

            var allowedRestrictions = restrictions.Restrictions
                .Where(r => !string.IsNullOrEmpty(r.Zone))
                .Where(r => restrictions.FitToDate(r, deliveryDate, record.DeliveryDurationInMinutes).Allow)
                .Where(r => restrictions.CheckMinSum(r, record.OrderSum, record.IsCourierDelivery, record.DeliveryDurationInMinutes).Allow)
                .OrderBy(r => r.Priority);

            foreach (var restrictionItem in allowedRestrictions)
            {
                var terminal = restrictionItem.DeliveryTerminalId != null
                    ? deliveryTerminalRepository.Data.GetOrDefault(restrictionItem.DeliveryTerminalId.Value)
                    : null;
                if (terminal != null)
                {
                    //На видимость в списке только с учетом конкреции OLO-4697
                    if (record.Conception == null || Equals(record.Conception, terminal.Conception))
                    {
                        yield return new YandexAllowedDeliveryTerminal(terminal, restrictionItem);
                    }
                }
            }
        }

        private IReadOnlyCollection<GoogleAllowedDeliveryTerminal> GetGoogleAllowedPoligons(
            DeliveryOrderEditRecord record)
        {
            var deliveryDate = record.GetDeliveryDateTime();
            var restrictions = DeliveryRestrictions.Instance;

            // Same filters as the Yandex variant, but the result is materialised because it is
            // walked twice: once for terminal info and once for the output.
            var allowedRestrictions = restrictions.Restrictions
                .Where(r => !r.Zone.IsNullOrEmpty() && r.DeliveryTerminalId.HasValue)
                .Where(r => restrictions.FitToDate(r, deliveryDate, record.DeliveryDurationInMinutes).Allow)
                .Where(r => restrictions.CheckMinSum(r, record.OrderSum, record.IsCourierDelivery, record.DeliveryDurationInMinutes).Allow)
                .Select(r => new { Restriction = r, Terminal = deliveryTerminalRepository.Data.GetOrDefault(r.DeliveryTerminalId.Value) })
                .Where(a => a.Terminal != null)
                .Where(a => record.Conception == null || Equals(record.Conception, a.Terminal.Conception))
                .ToList();

            // Distinct makes each terminal get queried and described once even when several
            // restrictions point to it; the dictionary Add below relies on this, because a
            // duplicate key would throw.
            var terminals = allowedRestrictions.Select(a => a.Terminal).Distinct().ToList();
            // The load window is centred on the delivery time and is twice the duration wide:
            // 18:00 with 60 minutes counts active deliveries from 17:00 to 19:00.
            var deliveryStart = deliveryDate - TimeSpan.FromMinutes(record.DeliveryDurationInMinutes);
            var deliveryEnd = deliveryDate + TimeSpan.FromMinutes(record.DeliveryDurationInMinutes);
            var activeDeliveries = deliveryOrderRepository.GetActiveDeliveriesCountByTerminals(terminals, deliveryStart, deliveryEnd);

            var terminalMapInfos = new Dictionary<DeliveryTerminal, DeliveryTerminalMapInfo>();
            foreach (var deliveryTerminal in terminals)
            {
                int deliveryCount;
                // A missing result dictionary or a terminal absent from it counts as zero active
                // deliveries.
                if (activeDeliveries == null || !activeDeliveries.TryGetValue(deliveryTerminal, out deliveryCount))
                {
                    deliveryCount = 0;
                }

                // Only active, non-empty items and modifiers are listed, and only if the product
                // is not in this terminal's menu for its size and date, or if it has any stop-list
                // balance, positive ones included.
                var productInfos = record.ItemRecords.GetAllItemsAndModifiersWithProduct()
                    .Where(c => !c.IsDeleted && !c.IsEmpty)
                    .Select(item => new { item, isModifier = item is OrderItemModifierRecord })
                    .Select(a => new { a.item, a.isModifier, product = a.item.NotNullProduct })
                    .Select(a => new { a.item, a.isModifier, a.product, notIncludedInMenu = !priceListsRepository.IncludedInMenu(a.product, deliveryTerminal, a.item.Size, deliveryDate, a.isModifier) })
                    .Select(a => new { a.item, a.isModifier, a.product, a.notIncludedInMenu, remainingAmount = stopListRepository.GetStopListBalance(a.product, deliveryTerminal) })
                    .Where(a => a.notIncludedInMenu || a.remainingAmount.HasValue)
                    .Select(a => new DeliveryTerminalMapInfo.ProductInfo(a.product.NameLocal, a.notIncludedInMenu, a.remainingAmount))
                    .ToList();

                terminalMapInfos.Add(deliveryTerminal, new DeliveryTerminalMapInfo(deliveryTerminal, deliveryCount, productInfos));
            }

            // OrderBy is stable, so restrictions with equal priority keep their filter order;
            // restrictions that share a terminal also share one info object.
            return allowedRestrictions
                .OrderBy(a => a.Restriction.Priority)
                .Select(a => new GoogleAllowedDeliveryTerminal(a.Restriction, terminalMapInfos[a.Terminal]))
                .ToList()
                .AsReadOnly();
        }

        /// <summary>
        /// Показывает форму с чёрным списком клиента
        /// <returns>При закрытии формы с подтверждением возвращает true, иначе - false</returns>
        /// </summary>
        public bool EditBlackListInfo(DeliveryOrderEditRecord deliveryOrderEditRecord)
        {
            if (deliveryOrderEditRecord == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrderEditRecord));
            }

            // The third argument is true only for orders that are not drafts.
            var model =
                new CustomerBlackListInfoEditModel(
                    deliveryOrderEditRecord.CustomerInBlackList,
                    deliveryOrderEditRecord.CustomerBlackListReason,
                    !deliveryOrderEditRecord.IsDraft);

            using (var form = new CustomerBlackListInfoEditForm(model))
            {
                // Cancelling leaves the edit record untouched; OK copies both the flag and the
                // reason from the model.
                if (form.ShowDialog(MainFormInstance.MainForm) != DialogResult.OK)
                {
                    return false;
                }

                deliveryOrderEditRecord.CustomerInBlackList = model.InBlackList;
                deliveryOrderEditRecord.CustomerBlackListReason = model.Reason;
                return true;
            }
        }
    }
}
