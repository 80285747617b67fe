/*
 * Holds the editable state of one delivery order: customer, address, terminal, items, payments,
 * discounts, dates and statuses. Most setters store a value and call Changed with the property
 * name. Item and payment list events run RecalculateSums, which derives the pre-discount sum, the
 * discount and increase totals, the order sum, an automatic amount for a lone payment and the cash
 * change. The delivery terminal supplies a DateTimeProvider that moves the created, delivery and
 * confirm times into the terminal's zone. GetPropertyError validates one property at a time
 * against edit rights, status, editing step and the protocols the terminal supports, then adds
 * information messages. After construction, SubscribeToChildEvents must be called before list
 * changes propagate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Quarimex.Pos.Contracts.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using braratro.PosConnect.Protocol.Data;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.Plugin.Delivery.TimeZones;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Common.DiscountCards;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.DeliveryRestrictions.Restrictions;
using Brarovo.Common.Interfaces;
using Brarovo.Common.Licensing;
using Brarovo.Common.Services.DeliveryServices;
using Brarovo.Framework.Common.Currency;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Common;
using Brarovo.Common.Extensions;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.BRDCustomers.Customers;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.Validation;
using Brarovo.Common.Services.DeliveryServices.Restrictions;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Edit-time model behind IDelivery. sourceDeliveryOrder is null for an order that has never
    /// been saved, and IsSavedDeliveryOrder, CanEdit, CanChangeDeliveryTerminal and several
    /// validations branch on that.
    /// </summary>
    internal sealed class DeliveryOrderEditRecord : EditRecord, IDelivery
    {
        #region Constants

        /// <summary>
        /// Length limit for UAE house details, and for the flat under the UAE system, used when the
        /// terminal lacks UAE_ADDRESSING_SYSTEM_INCREASE_DETAILS_LENGTH. Terminals that have it
        /// allow 500, and without the UAE system the limit is 10.
        /// </summary>
        private const int OldTerminalUaeAddressDetailsMaxLength = 100;
        /// <summary>
        /// Used by DiscountButtonText: the Discount or Increase label, then the signed percent. For
        /// example, a 30 discount on 200 fills it with the Discount label and -15.
        /// </summary>
        private const string discountOrIncraceFormat = "{0} {1}%";

        #endregion

        #region Fields

        /// <summary>
        /// The order this record was loaded from, or null for a new order. It never changes
        /// afterwards, so the original order type and delivery date used by validation always refer
        /// to the loaded state.
        /// </summary>
        private readonly AbstractDeliveryOrder sourceDeliveryOrder;
        private readonly Customer customer;
        private readonly bool isAnonymousGuest;
        private readonly CustomerAdditionalInfoModel customerAdditionalInfo;
        /// <summary>
        /// Set through the DeliveryTerminal property so that UpdateDateTimeProvider runs.
        /// Validation and RecalculateSums read this field directly.
        /// </summary>
        private DeliveryTerminal deliveryTerminal;
        /// <summary>
        /// The terminal the loaded order had. OrderType validation compares it with the current
        /// terminal to catch an order-type change left on an unchanged terminal that cannot handle
        /// one.
        /// </summary>
        private readonly DeliveryTerminal previousDeliveryTerminal;
        private readonly DeliveryOrderItemRecords itemRecords;
        private readonly DeliveryPaymentItemRecords paymentItemRecords;

        /// <summary>
        /// The constructor rejects Guid.Empty, so this id is always non-empty.
        /// </summary>
        private readonly Guid deliveryId;
        private readonly Guid? sourceId;
        /// <summary>
        /// Comes from the loaded order, or from Guid.NewGuid when the constructor receives none.
        /// </summary>
        private Guid orderId;

        private DeliveryStatus deliveryStatus;
        private DeliveryOrderDisplayStatus deliveryDisplayStatus;
        private string customerName;
        private string customerSurname;
        private string customerNick;
        private CustomerPhoneRecord customerPhone = null;
        private string customerCardNumber;
        private string customerComment;

        private DateTimeOffset? predictedCookingCompleteTime;
        private DateTimeOffset? predictedDeliveryTime;

        private CustomerBraratroNetInfo customerBraratroBizInfo;
        private bool isCustomerAuthorizedInBraratroBiz;

        private DateTimeOffset createdTime;
        private DateTimeOffset? confirmTime;
        private DateTimeOffset deliveryDateTime;

        private readonly string deliveryNumber;
        private readonly string sourceKey;
        /// <summary>
        /// Built once in the constructor from the number, source id and source key, and never
        /// rebuilt.
        /// </summary>
        private readonly string deliveryNumberWithSourceKey;

        private readonly BindingList<CustomerPhoneRecord> customerPhones = new BindingList<CustomerPhoneRecord>();
        private Street deliveryStreet;
        private string deliveryLine1;
        private string deliveryLine2;
        private string deliveryHouse;
        private string deliveryBuilding;
        private string deliveryFlat;
        private string deliveryEntrance;
        private string deliveryFloor;
        private string deliveryDoorphone;
        private string deliveryExternalCartographyId;
        private string deliveryAddressComment;
        private string deliveryComment;
        private string deliveryIndex;
        /// <summary>
        /// Candidate streets and full addresses. Each entry reports IsStreet or IsAddress, and the
        /// DeliveryStreetAddress setter handles the two kinds differently.
        /// </summary>
        private readonly BindingList<DeliveryStreetAddress> deliveryStreetAddresses = new BindingList<DeliveryStreetAddress>();
        private DeliveryStreetAddress deliveryStreetAddress;
        private Region deliveryRegion;
        /// <summary>
        /// The full terminal list. availableDeliveryTerminals below is the view filtered by
        /// Conception, which UpdateAvailableDeliveryTerminals rebuilds.
        /// </summary>
        private readonly BindingList<DeliveryTerminal> deliveryTerminals = new BindingList<DeliveryTerminal>();
        private readonly BindingList<DeliveryTerminal> availableDeliveryTerminals = new BindingList<DeliveryTerminal>();
        private readonly BindingList<DeliveryProductModel> availableProducts = new BindingList<DeliveryProductModel>();

        private bool hasConflict;
        private DeliveryCancelCause deliveryCancelCause;
        private string deliveryCancelComment;

        private string deliveryHistory;

        private OrderType orderType;

        private User courier;
        private DeliveryExternalCourierServiceData externalCourierServiceData;
        private bool isCourierSelectedManually;

        private User deliveryOperator;

        private bool customerRecommendedDiscountOfferMessageShown;

        /// <summary>
        /// Filled in the constructor from the loaded order's applied manual condition ids.
        /// </summary>
        private readonly List<Guid> appliedManualConditions = new List<Guid>();

        /// <summary>
        /// Derived totals. RecalculateSums writes these, and RecalculateChangeSum writes
        /// orderChangeSum.
        /// </summary>
        private decimal sumWithoutDiscount;
        private decimal totalDiscountSum;
        private decimal totalIncreaseSum;
        private decimal orderSum;
        private decimal? orderChangeSum;

        /// <summary>
        /// itemRecords_ListChanged sets both flags to true on every item-list event, whatever its
        /// kind.
        /// </summary>
        private bool braratroCard5DependentPropertyChangedAfterWizardDone = false;
        private bool deliveryDelayPredictionPropertyChangedAfterMsgShown = false;

        private Conception conception;

        private bool customerInBlackList;
        private string customerBlackListReason;
        private MarketingSource marketingSource;
        private int personsCount;
        private bool splitBetweenPersons;

        private readonly List<PersonRecord> guests = new List<PersonRecord>();

        private readonly List<SurveyItemResponseRecord> opinionMarks = new List<SurveyItemResponseRecord>();
        private string opinionComment;
        private BindingList<DynamicSuggestion> suggestions = new BindingList<DynamicSuggestion>();
        private BindingList<ManualCondition> manualConditions = new BindingList<ManualCondition>();
        private BindingList<ComboSpecification> comboSpecifications = new BindingList<ComboSpecification>();
        private Dictionary<ComboSpecification, Guid> programIdByCombo = new Dictionary<ComboSpecification, Guid>();

        /// <summary>
        /// Read once, when the record is created. Later changes to the feature setting do not
        /// affect this record.
        /// </summary>
        private readonly bool useUaeAddressingSystem = RegionalFeatureId.UAE_ADDRESSING_SYSTEM.IsFeatureAllowed();

        private readonly BindingList<BaseDiscountItem> discountItems = new BindingList<BaseDiscountItem>();

        private bool isBraratroCard5Applied;

        /// <summary>
        /// Starts as an empty DeliveryProblem. The Problem setter accepts null, which HasProblem
        /// handles.
        /// </summary>
        private DeliveryProblem problem = new DeliveryProblem();

        #endregion

        /// <summary>
        /// GetPropertyInformation uses this to put the problem text on the status and number
        /// fields.
        /// </summary>
        public bool HasProblem() => problem != null && problem.HasProblem;


        #region Properties

        /// <summary>
        /// Shown by GetPropertyInformation only when HasExchangeProblem is set and no Problem is
        /// present.
        /// </summary>
        public string ExchangeProblem { get; set; }

        public bool HasExchangeProblem { get; set; }

        public bool ConfirmSaveProblemDelivery { get; set; }

        public string BraratroCard5Coupon { get; set; }
        public Guid? ReferrerId { get; set; }

        public BindingList<ComboSpecification> ComboSpecifications => comboSpecifications;

        public Dictionary<ComboSpecification, Guid> ProgramIdByCombo => programIdByCombo;

        public MarketingSource MarketingSource
        {
            get { return marketingSource; }
            set
            {
                marketingSource = value;
                Changed("MarketingSource");
            }
        }

        public DeliveryProblem Problem
        {
            get { return problem; }
            set
            {
                problem = value;
                Changed("Problem");
            }
        }

        public Conception Conception
        {
            get
            {
                return conception;
            }
            set
            {
                conception = value;
                // The list is refiltered before Changed, so listeners already see the new terminal
                // set. The current terminal is kept even if it belongs to another conception, and
                // ValidateDeliveryTerminal reports that mismatch.
                UpdateAvailableDeliveryTerminals();
                Changed("Conception");
            }
        }

        public Customer Customer
        {
            get { return customer; }
        }

        public bool HasConflict
        {
            get { return hasConflict; }
            set
            {
                // Changed is raised only on a real change, so assigning the same value repeatedly
                // causes no notifications.
                if (hasConflict != value)
                {
                    hasConflict = value;
                    Changed("HasConflict");
                }
            }
        }

        /// <summary>
        /// Drafts are read-only for problems, whatever the user's permission.
        /// </summary>
        public bool CanEditProblem => Permission.CAN_EDIT_DELIVERY.IsAllowedForCurrentUser && !IsDraft;

        public bool IsDraft => sourceDeliveryOrder is DeliveryOrderDraft;

        public DateTime GetExpectedCookingStartTime()
        {
            // Builds the request from the creation time, the clock part of the delivery date-time,
            // the terminal settings (null when no terminal is chosen) and the duration. Pickup
            // orders are flagged as self-service. SetConfirmed compares the confirm time with this
            // result.
            return StartTimeCalulationService.GetCookingStartTime(new StartTimeCalculationRequest
            {
                CreatedTime = CreatedTime.DateTime,
                DeliveryDate = GetDeliveryDateTime(),
                DeliveryTerminalSettings = DeliveryTerminal?.TerminalSettings,
                DeliveryDurationInMinutes = DeliveryDurationInMinutes,
                IsSelfService = OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP
            });
        }

        public bool CanEditMarketingSource()
        {
            // A source that is already set stays editable even after all sources are deleted. An
            // unset one is editable only if there is something to pick.
            return CanEdit && (MarketingSource != null || HasNotDeletedMarketingSource());
        }

        public bool CanEditRegion()
        {
            // Regions apply only to courier orders, and the editor is offered only when at least
            // one non-deleted region exists.
            return CanEdit && IsCourierDelivery &&
                   EntityManager.INSTANCE.GetAllNotDeleted<Region>().Any();
        }

        public bool CanDeletePaymentItem(DeliveryPaymentItemRecord record)
        {
            // Empty records can't be deleted. paymentItemRecords_ListChanged calls
            // AddEmptyRecordIfNotExists after every payment change.
            return CanEdit && !record.IsEmpty;
        }

        public bool CanSetExactSum(DeliveryPaymentItemRecord record)
        {
            if (!CanEdit || record.IsEmpty || !record.CanChangeSumToPay())
                return false;

            // True only if something is still unpaid. For an order of 1000 with the other records
            // summing 1000 the difference is 0 and the result is false. With the others at 700 it
            // is true, and ExactSum would set 300.
            return OrderSum - paymentItemRecords.GetNotEmptyExclude(record).Sum(r => r.Sum) > 0;
        }

        /// <summary>
        /// Opinions apply only to closed, non-draft orders, for users with the rating permission,
        /// and only when survey items exist to mark.
        /// </summary>
        public bool CanAddCustomerOpinion =>
            !IsDraft && DeliveryStatus == DeliveryStatus.CLOSED &&
            Permission.DELIVERY_RATE.IsAllowedForCurrentUser && HasNotDeletedSurveyItems();

        private static bool HasNotDeletedSurveyItems()
        {
            return EntityManager.INSTANCE.GetAllNotDeleted<SurveyItem>().Any();
        }

        private static bool HasNotDeletedMarketingSource()
        {
            return EntityManager.INSTANCE.GetAllNotDeleted<MarketingSource>().Any();
        }

        public bool CanEdit
        {
            get
            {
                // Because && binds tighter than ||, a new order needs only the permission. A
                // loaded order must also be NEW or UNCONFIRMED, not force-closed and not a draft.
                return Permission.CAN_EDIT_DELIVERY.IsAllowedForCurrentUser &&
                       (sourceDeliveryOrder == null || IsNewOrUnconfirmed && !IsDraft);
            }
        }

        public bool ForceClosed
        {
            get { return sourceDeliveryOrder != null && sourceDeliveryOrder.ForceClosed; }
        }

        public DeliveryEditingStep EditingStep { get; set; }

        /// <summary>
        /// Each get builds a new deferred sequence over the current non-empty records, so repeated
        /// enumeration, as in ValidatePaymentItems, sees the latest list.
        /// </summary>
        public IEnumerable<PaymentType> PaymentTypes
        {
            get { return paymentItemRecords.GetNotEmpty().Select(p => p.PaymentType); }
        }

        public bool CanSave
        {
            get
            {
                // Drafts can never be saved. Otherwise there must be unsaved changes and either
                // the edit or the rating permission.
                return
                    !IsDraft &&
                    IsChanged && (Permission.CAN_EDIT_DELIVERY.IsAllowedForCurrentUser || Permission.DELIVERY_RATE.IsAllowedForCurrentUser);
            }
        }

        public AbstractDeliveryOrder SourceDeliveryOrder
        {
            get { return sourceDeliveryOrder; }
        }

        public Street DeliveryStreet
        {
            get { return deliveryStreet; }
            set
            {
                if (deliveryStreet != value)
                {
                    deliveryStreet = value;
                    Changed("DeliveryStreet");
                }
            }
        }

        public decimal OrderSum
        {
            get { return orderSum; }
            set
            {
                if (orderSum != value)
                {
                    orderSum = value;
                    // OrderSumText is raised before OrderSum. Neither is raised when the sum does
                    // not change.
                    Changed("OrderSumText");
                    Changed("OrderSum");
                }
            }
        }

        public string OrderSumText
        {
            get { return orderSum.MoneyToString(true); }
        }

        /// <summary>
        /// Empty records are ignored, and a cash record with a zero or negative sum does not count.
        /// </summary>
        private static bool ContainsCashPaymentsWithNonZeroSum(DeliveryPaymentItemRecords paymentsParam)
        {
            return paymentsParam
                .GetNotEmpty()
                .Any(paymentItem =>
                    paymentItem.IsCashPaymentItem() &&
                    paymentItem.Sum > 0);
        }

        /// <summary>
        /// For an order of 1000 paid with 300 by card and 1000 in cash, 700 is left for cash and
        /// the change is 300. Without a positive cash record the result is null.
        /// </summary>
        private static decimal? CalculateOrderChangeSum(decimal orderSumParam, DeliveryPaymentItemRecords paymentsParam)
        {
            if (!ContainsCashPaymentsWithNonZeroSum(paymentsParam))
            {
                return null;
            }

            // A single pass over the non-empty records, adding each sum either to the cash total
            // or to the other total.
            var cashAndCashlessSumTuple = paymentsParam
                .GetNotEmpty()
                .Aggregate(
                    seed: (cashSum: 0m, cashlessSum: 0m),
                    (acc, item) => item.IsCashPaymentItem()
                        ? (acc.cashSum + item.Sum, acc.cashlessSum)
                        : (acc.cashSum, acc.cashlessSum + item.Sum));

            var orderSumLeftAfterCashlessPayments = orderSumParam - cashAndCashlessSumTuple.cashlessSum;
            var cashChange = cashAndCashlessSumTuple.cashSum - orderSumLeftAfterCashlessPayments;

            // Zero or negative change becomes null, so exact or short cash payments show no
            // change.
            return cashChange <= 0 ? null : (decimal?)(cashChange);
        }

        public decimal? OrderChangeSum
        {
            get { return orderChangeSum; }
            set
            {
                // The texts are updated only when the value differs. The setter does not call
                // Changed. A null value is shown as zero money, because GetValueOrDefault is used.
                if (orderChangeSum == value)
                {
                    return;
                }

                orderChangeSum = value;
                OrderChangeSumText = orderChangeSum.GetValueOrDefault().MoneyToString(true);
                OrderChangeSumLabelText = Resources.ChangeSum;
            }
        }

        public string OrderChangeSumText { get; private set; }
        public string OrderChangeSumLabelText{ get; private set; }

        public bool BraratroCard5DependentPropertyChangedAfterWizardDone
        {
            get { return braratroCard5DependentPropertyChangedAfterWizardDone; }
            set
            {
                // Changed is raised only on a real change. itemRecords_ListChanged sets this to
                // true after every item-list event.
                if (BraratroCard5DependentPropertyChangedAfterWizardDone != value)
                {
                    braratroCard5DependentPropertyChangedAfterWizardDone = value;
                    Changed("BraratroCard5DependentPropertyChangedAfterWizardDone");
                }
            }
        }

        public bool DeliveryDelayPredictionPropertyChangedAfterMsgShown
        {
            get { return deliveryDelayPredictionPropertyChangedAfterMsgShown; }
            set
            {
                if (deliveryDelayPredictionPropertyChangedAfterMsgShown != value)
                {
                    deliveryDelayPredictionPropertyChangedAfterMsgShown = value;
                    Changed("DeliveryDelayPredictionPropertyChangedAfterMsgShown");
                }
            }
        }

        public bool NeedsSyncUpdateForBraratroCard { get; set; }

        /// <summary>
        /// All three discount display texts depend on both totals, so each setter raises them all.
        /// </summary>
        public decimal TotalDiscountSum
        {
            get { return totalDiscountSum; }
            set
            {
                if (totalDiscountSum != value)
                {
                    totalDiscountSum = value;
                    Changed("DiscountButtonText");
                    Changed("DiscountOrIncreaseSumText");
                    Changed("DiscountTypeText");
                    Changed("TotalDiscountSum");
                }
            }
        }

        public decimal TotalIncreaseSum
        {
            get { return totalIncreaseSum; }
            set
            {
                if (totalIncreaseSum != value)
                {
                    totalIncreaseSum = value;
                    Changed("DiscountButtonText");
                    Changed("DiscountOrIncreaseSumText");
                    Changed("DiscountTypeText");
                    Changed("TotalIncreaseSum");
                }
            }
        }

        public string DiscountButtonText
        {
            get
            {
                // The net percent of the pre-discount sum, with zero when that sum is zero. A 10
                // increase on 400 gives 2.5, and a 30 discount on 200 gives -15.
                var percent = SumWithoutDiscount != 0 ? ((TotalIncreaseSum - TotalDiscountSum) / SumWithoutDiscount) * 100 : 0;
                percent = Math.Round(percent, 2);

                // Rounding to two places happens before the zero test, so a net difference below
                // 0.005 percent shows as no discount.
                if (percent == 0)
                    return Resources.WithoutDiscount;

                return string.Format(discountOrIncraceFormat,
                    percent < 0 ? Resources.Discount : Resources.Increase,
                    percent
                    );
            }
        }

        public string DiscountOrIncreaseSumText
        {
            // The size of the net difference only. DiscountTypeText gives the direction.
            get { return Math.Abs(TotalIncreaseSum - TotalDiscountSum).MoneyToString(true); }
        }

        public string DiscountTypeText
        {
            // Equal totals give a zero net and the Discount label, because the test is strictly
            // greater than zero.
            get { return (TotalIncreaseSum - TotalDiscountSum) > 0 ? Resources.Increase : Resources.Discount; }
        }

        public decimal SumWithoutDiscount
        {
            get { return sumWithoutDiscount; }
            set
            {
                if (sumWithoutDiscount != value)
                {
                    sumWithoutDiscount = value;
                    Changed("SumWithoutDiscountText");
                    Changed("SumWithoutDiscount");
                }
            }
        }

        public string SumWithoutDiscountText
        {
            get { return SumWithoutDiscount.MoneyToString(true); }
        }

        public BindingList<BaseDiscountItem> DiscountItems
        {
            get { return discountItems; }
        }

        public string RecommendedDiscountText { get; private set; }

        public bool CanCancelDeliveryOrder
        {
            // Only saved, non-draft orders without a conflict that are not already cancelled can
            // be cancelled.
            get { return !HasConflict && !IsDraft && IsSavedDeliveryOrder && deliveryStatus.NotIn(DeliveryStatus.CANCELLED); }
        }

        public bool IsNewOrUnconfirmed
        {
            // IsNewOrUnconfirmed, NotSentYet and BeforeDeliveryDelivered each cover a longer run
            // of statuses. Only this first one also excludes force-closed orders.
            get { return deliveryStatus.In(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW) && !ForceClosed; }
        }

        public bool NotSentYet
        {
            get { return deliveryStatus.In(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW, DeliveryStatus.WAITING); }
        }

        public bool BeforeDeliveryDelivered
        {
            get { return deliveryStatus.In(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW, DeliveryStatus.WAITING, DeliveryStatus.ON_WAY); }
        }

        public bool CanChangeCourier
        {
            get
            {
                // A courier can be changed only on courier orders, up to and including ON_WAY,
                // with the approve permission, and never on drafts or conflicting orders.
                return
                    Permission.CAN_APPROVE_DELIVERY.IsAllowedForCurrentUser &&
                    !HasConflict &&
                    !IsDraft &&
                    OrderType.OrderServiceType == OrderServiceType.DELIVERY_BY_COURIER &&
                    BeforeDeliveryDelivered;
            }
        }

        public (bool Result, string Reason) CanChangeDeliveryTerminal
        {
            get
            {
                // The checks run in order and the first match wins. Only the last three refusals
                // carry a reason, which GetPropertyInformation turns into an information message.
                if (!CanEdit)
                {
                    return (false, string.Empty);
                }

                // An order that was never saved, or a saved one that had no terminal, may take a
                // terminal even with a conflict or as a draft, because these checks come before
                // that one.
                if (IsNotSavedDeliveryOrder)
                {
                    return (true, string.Empty);
                }

                if (SourceDeliveryOrder.DeliveryTerminal == null)
                {
                    return (true, string.Empty);
                }

                if (HasConflict || IsDraft)
                {
                    return (false, string.Empty);
                }

                if (!IsNewOrUnconfirmed)
                {
                    return (false, Resources.DeliveryWaitingOrOnWayToCancelDeliveryGoToIikoFront);
                }

                if (PaymentItemRecords.Any(i => i.IsPrepay))
                {
                    return (false, Resources.DisableTerminalChangingDueToPrepays);
                }

                if (PaymentItemRecords.Any(i => i.IsExternal && i.IsProcessedExternally))
                {
                    return (false, Resources.DisableTerminalChangingDueToExternalPaymentItems);
                }

                return (true, string.Empty);
            }
        }

        public bool CanAssignDeliveryTerminalAutomatically
        {
            get
            {
                // Courier orders only, and only when the terminal may change. Then either zone
                // restrictions exist and a street and house are entered, or an external assignment
                // service is used, in which case the address is not required.
                return IsCourierDelivery
                    && CanChangeDeliveryTerminal.Result
                    && ((DeliveryStreet != null && !DeliveryHouse.IsNullOrWhiteSpace() && DeliveryRestrictions.AreRestrictionsWithZonesExist)
                        || DeliveryRestrictions.Instance.UseExternalAssignationService);
            }
        }

        public DeliveryTerminal DeliveryTerminal
        {
            get { return deliveryTerminal; }
            set
            {
                if (deliveryTerminal != value)
                {
                    deliveryTerminal = value;
                    // The provider is replaced before Changed, so listeners reading the dates see
                    // them already in the new terminal's zone. Assigning the same terminal does
                    // nothing.
                    UpdateDateTimeProvider();
                    Changed("DeliveryTerminal");
                }
            }
        }

        /// <summary>
        /// Null until the first terminal is assigned. DeliveryDate, DeliveryTime,
        /// TimeLeftTillDeliveryInMinutes and ValidateDateTime all read it.
        /// </summary>
        public DeliveryTerminalDateTimeProvider DateTimeProvider { get; private set; }

        /// <summary>
        /// True when the terminal's provider fell back to local time. ValidateDeliveryTerminal then
        /// warns until ConfirmSaveTerminalTimeZoneNotFound is set.
        /// </summary>
        public bool DeliveryTerminalTimeZoneNotFound { get; private set; }

        public bool ConfirmSaveTerminalTimeZoneNotFound { get; set; }

        public DeliveryTerminal PreviousDeliveryTerminal
        {
            get { return previousDeliveryTerminal; }
        }

        public bool DeliveryTerminalWasSetByUser { get; set; }
        public long DeliveryDurationInMinutes { get; set; }

        public long TimeLeftTillDeliveryInMinutes
        {
            get
            {
                // Before Delivered, "now" is the terminal-zone clock. After that, it is the loaded
                // order's actual time, so the value freezes.
                var now = DeliveryDisplayStatus.Before(DeliveryOrderDisplayStatus.Delivered) ?
                    DateTimeProvider.Now.DateTime : sourceDeliveryOrder.ActualTime.GetValueOrFakeDefault();
                // Delivery at 18:30 with now at 18:05:40 gives 24.33 minutes, which rounds to 24.
                // A late order gives a negative value.
                return (long)Math.Round((GetDeliveryDateTime() - now).TotalMinutes);
            }
        }

        public DeliveryOrderItemRecords ItemRecords
        {
            get { return itemRecords; }
        }

        public int GetPersonsCount()
        {
            // When split, the count comes from the persons in the item records. Otherwise it is
            // PersonsCount, which starts at 1.
            return splitBetweenPersons ? ItemRecords.CountPersons : personsCount;
        }

        public IEnumerable<IDeliveryOrderItem> GetOrderItems(bool excludeNotDeleted = false)
        {
            // When split, items on the root person are dropped. A true flag also drops deleted
            // records, despite its name.
            return excludeNotDeleted ?
                ItemRecords.GetAllItemsAndModifiersWithProduct()
                    .Where(i => !i.IsDeleted && !(splitBetweenPersons && i.Person.IsRoot))
                    .Cast<IDeliveryOrderItem>()
                    .ToList()
                : ItemRecords.GetAllItemsAndModifiersWithProduct()
                    .Where(i => !(splitBetweenPersons && i.Person.IsRoot))
                    .Cast<IDeliveryOrderItem>()
                    .ToList();
        }

        public bool GetSplitBetweenPersons()
        {
            return splitBetweenPersons;
        }

        public IEnumerable<Guid> GetGuestsIds()
        {
            // The root person is excluded.
            return ItemRecords.GetAllGuests().Where(person => !person.IsRoot).Select(person => person.Id);
        }

        public BindingList<CustomerPhoneRecord> CustomerPhones
        {
            get { return customerPhones; }
        }

        public BindingList<CustomerEmailRecord> CustomerEmails
        {
            // Backed by customerAdditionalInfo, which only the public constructors assign.
            // SubscribeToChildEvents reads it, so it must be called after construction.
            get { return customerAdditionalInfo.Emails; }
        }

        public BindingList<DeliveryStreetAddress> DeliveryStreetAddresses
        {
            get { return deliveryStreetAddresses; }
        }

        public BindingList<DeliveryTerminal> DeliveryTerminals
        {
            get { return deliveryTerminals; }
        }

        public BindingList<DynamicSuggestion> Suggestions
        {
            get { return suggestions; }
        }

        public BindingList<ManualCondition> ManualConditions
        {
            get { return manualConditions; }
        }

        public BindingList<DeliveryTerminal> AvailableDeliveryTerminals
        {
            get { return availableDeliveryTerminals; }
        }

        public BindingList<DeliveryProductModel> AvailableProducts
        {
            get { return availableProducts; }
        }

        public DeliveryPaymentItemRecords PaymentItemRecords
        {
            get { return paymentItemRecords; }
        }

        public List<PersonRecord> Guests
        {
            get { return guests; }
        }

        public List<SurveyItemResponseRecord> OpinionMarks
        {
            get { return opinionMarks; }
        }

        public List<Guid> AppliedManualConditions
        {
            get { return appliedManualConditions; }
        }

        public Guid DeliveryId
        {
            get { return deliveryId; }
        }

        public Guid? SourceId
        {
            get { return sourceId; }
        }

        public bool IsAnonymousGuest
        {
            get { return isAnonymousGuest; }
        }

        public Guid OrderId
        {
            get { return orderId; }
            private set { orderId = value; }
        }

        public DeliveryStatus DeliveryStatus
        {
            get { return deliveryStatus; }
            set
            {
                deliveryStatus = value;
                Changed("DeliveryStatus");
            }
        }

        public DeliveryOrderDisplayStatus DeliveryDisplayStatus
        {
            get { return deliveryDisplayStatus; }
            set
            {
                deliveryDisplayStatus = value;
                Changed("DeliveryDisplayStatus");
            }
        }

        public DateTimeOffset? ConfirmTime
        {
            get { return confirmTime; }
            set
            {
                confirmTime = value;
                Changed("ConfirmTime");
            }
        }

        public CustomerAdditionalInfoModel CustomerAdditionalInfo
        {
            get { return customerAdditionalInfo; }
        }

        public string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                customerName = value;
                Changed("CustomerName");
            }
        }

        public string CustomerSurname
        {
            get
            {
                return customerSurname;
            }
            set
            {
                customerSurname = value;
                Changed("CustomerSurname");
            }
        }

        public string CustomerNick
        {
            get
            {
                return customerNick;
            }
            set
            {
                customerNick = value;
                Changed("CustomerNick");
            }
        }

        public CustomerPhoneRecord CustomerPhone
        {
            get { return customerPhone; }
            set
            {
                customerPhone = value;
                Changed("CustomerPhone");
            }
        }

        public string CustomerCardNumber
        {
            get { return customerCardNumber; }
            set
            {
                customerCardNumber = value;
                // A non-blank number that matches a discount type replaces
                // RecommendedDiscountText. A blank or unmatched number keeps the previous text,
                // and no change notice is raised for that text.
                if (!customerCardNumber.IsNullOrWhiteSpace())
                {
                    var discountType = DiscountCardSearcher.SearchMaxDiscountType(customerCardNumber);
                    if (discountType != null)
                    {
                        RecommendedDiscountText = discountType.ToString();
                    }
                }

                // Reset on every assignment, so the recommended-discount offer can be shown again
                // for the new number.
                CustomerRecommendedDiscountOfferMessageShown = false;

                Changed("CustomerCardNumber");
            }
        }

        public bool CustomerRecommendedDiscountOfferMessageShown
        {
            get { return customerRecommendedDiscountOfferMessageShown; }
            set
            {
                customerRecommendedDiscountOfferMessageShown = value;
                Changed("CustomerRecommendedDiscountOfferMessageShown");
            }
        }

        public CustomerEmailRecord CustomerEmail
        {
            // Stored in the additional-info model, so a selection there and this property always
            // agree.
            get { return customerAdditionalInfo.SelectedEmail; }
            set
            {
                customerAdditionalInfo.SelectedEmail = value;
                Changed("CustomerEmail");
            }
        }

        public string CustomerComment
        {
            get
            {
                return customerComment;
            }
            set
            {
                customerComment = value;
                Changed("CustomerComment");
            }
        }

        public CustomerBraratroNetInfo CustomerBraratroBizInfo
        {
            get { return customerBraratroBizInfo; }
            set
            {
                customerBraratroBizInfo = value;
                Changed("CustomerBraratroBizInfo");
            }
        }

        public bool IsCustomerAuthorizedInBraratroCard5 { get; set; }

        public bool IsCustomerAuthorizedInBraratroBiz
        {
            get { return isCustomerAuthorizedInBraratroBiz; }
            set
            {
                isCustomerAuthorizedInBraratroBiz = value;
                Changed("IsCustomerAuthorizedInBraratroBiz");
            }
        }

        public DateTime DeliveryDate
        {
            get { return deliveryDateTime.DateTime.Date; }
            set
            {
                // Keeps the current clock time, replaces the date, then converts the combined
                // local value through DateTimeProvider. This needs a terminal to have been set
                // first.
                var newConvertedLocalDateTime = DateTimeBuilder.Build(value, deliveryDateTime.DateTime.TimeOfDay);
                DeliveryDateTime = DateTimeProvider.ConvertTime(newConvertedLocalDateTime);
            }
        }

        public DateTime DeliveryTime
        {
            get { return deliveryDateTime.DateTime; }
            set
            {
                // Keeps the current date and takes the time from value, then converts through the
                // terminal's provider, as DeliveryDate does.
                var newConvertedLocalDateTime = DateTimeBuilder.Build(deliveryDateTime.Date, value);
                DeliveryDateTime = DateTimeProvider.ConvertTime(newConvertedLocalDateTime);
            }
        }

        public DateTimeOffset DeliveryDateTime
        {
            get { return deliveryDateTime; }
            set
            {
                // There is no equality check, so every assignment raises all four notices,
                // including TimeLeftTillDeliveryInMinutes. IsDeliveryDateSetByUser is not touched
                // here.
                deliveryDateTime = value;
                Changed("DeliveryDate");
                Changed("DeliveryTime");
                Changed("DeliveryDateTime");
                Changed("TimeLeftTillDeliveryInMinutes");
            }
        }

        /// <summary>
        /// Refreshed only when ValidateDateTime runs for the DeliveryDate or DeliveryTime property.
        /// </summary>
        public bool IsValidDeliveryDateTime { get; private set; }

        public DateTime GetDeliveryDateTime()
        {
            // The clock part in the terminal's zone, with the offset dropped.
            return DeliveryDateTime.DateTime;
        }

        public bool IsDeliveryDateSetByUser { get; set; }
        public bool? IsDeliveryDateSelectedManuallyForExternalOrder { get; set; }
        public bool PaymentSumWasSetByUser { get; set; }
        public bool IsOrderServiceTypeChanged { get; set; } = false;

        public string DeliveryNumber
        {
            get { return deliveryNumber; }
        }

        public string SourceKey
        {
            get { return sourceKey; }
        }

        public string DeliveryNumberWithSourceKey
        {
            get { return deliveryNumberWithSourceKey; }
        }

        public DeliveryStreetAddress DeliveryStreetAddress
        {
            get { return deliveryStreetAddress; }
            set
            {
                if (Equals(deliveryStreetAddress, value))
                {
                    return;
                }

                // Captured before the field is overwritten: whether the old selection was a full
                // address, and whether that address lacked a street.
                var oldDeliveryStreetAddressIsAddress = deliveryStreetAddress != null && deliveryStreetAddress.IsAddress;
                var emptyOldAddress = oldDeliveryStreetAddressIsAddress && deliveryStreetAddress.Street == null;
                deliveryStreetAddress = value;

                if (deliveryStreetAddress != null && deliveryStreetAddress.IsStreet)
                {
                    // Moving from a filled-in address to a bare street clears the house, flat and
                    // other parts so they do not carry over. Moving from a street, or from an
                    // address without a street, keeps what was typed.
                    if (oldDeliveryStreetAddressIsAddress && !emptyOldAddress)
                    {
                        ClearAddressData();
                    }

                    DeliveryStreet = deliveryStreetAddress.Street;
                    DeliveryIndex = deliveryStreetAddress.Index;
                }
                else if (deliveryStreetAddress != null && deliveryStreetAddress.IsAddress)
                {
                    // FillAddressData reassigns deliveryStreetAddress to the matching entry in
                    // deliveryStreetAddresses, so the stored selection may differ from value or
                    // end up null.
                    FillAddressData(deliveryStreetAddress.Address);
                }

                // Any change of selection drops the cached OrderLocation, including a change to
                // null, which leaves every address part as it was.
                ResetOrderLocation();

                Changed("DeliveryStreetAddress");
            }
        }

        public Region DeliveryRegion
        {
            get { return deliveryRegion; }
            set
            {
                deliveryRegion = value;
                Changed("DeliveryRegion");
            }
        }

        public string DeliveryLine1
        {
            get { return deliveryLine1; }
            set
            {
                deliveryLine1 = value;
                Changed("DeliveryLine1");
            }
        }

        public string DeliveryLine2
        {
            get { return deliveryLine2; }
            set
            {
                deliveryLine2 = value;
                Changed("DeliveryLine2");
            }
        }

        public string DeliveryHouse
        {
            get { return deliveryHouse; }
            set
            {
                deliveryHouse = value;
                // The house, building and index take part in locating the address, so each of
                // their setters clears OrderLocation. Flat, floor and the like do not.
                ResetOrderLocation();
                Changed("DeliveryHouse");
            }
        }

        public string DeliveryBuilding
        {
            get { return deliveryBuilding; }
            set
            {
                deliveryBuilding = value;
                ResetOrderLocation();
                Changed("DeliveryBuilding");
            }
        }

        public string DeliveryIndex
        {
            get { return deliveryIndex; }
            set
            {
                deliveryIndex = value;
                ResetOrderLocation();
                Changed("DeliveryIndex");
            }
        }

        public string DeliveryFlat
        {
            get { return deliveryFlat; }
            set
            {
                deliveryFlat = value;
                Changed("DeliveryFlat");
            }
        }

        public string DeliveryEntrance
        {
            get { return deliveryEntrance; }
            set
            {
                deliveryEntrance = value;
                Changed("DeliveryEntrance");
            }
        }

        public string DeliveryFloor
        {
            get { return deliveryFloor; }
            set
            {
                deliveryFloor = value;
                Changed("DeliveryFloor");
            }
        }

        public string DeliveryDoorphone
        {
            get { return deliveryDoorphone; }
            set
            {
                deliveryDoorphone = value;
                Changed("DeliveryDoorphone");
            }
        }

        public string DeliveryExternalCartographyId
        {
            get { return deliveryExternalCartographyId; }
            set
            {
                deliveryExternalCartographyId = value;
                Changed("DeliveryExternalCartographyId");
            }
        }

        public string DeliveryAddressComment
        {
            get { return deliveryAddressComment; }
            set
            {
                deliveryAddressComment = value;
                Changed("DeliveryAddressComment");
            }
        }

        public string DeliveryComment
        {
            get
            {
                return deliveryComment;
            }
            set
            {
                deliveryComment = value;
                Changed("DeliveryComment");
            }
        }

        public DeliveryCancelCause DeliveryCancelCause
        {
            get { return deliveryCancelCause; }
            set
            {
                deliveryCancelCause = value;
                Changed("DeliveryCancelCause");
            }
        }

        public string DeliveryCancelComment
        {
            get { return deliveryCancelComment; }
            set
            {
                deliveryCancelComment = value;
                Changed("DeliveryCancelComment");
            }
        }

        public string DeliveryHistory
        {
            get { return deliveryHistory; }
            set
            {
                deliveryHistory = value;
                Changed("DeliveryHistory");
            }
        }

        public OrderType OrderType
        {
            get { return orderType; }
            set
            {
                orderType = value;
                Changed("OrderType");
            }
        }

        public User Courier
        {
            get { return courier; }
            set
            {
                courier = value;
                Changed("Courier");
            }
        }

        public DeliveryExternalCourierServiceData ExternalCourierServiceData
        {
            get { return externalCourierServiceData; }
            set
            {
                externalCourierServiceData = value;
                Changed("ExternalCourierServiceData");
            }
        }

        public bool IsCourierSelectedManually
        {
            get { return isCourierSelectedManually; }
            set
            {
                isCourierSelectedManually = value;
                Changed("IsCourierSelectedManually");
            }
        }

        public User DeliveryOperator
        {
            get { return deliveryOperator; }
            set
            {
                deliveryOperator = value;
                Changed("DeliveryOperator");
            }
        }

        public DateTimeOffset CreatedTime
        {
            get { return createdTime; }
            set
            {
                createdTime = value;
                Changed("CreatedTime");
            }
        }

        public bool CanUseDeliveryRegionsMap
        {
            get
            {
                // Pickup orders can always use the map. Courier orders need a street and a
                // non-blank house, and drafts never can.
                return !IsDraft && DeliveryRestrictions.Instance.CanUseDeliveryMap &&
                       (OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP ||
                        (DeliveryStreet != null && !DeliveryHouse.IsNullOrWhiteSpace()));
            }
        }

        public bool ShowCityColumn()
        {
            // The city column is shown only when the candidates span more than one distinct city.
            return DeliveryStreetAddresses.Select(a => a.City).Distinct().Count() > 1;
        }

        public bool IsNotSavedDeliveryOrder => !IsSavedDeliveryOrder;

        public bool IsSavedDeliveryOrder => sourceDeliveryOrder != null;

        public bool CanChangeConfirmation
        {
            get
            {
                // Drafts and orders that were never saved cannot change confirmation.
                if (IsDraft)
                {
                    return false;
                }

                if (IsNotSavedDeliveryOrder)
                {
                    return false;
                }

                if (DeliveryDisplayStatus == DeliveryOrderDisplayStatus.Unconfirmed)
                {
                    // An unconfirmed order can be confirmed only if it has at least one item that
                    // is neither empty nor deleted.
                    return !ItemRecords.GetAllNotDeletedItemsWithChildren().All(item => item.IsEmpty || item.IsDeleted);
                }

                // A confirmed order can go back only while it is NEW and none of its live items
                // has been printed.
                return deliveryStatus == DeliveryStatus.NEW && !ItemRecords.HasPrintedNotDeletedItems;
            }
        }

        public bool CustomerInBlackList
        {
            get { return customerInBlackList; }
            set
            {
                if (customerInBlackList != value)
                {
                    customerInBlackList = value;
                    Changed("CustomerInBlackList");
                }
            }
        }

        public string CustomerBlackListReason
        {
            get { return customerBlackListReason; }
            set
            {
                if (customerBlackListReason != value)
                {
                    customerBlackListReason = value;
                    Changed("CustomerBlackListReason");
                }
            }
        }

        public int PersonsCount
        {
            get { return personsCount; }
            set
            {
                personsCount = value;
                Changed("PersonsCount");
            }
        }

        public bool SplitBetweenPersons
        {
            get { return splitBetweenPersons; }
            set
            {
                splitBetweenPersons = value;
                Changed("SplitBetweenPersons");
            }
        }

        public DateTimeOffset? PredictedDeliveryTime
        {
            get { return predictedDeliveryTime; }
            set
            {
                predictedDeliveryTime = value;
                Changed("PredictedDeliveryTime");
            }
        }

        public DateTimeOffset? PredictedCookingCompleteTime
        {
            get { return predictedCookingCompleteTime; }
            set
            {
                predictedCookingCompleteTime = value;
                Changed("PredictedCookingCompleteTime");
            }
        }

        /// <summary>
        /// Cleared by ResetOrderLocation whenever the selected address, house, building or index
        /// changes.
        /// </summary>
        public Brarovo.Common.Services.DeliveryServices.Restrictions.OrderLocation OrderLocation { get; set; }

        public string OpinionComment
        {
            get { return opinionComment; }
            set
            {
                opinionComment = value;
                // Any edit marks the survey as changed, even when the text is the same.
                IsSurveyChanged = true;
                Changed("OpinionComment");
            }
        }

        public DateTimeOffset? DateLatestSurvey
        {
            get;
            set;
        }

        public bool IsSurveyChanged { get; private set; }

        public bool IsBraratroCard5Applied
        {
            get { return isBraratroCard5Applied; }
            set
            {
                isBraratroCard5Applied = value;
                // The terminal list is refiltered, but no Changed is raised for this flag.
                UpdateAvailableDeliveryTerminals();
            }
        }

        public void SetCustomerMark([NotNull] SurveyItemResponseRecord surveyItemResponseRecord, bool? like)
        {
            // Passing null clears the mark. ValidateDeliveryTerminal treats a non-null Like as an
            // opinion that the terminal must support.
            surveyItemResponseRecord.Like = like;
            IsSurveyChanged = true;
            Changed("OpinionMarks");
        }

        public bool IsCourierDelivery => OrderType.OrderServiceType == OrderServiceType.DELIVERY_BY_COURIER;

        #endregion

        /// <summary>
        /// Shared setup for all public constructors. It runs before sourceDeliveryOrder, customer
        /// and customerAdditionalInfo are assigned.
        /// </summary>
        private DeliveryOrderEditRecord(Guid id, Guid? sourceId, Guid? orderId, string number, string sourceKey, bool isAnonymousGuest)
        {
            // A default id is rejected with ArgumentException, so deliveryId is never Guid.Empty.
            if (id == Guid.Empty)
                throw new ArgumentException("id cannot be Guid.Empty", "id");

            deliveryId = id;

            this.isAnonymousGuest = isAnonymousGuest;
            this.sourceId = sourceId;
            this.orderId = orderId ?? Guid.NewGuid();
            this.deliveryNumber = number;
            this.sourceKey = sourceKey;
            // Reads DeliveryNumber, SourceId and SourceKey, so it must come after those
            // assignments.
            deliveryNumberWithSourceKey = GenerateDeliveryNumberWithSourceKey();
            itemRecords = new DeliveryOrderItemRecords();
            // Per-person sum changes only recompute the cash change, not the full totals.
            itemRecords.SumChanged += RecalculateChangeSum;
            paymentItemRecords = new DeliveryPaymentItemRecords(this);
            personsCount = 1;

            // Setting 0 moves OrderChangeSum off its default null, which fills its texts.
            // RecalculateSums then runs while sourceDeliveryOrder is still unset, so the CanEdit
            // value passed to the discount service depends only on the permission.
            OrderChangeSum = 0;
            RecalculateSums();
        }

        private string GenerateDeliveryNumberWithSourceKey()
        {
            // A null SourceKey adds nothing. Otherwise the key is appended in parentheses: key ABC
            // adds " (ABC)" after the wrapped number.
            string result = AbstractDeliveryOrder.GetDeliveryNumberWrapper(DeliveryNumber, SourceId);

            if (SourceKey != null)
            {
                result += $" ({SourceKey})";
            }

            return result;
        }

        public DeliveryOrderEditRecord(Guid id, string number, bool isAnonymousGuest)
            : this(id, null, null, number, null, isAnonymousGuest)
        {
            // An anonymous order with no customer.
            customerAdditionalInfo = new CustomerAdditionalInfoModel(true);
        }

        public DeliveryOrderEditRecord(Guid id, string number, Customer customer)
            : this(id, null, null, number, null, false)
        {
            this.customer = customer;
            // CanEdit is evaluated here with no source order, so it reflects only the edit
            // permission.
            customerAdditionalInfo = new CustomerAdditionalInfoModel(customer, CanEdit);
        }

        public DeliveryOrderEditRecord(AbstractDeliveryOrder deliveryOrder, Customer customer, DeliveryStatus status)
            : this(deliveryOrder.Id, deliveryOrder.SourceId, deliveryOrder.OrderId, deliveryOrder.DeliveryNumber, deliveryOrder.SourceKey, deliveryOrder.Customer == null)
        {
            sourceDeliveryOrder = deliveryOrder;
            previousDeliveryTerminal = deliveryOrder.DeliveryTerminal;

            this.customer = customer;
            deliveryStatus = status;

            customerAdditionalInfo = customer != null
                ? new CustomerAdditionalInfoModel(customer, CanEdit)
                : new CustomerAdditionalInfoModel(CanEdit);
            // The loaded order's manual conditions replace the list's contents with their
            // condition ids.
            AppliedManualConditions.Set(deliveryOrder.AppliedManualConditions.Select(mc => mc.ConditionId.Value));

            // Payments on a loaded order count as user-set, so UpdateSumToPayIfOnePaymentSelected
            // does not overwrite them.
            PaymentSumWasSetByUser = true;
            BraratroCard5Coupon = deliveryOrder.BraratroCard5Coupon;
            ReferrerId = deliveryOrder.ReferrerId;
        }

        /// <summary>
        /// Call once after construction. Each call adds handlers again, so a second call would
        /// double every notification and recalculation.
        /// </summary>
        public void SubscribeToChildEvents()
        {
            deliveryStreetAddresses.ListChanged += deliveryStreetAddresses_ListChanged;
            customerPhones.ListChanged += customerPhones_ListChanged;
            CustomerEmails.ListChanged += customerEmails_ListChanged;
            itemRecords.ListChanged += itemRecords_ListChanged;
            paymentItemRecords.ListChanged += paymentItemRecords_ListChanged;
            suggestions.ListChanged += suggestions_ListChanged;
            manualConditions.ListChanged += manualConditions_ListChanged;
            discountItems.ListChanged += discountItems_ListChanged;
            customerAdditionalInfo.PropertyChanged += (sender, args) => Changed("CustomerAdditionalInfo");

        }

        private void discountItems_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("DiscountItems");
        }

        private void paymentItemRecords_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Keeps an empty record available, then recomputes the totals, because payments affect
            // discounts, the automatic single-payment sum and the change.
            paymentItemRecords.AddEmptyRecordIfNotExists();
            RecalculateSums();
            Changed("PaymentItemRecords");
        }

        void manualConditions_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("ManualConditions");
        }

        void suggestions_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("Suggestions");
        }

        void itemRecords_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Full recalculation runs only on reset, add or delete, or when a record's Sum
            // property changes. Other property changes just raise the notices below.
            if (e.ListChangedType.In(ListChangedType.Reset, ListChangedType.ItemAdded, ListChangedType.ItemDeleted) ||
                e.PropertyDescriptor != null && e.PropertyDescriptor.DisplayName == "Sum")
            {
                RecalculateSums();
            }
            BraratroCard5DependentPropertyChangedAfterWizardDone = true;
            DeliveryDelayPredictionPropertyChangedAfterMsgShown = true;
            Changed("ItemRecords");
        }

        /// <summary>
        /// Pass false to leave payment amounts alone. Change and per-person sums are always
        /// recomputed.
        /// </summary>
        public void RecalculateSums(bool shouldRecalculatePaymentSum = true)
        {
            // calculate discounts for non-removed records
            List<OrderItemRecordBase> recordsWithoutDeleted =
                itemRecords.GetAllItemsAndModifiersWithProduct()
                    .Where(i => !i.IsDeleted)
                    .ToList();

            // Deleted records are left out of both the pre-discount sum and the discount
            // calculation.
            SumWithoutDiscount = recordsWithoutDeleted.Sum(i => i.Sum);
            // The discount service gets the live items, the current discount list, the non-empty
            // payments, the terminal and CanEdit, and returns the applied discounts.
            var appliedDiscountItems =
                Services.ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(
                    recordsWithoutDeleted,
                    discountItems,
                    paymentItemRecords.GetNotEmpty().ToList(),
                    deliveryTerminal,
                    CanEdit).ToList();

            // recalculate or remove round discounts
            UpdateRoundDiscount(discountItems.SingleOrDefault(i => i is RoundPricePerUnitDiscountItem),
                appliedDiscountItems.SingleOrDefault(i => i.Discount is RoundPricePerUnitDiscountItem));
            // The same handling for the sum-rounding discount, done before the totals so that its
            // new value is counted.
            UpdateRoundDiscount(discountItems.SingleOrDefault(i => i is RoundSumDiscountItem),
                appliedDiscountItems.SingleOrDefault(i => i.Discount is RoundSumDiscountItem));

            // A discount whose card type has a minimum order sum counts only once the pre-discount
            // sum reaches it. Positive sums are discounts and negative sums are increases.
            var discountSums = appliedDiscountItems.Where(IsMinOrderSumReached).Select(d => d.GetDiscountSum()).ToList();
            TotalDiscountSum = discountSums.Where(s => s > 0).Sum();
            TotalIncreaseSum = -discountSums.Where(s => s < 0).Sum();
            // Pre-discount 1000 with applied sums 50 and -20 gives TotalDiscountSum 50,
            // TotalIncreaseSum 20 and OrderSum 970.
            OrderSum = sumWithoutDiscount - TotalDiscountSum + TotalIncreaseSum;

            if (shouldRecalculatePaymentSum)
            {
                UpdateSumToPayIfOnePaymentSelected();
            }

            // Per-person sums are refreshed after the order sum, then the change is derived from
            // the new OrderSum.
            itemRecords.RecalculatePersonSums();

            RecalculateChangeSum();
        }

        private bool IsMinOrderSumReached(AppliedDiscountItem appliedDiscountItem)
        {
            // With no card type or no minimum the discount always counts. A minimum of 500
            // excludes it while the pre-discount sum is 450.
            var minOrderSum = appliedDiscountItem.Discount.DiscountCardType?.MinOrderSum;
            return !minOrderSum.HasValue || minOrderSum.Value <= SumWithoutDiscount;
        }

        /// <summary>
        /// Replaces a stored round discount only when its amount changes. Equal old and new sums
        /// leave the list untouched, which avoids needless list-change events.
        /// </summary>
        private void UpdateRoundDiscount(BaseDiscountItem roundDiscountItem, AppliedDiscountItem roundAppliedDiscountItem)
        {
            var oldRoundSum = roundDiscountItem is RoundDiscountItem round ? round.DiscountSum : 0;
            var newRoundSum = roundAppliedDiscountItem?.GetDiscountSum() ?? 0;

            if (oldRoundSum == newRoundSum)
            {
                return;
            }

            // The old entry is removed even when the new applied discount is missing, which drops
            // a rounding that no longer applies.
            discountItems.Remove(roundDiscountItem);
            if (roundAppliedDiscountItem != null)
            {
                if (roundAppliedDiscountItem.Discount is RoundDiscountItem roundItem)
                {
                    roundItem.DiscountSum = newRoundSum;

                    // The applied discount object, with its updated sum, is the one added to the
                    // list, not the old instance.
                    discountItems.Add(roundAppliedDiscountItem.Discount);
                }
            }
        }

        public void RecalculateChangeSum()
        {
            // Called from RecalculateSums and from item SumChanged.
            OrderChangeSum = CalculateOrderChangeSum(OrderSum, PaymentItemRecords);
        }

        private void UpdateSumToPayIfOnePaymentSelected()
        {
            // Acts only when exactly one payment is entered and the user has not set an amount.
            // For example, a single cash record follows OrderSum as items change.
            if (paymentItemRecords.GetNotEmpty().Count() == 1 && !PaymentSumWasSetByUser)
            {
                DeliveryPaymentItemRecord record = paymentItemRecords.GetNotEmpty().Single();
                // It qualifies if it is cash or credit, a SetExactPrice type without a nominal, or
                // a type that is not combinable.
                if (record.IsCashPaymentItem() || record.IsCreditPaymentItem() || (record.BasePaymentType.SetExactPrice && ((record.PaymentType as NonCashPaymentType)?.Nominal) == null || !record.PaymentType.Combinable))
                {
                    if (!record.IsReadOnly)
                    {
                        record.Sum = orderSum;
                    }
                }
            }
        }

        public void UpdateAvailableProducts(IList<DeliveryProductModel> productModels)
        {
            // Replaces the product list's contents in one call.
            availableProducts.SetBulk(productModels);
        }

        public void UpdateAvailableDeliveryTerminals()
        {
            if (Conception == null)
            {
                // With no conception, every terminal is available.
                availableDeliveryTerminals.SetBulk(deliveryTerminals);
                return;
            }

            availableDeliveryTerminals.SetBulk(deliveryTerminals.Where(dt => Conception.Equals(dt.Conception)));

            // The current terminal is kept in the list even when it belongs to another conception.
            if (deliveryTerminal != null && !availableDeliveryTerminals.Contains(deliveryTerminal))
            {
                availableDeliveryTerminals.Add(deliveryTerminal);
            }
        }

        public void UpdateDateTimeProvider()
        {
            var oldDateTimeProvider = DateTimeProvider;
            // Takes the provider for the current terminal. FallbackToLocal marks that the
            // terminal's zone was not found.
            var dateTimeProvider = DeliveryTerminal.GetDateTimeProvider();

            DateTimeProvider = dateTimeProvider.DateTimeProvider;
            DeliveryTerminalTimeZoneNotFound = dateTimeProvider.FallbackToLocal;

            // The first assignment only sets the provider. Later ones convert the existing times
            // into the new zone and clear the time-zone confirmation, so the warning can appear
            // again.
            if (oldDateTimeProvider != null)
            {
                RecalculateDateTimes();
                ConfirmSaveTerminalTimeZoneNotFound = false;
            }
        }

        private void RecalculateDateTimes()
        {
            CreatedTime = DateTimeProvider.ConvertTime(CreatedTime);

            // A delivery time the user chose is not converted.
            if (!IsDeliveryDateSetByUser)
            {
                DeliveryDateTime = DateTimeProvider.ConvertTime(DeliveryDateTime);
                IsDeliveryDateSetByUser = false;
            }

            // A null confirm time stays null.
            ConfirmTime = ConfirmTime == null ? (DateTimeOffset?) null : DateTimeProvider.ConvertTime(ConfirmTime.Value);
        }

        public void ExactSum(DeliveryPaymentItemRecord record)
        {
            // Read-only records are left unchanged.
            if (record.IsReadOnly)
            {
                return;
            }

            record.Sum = CalculateExactSum(record);
        }

        public decimal CalculateExactSum(DeliveryPaymentItemRecord record)
        {
            // The order sum minus every other non-empty record. It can be zero or negative if the
            // others already cover the order.
            return OrderSum - paymentItemRecords.GetNotEmptyExclude(record).Sum(r => r.Sum);
        }

        public decimal CalculateCompatibleSum(PaymentType paymentType)
        {
            // Payment types without compatible categories get the whole OrderSum. Otherwise, an
            // order of 1000 with 300 of incompatible items gives 700.
            var paymentSumLeft = SubtractIncompatibleProductItemSums(paymentType, OrderSum);
            return Math.Min(paymentSumLeft, OrderSum);
        }

        private decimal SubtractIncompatibleProductItemSums(PaymentType paymentType, decimal sumForSubtracting)
        {
            if (paymentType.CompatibleCategories == null || !paymentType.CompatibleCategories.Any())
                return sumForSubtracting;

            // Every item and modifier outside the type's categories counts, including deleted and
            // empty records.
            decimal incompatiblePaymentSum = itemRecords.GetAllItemsAndModifiers().
                Where(r => r.NotInProductCategory(paymentType.CompatibleCategories)).Sum(r => r.Sum);
            // Floored at 0, so incompatible items costing more than the order never give a
            // negative sum.
            return Math.Max(sumForSubtracting - incompatiblePaymentSum, 0);
        }

        private void customerEmails_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("CustomerEmails");
        }

        private void customerPhones_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("CustomerPhones");
        }

        private void deliveryStreetAddresses_ListChanged(object sender, ListChangedEventArgs e)
        {
            Changed("DeliveryStreetAddresses");
        }

        public void FillAddressData(IAddress address)
        {
            if (address != null)
            {
                // Prefers a candidate matching the whole address, and otherwise a street candidate
                // for the same street. The field is set directly, without Changed or
                // ResetOrderLocation.
                deliveryStreetAddress = deliveryStreetAddresses.FirstOrDefault(a => a.Match(address));

                if (deliveryStreetAddress == null && address.Street != null)
                {
                    deliveryStreetAddress = deliveryStreetAddresses.FirstOrDefault(a => a.IsStreet && a.Match(address.Street));
                }

                // Stored line breaks are converted to the platform newline for display.
                deliveryAddressComment = address.AdditionalInfo?.Replace("\n", Environment.NewLine);
                // Only the lines and the index go through their setters, which raise Changed. The
                // index setter also clears OrderLocation. The other parts are written to fields
                // without notices.
                DeliveryLine1 = address.GetOrCalculateLine1();
                DeliveryLine2 = address.CalculateLine2();
                deliveryBuilding = address.Building;
                deliveryFlat = address.Flat;
                deliveryHouse = address.House;
                deliveryEntrance = address.Entrance;
                deliveryFloor = address.Floor;
                deliveryDoorphone = address.Doorphone;
                deliveryExternalCartographyId = address.ExternalCartographyId;
                DeliveryIndex = address.Index;
                // An address without a street keeps the current street.
                if (address.Street != null)
                {
                    deliveryStreet = address.Street;
                }
                deliveryRegion = address.Region;
            }
            else
            {
                deliveryStreetAddress = null;
                // A null address clears the selection and every address part through
                // ClearAddressData.
                ClearAddressData();
            }
        }

        private void ClearAddressData()
        {
            // Each part goes through its setter, so every one raises Changed, and house and
            // building clear OrderLocation. DeliveryIndex is not cleared.
            DeliveryAddressComment = null;
            DeliveryBuilding = null;
            DeliveryFlat = null;
            DeliveryHouse = null;
            DeliveryEntrance = null;
            DeliveryFloor = null;
            DeliveryDoorphone = null;
            DeliveryExternalCartographyId = null;
            DeliveryStreet = null;
            DeliveryRegion = null;
            DeliveryLine1 = null;
            DeliveryLine2 = null;
        }

        public string GetAddressForGeocoding()
        {
            // Outside the legacy address system, Line1 is used as it is.
            if (!CompanySetup.Corporation.UseAddressSystemLegacy()) return DeliveryLine1;
            if (IsCourierDelivery)
            {
                // Legacy courier orders build the text from the street's city and name, house,
                // building and index in the configured format. DeliveryStreet must be set here.
                var geocodeFormat = DeliveryRestrictionService.GetGeocodeFormat();
                return CommonDeliveryRestrictionService.GetAddressForGeocoding(DeliveryStreet.City.Name, DeliveryStreet.Name, DeliveryHouse, DeliveryBuilding, DeliveryIndex, geocodeFormat);
            }
            // Legacy pickup orders geocode the default city.
            return CitiesRepository.Instance.GetDefaultCity().Name;
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            // A read-only order that is not cancelled gets only the courier check plus information
            // messages. Cancelled orders go through the full validation below even without edit
            // rights.
            if (!CanEdit && deliveryStatus != DeliveryStatus.CANCELLED)
            {
                if ("Courier" == propertyName)
                {
                    // After ON_WAY a courier must be assigned.
                    if (Courier == null && !BeforeDeliveryDelivered)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryCourierShouldBeAssigned;
                    }
                }

                // The information messages are added here, and the method returns, even when the
                // courier error was set.
                GetPropertyInformation(propertyName, info);
                return;
            }
            else
            {
                if ("CustomerName" == propertyName)
                {
                    // A name is required unless the order is anonymous. Either way it is limited
                    // to 60 characters.
                    if (!IsAnonymousGuest && customerName.IsNullOrWhiteSpace())
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.InputCustomerName;
                    }
                    else if (customerName.NullSafeLength() > 60)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.CustomerNameShouldBeLessThanFormat, 60);
                    }
                }
                else if ("MarketingSource" == propertyName)
                {
                    DeliverySettings deliverySettings = EntityManager.INSTANCE.GetSingleton<DeliverySettings>();
                    // Required only when the settings demand it and a non-deleted source exists to
                    // choose from.
                    if (MarketingSource == null && deliverySettings.MarketingSourceRequired && HasNotDeletedMarketingSource())
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.InputMarketingSource;
                    }
                }
                else if ("CustomerPhone" == propertyName)
                {
                    if ((CustomerPhone?.PhoneNumber).IsNullOrWhiteSpace())
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.InputPhone;
                    }
                    else
                    {
                        // Further checks belong to the phone record itself.
                        CustomerPhone?.ValidateData(info);
                    }
                }
                else if ("CustomerEmail" == propertyName)
                {
                    if (CustomerEmail != null)
                    {
                        // Having no email is allowed. A selected one must be non-blank and at most
                        // 60 characters.
                        if (CustomerEmail.Email.IsNullOrWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.EmailShoudntBeEmpty;
                        }
                        else if (CustomerEmail.Email.Length > 60)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.CustomerEmailShouldBeLessThanFormat, 60);
                        }
                    }
                }
                else if ("CustomerNick" == propertyName)
                {
                    // Nick, comment, card, surname and delivery comment use IsWhiteSpace rather
                    // than the IsNullOrWhiteSpace used for the name, then a length limit.
                    if (customerNick.IsWhiteSpace())
                    {
                        info.ErrorText = Resources.CustomerNickCannotBeBlank;
                        info.ErrorType = ErrorType.Critical;
                    }
                    else if (customerNick.NullSafeLength() > 60)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.CustomerNickShouldBeLessThanFormat, 60);
                    }
                }
                else if ("CustomerComment" == propertyName)
                {
                    if (customerComment.IsWhiteSpace())
                    {
                        info.ErrorText = Resources.CustomerCommentCannotBeBlank;
                        info.ErrorType = ErrorType.Critical;
                    }
                    else if (customerComment.NullSafeLength() > 500)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.CustomerCommentShouldBeLessThanFormat, 500);
                    }
                }
                else if ("CustomerCardNumber" == propertyName)
                {
                    if (customerCardNumber.IsWhiteSpace())
                    {
                        info.ErrorText = Resources.CustomerCardNumberCannotBeBlank;
                        info.ErrorType = ErrorType.Critical;
                    }
                    else if (customerCardNumber.NullSafeLength() > 60)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.CardNumberShouldBeLessThanFormat, 60);
                    }
                    else if (deliveryTerminal != null &&
                        !deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.CUSTOMER_CARD_NUMBER_ANY_SYMBOLS) &&
                        !customerCardNumber.IsNullOrEmpty() &&
                        !CardUtils.HexadecimalSymbolsRegex.IsMatch(customerCardNumber))
                    {
                        // Only when a terminal is chosen and lacks
                        // CUSTOMER_CARD_NUMBER_ANY_SYMBOLS must a non-empty number match
                        // CardUtils.HexadecimalSymbolsRegex.
                        info.ErrorText = Resources.CustomerCardNumberShouldHaveHexadecimalSymbols;
                        info.ErrorType = ErrorType.Critical;
                    }
                }
                else if ("CustomerSurname" == propertyName)
                {
                    if (customerSurname.IsWhiteSpace())
                    {
                        info.ErrorText = Resources.CustomerSurnameCannotBeBlank;
                        info.ErrorType = ErrorType.Critical;
                    }
                    else if (customerSurname.NullSafeLength() > 60)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.CustomerSurnameShouldBeLessThanFormat, 60);
                    }
                }
                else if ("DeliveryComment" == propertyName)
                {
                    if (deliveryComment.IsWhiteSpace())
                    {
                        info.ErrorText = Resources.DeliveryCommentCannotBeBlank;
                        info.ErrorType = ErrorType.Critical;
                    }
                    else if (deliveryComment.NullSafeLength() > 500)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.DeliveryCommentShouldBeLessThanFormat, 500);
                    }
                }
                else if ("DeliveryStreetAddress" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        // Courier orders need a selection. The message changes under the UAE
                        // addressing system.
                        if (DeliveryStreetAddress == null)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = useUaeAddressingSystem ? Resources.InputUaeStreet : Resources.InputStreet;
                        }
                        else
                        {
                            DeliveryStreetAddress.ValidateStreet(info);
                        }
                    }
                }
                else if ("DeliveryHouse" == propertyName)
                {
                    // Without a terminal, the UAE rules and the increased length are assumed to be
                    // supported.
                    var isUaeTerminal = useUaeAddressingSystem && (DeliveryTerminal == null ||
                        deliveryTerminal != null && deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.UAE_ADDRESSING_SYSTEM));
                    var isSupportsIncreasedLength = isUaeTerminal && (DeliveryTerminal == null ||
                        deliveryTerminal != null && deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.UAE_ADDRESSING_SYSTEM_INCREASE_DETAILS_LENGTH));
                    // UAE system on with a capable terminal gives 500. UAE system on with an older
                    // terminal gives 100. UAE system off gives 10.
                    var deliveryHouseDetailsMaxLength = isUaeTerminal ? isSupportsIncreasedLength ? 500 : OldTerminalUaeAddressDetailsMaxLength : 10;
                    if (IsCourierDelivery && CompanySetup.Corporation.UseAddressSystemLegacy())
                    {
                        if (DeliveryHouse.IsNullOrWhiteSpace())
                        {
                            // A blank house is filled with "-" during validation. This goes
                            // through the setter, so it raises Changed and clears OrderLocation.
                            DeliveryHouse = "-";
                        }
                        else if (DeliveryConfiguration.Instance.ValidateEmptyAddress &&
                                 DeliveryHouse.TrimSafe() == "0" &&
                                 DeliveryLine1.IsNullOrEmpty())
                        {
                            // With empty-address checks enabled, a house of "0" is rejected unless
                            // Line1 gives the address.
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.InputNotEmptyHouse;
                        }
                        else if (deliveryHouse.Length > deliveryHouseDetailsMaxLength)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryHouseShouldBeLessThanFormat, deliveryHouseDetailsMaxLength);
                        }
                    }
                    // Under the city-based address system only the length is checked, and a null
                    // house passes.
                    if (IsCourierDelivery && CompanySetup.Corporation.UseAddressCity())
                    {
                        if (deliveryHouse?.Length > deliveryHouseDetailsMaxLength)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryHouseShouldBeLessThanFormat, deliveryHouseDetailsMaxLength);
                        }
                    }
                }
                else if ("DeliveryFlat" == propertyName)
                {
                    // 100 under the UAE system with a capable or absent terminal, otherwise 10.
                    var flatLength = useUaeAddressingSystem && (DeliveryTerminal == null ||
                        deliveryTerminal != null && deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.UAE_ADDRESSING_SYSTEM)) ? OldTerminalUaeAddressDetailsMaxLength : 10;
                    if (IsCourierDelivery)
                    {
                        if (DeliveryFlat.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryFlatCannotBeBlank;
                        }
                        else if (DeliveryFlat.NullSafeLength() > flatLength)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryUaeFlatShouldBeLessThanFormat, flatLength);
                        }
                    }
                }
                else if ("DeliveryEntrance" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        if (DeliveryEntrance.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryEntranceCannotBeBlank;
                        }
                        else if (DeliveryEntrance.NullSafeLength() > 10)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryEntranceShouldBeLessThanFormat, 10);
                        }
                    }
                }
                else if ("DeliveryFloor" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        if (DeliveryFloor.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryFloorCannotBeBlank;
                        }
                        else if (DeliveryFloor.NullSafeLength() > 10)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryFloorShouldBeLessThanFormat, 10);
                        }
                    }
                }
                else if ("DeliveryDoorphone" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        if (DeliveryDoorphone.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryDoorphoneCannotBeBlank;
                        }
                        else if (DeliveryDoorphone.NullSafeLength() > 10)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryDoorphoneShouldBeLessThanFormat, 10);
                        }
                    }
                }
                else if ("DeliveryBuilding" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        if (DeliveryBuilding.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryBuildingCannotBeBlank;
                        }
                        else if (DeliveryBuilding.NullSafeLength() > 10)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryBuildingShouldBeLessThanFormat, 10);
                        }
                    }
                }
                else if ("DeliveryAddressComment" == propertyName)
                {
                    if (IsCourierDelivery)
                    {
                        if (DeliveryAddressComment.IsWhiteSpace())
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = Resources.DeliveryAddressCommentCannotBeBlank;
                        }
                        else if (DeliveryAddressComment.NullSafeLength() > 500)
                        {
                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.AddressAdditionalShouldBeLessThanFormat, 500);
                        }
                    }
                }
                else if ("OrderType" == propertyName)
                {
                    // Changing the order type of a saved order is an error when it stays on its
                    // original terminal and that terminal lacks ORDER_TYPE_CHANGE. Moving to
                    // another terminal avoids this.
                    if (IsSavedDeliveryOrder && OrderType.Id != SourceDeliveryOrder.OrderType.Id &&
                        DeliveryTerminal != null && !deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.ORDER_TYPE_CHANGE) &&
                        PreviousDeliveryTerminal != null && object.Equals(PreviousDeliveryTerminal, DeliveryTerminal))
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForChangeOrderType;
                    }
                }
                else if ("DeliveryDate" == propertyName)
                {
                    ValidateDateTime(info);
                }
                else if ("DeliveryTime" == propertyName)
                {
                    ValidateDateTime(info);
                }
                else if ("DiscountItems" == propertyName)
                {
                    ValidateDiscounts(info);
                }
                else if ("DeliveryTerminal" == propertyName)
                {
                    ValidateDeliveryTerminal(info);
                }
                else if ("ItemRecords" == propertyName)
                {
                    // An order whose items are all empty is rejected unless it is cancelled.
                    if (ItemRecords.GetAllItemsWithChildren().All(i => i.IsEmpty) && deliveryStatus != DeliveryStatus.CANCELLED)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryOrderShouldContainsItems;
                    }
                    else if (EditingStep == DeliveryEditingStep.Validation)
                    {
                        // Per-record item validation runs only in the Validation step.
                        var validationResult = ItemRecords.ValidateRecords();
                        if (validationResult.HasError())
                        {
                            info.ErrorType = validationResult.ErrorType;
                            info.ErrorText = validationResult.ErrorText;
                        }
                    }
                }
                else if ("PaymentItemRecords" == propertyName && deliveryStatus != DeliveryStatus.CANCELLED && EditingStep != DeliveryEditingStep.Creation)
                {
                    // Payments are not checked for cancelled orders or during the Creation step.
                    ValidatePaymentItems(info);
                }
            }

            // Information messages never hide a real error or warning.
            if (!info.HasError())
            {
                GetPropertyInformation(propertyName, info);
            }
        }

        private void ValidateDeliveryTerminal(ErrorInfo info)
        {
            // Without a terminal: if saving without one is enabled, only saved orders must have
            // one. Otherwise every order must.
            if (DeliveryTerminal == null)
            {
                if (DeliveryBrarovoProperties.Instance.IsEnableToSaveDeliveryWithoutTerminal)
                {
                    if (IsSavedDeliveryOrder)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.InputDeliveryTerminal;
                        return;
                    }
                }
                else
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.InputDeliveryTerminal;
                    return;
                }
            }
            else
            {
                // A terminal of another conception is an error. A missing conception on either
                // side is accepted.
                if (Conception != null && deliveryTerminal.Conception != null && !Conception.Equals(deliveryTerminal.Conception))
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = string.Format(Resources.WrongConception, Conception.NameLocal);
                    return;
                }

                if (OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP)
                {
                    // Pickup needs a terminal that reports a self-service processing time.
                    if (!deliveryTerminal.TerminalSettings.AverageDeliverySelfServiceProcessingTimeInMinutes.HasValue)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForSelfService;
                        return;
                    }
                }

                // Splitting items between persons, or more than one person, needs the guests
                // protocol.
                if (!deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.DELIVERY_ORDER_GUESTS) &&
                    splitBetweenPersons)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.DeliveryTerminalOldForSplitBetweenPersons;
                    return;
                }

                if (!deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.DELIVERY_ORDER_GUESTS) &&
                    (PersonsCount > 1 || ItemRecords.CountPersons > 1))
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.DeliveryTerminalOldForDeliveryOrderGuests;
                    return;
                }

                // An unconfirmed order needs the confirmation protocol: a new order only in the
                // Validation step, a saved order always. The later checks sit in the else branch,
                // so they do not run while this condition holds.
                if (!deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.STATUSES_CONFIRMATION_AND_DELIVERED_WITH_CLOSED_SPLIT) && (deliveryStatus == DeliveryStatus.UNCONFIRMED))
                {
                    if (IsNotSavedDeliveryOrder && EditingStep == DeliveryEditingStep.Validation)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForUnconfirmedDeliveries;
                        return;
                    }
                    else if (IsSavedDeliveryOrder)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForUnconfirmedDeliveries;
                        return;
                    }
                }
                else
                {
                    // Only a warning: an opinion on a terminal that cannot take one does not block
                    // saving.
                    if (!DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.CUSTOMER_OPINION) && (OpinionMarks.Any(i => i.Like != null) || !opinionComment.IsNullOrEmpty()))
                    {
                        info.ErrorType = ErrorType.Warning;
                        info.ErrorText = Resources.DeliveryTerminalOldForCustomerOpinion;
                        return;
                    }

                    if (!DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.BRARATRO_CARD_51) && IsBraratroCard5Applied)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.DeliveryTerminalOldForIikoCard5Discount, "braratroCard");
                        return;
                    }

                    if (!DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.MULTI_DISCOUNTS) && DiscountItems.Count > 1)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForMultiDiscount;
                        return;
                    }

                    // Repeats until ConfirmSaveTerminalTimeZoneNotFound is set.
                    // UpdateDateTimeProvider clears it when the terminal changes.
                    if (DeliveryTerminalTimeZoneNotFound && !ConfirmSaveTerminalTimeZoneNotFound)
                    {
                        info.ErrorType = ErrorType.Warning;
                        info.ErrorText = Resources.DeliveryTerminalTimeZoneNotFound;
                        return;
                    }

                    if (!DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.ORDER_TYPE_CHANGE) && IsSavedDeliveryOrder &&
                        OrderType.Id != SourceDeliveryOrder.OrderType.Id && PreviousDeliveryTerminal != null &&
                        DeliveryTerminal != null && object.Equals(PreviousDeliveryTerminal, DeliveryTerminal))
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForChangeOrderType;
                        return;
                    }

                    // Without UAE support the house, the flat and every valid customer address are
                    // held to 10 characters.
                    if (!useUaeAddressingSystem || !deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.UAE_ADDRESSING_SYSTEM))
                    {
                        if ((DeliveryFlat?.Length > 10)
                            || (DeliveryHouse?.Length > 10)
                            || (Customer != null && Customer.ValidAddresses.Any(a => a.Flat?.Length > 10 || a.House.Length > 10)))
                        {
                            var detailsAndFlatLength = useUaeAddressingSystem
                                ? string.Format(Resources.DeliveryUaeAddressDetailsAndFlatShouldBeLessThanFormat, 10)
                                : string.Format(Resources.DeliveryHouseAndFlatShouldBeLessThanFormat, 10);

                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryTerminalOldForAddressLengthFormat, detailsAndFlatLength);
                            return;
                        }
                    }

                    if (!deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.UAE_ADDRESSING_SYSTEM_INCREASE_DETAILS_LENGTH))
                    {
                        // Without increased-length support, houses over 100 are rejected,
                        // including other saved customer addresses, but not the one currently
                        // selected.
                        if (DeliveryHouse?.Length > OldTerminalUaeAddressDetailsMaxLength
                            || (Customer?.ValidAddresses.Any(a => !Equals(a, DeliveryStreetAddress?.Address)
                                                                  && a.House.Length > OldTerminalUaeAddressDetailsMaxLength) ?? false))
                        {
                            string detailsLength = string.Format(Resources.DeliveryUaeAddressDetailsShouldBeLessThanFormat, OldTerminalUaeAddressDetailsMaxLength);

                            info.ErrorType = ErrorType.Critical;
                            info.ErrorText = string.Format(Resources.DeliveryTerminalOldForAddressLengthFormat, detailsLength);
                            return;
                        }
                    }

                    // Anonymous orders need NULLABLE_CUSTOMER. As this is the last check, it has
                    // no return.
                    if (!deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.NULLABLE_CUSTOMER) && IsAnonymousGuest)
                    {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.DeliveryTerminalOldForNullableCustomer;
                    }
                }
            }
        }

        private void ValidatePaymentItems(ErrorInfo info)
        {
            // Only the first failing rule in this chain is reported. The per-record validation at
            // the end runs only if none of them fired.
            var paymentsNotEmpty = paymentItemRecords.GetNotEmpty().ToList();
            if (paymentsNotEmpty.Count == 0)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.InputPaymentTypes;
            }
            else if (PaymentsSumExceedsOrderSum(out var paymentSum))
            {
                // Non-cash external payments that exceed the order sum are rejected, with the
                // order sum, the paid sum and the excess in the message.
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = string.Format(Resources.ExternalSumToPayShouldBeLessThanOrderSumImproveFormat,
                    orderSum.MoneyToString(),
                    paymentSum.MoneyToString(),
                    (paymentSum - orderSum).MoneyToString());
            }
            else if ((paymentSum = paymentItemRecords.Sum()) < orderSum)
            {
                // The total of all records must cover the order. An order of 1000 with 600 paid
                // reports a shortfall of 400.
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = string.Format(Resources.SumToPayShouldBeGreaterThanOrderSumImproveFormat,
                    orderSum.MoneyToString(),
                    paymentSum.MoneyToString(),
                    (orderSum - paymentSum).MoneyToString());
            }
            else if (PaymentTypes.AtLeast(2) && PaymentTypes.Any(p => !p.Combinable))
            {
                // With two or more types, any type that is not combinable is rejected, and the
                // first such type is named.
                var notCombinablePaymentType = PaymentTypes.First(p => !p.Combinable);
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = string.Format(Resources.PaymentTypeIsNotCombinatable, notCombinablePaymentType.NameLocal);
            }
            else if (PaymentTypes.Any(p => !EntityHasTerminalDepartment(p.Departments)))
            {
                // Each payment type must belong to the terminal's department, as
                // EntityHasTerminalDepartment defines.
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.IncorrectPaymentType;
            }
            else if (ShouldGiveChangeFromNonCashPaymentTypes(paymentsNotEmpty))
            {
                // Change may come only from cash.
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.YouCanGetChargeOnlyFromCash;
            }
            else if (PaymentTypes.Any(p => p.CompatibleCategories != null))
            {
                // When any type limits categories, only the category check runs, and the validator
                // in the final branch is not called.
                ValidateOrderItemsAndPaymentTypesConsistence(info);
            }
            else
            {
                PlastekPaymentsValidator.Validate(this, info);
            }

            if (!info.HasError())
            {
                // Record-level checks run last and only if nothing above failed.
                var validationResult = paymentItemRecords.ValidateRecords();
                if (validationResult.HasError())
                {
                    info.ErrorType = validationResult.ErrorType;
                    info.ErrorText = validationResult.ErrorText;
                }
            }
        }

        private bool PaymentsSumExceedsOrderSum(out decimal paymentSum)
        {
            // Assigns the non-cash external total to the out parameter whatever the result, so the
            // caller can put it in the message.
            return (paymentSum = paymentItemRecords.SumNonCashExternal()) > orderSum;
        }

        private bool ShouldGiveChangeFromNonCashPaymentTypes(IEnumerable<DeliveryPaymentItemRecord> notEmpty)
        {
            // Rejects a single non-cash record above OrderSum, or non-cash records that together
            // exceed it. An order of 1000 with 600 and 500 by card fails, while 600 by card plus
            // 500 cash passes.
            var anyNonCashItemSumExceedsOrderAlone =
                notEmpty.Any(pr => !pr.IsCashPaymentItem() && pr.Sum > OrderSum);
            var nonCashItems = notEmpty
                .Any(pr => !pr.IsCashPaymentItem());
            return anyNonCashItemSumExceedsOrderAlone || nonCashItems && notEmpty
                .Where(pr => !pr.IsCashPaymentItem())
                .Sum(pr => pr.Sum) > OrderSum;
        }

        private PaymentType GetFirstIncompatiblePaymentType()
        {
            // Finds the first unbound constraint whose payment type is in use and whose discount
            // type is applied, or null.
            return EntityManager.INSTANCE.GetAll<PaymentTypeDiscountConstraint>().Where(c =>
                    c.Unbound && PaymentTypes.Contains(c.PaymentType) &&
                                 DiscountItems.Select(d => d.DiscountType).Contains(c.DiscountType))
                .Select(c => c.PaymentType).FirstOrDefault();
        }

        private void ValidateOrderItemsAndPaymentTypesConsistence(ErrorInfo errorInfo)
        {
            foreach (DeliveryPaymentItemRecord prInfo in paymentItemRecords.GetNotEmpty())
            {
                var paymentType = prInfo.PaymentType;

                if (paymentType.CompatibleCategories != null)
                {
                    // The live items and modifiers whose product has no category or a category the
                    // type does not allow.
                    var products = itemRecords.GetAllItemsAndModifiers().
                        Where(r => !r.IsEmpty && (r.Product.Category == null || !paymentType.CompatibleCategories.Contains(r.Product.Category))).ToList();

                    if (products.Any())
                    {
                        decimal productsSum = products.Sum(i => i.Sum);

                        // Everything except this record must cover those items. With 400 of
                        // disallowed items and 300 from other records, the check fails.
                        decimal sumForPayment =
                            paymentItemRecords.Except(Framework.Common.EnumerableExtensions.AsSequence(prInfo)).
                                Sum(r => r.Sum);

                        if (productsSum > sumForPayment)
                        {
                            var product = products.First();

                            errorInfo.ErrorType = ErrorType.Critical;
                            errorInfo.ErrorText = string.Format(Resources.PaymentTypeIsForbiddenForCategory,
                                                    paymentType, product.Product.Category, product.Sum);

                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries without a discount type are skipped. The loop returns after the first entry that
        /// has one.
        /// </summary>
        private void ValidateDiscounts(ErrorInfo info)
        {
            foreach (BaseDiscountItem item in DiscountItems)
            {
                var discountType = item.DiscountType;

                if (discountType == null)
                {
                    continue;
                }

                if (!EntityHasTerminalDepartment(discountType.Departments))
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.IncorrectDiscountType;
                    return;
                }

                // The incompatibility lookup looks at all applied discounts, not only the current
                // entry.
                var paymentType = GetFirstIncompatiblePaymentType();

                if (paymentType != null)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = string.Format(Resources.DiscountIncompatibleWithPaymentType, discountType.NameLocal, paymentType.NameLocal);
                }

                return;
            }
        }

        public bool EntityHasTerminalDepartment(IEnumerable<DepartmentEntity> departments)
        {
            // Passes when there is no list, no terminal or no terminal department. Otherwise the
            // terminal's department must be in the list, so an empty list fails.
            return departments == null ||
                   deliveryTerminal == null ||
                   !deliveryTerminal.DepartmentEntityId.HasValue ||
                   departments.Any(d => d.Id == deliveryTerminal.DepartmentEntityId.GetValueOrFakeDefault());
        }

        public void SetConfirmed(DateTimeOffset newConfirmTime)
        {
            // Valid only from UNCONFIRMED. Any other status throws InvalidOperationException.
            if (deliveryStatus != DeliveryStatus.UNCONFIRMED)
            {
                throw new InvalidOperationException("Can't confirm delivery with status different from unconfirmed.");
            }

            DeliveryStatus = DeliveryStatus.NEW;
            ConfirmTime = newConfirmTime;

            // Confirming at or after the expected cooking start makes the order ReadyForCooking,
            // and earlier makes it WaitCooking. The DateTime cast applies the machine's local
            // offset unless its Kind is Utc.
            DeliveryDisplayStatus = newConfirmTime >= (DateTimeOffset)GetExpectedCookingStartTime()
                ? DeliveryOrderDisplayStatus.ReadyForCooking
                : DeliveryOrderDisplayStatus.WaitCooking;
        }

        private static string DecapitalizeFirstChar(string source)
        {
            // Lowercases only the first character, so "Prepays exist" becomes "prepays exist".
            return source.Length == 1 ? source.ToLower() : char.ToLower(source[0]) + source.Substring(1);
        }

        /// <summary>
        /// Sets Information-level messages explaining why a field is locked, or showing problem
        /// text. GetPropertyError calls it only when no error was found.
        /// </summary>
        private void GetPropertyInformation(string propertyName, ErrorInfo info)
        {
            if ("DeliveryTerminal" == propertyName)
            {
                var (result, reason) = CanChangeDeliveryTerminal;
                if (!result)
                {
                    // An empty reason leaves the format argument null, so only the general
                    // locked-terminal text is shown.
                    var reasonToDisplay = reason.IsNullOrEmpty() ? null : string.Format(Resources.DisableTerminalChangingReasonFormat, DecapitalizeFirstChar(reason));
                    info.ErrorType = ErrorType.Information;
                    info.ErrorText = string.Format(Resources.DisableTerminalChangingInformationFormat, reasonToDisplay);
                }
            }
            else if ("OrderType" == propertyName)
            {
                // The order type is locked for orders from an external source or past NEW and
                // UNCONFIRMED.
                if (sourceId.HasValue || !IsNewOrUnconfirmed)
                {
                    info.ErrorType = ErrorType.Information;
                    info.ErrorText = Resources.DisableOrderTypeChangingInformation;
                }
            }
            else if ("DeliveryDisplayStatus" == propertyName || "DeliveryNumber" == propertyName)
            {
                var sb = new StringBuilder();
                // A delivery problem takes precedence, and the exchange problem appears only when
                // there is none.
                if (HasProblem())
                {
                    sb.AppendLine(Problem.Problem);
                }
                else if (HasExchangeProblem)
                {
                    sb.AppendLine(ExchangeProblem);
                }

                if (sb.Length > 0)
                {
                    info.ErrorType = ErrorType.Information;
                    info.ErrorText = sb.ToString();
                }
            }
        }

        private void ValidateDateTime(ErrorInfo info)
        {
            // Valid when a saved order keeps its original delivery time, even if that time is now
            // past. Otherwise the time must not be earlier than the terminal's current time.
            IsValidDeliveryDateTime =
                (IsSavedDeliveryOrder && sourceDeliveryOrder.DeliveryDate == DeliveryDateTime.DateTime) ||
                    DeliveryDateTime >= DateTimeProvider.Now;

            if (!IsValidDeliveryDateTime)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.DeliveryTimeShouldBeAfterCurrentTime;
            }
        }

        public decimal OrderSumExcludeAutoAddition
        {
            get
            {
                var autoAdditionProductIds = AutoAdditionSettings.Instance.AutoAdditionProductIds;
                // Courier orders also exclude delivery-cost products, while pickup orders exclude
                // only the auto-addition products.
                var deliveryCostProductIds = IsCourierDelivery ? DeliveryRestrictions.Instance.DeliveryCostProductIds : Enumerable.Empty<Guid>();
                var allAutoAdditionIds = autoAdditionProductIds.Union(deliveryCostProductIds).ToArray();
                // The sum of every item and modifier whose product is not in either set.
                var result =
                    itemRecords.GetAllItemsAndModifiersWithProduct()
                        .Where(i => !allAutoAdditionIds.Contains(i.Product.Id))
                        .Sum(item => item.Sum);

                return result;
            }
        }

        /// <summary>
        /// Derived from the payments, unlike IsBraratroCard5Applied, which is a flag set from
        /// outside.
        /// </summary>
        public bool WasBraratroCard5Applied => PaymentItemRecords
            .GetNotEmpty()
            .Any(pi => pi.IsBraratroCard51PaymentItem()
        );

        private void ResetOrderLocation()
        {
            // Clearing the cached location means it must be obtained again for the new address.
            OrderLocation = null;
        }

        public string Zone { get; set; }

        public string LastVerifiedDeliveryRestrictionsHash { get; set; }
        public long? DefaultTerminalDeliveryDurationInMinutes { get; set; }

        /// <summary>
        /// Text parts are trimmed, while street, region and cartography id are passed as they are.
        /// </summary>
        public Address GetAddress()
        {
            return new Address(
                true,
                DeliveryLine1.TrimSafe(),
                DeliveryLine2.TrimSafe(),
                DeliveryHouse.TrimSafe(),
                DeliveryBuilding.TrimSafe(),
                DeliveryFlat.TrimSafe(),
                DeliveryEntrance.TrimSafe(),
                DeliveryFloor.TrimSafe(),
                DeliveryDoorphone.TrimSafe(),
                DeliveryAddressComment.TrimSafe(),
                DeliveryStreet,
                DeliveryRegion,
                DeliveryExternalCartographyId,
                DeliveryIndex.TrimSafe());
        }
    }
}
