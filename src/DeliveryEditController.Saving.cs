/*
 * Turns the delivery editor's record into a delivery order entity and passes it to the repository,
 * either as a plain save or as a move to another terminal. It also backs editor actions:
 * registering the customer as a guest through the BraratroCard5 service facade, applying an exact
 * sum to a payment row, and dialing the customer or courier through the PBX. CreateOrUpdateEntity
 * is the core: it either builds a new order or overwrites the record's source order, then copies
 * items, guests, combos, payments, discounts and feedback onto it. SaveData and MoveData both go
 * through it, so a record field reaches storage only if it is copied there. Both call methods
 * follow one sequence: validate the phone using the delivery address's city code, normalize it
 * (optionally with a country code replacement), then dial.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Brarovo.Data;
using JetBrains.Annotations;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Phone;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;
using Brarovo.UI.Pbx;
using System.Globalization;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    ///     Контроллер, отвечающий за создание записи EditWindow.
    /// </summary>
    internal sealed partial class DeliveryEditController : CachedEntityEditController<Data.DeliveryOrder, DeliveryOrderEditRecord>
    {
        /// <summary>
        /// Returns true only when the registration request went through without a
        /// BraratroCard5Exception. An anonymous guest yields false silently, while a missing phone
        /// or a service error also shows an error box. Missing settings throw instead of returning
        /// false.
        /// </summary>
        [MustUseReturnValue]
        private bool RegisterGuestInBraratroCard5(DeliveryOrderEditRecord record, BraratroCard51PaymentType paymentType)
        {
            if (braratroCard51Settings == null)
            {
                throw new InvalidOperationException("braratroCard51Settings is null while trying to register guest in iikoCard5");
            }
            if (record.IsAnonymousGuest)
            {
                return false;
            }
            // This check must come before the request is built, because the request reads
            // CustomerPhone.Value.
            if (record.CustomerPhone == null)
            {
                Log.ErrorFormat("Cusomer with id '{0}' has no phone number", record.Customer.Id);
                GuiUtil.ShowErrorMessage(
                    Framework.Common.MainFormInstance.MainForm,
                    string.Format(
                        Resources.IikoCard5ErrorMessageFormat,
                        string.Format(Resources.UnableToRegisterGuestInIikoCard5, "iikoCard"),
                        Resources.InputPhone));
                return false;
            }
            try
            {
                var request = new Quarimex.Pos.Contracts.Data.Guests.RegisterGuestRequest
                {
                    Name = record.CustomerName,
                    Surname = record.CustomerSurname,
                    PhoneNumber = record.CustomerPhone.Value,
                    ReferrerId = record.ReferrerId,
                };
                // Only BraratroCard5Exception is handled below; any other exception propagates to
                // the caller.
                braratroCard5ServiceFacade.RegisterGuest(request, braratroCard51Settings);
                return true;
            }
            catch (BraratroCard5Exception ex)
            {
                Log.Error(ex.Message, ex);
                GuiUtil.ShowErrorMessage(
                    Framework.Common.MainFormInstance.MainForm,
                    string.Format(Resources.IikoCard5ErrorMessageFormat, string.Format(Resources.UnableToRegisterGuestInIikoCard5, "iikoCard"), ex.Message));
                return false;
            }
        }

        public void ExactSums(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItemRecord)
        {
            // The controller adds no logic of its own; the record adjusts the sum for the given
            // payment row.
            editRecord.ExactSum(paymentItemRecord);
        }

        public void PbxCallToCustomer(DeliveryOrderEditRecord editRecord)
        {
            // The city code from the delivery address is passed to both validation and
            // normalization, so both steps use the same local context.
            var cityCode = TryGetCityCode(editRecord.DeliveryStreetAddress);
            // A missing phone and an invalid phone produce the same message, and no call is placed
            // in either case.
            if (editRecord.CustomerPhone == null || !PhoneUtils.Validate(editRecord.CustomerPhone.PhoneNumber,
                Common.LocalizationHelper.CultureName, cityCode, CafeSetup.INSTANCE.CountryPhoneCode))
            {
                GuiUtil.ShowErrorMessage(Framework.Common.MainFormInstance.MainForm, Resources.PhoneIsInvalid);
                return;
            }

            var countryCodeReplacement = CafeSetup.INSTANCE.PbxSettings.CountryCodeReplacement;
            // An empty replacement setting selects plain normalization; otherwise the replacement
            // value is passed to the replacement-aware variant.
            var phone = countryCodeReplacement.IsNullOrEmpty()
                ? PhoneUtils.Normalize(editRecord.CustomerPhone.PhoneNumber, Common.LocalizationHelper.CultureName, cityCode, CafeSetup.INSTANCE.CountryPhoneCode)
                : PhoneUtils.NormalizeWithCountryCodeReplacement(editRecord.CustomerPhone.PhoneNumber, Common.LocalizationHelper.CultureName,
                cityCode, CafeSetup.INSTANCE.CountryPhoneCode, countryCodeReplacement);

            PbxManager.Instance.CallTo(phone, editRecord.CustomerName);
        }

        public void PbxCallToCourier(DeliveryOrderEditRecord editRecord)
        {
            Data.User courier = editRecord.Courier;
            DeliveryExternalCourierServiceData ecsData = editRecord.ExternalCourierServiceData;
            // A staff courier takes precedence over external courier service data; a call is
            // refused only when neither is present.
            if(courier == null && ecsData == null)
            {
                GuiUtil.ShowErrorMessage(Framework.Common.MainFormInstance.MainForm, Resources.DeliveryCourierIsNotSelected);
                return;
            }

            // If a staff courier is set but has no cell phone, the external service phone is not
            // tried; the empty check below stops the call.
            string courierPhone = courier != null ? courier.CellPhone : ecsData.CourierPhone;
            string courierName = courier != null ? courier.NameLocal : ecsData.CourierName;
            
            if (courierPhone.IsNullOrEmpty())
            {
                GuiUtil.ShowErrorMessage(Framework.Common.MainFormInstance.MainForm, Resources.DeliveryCourierPhoneIsEmpty);
                return;
            }

            var cityCode = TryGetCityCode(editRecord.DeliveryStreetAddress);
            if (!PhoneUtils.Validate(courierPhone, Common.LocalizationHelper.CultureName, cityCode, CafeSetup.INSTANCE.CountryPhoneCode))
            {
                GuiUtil.ShowErrorMessage(Framework.Common.MainFormInstance.MainForm, Resources.PhoneIsInvalid);
                return;
            }

            var countryCodeReplacement = CafeSetup.INSTANCE.PbxSettings.CountryCodeReplacement;
            var phone = countryCodeReplacement.IsNullOrEmpty()
                ? PhoneUtils.Normalize(courierPhone, Common.LocalizationHelper.CultureName, cityCode, CafeSetup.INSTANCE.CountryPhoneCode)
                : PhoneUtils.NormalizeWithCountryCodeReplacement(courierPhone, Common.LocalizationHelper.CultureName,
                cityCode, CafeSetup.INSTANCE.CountryPhoneCode, countryCodeReplacement);

            PbxManager.Instance.CallTo(phone, courierName);
        }

        /// <summary>
        /// Создает или обновляет монстра - заказ
        /// </summary>
        private Data.DeliveryOrder CreateOrUpdateEntity(DeliveryOrderEditRecord record)
        {
            // Pickup orders get no address. Every other service type gets one built from the
            // trimmed text fields, while street, region and cartography id are copied as they are.
            var address = record.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP ? null
                : new DeliveryAddress(
                record.DeliveryLine1.TrimSafe(),
                record.DeliveryLine2.TrimSafe(),
                record.DeliveryHouse.TrimSafe(),
                record.DeliveryBuilding.TrimSafe(),
                record.DeliveryFlat.TrimSafe(),
                record.DeliveryEntrance.TrimSafe(),
                record.DeliveryFloor.TrimSafe(),
                record.DeliveryDoorphone.TrimSafe(),
                record.DeliveryAddressComment.TrimSafe(),
                record.DeliveryStreet,
                record.DeliveryRegion,
                record.DeliveryExternalCartographyId,
                null,
                null)
                { Index = record.DeliveryIndex };

            // A missing phone or email is stored as an empty string rather than null.
            var customerPhone = record.CustomerPhone?.PhoneNumber.Trim() ?? string.Empty;
            var customerEmail = record.CustomerEmail?.Email.TrimSafe() ?? string.Empty;
            var customer = record.Customer;
            // The linked customer's name wins over the name typed in the editor.
            var customerName = customer?.Name.TrimSafe() ?? record.CustomerName.TrimSafe();
            var deliveryNumber = record.DeliveryNumber;
            var deliveryTerminal = record.DeliveryTerminal;
            var deliveryNumberNotDefined = deliveryNumber.IsNullOrEmpty();
            var protocolSupported = deliveryTerminal != null && deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.DELIVERY_NUMBER_SEQUENT);
            var orderIsCancelled = record.DeliveryStatus == DeliveryStatus.CANCELLED;
            // A number is generated only when none is set and either the terminal cannot number
            // deliveries sequentially or the order is cancelled. For example, an empty number with
            // a supporting terminal and a non-cancelled status stays empty, while the same order
            // with no terminal gets a random number.
            var generateDeliveryNumber = deliveryNumberNotDefined && (!protocolSupported || orderIsCancelled);

            if (generateDeliveryNumber)
            {
                // Next(100000) yields 0 to 99999, formatted without padding, so 4271 becomes
                // "4271". Uniqueness is not checked here.
                var deliveryNumberBase = Random.Next(100000);
                deliveryNumber = deliveryNumberBase.ToString(CultureInfo.InvariantCulture);
            }

            // Drafts are never saved or cancelled, so a saved order's source is a delivery order.
            var resultDeliveryOrder = (Data.DeliveryOrder)record.SourceDeliveryOrder;

            // Without a source order a new entity is built from the core fields. Fields shared by
            // both paths are assigned after this branch.
            if (resultDeliveryOrder == null)
            {
                var deliveryOrderId = record.DeliveryId;
                // Anonymous guests get no customer entity; otherwise the customer is created or
                // updated from the record.
                var orderCustomer = record.IsAnonymousGuest ? null : CreateOrUpdateCustomer(record);
                var deliveryStatus = record.DeliveryStatus;
                var phoneNumber = customerPhone;
                var orderSum = record.OrderSum;
                var orderAddress = address;
                var deliveryDate = record.GetDeliveryDateTime();
                var deliveryProblem = record.Problem;
                var orderDeliveryNumber = deliveryNumber;
                var orderOrderType = record.OrderType;
                var createdTime = record.CreatedTime;

                resultDeliveryOrder = new Data.DeliveryOrder(deliveryOrderId, orderCustomer, deliveryStatus, phoneNumber,
                    orderSum, orderAddress, deliveryDate, deliveryProblem, orderDeliveryNumber, orderOrderType, createdTime.DateTime, record.SplitBetweenPersons);
            }
            else
            {
                // update
                resultDeliveryOrder.Address = address;
                // The update path keeps a customer only when the record already references one,
                // whereas the creation path decides by IsAnonymousGuest.
                resultDeliveryOrder.Customer = record.Customer != null ? CreateOrUpdateCustomer(record) : null;
                resultDeliveryOrder.DeliveryDate = record.GetDeliveryDateTime();
                resultDeliveryOrder.DeliveryStatus = record.DeliveryStatus;
                resultDeliveryOrder.OrderSum = record.OrderSum;
                resultDeliveryOrder.PhoneNumber = customerPhone;
                resultDeliveryOrder.DeliveryNumber = deliveryNumber;
                resultDeliveryOrder.Problem = record.Problem;
                resultDeliveryOrder.SplitBetweenPersons = record.SplitBetweenPersons;
                resultDeliveryOrder.OrderType = record.OrderType;
            }

            // Discounts are built only after the order exists, since the order is passed to the
            // conversion.
            var deliveryDiscounts = CreateOrUpdateDeliveryDiscounts(record, resultDeliveryOrder);

            resultDeliveryOrder.OrderId = record.OrderId;
            resultDeliveryOrder.DeliveryDurationInMinutes = record.DeliveryDurationInMinutes;
            resultDeliveryOrder.ConfirmTime = record.ConfirmTime?.DateTime;
            resultDeliveryOrder.PredictedCookingCompleteTime = record.PredictedCookingCompleteTime?.DateTime;
            resultDeliveryOrder.PredictedDeliveryTime = record.PredictedDeliveryTime?.DateTime;
            resultDeliveryOrder.DeliveryOperator = record.DeliveryOperator;
            resultDeliveryOrder.Conception = record.Conception;
            // Set replaces the collection's contents, so discounts removed in the editor disappear
            // from the entity.
            resultDeliveryOrder.Discounts.Set(deliveryDiscounts);
            resultDeliveryOrder.AppliedManualConditions.Set(record.AppliedManualConditions.Select(mc => new AppliedManualCondition(mc)));
            
            resultDeliveryOrder.Comment = record.DeliveryComment.TrimSafe();
            resultDeliveryOrder.CustomerName = customerName;
            resultDeliveryOrder.EmailAddress = customerEmail;
            // Uses the same pickup test that decided above whether an address is built.
            resultDeliveryOrder.IsSelfService = record.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP;
            resultDeliveryOrder.DeliveryTerminal = deliveryTerminal;
            resultDeliveryOrder.TerminalId = deliveryTerminal?.Id;
            resultDeliveryOrder.DeliveryCancelCause = record.DeliveryCancelCause;
            resultDeliveryOrder.DeliveryCancelComment = record.DeliveryCancelComment;
            resultDeliveryOrder.MarketingSource = record.MarketingSource;
            resultDeliveryOrder.Courier = record.Courier;
            resultDeliveryOrder.EcsData = record.ExternalCourierServiceData;
            resultDeliveryOrder.IsCourierSelectedManually = record.IsCourierSelectedManually;
            // Only non-empty payment rows are converted and kept.
            resultDeliveryOrder.PaymentItems.Set(record.PaymentItemRecords.GetNotEmpty().Select(pr => DeliveryPaymentItemConverter.Create(resultDeliveryOrder, pr)));
            resultDeliveryOrder.Items.Set(CreateOrUpdateDeliveryItems(record.ItemRecords.GetAllItemsForSave(), resultDeliveryOrder));

            // Ranks are renumbered from zero in collection order, so three items get 0, 1 and 2
            // whatever ranks they had before.
            var rank = 0;
            foreach (var deliveryOrderItem in resultDeliveryOrder.Items)
            {
                deliveryOrderItem.Rank = rank++;
            }

            // Guests are rebuilt from scratch from the record's guest list below.
            resultDeliveryOrder.Guests.Clear();
            // Takes the first non-root guest. If it still carries the default numbered name for
            // guest 1 and a customer name or surname is entered, it is renamed from the customer.
            // Trim removes the padding the format leaves when one part is empty.
            var rootPerson = record.ItemRecords.GetAllGuests().FirstOrDefault(person => !person.IsRoot);
            var isNameOrSurnameAssigned = !record.CustomerSurname.IsNullOrWhiteSpace()
                || !record.CustomerName.IsNullOrWhiteSpace();

            if ((rootPerson?.PersonName == string.Format(Resources.GuestWithNumber, 1)) && isNameOrSurnameAssigned)
            {
                rootPerson.PersonName = string.Format(Resources.DeliveryCustomerNameSurnameFormat,
                        record.CustomerSurname, record.CustomerName).Trim();
            }

            // The root guest is excluded; every other guest is created or updated against this
            // order.
            resultDeliveryOrder.Guests.Set(record.ItemRecords.GetAllGuests().Where(p => !p.IsRoot).Select(person => CreateOrUpdateDeliveryGuest(person, resultDeliveryOrder)));

            SetComboInformation(record, resultDeliveryOrder);
            // Every item must point to a guest in the rebuilt list. Otherwise the exception below
            // lists the items and guests, and nothing reaches the repository, because saving
            // happens only after this method returns.
            var orphanedItems = resultDeliveryOrder.Items
                .Where(i => !resultDeliveryOrder.Guests.Select(g => g.Id).Contains(i.GuestId.GetValueOrFakeDefault()))
                .ToArray();
            if (orphanedItems.Any())
            {
                throw new InvalidOperationException($"There are order items with invalid reference to guests. Order: {resultDeliveryOrder.Id},\r\nOrder items: {string.Join(", ", orphanedItems.Select(i => $"Product = '{i.Product.NameLocal}' ({i.Id}) -> guestId = {i.GuestId.GetValueOrFakeDefault()}"))}.\r\nGuests: {string.Join(",", resultDeliveryOrder.Guests.Select(g => $"Guest = {g.Name} ({g.Id})"))}.");
            }

            resultDeliveryOrder.PersonsCount = record.PersonsCount;

            // Latitude and longitude are either both taken from the record or both cleared.
            if (record.OrderLocation != null)
            {
                resultDeliveryOrder.Latitude = record.OrderLocation.Latitude;
                resultDeliveryOrder.Longitude = record.OrderLocation.Longitude;
            }
            else
            {
                resultDeliveryOrder.Latitude = resultDeliveryOrder.Longitude = null;
            }

            resultDeliveryOrder.IsCustomerAuthorizedInBraratroBiz = record.IsCustomerAuthorizedInBraratroBiz;
            resultDeliveryOrder.OpinionComment = record.OpinionComment;
            // Only marks with a Like value are kept; unanswered survey items are dropped.
            resultDeliveryOrder.OpinionMarks
                .Set(
                    record.OpinionMarks
                        .Where(responseRecord => responseRecord.Like.HasValue)
                        .Select(i => new SurveyItemResponse(i.SurveyItem, i.Like.Value, resultDeliveryOrder.Id)));
            // Averages are computed after the marks have been replaced, so they reflect the
            // current set.
            CalculateAverageMarks(resultDeliveryOrder);
            resultDeliveryOrder.Zone = record.Zone;
            resultDeliveryOrder.LastVerifiedDeliveryRestrictionsHash = record.LastVerifiedDeliveryRestrictionsHash;
            resultDeliveryOrder.LastDefaultTerminalDeliveryDurationInMinutes = record.DefaultTerminalDeliveryDurationInMinutes;
            resultDeliveryOrder.BraratroCard5Coupon = record.BraratroCard5Coupon;

            return resultDeliveryOrder;
        }

        /// <summary>
        /// Builds the entity and saves it in one step. The second repository argument is passed as
        /// null.
        /// </summary>
        protected override SaveDataResult SaveData(DeliveryOrderEditRecord record)
        {
            Data.DeliveryOrder deliveryOrder = CreateOrUpdateEntity(record);
            return deliveryOrderRepository.Save(deliveryOrder, null);
        }

        private SaveDataResult MoveData(DeliveryOrderEditRecord record, Data.DeliveryOrder orderToOldTerminal)
        {
            // Validation runs before the entity is built, so a failed check leaves the source
            // order untouched and returns an unsuccessful result.
            if (!ValidateRecord(record) || !CustomValidation(record))
            {
                return new SaveDataResult(false);
            }

            Data.DeliveryOrder deliveryOrder = CreateOrUpdateEntity(record);
            // The order being moved and the order handed to the old terminal are both passed to
            // the repository.
            var saveDataResult = deliveryOrderRepository.Move(deliveryOrder, null, orderToOldTerminal);
            if (saveDataResult.Succeed)
            {
                //После успешного перемещения сбрасываем все изменения, чтобы
                //небыло подтверждения закрытия окна без сохранения
                record.CancelChanging();
            }
            // On failure the record keeps its changes, so the editor still treats them as unsaved.
            return saveDataResult;
        }

        /// <summary>
        /// Builds one combo info per combo row in the item records and replaces the order's combos
        /// with them. Casting Amount to int drops any fractional part, so 2.7 becomes 2.
        /// </summary>
        private void SetComboInformation(DeliveryOrderEditRecord record, Data.DeliveryOrder result)
        {
            result.Combos.Set(record.ItemRecords.OfType<ComboOrderItemRecord>().Select(comboRecord => new DeliveryOrderComboInfo
            (
                comboRecord.Id,
                result,
                comboRecord.Name,
                (int)comboRecord.Amount,
                comboRecord.PriceForView,
                comboRecord.SourceId)
            {
                ProgramId = comboRecord.ProgramId
            }));
        }
    }
}
