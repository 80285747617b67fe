// Stand-in for the back-office host's settings entities (Brarovo.Data): setup, delivery settings and restrictions, users, the session.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Framework.Data;
using Brarovo.Framework.Plugin;

namespace Brarovo.Data
{
    /// <summary>The restaurant's setup (one per server); the server loads it into <see cref="INSTANCE"/>.</summary>
    public class CafeSetup : Entity
    {
        public static CafeSetup INSTANCE { get; set; } = new CafeSetup();

        /// <summary>The country's phone code, e.g. "7".</summary>
        public string CountryPhoneCode { get; set; }

        public DeliverySettings DeliverySettings { get; set; } = new DeliverySettings();

        public PbxSettings PbxSettings { get; set; } = new PbxSettings();

        /// <summary>Whether a product on the stop list may not be ordered at all.</summary>
        public bool StopListIsStrict { get; set; }

        /// <summary>Whether this back office works as a call centre (takes orders for the terminals).</summary>
        public bool IsCallCenter { get; set; }

        /// <summary>Whether the restaurant delivers (has delivery terminals).</summary>
        public bool DeliveryEnabled { get; set; }
    }

    /// <summary>The telephony part of the setup.</summary>
    public class PbxSettings
    {
        /// <summary>What replaces the country code when a number is dialled, if anything.</summary>
        public string CountryCodeReplacement { get; set; }
    }

    /// <summary>The delivery part of the setup.</summary>
    public class DeliverySettings : Entity
    {
        public long DefaultSelfServiceDeliveryDurationInMinutes { get; set; }

        public Guid DefaultPaymentTypeId { get; set; }

        /// <summary>The id of the city (see <see cref="City"/>) addresses are in where they name none.</summary>
        public Guid? DefaultCity { get; set; }

        public bool ShowTimeToCookNotification { get; set; }

        public string DeliveryRegionsMapUrl { get; set; }

        public DeliveryNumberGenerationOption DeliveryNumberGenerationOption { get; set; }

        public DeliverySettingsServiceType ServiceType { get; set; }

        /// <summary>Whether an order must say where the customer learned of the restaurant.</summary>
        public bool MarketingSourceRequired { get; set; }

        /// <summary>The colours the order list shows each status in.</summary>
        public DeliveryAppearanceSettings AppearanceSettings { get; set; } = new DeliveryAppearanceSettings();
    }

    public enum DeliveryNumberGenerationOption
    {
        /// <summary>The number is made at random when the order is created.</summary>
        RANDOM,

        /// <summary>The terminal gives the numbers in sequence.</summary>
        SEQUENT,
    }

    /// <summary>How the delivery zones are defined.</summary>
    public enum DeliveryRestrictionsMode
    {
        /// <summary>By lists of streets and houses.</summary>
        MANUALLY_DEFINED,

        /// <summary>By shapes on a map.</summary>
        MAP,
    }

    /// <summary>The map service the delivery zones are drawn on.</summary>
    public enum MapProvider
    {
        Google,
        Yandex,
        GoogleMaps = Google,
    }

    /// <summary>A point of a zone's outline on the map.</summary>
    public class DeliveryZonePoint
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    /// <summary>A delivery zone with the addresses it covers.</summary>
    public class DeliveryZone
    {
        public string Name { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>The zone's outline on the map.</summary>
        public List<DeliveryZonePoint> Coordinates { get; set; } = new List<DeliveryZonePoint>();

        public List<DeliveryZoneAddress> Addresses { get; set; } = new List<DeliveryZoneAddress>();
    }

    /// <summary>A street (or part of it) a zone covers.</summary>
    public class DeliveryZoneAddress
    {
        public Guid StreetId { get; set; }

        public string Index { get; set; }

        public HousesRange Houses { get; set; }
    }

    /// <summary>
    /// The delivery zones, durations and costs. The server stand-in sets <see cref="Instance"/> (or
    /// registers the entity in <see cref="EntityManager"/>, which <see cref="Instance"/> falls back to).
    /// </summary>
    public class DeliveryRestrictions : Entity
    {
        private static DeliveryRestrictions instance;

        /// <summary>Null until the server has handed the restrictions over.</summary>
        public static DeliveryRestrictions Instance
        {
            get => instance ?? EntityManager.INSTANCE.GetAllNotDeleted<DeliveryRestrictions>().FirstOrDefault();
            set => instance = value;
        }

        public static bool CheckInitialized() => Instance != null;

        /// <summary>Whether there are restrictions and they define zones.</summary>
        public static bool AreRestrictionsWithZonesExist => Instance != null && Instance.DeliveryZones.Exists(z => !z.IsDeleted);

        public DeliveryRestrictionsMode ZonesMode { get; set; }

        public List<DeliveryZone> DeliveryZones { get; set; } = new List<DeliveryZone>();

        /// <summary>Which terminal serves which zone, when, from what order sum and how fast.</summary>
        public List<DeliveryRestrictionItem> Restrictions { get; set; } = new List<DeliveryRestrictionItem>();

        public long DefaultDeliveryDurationInMinutes { get; set; }

        public string DeliveryRegionsMapUrl { get; set; }

        public bool CanUseDeliveryMap { get; set; }

        public bool UseExternalAssignationService { get; set; }

        public bool TrustLastCheck { get; set; }

        public MapProvider MapType { get; set; }

        /// <summary>Whether a delivery-cost product is added to orders.</summary>
        public bool AddDeliveryServiceCost { get; set; }

        /// <summary>The order types (ids) the delivery cost is added to; null means every type.</summary>
        public List<Guid> OrderTypesToAddDeliveryServiceCost { get; set; }

        /// <summary>Whether one delivery-cost product serves every zone.</summary>
        public bool UseSameDeliveryServiceProduct { get; set; }

        public Guid? DefaultDeliveryServiceProductId { get; set; }

        /// <summary>The products that stand for the delivery cost and are added to courier orders.</summary>
        public List<Guid> DeliveryCostProductIds { get; set; } = new List<Guid>();

        /// <summary>
        /// Whether the item works at the delivery time: the time the order is delivered and the time
        /// it leaves (the delivery duration earlier) both fall in one of the item's periods. An item
        /// without periods works at any time; a duration of zero or less counts as none.
        /// </summary>
        public DeliveryRestrictionCheckResult FitToDate(DeliveryRestrictionItem item, DateTime deliveryDate, long deliveryDurationInMinutes)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.Periods.Count == 0)
            {
                return DeliveryRestrictionCheckResult.Allowed();
            }

            var leaveDate = deliveryDate.AddMinutes(-Math.Max(0, deliveryDurationInMinutes));
            return item.Periods.Any(p => Covers(p, deliveryDate)) && item.Periods.Any(p => Covers(p, leaveDate))
                ? DeliveryRestrictionCheckResult.Allowed()
                : DeliveryRestrictionCheckResult.Refused(
                    string.Format("Zone \"{0}\" does not deliver at {1:g}.", item.Zone, deliveryDate));
        }

        /// <summary>
        /// Whether the order sum reaches the item's minimum. The minimum holds for courier delivery
        /// only; a pickup order always passes. The duration does not change the minimum.
        /// </summary>
        public DeliveryRestrictionCheckResult CheckMinSum(DeliveryRestrictionItem item, decimal orderSum, bool isCourierDelivery, long deliveryDurationInMinutes)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            return !isCourierDelivery || orderSum >= item.MinSum
                ? DeliveryRestrictionCheckResult.Allowed()
                : DeliveryRestrictionCheckResult.Refused(
                    string.Format("The order sum {0} is less than the minimum {1} of zone \"{2}\".", orderSum, item.MinSum, item.Zone));
        }

        /// <summary>
        /// Whether the period covers the moment: Begin &lt;= time &lt; End on one of its days (End 0 = midnight).
        /// A period whose End is not after its Begin runs past midnight into the next day.
        /// </summary>
        private static bool Covers(SchedulePeriod period, DateTime moment)
        {
            bool IsDay(DateTime date) => period.DaysOfWeek.Any(d => d.ToDayOfWeek() == date.DayOfWeek);

            var time = moment.TimeOfDay;
            var end = period.End == TimeSpan.Zero ? TimeSpan.FromDays(1) : period.End;
            if (end > period.Begin)
            {
                return IsDay(moment) && time >= period.Begin && time < end;
            }

            return (IsDay(moment) && time >= period.Begin) || (IsDay(moment.AddDays(-1)) && time < end);
        }
    }

    /// <summary>
    /// One rule of the delivery restrictions: the terminal that serves a zone, in which periods, from
    /// what order sum, how long delivery takes and which product stands for its cost.
    /// Held in <see cref="DeliveryRestrictions.Restrictions"/>.
    /// </summary>
    public class DeliveryRestrictionItem : IDeliveryRestrictionItem
    {
        /// <summary>The zone's name (see <see cref="DeliveryZone.Name"/>); empty for a rule without a zone.</summary>
        public string Zone { get; set; }

        /// <summary>Where several rules fit, the lowest priority wins.</summary>
        public int Priority { get; set; }

        public Guid? DeliveryTerminalId { get; set; }

        /// <summary>The product added as the delivery cost for this zone, if any.</summary>
        public Guid? DeliveryServiceProductId { get; set; }

        /// <summary>The least order sum delivered by courier.</summary>
        public decimal MinSum { get; set; }

        /// <summary>How long delivery takes in this zone, where the rule says.</summary>
        public long? DeliveryDurationInMinutes { get; set; }

        /// <summary>When the rule works; no periods means always.</summary>
        public List<SchedulePeriod> Periods { get; set; } = new List<SchedulePeriod>();
    }

    /// <summary>The outcome of checking a restriction rule: allowed, or refused with a reason.</summary>
    public sealed class DeliveryRestrictionCheckResult
    {
        private DeliveryRestrictionCheckResult(bool allow, string rejectCause)
        {
            Allow = allow;
            RejectCause = rejectCause;
        }

        public bool Allow { get; }

        /// <summary>Why the rule refused; null where it allowed.</summary>
        public string RejectCause { get; }

        public static DeliveryRestrictionCheckResult Allowed() => new DeliveryRestrictionCheckResult(true, null);

        public static DeliveryRestrictionCheckResult Refused(string rejectCause) => new DeliveryRestrictionCheckResult(false, rejectCause);
    }

    /// <summary>The products added to orders by themselves; the server stand-in registers the one entity in <see cref="EntityManager"/>.</summary>
    public class AutoAdditionSettings : Entity
    {
        /// <summary>The settings the server handed over, or null.</summary>
        public static AutoAdditionSettings Instance => EntityManager.INSTANCE.GetAllNotDeleted<AutoAdditionSettings>().FirstOrDefault();

        /// <summary>The products that are added to orders automatically.</summary>
        public List<Guid> AutoAdditionProductIds { get; set; } = new List<Guid>();
    }

    /// <summary>Whether orders must be confirmed and how early; the server stand-in registers the one entity in <see cref="EntityManager"/>.</summary>
    public class DeliveryConfirmationSettings : Entity
    {
        /// <summary>The settings the server handed over, or null.</summary>
        public static DeliveryConfirmationSettings Instance => EntityManager.INSTANCE.GetAllNotDeleted<DeliveryConfirmationSettings>().FirstOrDefault();

        /// <summary>Whether a new order has to be confirmed before it goes to the kitchen.</summary>
        public bool IsConfirmationEnabled { get; set; }

        /// <summary>How long before the delivery time an order may be confirmed; 0 means any time.</summary>
        public int ConfirmAllowedIntervalInMinutes { get; set; }
    }

    /// <summary>A person working with the back office: operator, courier, waiter, counteragent.</summary>
    public class User : NamedEntity
    {
        public string Phone { get; set; }

        public string CellPhone { get; set; }

        /// <summary>The codes of the permissions the user holds (see <see cref="Permission"/>).</summary>
        public List<string> Permissions { get; set; } = new List<string>();

        /// <summary>The id as text.</summary>
        public string IdString => Id.ToString();

        public bool HasPermission(Permission permission) => permission != null && Permissions.Contains(permission.ToString());

        /// <summary>The user's identification card, if any.</summary>
        public UserAuthCard AuthCard { get; set; }
    }

    /// <summary>A card a user identifies with.</summary>
    public class UserAuthCard
    {
        /// <summary>The card's text as printed on slips.</summary>
        public string Slip { get; set; }
    }

    /// <summary>The connection of this back office to its server.</summary>
    public class ServerSession
    {
        public static ServerSession CurrentSession { get; set; } = new ServerSession();

        /// <summary>Raised when the connection to the server is lost.</summary>
        public static event Action Disconnected;

        /// <summary>The user logged in.</summary>
        public User CurrentUser { get; set; }

        public User GetCurrentUser() => CurrentUser;

        /// <summary>Tells the subscribers that the connection is lost.</summary>
        public static void RaiseDisconnected() => Disconnected?.Invoke();
    }
}
