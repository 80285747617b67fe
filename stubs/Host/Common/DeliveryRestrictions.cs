// Stand-in for the back-office host's delivery-restriction service (Brarovo.Common.DeliveryRestrictions.Restrictions):
// whether a terminal may deliver an order (its zones, periods and minimum sums), which terminals may deliver it,
// the address text sent to geocoding and the error of an unreachable restriction server.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using RestrictionSettings = Brarovo.Data.DeliveryRestrictions;

namespace Brarovo.Common.DeliveryRestrictions.Restrictions
{
    /// <summary>The restriction (geocoding) server could not be reached.</summary>
    public class BrarovoServiceConnectionException : Exception
    {
        public BrarovoServiceConnectionException(string message) : base(message) { }
    }

    /// <summary>
    /// Checks orders against the delivery restrictions. A rule (<see cref="DeliveryRestrictionItem"/>) covers a
    /// terminal's zone; a courier order's address lies in a zone when the zone lists its street or, where the order
    /// is located, its outline holds the location; a rule without a zone covers every address. A rule lets an order
    /// through when its periods cover the delivery and the order reaches its minimum sum (courier orders only);
    /// where several rules fit, the lowest priority wins. Without restrictions, or without rules for the terminal,
    /// every order passes.
    /// </summary>
    public static class CommonDeliveryRestrictionService
    {
        /// <summary>How long a geocoding call may take.</summary>
        public static TimeSpan GeocodingTimeout { get; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The address in the given format, whose {city}, {street}, {house}, {building} and {index}
        /// are replaced; without a format the non-empty parts are joined with ", ".
        /// </summary>
        public static string GetAddressForGeocoding(string city, string street, string house, string building, string index, string format)
        {
            if (string.IsNullOrWhiteSpace(format))
                return string.Join(", ", new[] { index, city, street, house, building }.Where(p => !string.IsNullOrWhiteSpace(p)));
            return format.Replace("{city}", city).Replace("{street}", street).Replace("{house}", house)
                .Replace("{building}", building).Replace("{index}", index);
        }

        /// <summary>Whether addresses are also handed to the external assignation service.</summary>
        public static bool IsExternalAssignationEnabled() => RestrictionSettings.Instance?.UseExternalAssignationService ?? false;

        /// <summary>Whether the request's terminal may deliver the order, by which rule and how long it takes.</summary>
        public static CheckConditionResult CheckIfDeliveryAllowed(DeliveryCheckRestrictionsRequest request)
        {
            var restrictions = request.DeliveryRestrictions ?? RestrictionSettings.Instance;
            var rules = restrictions?.Restrictions.Where(r => r.DeliveryTerminalId == request.DeliveryTerminalId).ToList()
                        ?? new List<DeliveryRestrictionItem>();
            var result = new CheckConditionResult
            {
                DeliveryRestrictionsRequestHash = request.CalculateHash(),
                DefaultTerminalDeliveryDurationInMinutes = request.OverrideTerminalDeliveryDurationInMinutes,
                Location = request.OrderLocation,
            };
            if (rules.Count == 0)
            {
                result.Allow = true;
                result.DeliveryDurationInMinutes = Duration(request, restrictions, null);
                return result;
            }
            var error = "The terminal does not deliver to this address.";
            foreach (var rule in Candidates(request, restrictions, rules))
            {
                var duration = Duration(request, restrictions, rule);
                var check = Check(restrictions, rule, request, duration);
                if (check.Allow)
                {
                    result.Allow = true;
                    result.AllowedItem = rule;
                    result.DeliveryDurationInMinutes = duration;
                    return result;
                }
                error = check.RejectCause;
            }
            result.Error = error;
            return result;
        }

        /// <summary>Every rule (terminal) that may deliver the order, best first; or why none may.</summary>
        public static DeliveryRestrictionsResponse GetAllowedRestrictions(DeliveryRestrictionsRequest request)
        {
            var restrictions = request.DeliveryRestrictions ?? RestrictionSettings.Instance;
            if (restrictions == null)
                return new DeliveryRestrictionsResponse("There are no delivery restrictions to find a terminal by.");
            var allowed = new List<AllowedDeliveryRestrictionItem>();
            var error = "No terminal delivers to this address.";
            foreach (var rule in Candidates(request, restrictions, restrictions.Restrictions.Where(r => r.DeliveryTerminalId.HasValue)))
            {
                var duration = rule.DeliveryDurationInMinutes ?? Duration(request, restrictions, rule);
                var check = Check(restrictions, rule, request, duration);
                if (!check.Allow)
                {
                    error = check.RejectCause;
                    continue;
                }
                allowed.Add(new AllowedDeliveryRestrictionItem
                {
                    Zone = rule.Zone,
                    Priority = rule.Priority,
                    DeliveryServiceProductId = rule.DeliveryServiceProductId,
                    DeliveryTerminalId = rule.DeliveryTerminalId,
                    DeliveryDurationInMinutes = duration,
                });
            }
            return allowed.Count > 0 ? new DeliveryRestrictionsResponse(allowed) : new DeliveryRestrictionsResponse(error);
        }

        /// <summary>The rules whose zone holds the order's address (every rule for a pickup order), by priority.</summary>
        private static IEnumerable<DeliveryRestrictionItem> Candidates(DeliveryRestrictionsRequest request, RestrictionSettings restrictions,
            IEnumerable<DeliveryRestrictionItem> rules)
        {
            return rules
                .Where(rule => !request.IsCourierDelivery || string.IsNullOrEmpty(rule.Zone) || InZone(request, restrictions, rule.Zone))
                .OrderBy(rule => rule.Priority)
                .ToList();
        }

        private static bool InZone(DeliveryRestrictionsRequest request, RestrictionSettings restrictions, string zoneName)
        {
            var zone = restrictions.DeliveryZones.FirstOrDefault(z => !z.IsDeleted && z.Name == zoneName);
            if (zone == null)
                return false;
            if (request.DeliveryAddress != null && zone.Addresses.Any(a => a.StreetId == request.DeliveryAddress.StreetId))
                return true;
            return request.OrderLocation != null && Contains(zone.Coordinates, request.OrderLocation.Latitude, request.OrderLocation.Longitude);
        }

        /// <summary>Whether the outline (X latitude, Y longitude) holds the point (ray casting).</summary>
        private static bool Contains(IList<DeliveryZonePoint> outline, double latitude, double longitude)
        {
            var inside = false;
            for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
            {
                var a = outline[i];
                var b = outline[j];
                if ((a.Y > longitude) != (b.Y > longitude) && latitude < (b.X - a.X) * (longitude - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>The terminal's own duration where given, else the rule's (courier) or the pickup duration, else the default.</summary>
        private static long Duration(DeliveryRestrictionsRequest request, RestrictionSettings restrictions, DeliveryRestrictionItem rule)
        {
            if (request.OverrideTerminalDeliveryDurationInMinutes.HasValue)
                return request.OverrideTerminalDeliveryDurationInMinutes.Value;
            if (!request.IsCourierDelivery)
                return request.SelfServiceDeliveryDuration;
            return rule?.DeliveryDurationInMinutes ?? restrictions?.DefaultDeliveryDurationInMinutes ?? 0;
        }

        private static DeliveryRestrictionCheckResult Check(RestrictionSettings restrictions, DeliveryRestrictionItem rule,
            DeliveryRestrictionsRequest request, long duration)
        {
            var date = restrictions.FitToDate(rule, request.DeliveryDate, duration);
            return date.Allow ? restrictions.CheckMinSum(rule, request.DeliverySum, request.IsCourierDelivery, duration) : date;
        }
    }
}
