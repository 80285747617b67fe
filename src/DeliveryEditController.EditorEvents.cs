/*
 * Handles editor events on a delivery order edit record. It picks a delivery terminal from the
 * restriction check for the address and checks whether payment types can be combined, removing the
 * ones that conflict. It keeps person groups in step with the persons count and split mode,
 * rebuilds product items that have modifiers, refreshes loyalty card data, confirms and unconfirms
 * the order, and picks a city phone code. Each method changes the DeliveryOrderEditRecord it is
 * given and reports to the user through GuiUtil message boxes on the main form. Instance fields of
 * the partial class are shared across these methods, and braratroCard5Controller is created only
 * on first need.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using Brarovo.Common;
using Brarovo.Common.DeliveryRestrictions.Restrictions;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;
using System.Linq;
using System.Windows.Forms;
using Brarovo.UI;
using Brarovo.Plugin.Delivery.Delivery;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Brarovo.Plugin.Delivery
{
    internal sealed partial class DeliveryEditController : CachedEntityEditController<Data.DeliveryOrder, DeliveryOrderEditRecord>
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger<DeliveryEditController>();
        private static readonly Random Random = new Random();
        private static readonly TimeSpan WarnInterval = TimeSpan.FromMinutes(5d);

        /// <summary>
        /// Asks the restriction service which terminals may serve the order's address. If the order
        /// is rejected, it shows the reject cause and leaves the record unchanged. Otherwise it
        /// clears the current terminal and takes the first allowed item that has a known terminal
        /// with a matching conception. If no item qualifies, it shows an info message and the
        /// record is left with no terminal.
        /// </summary>
        public void AssignDeliveryTerminalByAddress(DeliveryOrderEditRecord record)
        {
            var overrideTerminalDeliveryDurations = GetActiveTerminalsDeliveryDurations(record.IsCourierDelivery);
            // The request is built while the old terminal is still set, so that terminal's
            // override duration, if any, goes into the request.
            var restrictionRequest = GetDeliveryRestrictionsByOrder(record, overrideTerminalDeliveryDurations);

            if (!restrictionRequest.IsAllowed)
            {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, restrictionRequest.RejectCause);
                return;
            }

            // The terminal is cleared before the search and the user-set flag is reset, so an
            // automatic result is not taken for a user choice. If nothing matches, the order ends
            // up with no terminal.
            if (record.DeliveryTerminal != null)
            {
                record.DeliveryTerminal = null;
                record.DeliveryTerminalWasSetByUser = false;
            }

            var conception = record.Conception;
            // The order of AllowedItems decides the result. Example: items A (id not found in the
            // repository), B (conception X) and C (conception Y), with the order on conception Y.
            // A is skipped because the lookup gives null, B is skipped because its conception
            // differs, and C is chosen. If the order has no conception, B would win.
            var itemWithDuration = restrictionRequest
              .AllowedItems
                .Select(
                  item => new
                  {
                      DeliveryTerminal = item.DeliveryTerminalId.HasValue
                          ? DictionaryHelper.GetOrDefault(deliveryTerminalRepository.Data, item.DeliveryTerminalId.Value)
                          : null,
                      DeliveryDurationInMinutes = item.DeliveryDurationInMinutes
                  }
                )
              .FirstOrDefault(dt => dt.DeliveryTerminal != null && (conception == null || Equals(conception, dt.DeliveryTerminal.Conception)));

            if (itemWithDuration != null)
            {
                var resultTerminal = itemWithDuration.DeliveryTerminal;
                // Read before the terminal is assigned, so it reflects the record's state before
                // this change.
                var needUpdateDateTime = record.IsNotSavedDeliveryOrder;

                record.DeliveryTerminal = resultTerminal;

                // Unsaved orders get their delivery date and time recalculated from the new
                // duration. Saved orders keep their time and only store the duration.
                if (needUpdateDateTime)
                    UpdateDeliveryDateTime(record, itemWithDuration.DeliveryDurationInMinutes, false);
                else
                    record.DeliveryDurationInMinutes = itemWithDuration.DeliveryDurationInMinutes;

                return;
            }

            GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, Resources.UnableToFindDeliveryTerminalForConception);
        }

        /// <summary>
        /// Builds a restriction request from the record and returns the service's answer. It throws
        /// ArgumentException when the street or house is missing, so callers must check the address
        /// first.
        /// </summary>
        private static DeliveryRestrictionsResponse GetDeliveryRestrictionsByOrder(DeliveryOrderEditRecord record, IDictionary<Guid, long?> overrideTerminalDeliveryDurations)
        {
            if (record.DeliveryStreet == null)
            {
                throw new ArgumentException("Delivery street is not set.");
            }
            if (record.DeliveryHouse == null)
            {
                throw new ArgumentException("Delivery house is not set.");
            }

            // Computed once and used for both fields. Example: an order sum of 1000 without
            // auto-additions and a discount of 150 give DeliverySum 850 and DiscountSum 150.
            var discountSum = GetDiscountSumExcludeAutoAddition(record);
            // OverrideTerminalDeliveryDurationInMinutes is set only when the record has a terminal
            // and the dictionary holds a non-null duration for that terminal's id. In every other
            // case it is null.
            var restrictionsCheckContext = new DeliveryRestrictionsRequest
                                           {
                                               DeliveryId = record.DeliveryId,
                                               OrderId = record.OrderId,
                                               IsCourierDelivery = record.IsCourierDelivery,
                                               DeliveryAddress = CreateRestrictionsAddress(record),
                                               DeliveryRestrictions = DeliveryRestrictions.Instance,
                                               DeliveryDate = record.GetDeliveryDateTime(),
                                               DeliverySum = record.OrderSumExcludeAutoAddition - discountSum,
                                               DiscountSum = discountSum,
                                               IsReplicationConfigured = CompanySetup.IsReplicationConfigured,
                                               SelfServiceDeliveryDuration = CafeSetup.INSTANCE.DeliverySettings.DefaultSelfServiceDeliveryDurationInMinutes,
                                               OrderLocation = record.OrderLocation,
                                               OrderItems = GetRestrictionOrderItems(record),
                                               OverrideTerminalDeliveryDurationInMinutes = record.DeliveryTerminal != null &&
                                               overrideTerminalDeliveryDurations.TryGetValue(record.DeliveryTerminal.Id, out var duration) && duration.HasValue
                                                   ? duration.Value
                                                   : (long?)null,
                                               OrderTypeId = record.OrderType.Id
                                           };
            return CommonDeliveryRestrictionService.GetAllowedRestrictions(restrictionsCheckContext);
        }

        /// <summary>
        /// Immutable outcome of a restriction check, created only through the static factories. The
        /// hash and the default terminal duration are filled only by the two Allow variants. The
        /// Refuse variants leave them null.
        /// </summary>
        private sealed class CheckRestrictionsResult
        {

            public string DeliveryRestrictionsHash { get; private set; }

            public long? DefaultTerminalDeliveryDurationInMinutes { get; private set; }


            public bool Allowed { get; private set; }

            public long? DeliveryDurationInMinutes { get; private set; }


            public IDeliveryRestrictionItem RestrictionItem { get; private set; }


            /// <summary>
            /// Optional arguments default to null, so a refusal carries no hash and no default
            /// duration.
            /// </summary>
            private CheckRestrictionsResult(
                bool allowed,
                IDeliveryRestrictionItem restrictionItem,
                long? deliveryDurationInMinutes = null,
                string deliveryRestrictionsHash = null,
                long? defaultTerminalDeliveryDurationInMinutes = null
                )
            {
                Allowed = allowed;
                RestrictionItem = restrictionItem;
                DeliveryDurationInMinutes = deliveryDurationInMinutes;
                DeliveryRestrictionsHash = deliveryRestrictionsHash;
                DefaultTerminalDeliveryDurationInMinutes = defaultTerminalDeliveryDurationInMinutes;
            }


            /// <summary>
            /// Allowed result tied to the restriction item that matched.
            /// </summary>
            public static CheckRestrictionsResult Allow(IDeliveryRestrictionItem restrictionItem, long? deliveryDurationInMinutes, string deliveryRestrictionsHash, long? defaultTerminalDeliveryDurationInMinute)
            {
                return new CheckRestrictionsResult(true, restrictionItem, deliveryDurationInMinutes, deliveryRestrictionsHash, defaultTerminalDeliveryDurationInMinute);
            }


            /// <summary>
            /// Allowed result with no restriction item, used when the restriction is bypassed.
            /// RestrictionItem is null here even though Allowed is true.
            /// </summary>
            public static CheckRestrictionsResult AllowBypassRestriction(long? deliveryDurationInMinutes, string deliveryRestrictionsHash, long? defaultTerminalDeliveryDurationInMinute)
            {
                return new CheckRestrictionsResult(true, null, deliveryDurationInMinutes, deliveryRestrictionsHash, defaultTerminalDeliveryDurationInMinute);
            }


            /// <summary>
            /// Refusal with no item and no duration.
            /// </summary>
            public static CheckRestrictionsResult Refuse()
            {
                return new CheckRestrictionsResult(false, null);
            }

            /// <summary>
            /// Refusal that still reports the item checked and its duration.
            /// </summary>
            public static CheckRestrictionsResult Refuse(IDeliveryRestrictionItem restrictionItem, long? deliveryDurationInMinutes)
            {
                return new CheckRestrictionsResult(false, restrictionItem, deliveryDurationInMinutes);
            }

        }

        /// <summary>
        /// Decides whether paymentType may be placed into paymentItem and returns that decision
        /// without removing anything. Anonymous guests are refused the loyalty card payment type
        /// outright.
        /// </summary>
        public bool VerifyPaymentTypeCombinable(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem, Data.PaymentType paymentType)
        {
            if (editRecord.IsAnonymousGuest && paymentType is BraratroCard51PaymentType)
            {
                GuiUtil.ShowWarningMessage(MainFormInstance.MainForm, String.Format(Resources.UnableToAddIikoCardPaymentTypeForAnonymousGuest,
                    "braratroCard"), true);
                return false;
            }

            // An item blocks when it is non-empty, is not the item being edited, and either its
            // own type or the new type is not combinable. Example: existing cash (combinable) plus
            // a new non-combinable type means cash blocks. Two combinable types never block each
            // other.
            var blockingPaymentItems =
                editRecord.PaymentItemRecords
                    .Where(
                        record =>
                        !record.IsEmpty && !ReferenceEquals(record, paymentItem) && (!record.PaymentType.Combinable || !paymentType.Combinable))
                    .ToList();

            var combinationIsPossible = blockingPaymentItems.Count == 0;
            if (!combinationIsPossible)
            {
                // Items already processed by an external system cannot be overridden. The method
                // refuses without asking the user, and the message text depends on which side is
                // not combinable.
                if (blockingPaymentItems.Any(record => record.IsExternal && record.IsProcessedExternally))
                {
                    GuiUtil.ShowInfoMessage(MainFormInstance.MainForm,
                        paymentType.Combinable
                            ? Resources.UnableToAddPaymentTypeBecauseOfExternalNonCombinablePaymentItem
                            : Resources.UnableToAddNonCombinablePaymentTypeBecauseOfExternalPaymentItems);

                    return false;
                }

                var message = paymentType.Combinable
                                  ? Resources.UnableToAddPaymentTypeToNotCombinableType
                                  : Resources.UnableToAddNotCombinablePaymentType;
                // For other conflicts the user may accept the combination. Any answer other than
                // Yes keeps the result false.
                if (GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, message) == DialogResult.Yes)
                {
                    combinationIsPossible = true;
                }
            }

            return combinationIsPossible;
        }

        /// <summary>
        /// First removes other payment items whose base type is not combinable. Then, if the record
        /// allows an exact sum for this item and the item's base type requires an exact price or
        /// its type is not combinable, ExactSums adjusts the sums.
        /// </summary>
        public void OnPaymentItemChanged(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem)
        {
            DeleteNonCompatiblePaymentItems(editRecord, paymentItem);

            if (editRecord.CanSetExactSum(paymentItem))
            {
                if (paymentItem.BasePaymentType.SetExactPrice || !paymentItem.PaymentType.Combinable)
                {
                    ExactSums(editRecord, paymentItem);
                }
            }
        }

        private void DeleteNonCompatiblePaymentItems(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem)
        {
            // The edited item itself is never deleted, even if it is not combinable. ToList takes
            // a snapshot so the query is not enumerated while DeletePaymentItem changes the
            // collection.
            var nonCombinablePaymentItems = editRecord.PaymentItemRecords
                                                      .Where(record => record != paymentItem && !record.IsEmpty &&
                                                                       !record.BasePaymentType.Combinable)
                                                      .ToList();

            foreach (var record in nonCombinablePaymentItems)
            {
                DeletePaymentItem(editRecord, record);
            }
        }

        /// <summary>
        /// Brings the number of person groups in the item tree in line with PersonsCount. Example:
        /// with 2 groups and a count of 4, two person records named from the customer are added,
        /// but only when items are split between persons. With 5 groups and a count of 3, two are
        /// deleted whatever the split mode is.
        /// </summary>
        public void OnPersonsCountChanged(DeliveryOrderEditRecord editDelivery)
        {
            int itemsPersonsCount = editDelivery.ItemRecords.CountPersons;

            if (itemsPersonsCount < editDelivery.PersonsCount)
            {
                if (!editDelivery.SplitBetweenPersons)
                {
                    return;
                }
                editDelivery.ItemRecords.AddPersonRecords(editDelivery.PersonsCount - itemsPersonsCount,
                                                          editDelivery.CustomerSurname, editDelivery.CustomerName);
            }
            else if (itemsPersonsCount > editDelivery.PersonsCount)
            {
                editDelivery.ItemRecords.DeletePersonRecords(itemsPersonsCount - editDelivery.PersonsCount,
                                                             editDelivery.SplitBetweenPersons,
                                                             editDelivery.CustomerSurname, editDelivery.CustomerName);
            }
        }

        /// <summary>
        /// Removes every empty item and adds one empty item for a single person. When split, that
        /// person is the focused one; otherwise it is the last non-root guest. Last throws if there
        /// is no non-root guest.
        /// </summary>
        private static void RecreateEmptyItemRecord(DeliveryOrderEditRecord editRecord, PersonRecord focusedPerson)
        {
            // определяем, что добавлять - запись в корень, или пустую запись для конкретной персоны
            var person = editRecord.SplitBetweenPersons ? focusedPerson : editRecord.ItemRecords.GetAllGuests().Last(p => !p.IsRoot);

            // ToArray takes a snapshot so items can be removed from the tree while iterating.
            var emptyItems = editRecord.ItemRecords.GetAllItems().Where(i => i.IsEmpty).ToArray();
            foreach (OrderItemRecord emptyItem in emptyItems)
            {
                editRecord.ItemRecords.RemoveItem(emptyItem);
            }
            editRecord.ItemRecords.AddEmptyIfNotExists(person, editRecord.SplitBetweenPersons);
        }

        /// <summary>
        /// Rearranges the item tree when the split mode changes, then recreates the empty entry row
        /// for the person in focus.
        /// </summary>
        public void OnSplitBetweenPersonsChanged(DeliveryOrderEditRecord editDelivery, OrderItemPersonRecord focusedRecord)
        {
            var itemRecords = editDelivery.ItemRecords;

            if (editDelivery.SplitBetweenPersons)
            {
                // разделяем блюда по персонам
                foreach (var itemRecord in itemRecords.GetAllItemsWithChildren().ToArray())
                {
                    if (itemRecord.Person.IsRoot)
                    {
                        itemRecord.Person = itemRecords.GetOrAddLastPerson(editDelivery.CustomerSurname, editDelivery.CustomerName);
                    }
                    itemRecord.ParentId = itemRecord.Person.Id;
                }
                // With exactly one guest that still has the default name "guest 1" and a customer
                // name or surname present, the guest is renamed to the customer's formatted,
                // trimmed surname and name.
                if (itemRecords.GetAllGuests().Count(person => !person.IsRoot) == 1)
                {
                    PersonRecord guest = itemRecords.GetAllGuests().Single(person => !person.IsRoot);
                    bool nameAndSurnamePresents = !editDelivery.CustomerSurname.IsNullOrWhiteSpace() ||
                                                  !editDelivery.CustomerName.IsNullOrWhiteSpace();
                    if (guest.PersonName == String.Format(Resources.GuestWithNumber, 1) & nameAndSurnamePresents)
                    {
                        guest.PersonName = String.Format(Resources.DeliveryCustomerNameSurnameFormat,
                                                   editDelivery.CustomerSurname,
                                                   editDelivery.CustomerName).Trim();
                    }
                }
                // Runs after the items are moved, so any extra persons needed to reach
                // PersonsCount are added to a tree that already has its items placed.
                OnPersonsCountChanged(editDelivery);
                // The root cannot be passed on as the target here, so focus moves to the last
                // non-root guest before the empty row is recreated.
                if (focusedRecord.IsRoot)
                {
                    focusedRecord = itemRecords.GetAllGuests().Last(p => !p.IsRoot);
                }
            }
            else
            {
                // объединяем группы по персонам
                editDelivery.ItemRecords.DeletePersonRecords(editDelivery.PersonsCount - 1, false,
                                                             editDelivery.CustomerSurname, editDelivery.CustomerName);
                // After all but one person record are deleted, every item, children included, is
                // put back directly under the root record.
                foreach (var itemRecord in itemRecords.GetAllItemsWithChildren())
                {
                    itemRecord.ParentId = itemRecords.RootRecord.Id;
                }
            }
            RecreateEmptyItemRecord(editDelivery, focusedRecord.Person);
        }

        /// <summary>
        /// Rebuilds the focused item after its product changes, then refreshes prices, stop-list
        /// balances and required-modifier flags on every record for the current terminal and
        /// delivery time.
        /// </summary>
        public void OnProductChanged(DeliveryOrderEditRecord editDelivery, OrderItemRecord focusedRecord)
        {
            OrderItemParentProductRecord parentRecord;
            // A product with a modifier schema needs a compound record. The plain record is
            // replaced by one with the same product, amount and person, both in the item list and
            // in its parent group when that parent is a tree group.
            if (focusedRecord.Product.ModifierSchema != null)
            {
                parentRecord = new CompoundOrderItemRecord(focusedRecord.Product, focusedRecord.Amount, null, focusedRecord.Person, null);
                focusedRecord.UpdatePredefinedPrice(editDelivery);
                editDelivery.ItemRecords.ReplaceItems(focusedRecord, parentRecord, editDelivery.SplitBetweenPersons);
                (editDelivery.ItemRecords[focusedRecord.ParentId] as IOrderItemTreeGroup)?.ReplaceChild(focusedRecord, parentRecord);
            }
            else
            {
                focusedRecord.UpdatePredefinedPrice(editDelivery);
                parentRecord = focusedRecord;
            }
            // JustAdded is set only for the SetItemModifers call and reset right after, so the
            // flag does not stay on the record.
            parentRecord.JustAdded = true;
            // The modifier editor opens only when the product has modifiers with default amounts
            // or required modifiers.
            if (parentRecord.HaveModifiersWithDefaultAmounts() || parentRecord.HaveRequiredModifers())
            {
                SetItemModifers(editDelivery, parentRecord, false);
            }
            parentRecord.JustAdded = false;

            editDelivery.ItemRecords.OfType<OrderItemRecord>().ForEach((i) => UpdateRecordPriceWithChildren(editDelivery, i));
            editDelivery.ItemRecords.OfType<OrderItemRecord>().ForEach((i) => i.UpdateStopListProductBalance(editDelivery.DeliveryTerminal));
            editDelivery.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach((i) => i.UpdateRecordHasRequiredModifiersExcluded(editDelivery.DeliveryTerminal, editDelivery.GetDeliveryDateTime()));

            // Without the split, one shared empty row is kept for the item's person. In split mode
            // the empty row is handled through RecreateEmptyItemRecord.
            if (!editDelivery.SplitBetweenPersons)
            {
                editDelivery.ItemRecords.AddEmptyIfNotExists(parentRecord.Person, false);
            }
        }

        /// <summary>
        /// A missing terminal does not block the loyalty card: it returns true when no terminal is
        /// set, otherwise it depends on the terminal supporting the protocol.
        /// </summary>
        internal static bool TerminalSupportsBraratroCard51(DeliveryTerminal deliveryTerminal)
            => deliveryTerminal == null
               || deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.BRARATRO_CARD_51);

        /// <summary>
        /// Refreshes loyalty card data when the feature applies and the terminal allows it. A
        /// pending sync request is served once, synchronously, and its flag is cleared, so later
        /// changes go through the asynchronous update.
        /// </summary>
        public void OnBraratroCard5DependentPropertyChanged(DeliveryOrderEditRecord editRecord, bool authDataChanged = false)
        {
            if (BraratroCard5Status.ShouldApplyBraratroCard5()
                && TerminalSupportsBraratroCard51(editRecord.DeliveryTerminal))
            {
                if (braratroCard5Controller == null)
                {
                    braratroCard5Controller = new DynamicIikoCard5Controller(
                        braratroCard5ServiceFacade,
                        priceListsRepository);
                }
                if (editRecord.NeedsSyncUpdateForBraratroCard)
                {
                    braratroCard5Controller.UpdateSync(editRecord, authDataChanged);
                    editRecord.NeedsSyncUpdateForBraratroCard = false;
                }
                else
                {
                    braratroCard5Controller.UpdateAsync(editRecord, authDataChanged);
                }
                editRecord.BraratroCard5DependentPropertyChangedAfterWizardDone = true;
            }
        }

        /// <summary>
        /// Only sets a flag recording that a prediction input changed after the message was shown.
        /// </summary>
        public void OnDeliveryDelayPredictionPropertyChanged(DeliveryOrderEditRecord editRecord)
        {
            editRecord.DeliveryDelayPredictionPropertyChangedAfterMsgShown = true;
        }

        /// <summary>
        /// Confirms an unconfirmed order. It throws ConstraintException for any other status and
        /// returns silently when every item is empty or deleted, which includes an order with no
        /// items. showInformation only hides the messages; the early returns still happen.
        /// </summary>
        public void DeliveryConfirm(DeliveryOrderEditRecord editRecord, DeliveryOrderEditControl control, bool showInformation = true)
        {
            if (editRecord.DeliveryStatus != DeliveryStatus.UNCONFIRMED)
            {
                throw new ConstraintException("Can't confirm delivery with status different from unconfirmed.");
            }

            if (editRecord.ItemRecords.GetAllItems().All(item => item.IsEmpty || item.IsDeleted))
            {
                if (showInformation)
                {
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm
                                             , Resources.DeliveryOrderShouldContainsItems);
                }

                return;
            }

            var confirmationSettings = DeliveryConfirmationSettings.Instance;
            if (confirmationSettings == null)
            {
                throw new InvalidOperationException("DeliveryConfirmationSettings are not set.");
            }

            // now is read once, so the time check and the stored confirm time are the same moment.
            var now = editRecord.DateTimeProvider.Now;
            var deliveryDateTimeWithEditor = editRecord.DeliveryDateTime;
            var confirmAllowedInterval = TimeSpan.FromMinutes(confirmationSettings.ConfirmAllowedIntervalInMinutes);

            // An interval of 0 turns the limit off. Example: interval 60, delivery at 15:00, now
            // 13:30. The gap of 90 minutes exceeds 60, so confirmation is refused and the message
            // names 14:00 as the time it becomes allowed.
            if (confirmationSettings.ConfirmAllowedIntervalInMinutes != 0 && deliveryDateTimeWithEditor - now > confirmAllowedInterval)
            {
                if (showInformation)
                {
                    // Despite its name, this is the moment confirmation becomes allowed: the
                    // delivery time minus the interval, rounded to minutes.
                    var remainingTime = (deliveryDateTimeWithEditor - confirmAllowedInterval).DateTime.RoundToMinutes();
                    GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Resources.DeliveryConfirmWillBeAllowedAtTimeFormat, 
                        confirmAllowedInterval.TimeSpanFormat(true), DateTimeUtils.FormatDateTime(remainingTime)),
                        Resources.DeliveryConfirmation);
                }

                return;
            }

            // Terminal restrictions are checked and applied before the status changes to
            // confirmed.
            CheckDeliveryTerminalRestrictionsAndApplyChanges(editRecord, control, showInformation);
            editRecord.SetConfirmed(now);
        }

        /// <summary>
        /// Returns a new order to unconfirmed. It throws unless the status is NEW and refuses with
        /// a message while printed items that are not deleted remain. The printed-items check runs
        /// before the settings check.
        /// </summary>
        public void DeliveryUnconfirm(DeliveryOrderEditRecord editRecord)
        {
            if (editRecord.DeliveryStatus != DeliveryStatus.NEW)
            {
                throw new ConstraintException("Can't unconfirm delivery with status different from new.");
            }
            if (editRecord.ItemRecords.HasPrintedNotDeletedItems)
            {
                GuiUtil.ShowInfoMessage(MainFormInstance.MainForm
                                        , Resources.DeliveryOrderContainsPrintedNotDeletedItems);
                return;
            }

            if (DeliveryConfirmationSettings.Instance == null)
            {
                throw new InvalidOperationException("DeliveryConfirmationSettings are not set.");
            }

            // Status, confirm time and display status are reset together so the order reads as
            // unconfirmed everywhere.
            editRecord.DeliveryStatus = DeliveryStatus.UNCONFIRMED;
            editRecord.ConfirmTime = null;
            editRecord.DeliveryDisplayStatus = DeliveryOrderDisplayStatus.Unconfirmed;
        }

        /// <summary>
        /// Asks how to save an order that has no terminal. When automatic assignment is possible, a
        /// third button is offered: No means assign automatically, Yes means save without a
        /// terminal and Cancel aborts. Without it, only Yes and Cancel are shown, and the
        /// dictionary gives the button captions.
        /// </summary>
        private static DialogResult GetSaveDeliveryWithoutTerminalDialogResult(bool isCanAssignDeliveryTerminalAutomatically)
        {
            if (isCanAssignDeliveryTerminalAutomatically)
            {
                return GuiUtil.ShowMessageBox(
                    MainFormInstance.MainForm,
                    Resources.DeliveryWithoutTerminalMessage,
                    Resources.DeliveryWithoutTerminalCaption,
                    new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                    MessageBoxIcon.Question,
                    DialogResult.No,
                    DialogResult.Cancel,
                    new Dictionary<DialogResult, string>
                    {
                        { DialogResult.Yes, Resources.BtnSaveWithoutTerminalText },
                        { DialogResult.No, Resources.BtnSetTerminalAutomaticallyText },
                        { DialogResult.Cancel, Resources.BtnCancelText }
                    }
                );
            }

            return GuiUtil.ShowMessageBox(
                MainFormInstance.MainForm,
                Resources.DeliveryWithoutTerminalMessage,
                Resources.DeliveryWithoutTerminalCaption,
                new[] { DialogResult.Yes, DialogResult.Cancel },
                MessageBoxIcon.Question,
                DialogResult.Cancel,
                DialogResult.Cancel,
                new Dictionary<DialogResult, string>
                {
                    { DialogResult.Yes, Resources.BtnSaveWithoutTerminalText },
                    { DialogResult.Cancel, Resources.BtnCancelText }
                }
            );
        }

        /// <summary>
        /// Returns a city phone code only when exactly one code is unambiguous. Example: "495" is
        /// returned, while "495;499" splits into two codes and falls through. If the address gives
        /// no single code, a code is taken from the only non-deleted city in the repository,
        /// provided it has exactly one code; otherwise the result is null.
        /// </summary>
        public string TryGetCityCode(DeliveryStreetAddress deliveryStreetAddress)
        {
            if (deliveryStreetAddress != null && !deliveryStreetAddress.IsDelimiter
                && !string.IsNullOrWhiteSpace(deliveryStreetAddress.City.PhoneCodes)
                && deliveryStreetAddress.City.PhoneCodes.Split(';').Count() == 1)
            {
                return deliveryStreetAddress.City.PhoneCodes;
            }

            if (citiesRepository.NotDeletedCities.Count == 1)
            {
                var city = citiesRepository.NotDeletedCities.Single();
                if (string.IsNullOrWhiteSpace(city.PhoneCodes) || city.PhoneCodes.Split(';').Count() != 1)
                {
                    return null;
                }

                return city.PhoneCodes;
            }

            return null;
        }

        private sealed partial class BlackListAddress
        {
            /// <summary>
            /// Together these four parts form the address being compared.
            /// </summary>
            private readonly Street street;
            private readonly string house;
            private readonly string building;
            private readonly string flat;

            /// <summary>
            /// Two addresses are equal when the street is equal by object equality and house,
            /// building and flat match exactly as strings. Two nulls count as equal for each part.
            /// </summary>
            private bool Equals(BlackListAddress other)
            {
                return Equals(street, other.street) && string.Equals(house, other.house) && string.Equals(building, other.building) && string.Equals(flat, other.flat);
            }
        }
    }
}
