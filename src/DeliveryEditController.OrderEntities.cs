/*
 * Turns the data of a delivery order edit record into domain entities: order guests, order items,
 * discounts and the customer, and also computes average survey marks for an order. Each
 * CreateOrUpdate method reuses the entity the record already refers to (Source, SourceItem,
 * Customer) and otherwise builds a new one, then copies the edited values onto it. Item records
 * are flattened. A plain item gives one entity, a compound item gives a primary piece and an
 * optional secondary piece tied by the compound's id, and a combo recurses into its children.
 * Customer saving sets main phone and email flags first, may offer a similar existing customer to
 * reuse, and then merges phones, emails and address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Services;

namespace Brarovo.Plugin.Delivery
{
    internal sealed partial class DeliveryEditController
    {
        /// <summary>
        /// Example: courier marks 4 and 5 and one food mark 3 give AvgCourierMark 4.5, AvgFoodMark
        /// 3, AvgOperatorMark null and AvgMark 4.0.
        /// </summary>
        private static void CalculateAverageMarks(DeliveryOrder result)
        {
            // Every survey type is seeded with null, so types without marks read back as null on
            // the lookups below instead of throwing KeyNotFoundException.
            var avgMarks = SurveyType.VALUES.ToDictionary(surveyType => surveyType, _ => (double?)null);

            foreach (var surveyMarks in result.OpinionMarks.GroupBy(itemResponse => itemResponse.SurveyItem.Type,
                                                                    itemResponse => itemResponse.Mark))
                avgMarks[surveyMarks.Key] = surveyMarks.Any() ? surveyMarks.Average() : (double?)null;

            result.AvgCourierMark = avgMarks[SurveyType.COURIER];
            result.AvgOperatorMark = avgMarks[SurveyType.DELIVERY_OPERATOR];
            result.AvgFoodMark = avgMarks[SurveyType.DELIVERY_FOOD];
            // The overall mark averages all individual marks, not the per-type averages, so a type
            // with many marks weighs more.
            result.AvgMark = result.OpinionMarks.Any() ? result.OpinionMarks.Select(itemResponse => itemResponse.Mark).Average() : (double?)null;
        }

        /// <summary>
        /// An existing guest keeps its id and order and only gets the edited name; the id, order
        /// and name are passed in only when a new guest is created.
        /// </summary>
        private static DeliveryOrderGuest CreateOrUpdateDeliveryGuest(PersonRecord personRecord, DeliveryOrder deliveryOrder)
        {
            DeliveryOrderGuest deliveryGuest = personRecord.Source;

            // Create new deliveryGuest
            if (deliveryGuest == null)
                deliveryGuest = new DeliveryOrderGuest(personRecord.Id, deliveryOrder, personRecord.PersonName);
            // Or update existing one
            else
                deliveryGuest.Name = personRecord.PersonName;

            return deliveryGuest;
        }

        /// <summary>
        /// Deferred iterator: entities are created and mutated only while the caller enumerates the
        /// result. Empty records are skipped, and record types other than the three handled here
        /// yield nothing.
        /// </summary>
        private static IEnumerable<DeliveryOrderItem> CreateOrUpdateDeliveryItems(IEnumerable<OrderItemRecordBase> itemRecords, DeliveryOrder deliveryOrder)
        {
            foreach (var item in itemRecords.Where(i => !i.IsEmpty))
            {
                if (item is OrderItemRecord)
                {
                    OrderItemRecord orderItem = item as OrderItemRecord;
                    yield return CreateOrUpdateDeliveryItem(orderItem, deliveryOrder);
                }
                else if (item is CompoundOrderItemRecord)
                {
                    CompoundOrderItemRecord compoundOrderItem = item as CompoundOrderItemRecord;
                    // Both pieces get the compound's id as aggregation id, which also marks them
                    // as split.
                    var firstPiece = CreateOrUpdateDeliveryItem(compoundOrderItem.PrimaryComponent, deliveryOrder, compoundOrderItem.Id);
                    firstPiece.MainPiece = true;
                    // The compound's own comment replaces the trimmed component comment set inside
                    // CreateOrUpdateDeliveryItem, and it is not trimmed here.
                    firstPiece.Comment = item.Comment;
                    if (compoundOrderItem.SecondaryComponent != null)
                    {
                        var secondPiece = CreateOrUpdateDeliveryItem(compoundOrderItem.SecondaryComponent, deliveryOrder, compoundOrderItem.Id);
                        secondPiece.MainPiece = false;
                        // The secondary piece is yielded before the primary one, because the
                        // primary piece is yielded only after its compound-level modifiers are
                        // added.
                        yield return secondPiece;
                    }
                    // This must run after CreateOrUpdateDeliveryItem, which sets the modifier list
                    // from the component's own children; compound modifiers with a positive amount
                    // are then appended with ToModel(true).
                    firstPiece.Modifiers.AddRange(compoundOrderItem.Children.Where(c => c.Amount > decimal.Zero)
                                                                             .OfType<OrderItemModifierRecord>()
                                                                             .Select(mr => mr.ToModel(true)));
                    yield return firstPiece;
                }
                else if (item is ComboOrderItemRecord)
                {
                    var comboOrderItem = item as ComboOrderItemRecord;
                    // Combo children can be plain, compound or nested combo records, so the same
                    // method recurses into them.
                    var deliveryItems = CreateOrUpdateDeliveryItems(comboOrderItem.Children, deliveryOrder);
                    foreach (var deliveryItem in deliveryItems)
                        yield return deliveryItem;
                }
            }
        }

        /// <summary>
        /// Rank, order and the initial values go to the constructor only for new items; an existing
        /// item keeps its rank and gets amount, price, product, sum, deletion state and comment
        /// from the record.
        /// </summary>
        private static DeliveryOrderItem CreateOrUpdateDeliveryItem(OrderItemRecord itemRecord, DeliveryOrder deliveryOrder, Guid? aggregationId = null)
        {
            DeliveryOrderItem deliveryItem = itemRecord.SourceItem;
            // A new item has not gone to the kitchen yet, so it is stored as not printed.
            if (deliveryItem == null)
                deliveryItem = new DeliveryOrderItem(itemRecord.Id, itemRecord.Rank, deliveryOrder, itemRecord.Amount,
                    itemRecord.Price, itemRecord.ComboId, itemRecord.ComboGroupId, itemRecord.Product, itemRecord.Sum,
                    false, itemRecord.Comment.TrimSafe(), SessionOrderItemPreparationStatus.NotPrinted);
            else
            {
                deliveryItem.Amount = itemRecord.Amount;
                deliveryItem.Price = itemRecord.Price;
                deliveryItem.Product = itemRecord.Product;
                deliveryItem.Sum = itemRecord.Sum;
                deliveryItem.Deleted = itemRecord.IsDeleted;
                deliveryItem.DeletionMethod = itemRecord.DeletionMethod;
                deliveryItem.Comment = itemRecord.Comment.TrimSafe();
            }

            // Set on both paths: plain items get a null aggregation id and Splitted false, and
            // compound pieces get the compound id and Splitted true.
            deliveryItem.OrderItemsAggregationId = aggregationId;
            deliveryItem.Splitted = aggregationId.HasValue;
            deliveryItem.ComboId = itemRecord.ComboId;
            deliveryItem.ComboGroupId = itemRecord.ComboGroupId;
            deliveryItem.Size = itemRecord.Size;
            deliveryItem.GuestId = itemRecord.Person.Id;
            deliveryItem.Waiter = itemRecord.Waiter;
            deliveryItem.PricePredefined = itemRecord.PricePredefined;

            // Only modifiers with an amount above zero are taken, mapped with ToModel(false),
            // unlike the compound-level modifiers mapped with true.
            deliveryItem.Modifiers.Set(itemRecord.Children.OfType<OrderItemModifierRecord>()
                                                          .Where(modifier => modifier.Amount > decimal.Zero)
                                                          .Select(mr => mr.ToModel(false)));

            return deliveryItem;
        }

        /// <summary>
        /// Discount sums come from the discounts service for the whole record and are matched to
        /// each discount item by discount type.
        /// </summary>
        private static IEnumerable<DeliveryDiscount> CreateOrUpdateDeliveryDiscounts(DeliveryOrderEditRecord record, DeliveryOrder deliveryOrder)
        {
            var appliedDiscounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(record, record.DiscountItems, false).ToList();
            foreach (var discount in record.DiscountItems)
            {
                // An existing discount on the order with a matching type keeps its id; otherwise a
                // fresh Guid is used.
                var discountId = deliveryOrder.Discounts.FirstOrDefault(d => d.DiscountCardType.Equals(discount.DiscountType))?.Id ?? Guid.NewGuid();
                // SingleOrDefault throws if the service returns more than one applied discount of
                // the same type.
                var appliedDiscount = appliedDiscounts.SingleOrDefault(d => d.Discount.DiscountType.Equals(discount.DiscountType));
                var sum = appliedDiscount?.GetDiscountSum() ?? decimal.Zero;
                // A flexible-sum card whose computed sum is zero is dropped; any other discount is
                // yielded even with a zero sum.
                if (discount.DiscountCardType == null || discount.DiscountCardType.Mode != DiscountCardMode.FLEXIBLE_SUM || sum != decimal.Zero)
                {
                    var deliveryDiscount = new DeliveryDiscount(discountId, deliveryOrder, discount.DiscountType, sum);
                    if (discount is CardDiscountItem cardDiscountItem)
                    {
                        deliveryDiscount.CardNumber = cardDiscountItem.CardNumber;
                        deliveryDiscount.DiscountCardId = cardDiscountItem.Card.Id;
                    }
                    yield return deliveryDiscount;
                }
            }
        }


        private Customer CreateOrUpdateCustomer(DeliveryOrderEditRecord record)
        {
            // Runs first so the record's phone and email lists carry correct main flags before
            // anything below reads them.
            SetPhonesEmailsMain(record);

            Customer customer = record.Customer;

            // Search for similar customers
            if (customer == null && !record.IsSavedDeliveryOrder)
            {
                Customer similarCustomer = record.CustomerPhone != null && record.CustomerName != null
                    ? SearchForSimilarCustomer(record.CustomerPhone.PhoneNumber, record.CustomerName, record.CustomerSurname)
                    : null;
                if (similarCustomer != null && GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm,
                        Properties.Resources.DeliveryCustomerIsSimilarShouldReplaceQuestionFormat.With(string.Format(Properties.Resources.DeliveryCustomerNameSurnameFormat,
                                similarCustomer.Surname, similarCustomer.Name).Trim(), record.CustomerPhone)) == System.Windows.Forms.DialogResult.Yes)
                {
                    customer = similarCustomer;
                }
            }

            // Update existing Customer
            if (customer != null)
            {
                // Optional fields keep the stored value when the record's value is empty. The name
                // is always overwritten with Trim, not TrimSafe, so CustomerName must not be null.
                customer.CardNumber = record.CustomerCardNumber.IsNullOrEmpty() ? customer.CardNumber : record.CustomerCardNumber.TrimSafe();
                customer.Comment = record.CustomerComment.IsNullOrEmpty() ? customer.Comment : record.CustomerComment.TrimSafe();
                customer.Name = record.CustomerName.Trim();
                customer.Nick = record.CustomerNick.IsNullOrEmpty() ? customer.Nick : record.CustomerNick.TrimSafe();
                customer.Surname = record.CustomerSurname.IsNullOrEmpty() ? customer.Surname.TrimSafe() : record.CustomerSurname.TrimSafe();
                customer.Gender = record.CustomerAdditionalInfo.Gender;
                var braratroBizInfo = customer.BraratroBizInfo;
                // Stored Braratro info is replaced only while it carries no net id.
                if (braratroBizInfo?.BraratroNetId == null)
                {
                    customer.BraratroBizInfo = record.CustomerBraratroBizInfo;
                }

                if (record.IsSurveyChanged)
                {
                    customer.DateLatestSurvey = record.DateTimeProvider.Now.DateTime;
                }
                // The first stored marketing source is kept; the record's value only fills an
                // empty one.
                if (customer.MarketingSource == null)
                {
                    customer.MarketingSource = record.MarketingSource;
                }
            }
            // Create a new one
            else
            {
                // The new customer's discount card type comes from the card discount whose number
                // equals the entered customer card number, compared untrimmed.
                var discountCardItem = record.DiscountItems.OfType<CardDiscountItem>().FirstOrDefault(d => d.CardNumber == record.CustomerCardNumber);
                customer = new Customer(Guid.NewGuid(), false, default(bool?), personalDataStatus: PersonalDataStatus.PROVIDED,
                    dateConsentFrom: record.CustomerAdditionalInfo.PdpInfo.ConsentDateFrom, dateConsentTo: record.CustomerAdditionalInfo.PdpInfo.ConsentDateTo,
                    dateProcessingFrom: record.CustomerAdditionalInfo.PdpInfo.ProcessingDateFrom, dateProcessingTo: record.CustomerAdditionalInfo.PdpInfo.ProcessingDateTo,
                    name: record.CustomerName.Trim(), surname: record.CustomerSurname.TrimSafe(), nick: record.CustomerNick.TrimSafe(),
                    comment: record.CustomerComment.TrimSafe(), cardNumber: record.CustomerCardNumber.TrimSafe(), discountCardType: discountCardItem?.DiscountCardType,
                    gender: record.CustomerAdditionalInfo.Gender)
                {
                    MarketingSource = record.MarketingSource,
                    BraratroBizInfo = record.CustomerBraratroBizInfo
                };
            }

            // From here both paths overwrite phones, emails, address, birthdate, notification
            // flags and black-list info, which is rebuilt on every save.
            CreateOrUpdateCustomerPhones(customer, record);
            CreateOrUpdateCustomerEmails(customer, record);
            CreateOrUpdateCustomerAddress(customer, record);
            customer.Birthdate = record.CustomerAdditionalInfo.Birthdate;
            customer.ReceivesOrderStatusNotifications = record.CustomerAdditionalInfo.PdpInfo.ReceivesOrderStatusNotifications;
            customer.ReceivesLoyaltySystemNotifications = record.CustomerAdditionalInfo.PdpInfo.ReceivesLoyaltySytemNotifications;
            customer.ReceivesPromotionalNotifications = record.CustomerAdditionalInfo.PdpInfo.ReceivesPromotionalNotifications;
            customer.BlackListInfo = new BlackListInfo(record.CustomerBlackListReason.TrimSafe()) { InBlackList = record.CustomerInBlackList };
            return customer;
        }

        /// <summary>
        /// Each entry is flagged main only if it equals the selected one; with no selection the
        /// existing flags stay unchanged.
        /// </summary>
        private static void SetPhonesEmailsMain(DeliveryOrderEditRecord record)
        {
            if (record.CustomerEmail != null)
            {
                foreach (var email in record.CustomerEmails)
                    email.IsMain = email.Equals(record.CustomerEmail);
            }

            if (record.CustomerPhone != null)
            {
                foreach (var phone in record.CustomerPhones)
                    phone.IsMain = phone.Equals(record.CustomerPhone);
            }
        }

        private Customer SearchForSimilarCustomer(string phoneNumber, string customerName, string customerSurname)
        {
            // Example: name "Anna Maria" and surname "Smith" give the words Anna, Maria and Smith;
            // blank words from extra spaces are dropped.
            string[] newNames = customerName.Split(' ').Union((customerSurname ?? string.Empty).Split(' ')).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
            // Customers are refreshed before the phone lookup.
            BrdCommonEntitiesManager.Instance.UpdateCustomers();
            Customer[] matchedCustomers = BrdCommonEntitiesManager.Instance.GetCustomersByPhone(phoneNumber)
                .Where(c => AreNamesSetsSame(c.SurnameAndName.Split(' '), newNames)).ToArray();
            if (matchedCustomers.Length == 0)
                return null;
            if (matchedCustomers.Length == 1)
                return matchedCustomers[0];
            // Among several matches the most recently created wins, with Id as a tie-breaker so
            // the choice is stable.
            return matchedCustomers.OrderByDescending(c => c.DateCreated).ThenBy(c => c.Id).First();
        }

        /// <summary>
        /// True when one name set is contained in the other, ignoring case. Example: stored "Smith
        /// Anna" against Anna, Maria and Smith has an intersection of 2, equal to the stored count,
        /// so it matches. Intersect counts distinct words, so a repeated word lowers the
        /// intersection below its set's count.
        /// </summary>
        private static bool AreNamesSetsSame(ICollection<string> names1, ICollection<string> names2)
        {
            int intersectingNamesCount = names1.Intersect(names2, StringComparer.CurrentCultureIgnoreCase).Count();
            return names1.Count == intersectingNamesCount || names2.Count == intersectingNamesCount;
        }

        private static void CreateOrUpdateCustomerPhones(Customer customer, DeliveryOrderEditRecord record)
        {
            // Null or blank stored phones are removed first. Stored phones missing from the record
            // are kept, and record phones are added only when no stored phone has exactly the same
            // number string.
            customer.Phones.RemoveAll(p => (p?.PhoneNumber).IsNullOrWhiteSpace());
            foreach (var newCustomerPhone in record.CustomerPhones)
            {
                var existingCustomerPhone =
                    customer.Phones.FirstOrDefault(phone => phone.PhoneNumber.Equals(newCustomerPhone.PhoneNumber));
                if (existingCustomerPhone == null)
                    customer.Phones.Add(newCustomerPhone.ToCustomerPhone());
            }

            // Main flags are reset by exact number comparison, so exactly the stored phones with
            // the selected number end up main.
            if (record.CustomerPhone != null)
            {
                foreach (var phone in customer.Phones)
                {
                    phone.IsMain = phone.PhoneNumber == record.CustomerPhone.PhoneNumber;
                }
            }
        }

        private static void CreateOrUpdateCustomerEmails(Customer customer, DeliveryOrderEditRecord record)
        {
            // Same merge as for phones: blank or null emails are dropped, existing ones kept, and
            // new addresses added by exact string match.
            customer.Emails.RemoveAll(e => (e?.Email).IsNullOrWhiteSpace());
            foreach (var newCustomerEmail in record.CustomerEmails)
            {
                var existingCustomerEmail =
                    customer.Emails.FirstOrDefault(email => email.Email.Equals(newCustomerEmail.Email));
                if (existingCustomerEmail == null)
                    customer.Emails.Add(newCustomerEmail.ToCustomerEmail());
            }

            // After the merge, the main flag follows the selected email by exact address
            // comparison.
            if (record.CustomerEmail != null)
            {
                foreach (var email in customer.Emails)
                {
                    email.IsMain = email.Email == record.CustomerEmail.Email;
                }
            }
        }
    }
}
