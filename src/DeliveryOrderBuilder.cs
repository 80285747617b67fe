/*
 * Builds the editable DeliveryOrderEditRecord used by the delivery editor, either from an existing
 * AbstractDeliveryOrder or as a fresh order filled with defaults. For an existing order,
 * CreateDeliveryOrderEditRecord turns the stored items into a flat list of item records, per guest
 * or under one person, expanding split items, combos and hidden default modifiers. It then copies
 * customer, address, terminal, time, payment, discount and survey data, converting stored times
 * through the record's DateTimeProvider. New records go through AssignDefaultFields, which picks
 * operator, terminal, status, payment item, order type, duration and delivery time, and can be
 * prefilled from a search string or a customer. The injected repositories and a shared static
 * Random are the only state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Brarovo.Common;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Phone;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Plugin.Delivery.TimeZones;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Holds no per-record state, so one instance can build any number of records; everything it
    /// fills lives on the returned DeliveryOrderEditRecord.
    /// </summary>
    internal sealed class DeliveryOrderBuilder
    {
        /// <summary>
        /// Shared by every instance and read only by GenerateNewDeliveryNumber, which uses it only
        /// when random numbering is configured.
        /// </summary>
        private static readonly Random Random = new Random();
        /// <summary>
        /// Used only to ask whether an existing order is marked as conflicted.
        /// </summary>
        private readonly DeliveryOrderRepository deliveryOrderRepository;
        /// <summary>
        /// Source of the active terminals offered in the terminal list of both existing and new
        /// records.
        /// </summary>
        private readonly DeliveryTerminalRepository deliveryTerminalRepository;
        /// <summary>
        /// Supplies the sorted street entries that close every address list built here.
        /// </summary>
        private readonly IDeliveryStreetAddressRepository deliveryStreetAddressRepository;
        /// <summary>
        /// Queried for a terminal's exchange state, only for an existing DeliveryOrder that has a
        /// terminal.
        /// </summary>
        private readonly DeliveryExchangeStateRepository deliveryExchangeStateRepository;

        #region Constructors

        /// <summary>
        /// Only stores the repositories; no null checks are made, so a null argument surfaces as a
        /// NullReferenceException when that repository is first used.
        /// </summary>
        public DeliveryOrderBuilder(
            DeliveryOrderRepository deliveryOrderRepository,
            DeliveryExchangeStateRepository deliveryExchangeStateRepository,
            DeliveryTerminalRepository deliveryTerminalRepository,
            IDeliveryStreetAddressRepository deliveryStreetAddressRepository)
        {
            this.deliveryExchangeStateRepository = deliveryExchangeStateRepository;
            this.deliveryOrderRepository = deliveryOrderRepository;
            this.deliveryTerminalRepository = deliveryTerminalRepository;
            this.deliveryStreetAddressRepository = deliveryStreetAddressRepository;
        }

        #endregion

        /// <summary>
        /// Adds final-state lines to the common history according to displayStatus. The Delivered
        /// branch needs ActualTime, the Closed branch without ForceClosed needs both ActualTime and
        /// CloseTime, and the Cancelled branch needs CancelTime, because .Value on an empty
        /// nullable throws InvalidOperationException. Any other status adds nothing after the
        /// common lines.
        /// </summary>
        private string GetDeliveryHistory(AbstractDeliveryOrder deliveryOrder, DeliveryOrderDisplayStatus displayStatus)
        {
            var result = GetCommonDeliveryHistory(
                deliveryOrder.CreatedTime,
                deliveryOrder.ConfirmTime,
                deliveryOrder.PrintTime,
                deliveryOrder.CookingFinishTime,
                deliveryOrder.BillTime,
                deliveryOrder.SendTime);
            if (displayStatus == DeliveryOrderDisplayStatus.Delivered)
            {
                result.AppendLine(string.Format(
                    Resources.DeliveredStatusFormat,
                    deliveryOrder.ActualTime.Value.ToString("g")));
            }
            else if (displayStatus == DeliveryOrderDisplayStatus.Closed)
            {
                // A normally closed order always prints both the delivered and the closed line; a
                // force-closed order may lack either time, so each of its three lines is written
                // only when its time exists.
                if (!deliveryOrder.ForceClosed)
                {
                    result.AppendLine(string.Format(Resources.DeliveredStatusFormat, deliveryOrder.ActualTime.Value.ToString("g")));
                    result.AppendLine(string.Format(Resources.CloseStatusFormat, deliveryOrder.CloseTime.Value.ToString("g")));
                }
                else
                {
                    if (deliveryOrder.ActualTime != null)
                    {
                        result.AppendLine(string.Format(Resources.DeliveredStatusFormat,
                            deliveryOrder.ActualTime.Value.ToString("g")));
                    }

                    if (deliveryOrder.CloseTime != null)
                    {
                        result.AppendLine(string.Format(
                            Resources.CloseStatusFormat,
                            deliveryOrder.CloseTime.Value.ToString("g")));
                    }

                    if (deliveryOrder.ForceCloseTime != null)
                    {
                        result.AppendLine(string.Format(
                            Resources.ForceCloseStatusFormat,
                            deliveryOrder.ForceCloseTime.Value.ToString("g")));
                    }
                }
            }
            else if (displayStatus == DeliveryOrderDisplayStatus.Cancelled)
            {
                // Cancelled orders get one extra line, after the sent line of the common part.
                result.AppendLine(string.Format(Resources.CancelledStatusFormat, deliveryOrder.CancelTime.Value.ToString("g")));
            }

            return result.ToString();
        }

        /// <summary>
        /// A new order has only a creation time, so the remaining common lines show placeholders or
        /// are left out.
        /// </summary>
        private string GetNewDeliveryHistory(DateTime createdTime)
        {
            return GetCommonDeliveryHistory(createdTime).ToString();
        }

        /// <summary>
        /// Writes the history lines in a fixed order: created, confirmed, printed, cooked, sent,
        /// each time formatted with the "g" pattern (short date and short time of the current
        /// culture). The confirmed line appears only when a time exists or confirmation is enabled,
        /// and the cooked line only when its time exists. Example: a new order with confirmation
        /// disabled yields three lines, the creation time plus placeholder print and send lines.
        /// </summary>
        private StringBuilder GetCommonDeliveryHistory(
            DateTime createdTime,
            DateTime? confirmTime = null,
            DateTime? printTime = null,
            DateTime? cookingFinishedTime = null,
            DateTime? billTime = null,
            DateTime? sendTime = null)
        {
            var result = new StringBuilder();
            result.AppendLine(string.Format(Resources.DeliveryCreatedFormat, createdTime.ToString("g")));
            var deliveryConfirmationSettings = DeliveryConfirmationSettings.Instance;
            // When confirmation is enabled the confirmed line is shown even without a time, with
            // the EmptyHistoryItem placeholder marking the step as still pending.
            if (confirmTime.HasValue || (deliveryConfirmationSettings != null && deliveryConfirmationSettings.IsConfirmationEnabled))
            {
                var confirmItem = confirmTime.HasValue
                    ? confirmTime.Value.ToString("g")
                    : Resources.EmptyHistoryItem;
                result.AppendLine(string.Format(Resources.DeliveryConfirmedFormat, confirmItem));
            }

            string printItem;
            // Print time falls back to bill time, so an order that was billed but has no print
            // time still shows a time on the printed line.
            if (printTime.HasValue)
            {
                printItem = printTime.Value.ToString("g");
            }
            else if (billTime.HasValue)
            {
                printItem = billTime.Value.ToString("g");
            }
            else
            {
                printItem = Resources.EmptyHistoryItem;
            }

            result.AppendLine(string.Format(Resources.DeliveryPrintedFormat, printItem));
            if (cookingFinishedTime.HasValue)
            {
                result.AppendLine(string.Format(Resources.DeliveryCookedFormat, cookingFinishedTime.Value.ToString("g")));
            }

            var sendItem = sendTime.HasValue
                ? sendTime.Value.ToString("g")
                : Resources.EmptyHistoryItem;
            result.AppendLine(string.Format(Resources.DeliverySendedFormat, sendItem));
            return result;
        }

        /// <summary>
        /// Flattens one record lazily: the record itself, then all of its children when it is an
        /// IOrderItemTreeGroup, then, for parent product records only, extra zero-amount modifier
        /// records for schema modifiers that are hidden at their default amount and not already
        /// present as children. Because it is an iterator, each enumeration builds new modifier
        /// record instances, which is why callers here materialize the result with ToArray where
        /// they keep it.
        /// </summary>
        private static IEnumerable<OrderItemRecordBase> ToFlatEnumerable(OrderItemRecordBase record)
        {
            yield return record;
            var parentRecord = record as IOrderItemTreeGroup;
            if (parentRecord == null)
            {
                yield break;
            }

            foreach (var child in parentRecord.GetAllChildren())
            {
                yield return child;
            }

            // Only parent product records get the synthesized modifiers, and one without a product
            // ends the sequence after its children.
            if (parentRecord is OrderItemParentProductRecord)
            {
                if (record.Product == null)
                {
                    yield break;
                }

                // Merged groups from the product's schema and additions are walked, and each
                // binding in a group is a candidate modifier of that group.
                var schemaModifierList = record.Product.GetMergedGroupModifiersFromSchemaAndAdditions();
                foreach (var schemaModifierGroup in schemaModifierList)
                {
                    var modifierGroup = schemaModifierGroup.ProductGroup;
                    foreach (var choiceBinding in schemaModifierGroup.ChildBindings)
                    {
                        // Example: a binding with DefaultAmount 1 and HideIfDefaultAmount set,
                        // whose product matches no child record, yields one
                        // OrderItemModifierRecord built with 0 for that product in its group; a
                        // binding with DefaultAmount 0, or one already present as a child, yields
                        // nothing.
                        if (choiceBinding.DefaultAmount > 0 && choiceBinding.HideIfDefaultAmount &&
                            !parentRecord.GetAllChildren().Any(existingModifier => existingModifier.Product.Equals(choiceBinding.Product)))
                        {
                            yield return new OrderItemModifierRecord(
                                choiceBinding.Product, 
                                modifierGroup, 
                                0, 
                                (OrderItemParentProductRecord)parentRecord,
                                false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies customer data into the record. The email and phone lists are replaced with
        /// SetBulk before the main-or-first entry is chosen, so the choice is made from the
        /// customer's valid entries. The black-list flag is false when BlackListInfo is missing.
        /// </summary>
        private void FillCustomerFields(DeliveryOrderEditRecord record, Customer customer)
        {
            record.CustomerEmails.SetBulk(customer.ValidEmails.Select(e => new CustomerEmailRecord(e)));
            record.CustomerPhones.SetBulk(customer.ValidPhones.Select(p => new CustomerPhoneRecord(p)));
            record.CustomerName = customer.Name;
            // Stored comments use "\n" line breaks; they are converted to Environment.NewLine for
            // the editor, and a null comment stays null.
            record.CustomerComment = customer.Comment?.Replace("\n", Environment.NewLine);
            record.CustomerEmail = record.CustomerEmails.GetMainOrFirstData();
            record.CustomerPhone = record.CustomerPhones.GetMainOrFirstData();
            record.CustomerNick = customer.Nick;
            record.CustomerCardNumber = customer.CardNumber;
            record.CustomerSurname = customer.Surname;
            record.CustomerInBlackList = customer.BlackListInfo != null && customer.BlackListInfo.InBlackList;
            record.CustomerBlackListReason = customer.BlackListInfo?.BlackListReason;
            record.CustomerBraratroBizInfo = customer.BraratroBizInfo;
        }

        /// <summary>
        /// Each valid customer address becomes a list entry, sorted by its Text so the list order
        /// does not depend on storage order.
        /// </summary>
        private static IEnumerable<DeliveryStreetAddress> GetCustomerAdresses(Customer customer)
        {
            return customer.ValidAddresses.Select(a => new DeliveryStreetAddress(a)).OrderBy(a => a.Text);
        }

        /// <summary>
        /// Selects the customer email that equals the order's address with an ordinal,
        /// case-sensitive comparison; when none matches, a new email record is created, appended
        /// and selected, so the order's own address always ends up selected. The caller runs this
        /// only for a non-empty EmailAddress.
        /// </summary>
        private static void FillOrCreateCustomerEmail(DeliveryOrderEditRecord record, AbstractDeliveryOrder deliveryOrder)
        {
            record.CustomerEmail = record.CustomerEmails.FirstOrDefault(e => string.Equals(e.Email, deliveryOrder.EmailAddress));
            if (record.CustomerEmail == null)
            {
                var customerEmailRecord = new CustomerEmailRecord()
                                          {
                                              Email = deliveryOrder.EmailAddress
                                          };
                record.CustomerEmail = customerEmailRecord;
                record.CustomerEmails.Add(customerEmailRecord);
            }
        }

        /// <summary>
        /// A name already taken from the Customer wins; the order's CustomerName is used only when
        /// the record has none.
        /// </summary>
        private static void FillCustomerName(DeliveryOrderEditRecord record, AbstractDeliveryOrder deliveryOrder)
        {
            if (record.CustomerName == null)
            {
                record.CustomerName = deliveryOrder.CustomerName;
            }
        }

        /// <summary>
        /// Same matching as the email version, but the caller runs it unconditionally, so whatever
        /// PhoneNumber the order holds, including null, is matched against the list or added to it
        /// and selected.
        /// </summary>
        private static void FillOrCreateCustomerPhone(DeliveryOrderEditRecord record, AbstractDeliveryOrder deliveryOrder)
        {
            record.CustomerPhone = record.CustomerPhones.FirstOrDefault(p => string.Equals(p.PhoneNumber, deliveryOrder.PhoneNumber));
            if (record.CustomerPhone == null)
            {
                var filledPhone = new CustomerPhoneRecord()
                                  {
                                      PhoneNumber = deliveryOrder.PhoneNumber
                                  };
                record.CustomerPhone = filledPhone;
                record.CustomerPhones.Add(filledPhone);
            }
        }

        /// <summary>
        /// Converts a stored order into an edit record in dependent steps: status and item records
        /// first, then customer, addresses and terminals, then the order's own phone, email and
        /// name on top of the customer's, then terminal and time provider, then every time
        /// conversion, exchange problems, discounts, payments, texts, history and survey data.
        /// ValidateData, SubscribeToChildEvents, RecalculateSums(true) and CancelChanging run last,
        /// after every assignment.
        /// </summary>
        public DeliveryOrderEditRecord CreateDeliveryOrderEditRecord(AbstractDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrder));
            }

            // The record is constructed with an adjusted status, see GetDeliveryStatus, rather
            // than the stored one.
            var deliveryStatus = GetDeliveryStatus(deliveryOrder);
            var result = new DeliveryOrderEditRecord(deliveryOrder, deliveryOrder.Customer, deliveryStatus);
            // An external order that arrives without an operator is attributed to the current
            // session user; any other order keeps its stored operator, even when that is null.
            if (deliveryOrder.DeliveryOperator == null && deliveryOrder.IsExternalOrder())
            {
                result.DeliveryOperator = ServerSession.CurrentSession.GetCurrentUser();
            }
            else
            {
                result.DeliveryOperator = deliveryOrder.DeliveryOperator;
            }

            // Item records are rebuilt from scratch; each guest becomes a PersonRecord whose
            // parent is the root record.
            result.ItemRecords.Clear();
            result.Guests.Set(deliveryOrder.Guests.Select(guest => new PersonRecord(guest.Id, guest.Name, result.ItemRecords.RootRecord.Id, false, guest)));
            var currentCustomer = deliveryOrder.Customer;
            var customerName = currentCustomer?.Name ?? deliveryOrder.CustomerName;
            string customerSurname = currentCustomer?.Surname;
            // Three layouts: split between persons builds a block per guest, otherwise every item
            // goes under the first guest, and an order with no items gets only the empty
            // placeholder row.
            if (deliveryOrder.Items.Count > 0)
            {
                if (deliveryOrder.SplitBetweenPersons)
                {
                    AddItemRecordsByGuests(deliveryOrder, result);
                }
                else
                {
                    // Requires the order to have at least one guest, since First throws
                    // InvalidOperationException on an empty list.
                    var personRecord = result.Guests.First();
                    result.ItemRecords.Add(personRecord);
                    var firstPerson = result.ItemRecords.GetFirstPerson(customerSurname, customerName);

                    // Non-combo items are grouped by aggregation id; items without an id form the
                    // null-key group, which GetGroupedItems drops, and each remaining group of
                    // pieces becomes one compound record under the root.
                    var simpleItems = GetGroupedItems(
                        deliveryOrder.Items.Where(i => !i.ComboId.HasValue).OrderBy(r => r.Rank),
                        i => i.OrderItemsAggregationId,
                        g => GetSplittedOrderItem(g, firstPerson, result.ItemRecords.RootRecord.Id));

                    // Every item is grouped by ComboId, and each combo group needs a matching
                    // entry in Combos, since First throws when none has that Id.
                    var comboItems = GetGroupedItems(deliveryOrder.Items.OrderBy(r => r.Rank), i => i.ComboId, g => GetComboOrderItem(deliveryOrder.Combos.First(c => c.Id == g.Key), g, firstPerson, result.ItemRecords.RootRecord.Id));

                    // Plain items (neither combo nor split) are flattened with their children and
                    // hidden default modifiers, then materialized so the ParentId assignment below
                    // changes the same instances that get added.
                    var singleItems =
                        deliveryOrder.Items.Where(i => !i.ComboId.HasValue && !i.OrderItemsAggregationId.HasValue)
                            .OrderBy(r => r.Rank)
                            .Select(item => ToFlatEnumerable(new OrderItemRecord(item, personRecord)))
                            .Concat()
                            .ToArray();

                    // Only top-level product records are reparented to the root; their children
                    // keep the parents set when they were built.
                    foreach (var parentProductItemRecord in singleItems.OfType<OrderItemParentProductRecord>())
                    {
                        parentProductItemRecord.ParentId = result.ItemRecords.RootRecord.Id;
                    }

                    // Resulting list order is plain items, then combos, then split items; rank
                    // ordering holds only within each of these three groups.
                    var allItemRecords = singleItems
                        .Concat(comboItems)
                        .Concat(simpleItems);
                    result.ItemRecords.AddRange(allItemRecords);
                    result.ItemRecords.AddEmptyIfNotExists(customerSurname, customerName, false);
                }
            }
            else
            {
                result.ItemRecords.AddEmptyIfNotExists(customerSurname, customerName, deliveryOrder.SplitBetweenPersons);
            }

            // Conflict state comes from the repository by order id, not from the order object.
            result.HasConflict = deliveryOrderRepository.IsConflictedDelivery(deliveryOrder.Id);
            result.DeliveryDisplayStatus = DeliveryOrderDisplayStatus.GetDeliveryOrderDisplayStatus(deliveryOrder);
            if (currentCustomer is object)
            {
                FillCustomerFields(result, currentCustomer);
            }

            // Built before terminals and address data so the address list already contains the
            // order's own address.
            FillDeliveryStreetAddresses(deliveryOrder, result.DeliveryStreetAddresses);
            // Active terminals are combined with the order's own terminal through Union, so an
            // assigned terminal that is no longer active still appears, and one that is active
            // appears only once.
            var possibleTerminals = deliveryTerminalRepository.GetActiveTerminals();
            DeliveryTerminal deliveryTerminal = deliveryOrder.DeliveryTerminal;
            if (deliveryTerminal != null)
            {
                possibleTerminals = possibleTerminals.Union(deliveryTerminal.AsSequence());
            }

            result.DeliveryTerminals.SetBulk(possibleTerminals);
            result.UpdateAvailableDeliveryTerminals();

            // Run after FillCustomerFields so the order's own phone and email are selected from,
            // or added to, the customer's lists.
            FillOrCreateCustomerPhone(result, deliveryOrder);

            if (!string.IsNullOrEmpty(deliveryOrder.EmailAddress))
            {
                FillOrCreateCustomerEmail(result, deliveryOrder);
            }

            FillCustomerName(result, deliveryOrder);
            // The terminal is assigned after the terminal list is set; when there is none, the
            // provider is refreshed explicitly, since every conversion below reads
            // DateTimeProvider.
            result.FillAddressData(deliveryOrder.Address);
            result.DeliveryTerminal = deliveryTerminal;
            if (deliveryTerminal == null)
            {
                result.UpdateDateTimeProvider();
            }

            var timeProvider = result.DateTimeProvider;

            result.OrderType = deliveryOrder.OrderType;
            // OrderType must be set first because the fallback duration depends on its service
            // type; a stored duration always wins.
            result.DeliveryDurationInMinutes = deliveryOrder.DeliveryDurationInMinutes ?? CalculateTerminalDeliveryDurationOrDefault(result.OrderType.OrderServiceType, result.DeliveryTerminal);
            result.IsDeliveryDateSelectedManuallyForExternalOrder = deliveryOrder.IsDeliveryDateSelectedManuallyForExternalOrder;
            // Example with a duration of 45: for an automatic external order with no previous
            // terminal, delivery becomes now plus 45 minutes and IsDeliveryDateSetByUser is false;
            // for a manual one, or when PreviousDeliveryTerminal is set, the stored date is
            // converted and the user flag follows the stored value.
            if (result.IsDeliveryDateSelectedManuallyForExternalOrder != null)
            {
                if (result.IsDeliveryDateSelectedManuallyForExternalOrder.Value == false && result.PreviousDeliveryTerminal == null)
                {
                    // Если доставка автоматическая, то доставка к "текущий момент + время доставки"
                    result.DeliveryDateTime = timeProvider.Now.AddMinutes(result.DeliveryDurationInMinutes);
                }
                else
                {
                    result.DeliveryDateTime = timeProvider.ConvertTime(deliveryOrder.DeliveryDate);
                }

                result.IsDeliveryDateSetByUser = result.IsDeliveryDateSelectedManuallyForExternalOrder.Value;
            }
            else
            {
                // Если флаг не задан, оставляем старое поведение: время доставки считается заданным пользователем
                result.DeliveryDateTime = timeProvider.ConvertTime(deliveryOrder.DeliveryDate);
                result.IsDeliveryDateSetByUser = true;
            }

            // Stored times are converted to offsets in the provider's time zone, so they follow
            // the terminal chosen above.
            result.CreatedTime = timeProvider.ConvertTime(deliveryOrder.CreatedTime);
            result.ConfirmTime =
                                 deliveryOrder.ConfirmTime != null
                                     ? timeProvider.ConvertTime(deliveryOrder.ConfirmTime.Value)
                                     : (DateTimeOffset?)null;
            // Exchange problems are checked only for the DeliveryOrder subtype, with a separate
            // check for orders that have no terminal; HasExchangeProblem is true exactly when the
            // problem text is non-empty.
            if (deliveryOrder is DeliveryOrder)
            {
                if (deliveryTerminal == null)
                {
                    result.ExchangeProblem = DeliveryOrdersExchangeChecker.CheckDeliveryWithoutTerminalProblem(deliveryOrder as DeliveryOrder);
                }
                else
                {
                    var terminalExchangeState = deliveryExchangeStateRepository.GetDeliveryTerminalExchangeState(deliveryTerminal);
                    result.ExchangeProblem = DeliveryOrdersExchangeChecker.CheckExchangeProblem(deliveryOrder as DeliveryOrder, result.DeliveryDisplayStatus, terminalExchangeState);
                }

                result.HasExchangeProblem = !result.ExchangeProblem.IsNullOrEmpty();
            }

            // Discounts that ConvertDiscount cannot represent come back as null and are dropped
            // rather than shown.
            result.DiscountItems.Set(deliveryOrder.Discounts.Select(ConvertDiscount).Where(d => d != null));
            // Payment items get the record itself so they can refer to the order they belong to.
            result.PaymentItemRecords.Set(deliveryOrder.PaymentItems.Select(pt => new DeliveryPaymentItemRecord(pt, result)));
            result.Problem = deliveryOrder.Problem;
            if (result.Problem.Problem != null)
            {
                result.Problem.Problem = result.Problem.Problem.Replace("\n", Environment.NewLine);
            }

            result.DeliveryComment = deliveryOrder.Comment != null ? deliveryOrder.Comment.Replace("\n", Environment.NewLine) : null;
            result.DeliveryCancelCause = deliveryOrder.DeliveryCancelCause;
            result.DeliveryCancelComment = deliveryOrder.DeliveryCancelComment;
            result.Courier = deliveryOrder.Courier;
            result.ExternalCourierServiceData = deliveryOrder.EcsData;
            result.IsCourierSelectedManually = deliveryOrder.IsCourierSelectedManually;
            // Built here because it needs DeliveryDisplayStatus, which was assigned earlier from
            // the order.
            result.DeliveryHistory = GetDeliveryHistory(deliveryOrder, result.DeliveryDisplayStatus);
            result.Conception = deliveryOrder.Conception;
            result.MarketingSource = deliveryOrder.MarketingSource;
            result.PersonsCount = deliveryOrder.PersonsCount;
            result.SplitBetweenPersons = deliveryOrder.SplitBetweenPersons;
            // A location is created only when both coordinates exist; a single coordinate is
            // ignored.
            if (deliveryOrder.Latitude != null && deliveryOrder.Longitude != null)
            {
                result.OrderLocation = new OrderLocation(
                    deliveryOrder.Latitude.Value,
                    deliveryOrder.Longitude.Value);
            }

            result.PredictedCookingCompleteTime =
                deliveryOrder.PredictedCookingCompleteTime.HasValue
                    ? timeProvider.ConvertTime(deliveryOrder.PredictedCookingCompleteTime.Value)
                    : (DateTimeOffset?)null;
            result.PredictedDeliveryTime =
                deliveryOrder.PredictedDeliveryTime.HasValue
                    ? timeProvider.ConvertTime(deliveryOrder.PredictedDeliveryTime.Value)
                    : (DateTimeOffset?)null;
            result.IsCustomerAuthorizedInBraratroBiz = deliveryOrder.IsCustomerAuthorizedInBraratroBiz;
            result.OpinionComment = deliveryOrder.OpinionComment;
            result.DateLatestSurvey = currentCustomer?.DateLatestSurvey != null
                ? timeProvider.ConvertTime(currentCustomer.DateLatestSurvey.Value)
                : (DateTimeOffset?)null;
            // Opinion marks hold the stored responses plus one empty response for each not-deleted
            // survey item without a response. Example: five survey items with two answered give
            // two filled and three empty records.
            result.OpinionMarks.Set(deliveryOrder.OpinionMarks.Select(itemResponse =>
                new SurveyItemResponseRecord(itemResponse)));
            result.OpinionMarks.AddRange(
                EntityManager.INSTANCE.GetAllNotDeleted<SurveyItem>()
                    .Except(deliveryOrder.OpinionMarks.Select(itemResponse => itemResponse.SurveyItem))
                    .Select(surveyItem => new SurveyItemResponseRecord(surveyItem)));
            result.Zone = deliveryOrder.Zone;
            result.LastVerifiedDeliveryRestrictionsHash = deliveryOrder.LastVerifiedDeliveryRestrictionsHash;
            result.ValidateData();
            result.SubscribeToChildEvents();
            result.RecalculateSums(true);
            result.CancelChanging();
            return result;
        }

        /// <summary>
        /// Builds the address list in sections: the customer's sorted addresses, then the order's
        /// own address if it is not yet listed, then a delimiter when anything was added, then all
        /// delivery streets. When the order address has no Line1 or is already matched, the bare
        /// street is added instead, provided no street entry for it exists. Example: no customer
        /// and no address gives only the streets, without a delimiter.
        /// </summary>
        private void FillDeliveryStreetAddresses(
            AbstractDeliveryOrder deliveryOrder, BindingList<DeliveryStreetAddress> deliveryStreetAddresses)
        {
            var customer = deliveryOrder.Customer;
            if (customer is object)
            {
                deliveryStreetAddresses.SetBulk(GetCustomerAdresses(customer));
            }

            var deliveryAddress = deliveryOrder.Address;
            if (deliveryAddress != null && 
                !deliveryAddress.Line1.IsNullOrEmpty() && 
                !deliveryStreetAddresses.Any(a => a.Match(deliveryAddress)))
            {
                var newAddress = deliveryAddress.ToAddress();
                deliveryStreetAddresses.Add(new DeliveryStreetAddress(newAddress));
            }
            else if (deliveryAddress?.Street != null &&
                !deliveryAddress.Street.IsEmpty &&
                !deliveryStreetAddresses.Any(s => s.IsStreet && s.Street.Equals(deliveryAddress.Street)))
            {
                deliveryStreetAddresses.Add(new DeliveryStreetAddress(deliveryAddress.Street, deliveryAddress.Index, null));
            }

            if (deliveryStreetAddresses.Count > 0)
            {
                // The delimiter separates personal addresses from the general street list and is
                // omitted when there are no personal addresses.
                deliveryStreetAddresses.Add(DeliveryStreetAddress.GetDelimiter());
            }   
            deliveryStreetAddresses.AddRange(GetDeliveryStreets());
        }

        /// <summary>
        /// An order with no terminal still shown as NEW is treated as UNCONFIRMED while
        /// confirmation is enabled; orders with a terminal keep their stored status.
        /// </summary>
        private static DeliveryStatus GetDeliveryStatus(AbstractDeliveryOrder deliveryOrder)
        {
            DeliveryStatus deliveryStatus = deliveryOrder.DeliveryStatus;
            if (deliveryOrder.DeliveryTerminal == null)
            {
                var deliveryConfirmationSettings = DeliveryConfirmationSettings.Instance;
                var isConfirmationEnabled = deliveryConfirmationSettings != null && deliveryConfirmationSettings.IsConfirmationEnabled;
                if (deliveryStatus == DeliveryStatus.NEW && isConfirmationEnabled)
                {
                    deliveryStatus = DeliveryStatus.UNCONFIRMED;
                }
            }

            return deliveryStatus;
        }

        /// <summary>
        /// Maps a stored discount to its editor item. Card discount types become a CardDiscountItem
        /// when a card id is stored and a SimpleDiscountItem otherwise, and a flexible-sum mode
        /// restores the stored sum. Service fee types become a rounding-sum or
        /// rounding-price-per-unit item carrying the stored sum. Any other type, a service fee with
        /// neither rounding kind, or a card type flagged by IsIikoCard51Discount yields null, which
        /// the caller filters out.
        /// </summary>
        private static BaseDiscountItem ConvertDiscount(DeliveryDiscount discount)
        {
            var discountType = discount.DiscountCardType as DiscountCardType;
            var serviceFeeType = discount.DiscountCardType as ServiceFeeDiscountType;
            if (serviceFeeType == null && discountType == null) return null;
            if (discountType != null)
            {
                if (discountType.IsIikoCard51Discount) return null;
                // The card entity is loaded by id through EntityManager, and the stored card
                // number is passed alongside it.
                var result = discount.DiscountCardId != null
                    ? new CardDiscountItem(
                          discountType,
                          EntityManager.INSTANCE.Get<DiscountCard>(
                              discount.DiscountCardId.Value), discount.CardNumber)
                    : new SimpleDiscountItem(discountType);
                if (discountType.Mode == DiscountCardMode.FLEXIBLE_SUM)
                {
                    result.SetSum(discount.DiscountOrIncreaseSum);
                }

                return result;
            }

            if (discount.DiscountCardType.IsRoundingSum())
            {
                return new RoundSumDiscountItem(serviceFeeType) { DiscountSum = discount.DiscountOrIncreaseSum };
            }
            if (discount.DiscountCardType.IsRoundingPricePerInit())
            {
                return new RoundPricePerUnitDiscountItem(serviceFeeType) { DiscountSum = discount.DiscountOrIncreaseSum };
            }
            return null;
        }

        /// <summary>
        /// Groups items by the selector, drops the group whose key is null, and concatenates the
        /// records produced for each group; the result is lazy. Example: keys A, A, null, B give a
        /// group of two for A and one for B, and the null-key item is not included.
        /// </summary>
        private static IEnumerable<OrderItemRecordBase> GetGroupedItems(IEnumerable<DeliveryOrderItem> items, 
                                                                        Func<DeliveryOrderItem, Guid?> groupingSelector,
                                                                        Func<IGrouping<Guid?, DeliveryOrderItem>, IEnumerable<OrderItemRecordBase>> resultSelector)
        {
            return items.GroupBy(groupingSelector).Where(g => g.Key.HasValue).SelectMany(resultSelector);
        }

        /// <summary>
        /// Picks a duration in minutes by service type: courier and pickup first ask the terminal
        /// service synchronously through CallSync when a terminal exists, falling back to their own
        /// configured defaults when there is no terminal or the service returns null. Any other
        /// service type throws UnsupportedEnumValueException.
        /// </summary>
        private static long CalculateTerminalDeliveryDurationOrDefault(OrderServiceType orderServiceType, DeliveryTerminal terminal)
        {
            if (orderServiceType == OrderServiceType.DELIVERY_BY_COURIER)
            {
                long? courierDeliveryDurationInMinutes = null;
                if (terminal != null) courierDeliveryDurationInMinutes = ServiceClientFactory.TerminalDeliveryDurationService.GetCourierDeliveryDurationInMinutes(terminal).CallSync();
                return courierDeliveryDurationInMinutes != null
                           ? (long)courierDeliveryDurationInMinutes
                           : DeliveryRestrictions.Instance.DefaultDeliveryDurationInMinutes;
            }
            if (orderServiceType == OrderServiceType.DELIVERY_PICKUP)
            {
                long? selfServiceDeliveryDurationInMinutes = null;
                if (terminal != null) selfServiceDeliveryDurationInMinutes = ServiceClientFactory.TerminalDeliveryDurationService.GetSelfServiceDeliveryDurationInMinutes(terminal).CallSync();
                return selfServiceDeliveryDurationInMinutes != null
                    ? (long)selfServiceDeliveryDurationInMinutes
                    : CafeSetup.INSTANCE.DeliverySettings.DefaultSelfServiceDeliveryDurationInMinutes;
            }

            throw new UnsupportedEnumValueException<OrderServiceType>(orderServiceType);
        }

        /// <summary>
        /// Builds one block per guest: items are sorted by rank, grouped by GuestId, and each group
        /// is added after its guest record as plain items, combos, then split items. Guests without
        /// items are appended afterwards, person sums are recalculated, and the empty placeholder
        /// row goes under the last guest.
        /// </summary>
        private static void AddItemRecordsByGuests(AbstractDeliveryOrder deliveryOrder, DeliveryOrderEditRecord result)
        {
            foreach (var itemsByGuestId in deliveryOrder.Items.OrderBy(r => r.Rank).GroupBy(item => item.GuestId.GetValueOrDefault()))
            {
                // Items with no GuestId fall into the Guid.Empty group, and Single throws unless
                // exactly one guest has that group's id.
                var newGuest = result.Guests.Single(guest => guest.Id == itemsByGuestId.Key);
                result.ItemRecords.Add(newGuest);
                var itemRecordsByGuest = GetGroupedItems(
                    itemsByGuestId.Where(i => !i.ComboId.HasValue),
                    i => i.OrderItemsAggregationId,
                    g => GetSplittedOrderItem(g, newGuest));

                var comboItemRecordsByGuest = GetGroupedItems(
                    itemsByGuestId,
                    i => i.ComboId,
                    g => GetComboOrderItem(deliveryOrder.Combos.First(c => c.Id == g.Key), g, newGuest));

                var singlesByGuest =
                    itemsByGuestId.Where(i => !i.ComboId.HasValue && !i.OrderItemsAggregationId.HasValue)
                        .Select(item => ToFlatEnumerable(new OrderItemRecord(item, newGuest)))
                        .Concat()
                        .ToArray();

                result.ItemRecords.AddRange(singlesByGuest.Concat(comboItemRecordsByGuest).Concat(itemRecordsByGuest));
            }

            // Compares every item with every guest, so a guest whose id matches no item still gets
            // its own block.
            var guestsWithoutItems = result.Guests.Where(guest => deliveryOrder.Items.All(item => item.GuestId.GetValueOrDefault() != guest.Id));
            foreach (var guestWithoutItems in guestsWithoutItems)
            {
                result.ItemRecords.Add(guestWithoutItems);
            }

            result.ItemRecords.RecalculatePersonSums();
            result.ItemRecords.AddEmptyIfNotExists(result.ItemRecords.GetAllGuests().Last(), true);
        }

        /// <summary>
        /// Turns the pieces of one split item into a compound record. More than two pieces throws;
        /// ordering by !MainPiece puts the main piece first, since false sorts before true.
        /// Example: two halves, one marked MainPiece, give a main part and an additional part, both
        /// flagged additional, with the rank and common modifiers taken from the main piece; a
        /// single piece gives a main part only.
        /// </summary>
        private static IEnumerable<OrderItemRecordBase> GetSplittedOrderItem(IEnumerable<DeliveryOrderItem> items, PersonRecord personRecord, Guid? parentId = null)
        {
            var deliveryOrderItems = (items as DeliveryOrderItem[]) ?? items.ToArray();
            if (deliveryOrderItems.Length > 2)
            {
                throw new InvalidOperationException();
            }

            var array = deliveryOrderItems.OrderBy(o => !o.MainPiece).ToArray();
            var isAdditional = array.Length == 2;

            var rank = array[0].Rank;
            var mainPart = new CompoundItemComponentRecord(array[0], personRecord, isAdditional)
                               {
                                   Rank = rank
                               };
            CompoundItemComponentRecord additional = null;
            if (isAdditional)
            {
                additional = new CompoundItemComponentRecord(array[1], personRecord, true);
            }

            var commonModifiers = array[0].Modifiers.Where(m => m.Common);
            // OrderItemsAggregationId.Value is safe here because GetGroupedItems has already
            // dropped the null-key group.
            var parentRecord =
                new CompoundOrderItemRecord(
                    array.First().OrderItemsAggregationId.Value,
                    mainPart,
                    additional,
                    personRecord,
                    commonModifiers,
                    false) { Rank = rank };
            if (parentId != null)
            {
                parentRecord.ParentId = parentId.Value;
            }

            // Returns the compound record followed by all of its children, ready to be added in
            // this order.
            return parentRecord.GetItemWithAllChildren();
        }

        /// <summary>
        /// Builds one combo record from its items: split pieces become compound records and the
        /// rest plain records, all under a ComboOrderItemRecord with the combo's id, name and
        /// price. SourceId and ProgramId fall back to their default values, while Price must be
        /// present since .Value is read. The combo is returned flattened with its children.
        /// </summary>
        private static IEnumerable<OrderItemRecordBase> GetComboOrderItem(DeliveryOrderComboInfo comboInfo,
                                                                         IEnumerable<DeliveryOrderItem> items, 
                                                                         PersonRecord personRecord,
                                                                         Guid? parentId = null)
        {
            var compound = GetGroupedItems(
                items,
                i => i.OrderItemsAggregationId,
                g => GetSplittedOrderItem(g, personRecord)).OfType<CompoundOrderItemRecord>();
            var simple = items.Where(i => !i.OrderItemsAggregationId.HasValue).Select(i => new OrderItemRecord(i, personRecord));
            var record = new ComboOrderItemRecord(comboInfo.Id, comboInfo.Name, comboInfo.SourceId.GetValueOrDefault(), comboInfo.ProgramId.GetValueOrDefault(), simple.Concat<OrderItemParentProductRecord>(compound), personRecord, comboInfo.Price.Value);
            if (parentId != null)
            {
                record.ParentId = parentId.Value;
            }

            return ToFlatEnumerable(record);
        }

        /// <summary>
        /// Creates an empty order with a fresh id, a number from GenerateNewDeliveryNumber (null
        /// unless random numbering is configured) and all defaults.
        /// </summary>
        public DeliveryOrderEditRecord CreateNewDeliveryOrderEditRecord(bool isAnonymousGuest)
        {
            var result = new DeliveryOrderEditRecord(Guid.NewGuid(), GenerateNewDeliveryNumber(), isAnonymousGuest);
            AssignDefaultFields(result);
            result.CancelChanging();
            return result;
        }

        /// <summary>
        /// The search text is normalized with the current culture and the configured country code;
        /// if the result matches a phone pattern it becomes the only and selected phone, otherwise
        /// the raw, unnormalized text becomes the customer name.
        /// </summary>
        public DeliveryOrderEditRecord CreateNewDeliveryOrderEditRecord(string searchString)
        {
            var newDeliveryOrderEditRecord = CreateNewDeliveryOrderEditRecord(false);
            var searchStringNormalized = PhoneUtils.Normalize(
                searchString, LocalizationHelper.CultureName, countryPhoneCode: CafeSetup.INSTANCE.CountryPhoneCode);
            if (PhoneUtils.IsMatch(searchStringNormalized))
            {
                newDeliveryOrderEditRecord.CustomerPhones.Add(new CustomerPhoneRecord { PhoneNumber = searchStringNormalized });
                newDeliveryOrderEditRecord.CustomerPhone = newDeliveryOrderEditRecord.CustomerPhones[0];
            }
            else
            {
                newDeliveryOrderEditRecord.CustomerName = searchString;
            }

            return newDeliveryOrderEditRecord;
        }

        /// <summary>
        /// Creates a new order for a known customer: defaults first, then customer fields, which
        /// overwrite what the defaults left empty, then the address list, phone choice, marketing
        /// source and the customer's main or first address.
        /// </summary>
        public DeliveryOrderEditRecord CreateNewDeliveryOrderEditRecord(Customer customer, string searchString)
        {
            if (customer == null)
            {
                throw new ArgumentNullException(nameof(customer));
            }

            var result = new DeliveryOrderEditRecord(Guid.NewGuid(), GenerateNewDeliveryNumber(), customer);
            AssignDefaultFields(result);
            FillCustomerFields(result, customer);

            // Replaces the street-only list set by AssignDefaultFields; Union drops entries equal
            // to earlier ones, and the delimiter is included even when the customer has no
            // addresses.
            result.DeliveryStreetAddresses.SetBulk(
                GetCustomerAdresses(customer).Union(
                    DeliveryStreetAddress.GetDelimiter().AsSequence()).Union(GetDeliveryStreets()));

            SetMainPhoneToDeliveryRecordIfNeed(result, searchString);
            result.MarketingSource = customer.MarketingSource;
            var customerAddress = customer.MainOrFirstAddress;
            if (customerAddress != null)
            {
                result.FillAddressData(customerAddress);
            }

            return result;
        }

        /// <summary>
        /// Selects a customer phone from the search text only when it is unambiguous: a non-blank
        /// text must be a plain substring of exactly one phone. Example: "1234" inside one of two
        /// numbers selects that number, but inside both it leaves the selection unchanged.
        /// </summary>
        private static void SetMainPhoneToDeliveryRecordIfNeed(DeliveryOrderEditRecord record, string searchString)
        {
            if (searchString.IsNullOrWhiteSpace())
            {
                return;
            }

            var customerPhoneRecords =
                record.CustomerPhones.Where(customerPhone => customerPhone.PhoneNumber.Contains(searchString)).ToList();
            if (customerPhoneRecords.Count != 1)
            {
                return;
            }

            var customerPhoneRecord = customerPhoneRecords.Single();
            record.CustomerPhone = customerPhoneRecord;
        }

        /// <summary>
        /// For a customer linked to a counteragent, counteragent credit types that need no extra
        /// authorization are considered first: with several, an empty payment item is returned so
        /// one can be chosen; with exactly one, it is preset with the counteragent; with none, the
        /// general default applies. The method returns null when no default payment type can be
        /// found.
        /// </summary>
        private static DeliveryPaymentItemRecord GetDefaultPaymentItem(DeliveryOrderEditRecord editRecord)
        {
            if (editRecord.Customer?.LinkedCounteragent != null)
            {
                var creditTypes = EntityManager.INSTANCE.GetAllNotDeleted<CreditPaymentType>(p => p.UseInDeliveryForCounteragents && !p.AuthByCounteragent && !p.AuthByEmployee).ToList();
                if (creditTypes.Count > 1)
                {
                    return new DeliveryPaymentItemRecord(editRecord);
                }
                var creditPaymentType = creditTypes.FirstOrDefault();
                if (creditPaymentType != null)
                {
                    return new DeliveryPaymentItemRecord(creditPaymentType, editRecord)
                                   {
                                       Properties =
                                           new CreditPaymentItemProperties(editRecord.Customer.LinkedCounteragent)
                                   };
                }
            }

            var paymentType = GetDefaultPaymentType(CafeSetup.INSTANCE.DeliverySettings.DefaultPaymentTypeId);
            if (paymentType == null)
            {
                return null;
            }

            var result = new DeliveryPaymentItemRecord(paymentType, editRecord);
            result.ClearPaymentItemData();
            return result;
        }

        /// <summary>
        /// Only visible, non-external types qualify. The configured id is tried first, then the
        /// predefined cash type, then the first type in the CASH group; null means none exists.
        /// </summary>
        private static PaymentType GetDefaultPaymentType(Guid paymentTypeId)
        {
            var paymentTypes = EntityManager.INSTANCE.GetAllNotDeleted<PaymentType>(pt => !pt.HideInFront && pt.PaymentProcessingType != PaymentProcessingType.EXTERNAL);
            var defaultPaymentType = paymentTypes.SingleOrDefault(pt => pt.Id == paymentTypeId) ??
                                     paymentTypes.SingleOrDefault(pt => pt.Id == PredefinedGuids.PAYMENT_TYPE_CASH.Id);
            if (defaultPaymentType == null)
            {
                defaultPaymentType = paymentTypes.FirstOrDefault(pt => pt.PaymentGroup == PaymentGroup.CASH);
            }

            return defaultPaymentType;
        }

        /// <summary>
        /// Fills a new record in dependent order: the terminal is chosen before the creation time
        /// so that Now comes from the right provider, and the order type before the duration and
        /// delivery time. A terminal is preselected only when exactly one is active. With
        /// confirmation enabled the status is UNCONFIRMED with no confirm time; otherwise it is NEW
        /// and confirmed at creation.
        /// </summary>
        private void AssignDefaultFields(DeliveryOrderEditRecord result)
        {
            result.DeliveryOperator = ServerSession.CurrentSession.GetCurrentUser();
            result.DeliveryTerminals.SetBulk(deliveryTerminalRepository.GetActiveTerminals());
            result.UpdateAvailableDeliveryTerminals();
            if (result.DeliveryTerminals.Count == 1)
            {
                result.DeliveryTerminal = result.DeliveryTerminals[0];
            }
            else
            {
                result.UpdateDateTimeProvider();
            }

            var createdTime = result.DateTimeProvider.Now;
            result.CreatedTime = createdTime;
            var deliveryConfirmationSettings = DeliveryConfirmationSettings.Instance;
            var isConfirmationEnabled = deliveryConfirmationSettings != null && deliveryConfirmationSettings.IsConfirmationEnabled;
            result.DeliveryStatus = isConfirmationEnabled ? DeliveryStatus.UNCONFIRMED : DeliveryStatus.NEW;
            if (!isConfirmationEnabled)
            {
                result.ConfirmTime = createdTime;
            }

            result.DeliveryStreetAddresses.SetBulk(GetDeliveryStreets());
            result.DeliveryDisplayStatus = isConfirmationEnabled
                                               ? DeliveryOrderDisplayStatus.Unconfirmed
                                               : DeliveryOrderDisplayStatus.WaitCooking;
            // The default payment item is added only if one was found; an empty record is then
            // ensured in either case.
            var defaultPaymentItem = GetDefaultPaymentItem(result);
            if (defaultPaymentItem != null)
            {
                result.PaymentItemRecords.AddRecord(defaultPaymentItem);
            }

            result.PaymentItemRecords.AddEmptyRecordIfNotExists();
            // The self-service-only setting selects the pickup order type; otherwise the courier
            // type is used, and GetDefaultOrderType throws if none is configured.
            result.OrderType = GetDefaultOrderType(CafeSetup.INSTANCE.DeliverySettings.ServiceType == DeliverySettingsServiceType.SELF_SERVICE_ONLY);
            result.DeliveryDurationInMinutes = CalculateTerminalDeliveryDurationOrDefault(result.OrderType.OrderServiceType, result.DeliveryTerminal);
            // Example: created at 12:00 with a 60-minute duration gives a delivery time of 13:00,
            // marked as not chosen by the user.
            result.DeliveryDateTime = createdTime.AddMinutes(result.DeliveryDurationInMinutes);
            result.IsDeliveryDateSetByUser = false;
            result.DeliveryHistory = GetNewDeliveryHistory(result.CreatedTime.DateTime);
            result.Courier = null;
            result.IsCourierSelectedManually = false;
            // Adds an empty placeholder item row under the customer's surname and name when a
            // customer is attached, otherwise under the typed customer name.
            if (result.Customer != null)
            {
                result.ItemRecords.AddEmptyIfNotExists(result.Customer.Surname, result.Customer.Name, false);
            }
            else
            {
                result.ItemRecords.AddEmptyIfNotExists(result.CustomerName, null, false);
            }

            result.SubscribeToChildEvents();
            result.CancelChanging();
        }

        /// <summary>
        /// Returns the first not-deleted order type for the service type that is flagged as its
        /// default; a missing flag counts as false, and no match throws InvalidOperationException.
        /// </summary>
        private static OrderType GetDefaultOrderType(bool isSelfService)
        {
            var serviceType = isSelfService ? OrderServiceType.DELIVERY_PICKUP :
                        OrderServiceType.DELIVERY_BY_COURIER;
            var result = EntityManager.INSTANCE.GetAllNotDeleted<OrderType>().FirstOrDefault(
                type => type.OrderServiceType == serviceType && type.DefaultForServiceType.GetValueOrDefault());
            if (result != null)
            {
                return result;
            }

            throw new InvalidOperationException(Resources.DefaultOrderTypeWasNotFound);
        }

        /// <summary>
        /// Returns null unless random numbering is configured; otherwise a number from 0 to 99999
        /// in invariant culture with no padding, for example 4217 gives "4217".
        /// </summary>
        private static string GenerateNewDeliveryNumber()
        {
            if (CafeSetup.INSTANCE.DeliverySettings.DeliveryNumberGenerationOption !=
                DeliveryNumberGenerationOption.RANDOM)
            {
                return null;
            }
            return Random.Next(100000).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each call asks the repository again, so every list built here gets its own set of street
        /// entries.
        /// </summary>
        private IEnumerable<DeliveryStreetAddress> GetDeliveryStreets()
        {
            return deliveryStreetAddressRepository.GetSortedDeliveryStreetAddresses();
        }
    }
}
