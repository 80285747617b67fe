/*
 * Checks a delivery order against the rules that must hold before it is saved: loyalty-card
 * payment limits, delivery terminal restrictions, predicted delivery delay, and whether a product
 * can be added automatically. ValidateDeliveryTerminalRestrictions is the main path. It calls
 * CheckDeliveryTerminalRestrictionsInternal, which builds a restrictions request from the edit
 * record using CreateRestrictionsAddress, GetRestrictionOrderItems and
 * GetDiscountSumExcludeAutoAddition. It then either reuses the last verified hash or calls the
 * restriction service. The record is shared state throughout: these methods write the location,
 * zone, verified hash, delivery duration and predicted times back onto it, so later checks depend
 * on what earlier ones stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Common;
using Brarovo.Common.Interfaces;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Quarimex.Pos.Contracts.Data;
using Brarovo.Common.DeliveryRestrictions.Restrictions;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.BraratroCard5;
using Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction;
using CommonResources = Brarovo.Common.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
    {
        /// <summary>
        /// Checks each BraratroCard51 payment against the maximum the card service allows for its
        /// applicable marketing campaigns. It stops at the first payment over its limit, shows the
        /// error, resets that payment's properties and returns false. It returns true only when
        /// every such payment is within its limit.
        /// </summary>
        private bool CheckBraratroCard5PaymentsMaxLimit(DeliveryOrderEditRecord record)
        {
            foreach (var paymentItem in record.PaymentItemRecords.Where(r => r.BasePaymentType is BraratroCard51PaymentType))
            {
                var paymentType = (BraratroCard51PaymentType)paymentItem.BasePaymentType;

                var ids = BraratroCard51SettingsRepository.Instance.Singleton.ApplicableMarketingCampaigns(paymentType).Select(mc => mc.Id).ToArray();

                // The request carries only the ids of the campaigns that apply to this payment
                // type, so the returned limit is scoped to those campaigns.
                GetPaymentsRequest request = BraratroCard5RequestGenerator.CreateGetPaymentsRequest(record, ids);

                // The limit starts at 0 and only changes if the service call succeeds. After a
                // BraratroCard5Exception it stays 0, so any positive payment sum then also fails
                // the limit check below.
                decimal paymentItemSumLimit = 0;

                try
                {
                    paymentItemSumLimit = BraratroCard5Helper.GetMaxPaymentSum(
                        this.braratroCard5ServiceFacade.GetPayments(request, BraratroCard51SettingsRepository.Instance.Singleton)
                        .ApplicableMarketingCampaignInfos);
                }
                catch (BraratroCard5Exception ike)
                {
                    Log.Error(ike.Message, ike);
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, String.Format(Resources.CorpitServiceGetPaymentsError, ike.Message));
                }

                // Example: a payment of 500 with a limit of 300 shows the limit error with both
                // numbers and returns false. A payment of exactly 300 passes.
                if (paymentItemSumLimit < paymentItem.Sum)
                {
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
                        String.Format(Resources.IikoCard5PaymentLimitError,
                                        paymentType.Name, paymentItem.Sum, paymentItemSumLimit));


                    // Resetting the payment's properties from its own PaymentType happens before
                    // returning false, so the record does not keep the amount that was rejected.
                    SetCorrectPaymentProperties(record, paymentItem, paymentItem.PaymentType);

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the raw restriction check into a save decision. A refusal becomes either a
        /// user-confirmed bypass or a plain refusal. An allowed result updates the record's
        /// delivery time or duration before it is returned as Allow.
        /// </summary>
        private CheckRestrictionsResult ValidateDeliveryTerminalRestrictions(DeliveryOrderEditRecord editRecord)
        {
            var terminalDeliveryDuration = GetTerminalDeliveryDuration(editRecord);

            var checkingResult = CheckDeliveryTerminalRestrictionsInternal(editRecord, terminalDeliveryDuration);

            if (!checkingResult.Allow)
            {
                // Only users with the bypass permission are offered a choice. Everyone else gets
                // the error message and a refusal.
                if (Brarovo.Data.Permission.CAN_BYPASS_DELIVERY_RESTRICTIONS.IsAllowedForCurrentUser)
                {
                    var messageBoxResult = GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, String.Format(Resources.SaveOrderConfirmation, checkingResult.Error, Environment.NewLine), Resources.CheckError);
                    bool bypassRestrictions = messageBoxResult == DialogResult.Yes;

                    if (bypassRestrictions)
                    {
                        // Even when bypassing, a known duration is applied to the delivery time
                        // first. If UpdateDeliveryDateTime reports true, the save is refused
                        // instead of bypassed.
                        if (checkingResult.DeliveryDurationInMinutes.HasValue
                            && this.UpdateDeliveryDateTime(editRecord, checkingResult.DeliveryDurationInMinutes.Value, false, false))
                        {
                            return CheckRestrictionsResult.Refuse();
                        }
                    }

                    return bypassRestrictions
                        ? CheckRestrictionsResult.AllowBypassRestriction(
                            checkingResult.DeliveryDurationInMinutes,
                            checkingResult.DeliveryRestrictionsRequestHash,
                            checkingResult.DefaultTerminalDeliveryDurationInMinutes)
                        : CheckRestrictionsResult.Refuse();
                }

                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, checkingResult.Error);
                return CheckRestrictionsResult.Refuse();
            }

            // When the check returned no duration, the record's current duration is kept. For
            // example, with a null result and a record duration of 60, the value 60 is used.
            var deliveryDurationInMinutes = checkingResult.DeliveryDurationInMinutes ?? editRecord.DeliveryDurationInMinutes;

            // An unsaved order has its delivery date and time recalculated from the duration, and
            // a true result from that update refuses the save while still returning the allowed
            // item and duration. A saved order only stores the duration.
            if (editRecord.IsNotSavedDeliveryOrder)
            {
                if (this.UpdateDeliveryDateTime(editRecord, deliveryDurationInMinutes, false, false))
                {
                    return CheckRestrictionsResult.Refuse(checkingResult.AllowedItem, checkingResult.DeliveryDurationInMinutes);
                }
            }
            else
            {
                editRecord.DeliveryDurationInMinutes = deliveryDurationInMinutes;
            }

            return CheckRestrictionsResult.Allow(
                checkingResult.AllowedItem,
                checkingResult.DeliveryDurationInMinutes,
                checkingResult.DeliveryRestrictionsRequestHash,
                checkingResult.DefaultTerminalDeliveryDurationInMinutes);
        }

        /// <summary>
        /// Builds the restrictions request and returns the check result, skipping the service call
        /// when the request hash matches the last verified one. It throws ArgumentException when a
        /// courier delivery lacks a street or house, or when the terminal or its department is
        /// missing.
        /// </summary>
        private static CheckConditionResult CheckDeliveryTerminalRestrictionsInternal(DeliveryOrderEditRecord record, long? terminalDeliveryDuration)
        {
            Log.InfoFormat("Calling delivery restrictions check for delivery {0} (order Id = {1}). Last verified delivery restrictions hash: {2}.", record.DeliveryId, record.OrderId, record.LastVerifiedDeliveryRestrictionsHash);

            var isCourierDelivery = record.IsCourierDelivery;

            if (isCourierDelivery)
            {
                if (record.DeliveryStreet == null || record.DeliveryHouse == null)
                {
                    throw new ArgumentException("Delivery address is not set.");
                }
            }

            var deliveryTerminal = record.DeliveryTerminal;
            if (deliveryTerminal == null)
            {
                throw new ArgumentException("Delivery terminal is not set.");
            }

            if (!deliveryTerminal.DepartmentEntityId.HasValue)
            {
                throw new ArgumentException("Delivery terminal department is not set.");
            }
            var departmentId = deliveryTerminal.DepartmentEntityId.Value;

            // The discount is worked out without auto-added products, so that DeliverySum and
            // DiscountSum describe the same set of items.
            var discountSum = GetDiscountSumExcludeAutoAddition(record);

            var request = new DeliveryCheckRestrictionsRequest
            {
                DeliveryId = record.DeliveryId,
                OrderId = record.OrderId,

                IsCourierDelivery = isCourierDelivery,
                DeliveryAddress = CreateRestrictionsAddress(record),
                DeliveryRestrictions = DeliveryRestrictions.Instance,
                DeliveryDate = record.GetDeliveryDateTime(),
                DeliverySum = record.OrderSumExcludeAutoAddition - discountSum,
                DiscountSum = discountSum,
                DeliveryTerminalId = deliveryTerminal.Id,

                IsReplicationConfigured = CompanySetup.IsReplicationConfigured,
                IsCallCenter = true,
                DepartmentId = departmentId,

                SelfServiceDeliveryDuration = CafeSetup.INSTANCE.DeliverySettings.DefaultSelfServiceDeliveryDurationInMinutes,
                OrderLocation = record.OrderLocation,
                OrderItems = GetRestrictionOrderItems(record),
                OverrideTerminalDeliveryDurationInMinutes = terminalDeliveryDuration,
                OrderTypeId = record.OrderType.Id
            };

            // The hash covers every request field, so any change to the address, items, sums,
            // terminal, date or order type produces a different hash and forces a new check.
            var requestHash = request.CalculateHash();

            CheckConditionResult checkingResult;
            var lastVerifiedDeliveryRestrictionsHash = record.LastVerifiedDeliveryRestrictionsHash;
            // Reuse needs three things: TrustLastCheck enabled, a non-blank stored hash, and a
            // case-insensitive match with the current hash. In that case the check counts as
            // allowed without calling the service, and the record is left unchanged.
            if (DeliveryRestrictions.Instance.TrustLastCheck
                    && !string.IsNullOrWhiteSpace(lastVerifiedDeliveryRestrictionsHash)
                    && lastVerifiedDeliveryRestrictionsHash.Equals(requestHash, StringComparison.InvariantCultureIgnoreCase))
            {
                checkingResult = CheckConditionResult.CreateAllow();
                Log.InfoFormat("Current delivery restrictions hash: {0}, last verified delivery restrictions hash: {1}. Skipping delivery restrictions check for delivery {2} (order Id = {3}), because last and current hashes are equal.", requestHash, lastVerifiedDeliveryRestrictionsHash, record.DeliveryId, record.OrderId);
            }
            else
            {
                checkingResult = CommonDeliveryRestrictionService.CheckIfDeliveryAllowed(request);

                // The service result becomes the record's location, so the next request is built
                // with it as OrderLocation.
                record.OrderLocation = checkingResult.Location;
                    
                if (CommonDeliveryRestrictionService.IsExternalAssignationEnabled())
                {
                    record.DeliveryExternalCartographyId = checkingResult.AddressExternalId;
                }

                // The zone and verified hash are stored only on success. A refusal clears both, so
                // the next save always calls the service again.
                record.Zone = checkingResult.Allow ? checkingResult.AllowedItem?.Zone : null;
                record.LastVerifiedDeliveryRestrictionsHash = checkingResult.Allow ? checkingResult.DeliveryRestrictionsRequestHash : null;

                Log.InfoFormat("Delivery restrictions check for delivery {0} (order Id = {1}) is finished with result: Allow = {2}. Last verified delivery restrictions hash: {3}.", record.DeliveryId, record.OrderId, checkingResult.Allow, record.LastVerifiedDeliveryRestrictionsHash);
            }

            return checkingResult;
        }

        /// <summary>
        /// Builds the address sent with the request. It returns null for non-courier orders and
        /// when no street is set.
        /// </summary>
        private static AssignationAddress CreateRestrictionsAddress(DeliveryOrderEditRecord record)
        {
            if (!record.IsCourierDelivery)
            {
                return null;
            }

            if (record.DeliveryStreet == null)
            {
                return null;
            }
            var street = record.DeliveryStreet;

            var cityName = street.City.Name;

            // For an empty street, DeliveryLine1 is sent as the address text. Otherwise a
            // geocoding string is built in the configured format, with a missing house passed as
            // an empty string.
            if (street.IsEmpty)
            {
                return new AssignationAddress(cityName, record.DeliveryStreet.Id, record.DeliveryStreet.Name, record.DeliveryHouse,
                    record.DeliveryBuilding, record.DeliveryIndex, record.DeliveryLine1);
            }

            var geocodeFormat = DeliveryRestrictionService.GetGeocodeFormat();
            var address = CommonDeliveryRestrictionService.GetAddressForGeocoding(cityName, street.Name, record.DeliveryHouse ?? string.Empty,
                record.DeliveryBuilding, record.DeliveryIndex, geocodeFormat);

            return new AssignationAddress(cityName, street.Id, street.Name, record.DeliveryHouse, record.DeliveryBuilding, record.DeliveryIndex, address);
        }

        /// <summary>
        /// Flattens the non-deleted order items into request items. Each item carries its child
        /// modifiers as a nested array with id, local name and total amount.
        /// </summary>
        private static AssignationOrderItem[] GetRestrictionOrderItems(DeliveryOrderEditRecord record)
        {
            return (from item in record.ItemRecords.GetAllNotDeletedItems()
                    select new AssignationOrderItem(
                        item.Id,
                        item.Product.NameLocal,
                        item.TotalAmount,
                        (from mod in item.Children
                         select new AssignationOrderItemModifier(mod.Id, mod.Product.NameLocal, mod.TotalAmount)).ToArray())).ToArray();
        }

        /// <summary>
        /// Returns a duration for every active terminal, keyed by terminal id. It uses the
        /// self-service or courier duration depending on the delivery type.
        /// </summary>
        private IDictionary<Guid, long?> GetActiveTerminalsDeliveryDurations(bool isCourierDelivery)
        {
            var activeTerminals = deliveryTerminalRepository.GetActiveTerminals().ToList();

            AsyncCallHelper<Dictionary<Guid, TerminalDeliveryDuration>> helper = new AsyncCallHelper<Dictionary<Guid, TerminalDeliveryDuration>>(MainFormInstance.MainForm);
            var getDurationsRequest = ServiceClientFactory.TerminalDeliveryDurationService.GetDeliveryTerminalsDurationInMinutes(activeTerminals);
            // If the asynchronous call succeeds, a terminal missing from the reply maps to null
            // through GetOrDefault. If the call fails, every terminal maps to null.
            if (helper.Call(getDurationsRequest))
            {
                return activeTerminals.ToDictionary(
                    terminal => terminal.Id,
                    terminal => !isCourierDelivery
                        ? helper.Value.GetOrDefault(terminal.Id)?.SelfServiceDeliveryDurationInMinutes
                        : helper.Value.GetOrDefault(terminal.Id)?.CourierDeliveryDurationInMinutes);
            }

            return activeTerminals.ToDictionary(
                    terminal => terminal.Id,
                    terminal => (long?) null);
        }

        /// <summary>
        /// Auto-added products, plus delivery cost products for courier orders, are removed before
        /// discounts are calculated. The discount is then summed item by item from the applied
        /// discounts.
        /// </summary>
        private static decimal GetDiscountSumExcludeAutoAddition(DeliveryOrderEditRecord record)
        {
            var allAutoAdditionIds = AutoAdditionSettings.Instance.AutoAdditionProductIds.Union(record.IsCourierDelivery ? DeliveryRestrictions.Instance.DeliveryCostProductIds : Enumerable.Empty<Guid>()).ToArray();
            var itemsExcludeAutoAddition = record.ItemRecords.GetAllItemsAndModifiersWithProduct().Where(i => !i.IsDeleted && !allAutoAdditionIds.Contains(i.Product.Id)).ToList();
            var appliedDiscounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(itemsExcludeAutoAddition, record.DiscountItems.ToList(), record.PaymentItemRecords.ToList(), record.DeliveryTerminal, record.CanEdit, false);

            // The sum runs over all items and modifiers that are not auto additions, using the
            // discounts calculated for the filtered list.
            return record.ItemRecords.GetAllItemsAndModifiersWithProduct().Where(i => !allAutoAdditionIds.Contains(i.Product.Id)).Sum(item => ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(appliedDiscounts, item));
        }

        /// <summary>
        /// Returns true to continue saving, false when the user declines after a prediction error,
        /// and null when the user chooses to close without saving. Any of the early exits below
        /// return true without making a prediction.
        /// </summary>
        private static bool? CheckDeliveryDelayPrediction(DeliveryOrderEditRecord record,  CheckRestrictionsResult restrictionsResult)
        {
            if (!record.DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.DELAY_PREDICTION))
            {
                return true;
            }

            var deliveryDelayPredictionMode = RmsConfig.GetDeliveryDelayPredictionMode();
            if (deliveryDelayPredictionMode == DeliveryDelayPredictionServiceMode.DISABLED)
            {
                return true;
            }

            var messageShowMode = deliveryDelayPredictionMode == DeliveryDelayPredictionServiceMode.ONLY_MESSAGE;
            if (!record.DeliveryStatus.In(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW))
            {
                return true;
            }

            if (!restrictionsResult.DeliveryDurationInMinutes.HasValue)
            {
                return true;
            }

            // The prediction runs only after a relevant property has changed since the last
            // message. This flag is cleared after a successful prediction, so the same warning is
            // not shown again on every save.
            if (!record.DeliveryDelayPredictionPropertyChangedAfterMsgShown)
            {
                return true;
            }

            long defaultSelfServiceDeliveryDurationInMinutes = CafeSetup.INSTANCE.DeliverySettings.DefaultSelfServiceDeliveryDurationInMinutes;
            var currentDateTime = record.DateTimeProvider.Now;
            var deliveryDelayPredictionResult = DeliveryDelayPredictionService.CalculateDeliveryDelayPrediction(currentDateTime, record, restrictionsResult.DeliveryDurationInMinutes.Value, defaultSelfServiceDeliveryDurationInMinutes);

            // A failed prediction with a blank error passes silently. With an error, the user is
            // asked only in ONLY_MESSAGE mode; in any other mode the order passes without asking.
            if (!deliveryDelayPredictionResult.Success)
            {
                return deliveryDelayPredictionResult.Error.IsNullOrWhiteSpace()
                    ? (bool?)true
                    : (!messageShowMode || GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, String.Format(CommonResources.DeliveryDelayPredictionMessageFormat, deliveryDelayPredictionResult.Error), CommonResources.DeliveryDelayPrediction) == DialogResult.Yes);
            }

            // The predicted cooking and delivery times are stored on the record in every mode,
            // even when no dialog follows.
            record.DeliveryDelayPredictionPropertyChangedAfterMsgShown = false;
            record.PredictedCookingCompleteTime = deliveryDelayPredictionResult.PredictedCookingCompleteTime.Value;
            record.PredictedDeliveryTime = deliveryDelayPredictionResult.PredictedDeliveryTime.Value;

            // The dialog appears only in message mode, and only when the predicted delivery time
            // is later than the requested time by more than
            // MaxDiffBetweenPredictionTimeAndDeliveryTimeInMinutes.
            if (record.PredictedDeliveryTime.Value - record.DeliveryDateTime > TimeSpan.FromMinutes(MaxDiffBetweenPredictionTimeAndDeliveryTimeInMinutes) && messageShowMode)
            {
                string message = String.Format(CommonResources.DeliveryDelayPredictionMsgFormat,
                    record.PredictedDeliveryTime.Value.ToString(CommonResources.DeliveryPredictionDateFormat),
                    TimeConverter.TimeSpanFormat(record.PredictedCookingCompleteTime.Value - currentDateTime, true),
                    TimeConverter.TimeSpanFormat(deliveryDelayPredictionResult.PredictedTimeOnWay.Value, true),
                    record.PredictedDeliveryTime.Value.ToString(CommonResources.DeliveryPredictionDateFormat));

                var answer = GuiUtil.ShowExtraConfirmationDialog(MainFormInstance.MainForm, message, CommonResources.DeliveryDelayPrediction, CommonResources.ChangeDeliveryTime, CommonResources.IgnorePrediction, CommonResources.CloseWithoutSave);
                // Yes moves the delivery time to the predicted time, No keeps the requested time,
                // and any other answer means close without saving.
                switch (answer)
                {
                    case DialogResult.Yes:
                        record.DeliveryDateTime = deliveryDelayPredictionResult.PredictedDeliveryTime.Value;
                        return true;
                    case DialogResult.No:
                        return true;
                    default:
                        return null;
                }
            }

            return true;
        }

        /// <summary>
        /// Decides whether a product may be auto-added. It must be in the default menu, have a
        /// place type, have no required modifier, not be time-paid, not be deleted, and be included
        /// in the price list for the record's terminal, default size and delivery date and time.
        /// </summary>
        private bool IsValidAutoAddition(Guid productId, IDelivery delivery)
        {
            var record = delivery as DeliveryOrderEditRecord;

            var product = EntityManager.INSTANCE.Get<Product>(productId);

            return product.DefaultIncludedInMenu &&
                product.PlaceType != null &&
                !product.ContainsRequiredModifier &&
                !product.IsTimePayProduct &&
                priceListsRepository.IncludedInMenu(product, record.DeliveryTerminal, product.DefaultSize, record.GetDeliveryDateTime(), false) &&
                !product.Deleted;
        }
    }
}
