// Stand-in for the back-office host's order services (Brarovo.Common and .Services.DeliveryServices): the
// products the back office adds to an order by itself (AutoAdditionService) and when the kitchen has to start
// cooking a delivery (StartTimeCalulationService).
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;

namespace Brarovo.Common
{
    /// <summary>An amount of a product added for a guest.</summary>
    public class AutoAdditionElement
    {
        public AutoAdditionElement(Guid productId, decimal amount, Guid guestId)
        {
            ProductId = productId;
            Amount = amount;
            GuestId = guestId;
        }

        public Guid ProductId { get; }

        public decimal Amount { get; }

        public Guid GuestId { get; }
    }

    public static class AutoAdditionService
    {
        /// <summary>
        /// What the order gets added: one of each settings product per guest (for every guest of an order split
        /// between guests, else as many as the order's persons on its first guest) and one delivery service
        /// product on the first guest; a product <paramref name="isValid"/> refuses is left out.
        /// </summary>
        public static IList<AutoAdditionElement> CalculateAutoAdditionItems(IDelivery delivery, AutoAdditionSettings settings,
            Func<Guid, IDelivery, bool> isValid, Guid? deliveryServiceProductId)
        {
            var result = new List<AutoAdditionElement>();
            var guests = delivery.GetGuestsIds().ToList();
            if (guests.Count == 0)
                return result;
            var split = delivery.GetSplitBetweenPersons();
            foreach (var productId in (settings?.AutoAdditionProductIds ?? new List<Guid>()).Distinct())
            {
                if (!isValid(productId, delivery))
                    continue;
                if (split)
                    result.AddRange(guests.Select(guest => new AutoAdditionElement(productId, 1, guest)));
                else
                    result.Add(new AutoAdditionElement(productId, Math.Max(1, delivery.GetPersonsCount()), guests[0]));
            }
            if (deliveryServiceProductId.HasValue && isValid(deliveryServiceProductId.Value, delivery))
                result.Add(new AutoAdditionElement(deliveryServiceProductId.Value, 1, guests[0]));
            return result;
        }
    }
}

namespace Brarovo.Common.Services.DeliveryServices
{
    public class StartTimeCalculationRequest
    {
        public DateTime CreatedTime { get; set; }

        public DateTime DeliveryDate { get; set; }

        public DeliveryTerminalSettings DeliveryTerminalSettings { get; set; }

        /// <summary>How long the delivery takes from the start of cooking to the guest.</summary>
        public long DeliveryDurationInMinutes { get; set; }

        public bool IsSelfService { get; set; }
    }

    public static class StartTimeCalulationService
    {
        /// <summary>
        /// When cooking has to start for the order to be ready in time: the delivery time less its duration (for a
        /// pickup order, less the terminal's pickup processing time where it has one), but not before the order
        /// was created.
        /// </summary>
        public static DateTime GetCookingStartTime(StartTimeCalculationRequest request)
        {
            var minutes = request.IsSelfService && request.DeliveryTerminalSettings?.AverageDeliverySelfServiceProcessingTimeInMinutes != null
                ? request.DeliveryTerminalSettings.AverageDeliverySelfServiceProcessingTimeInMinutes.Value
                : request.DeliveryDurationInMinutes;
            var start = request.DeliveryDate.AddMinutes(-minutes);
            return start < request.CreatedTime ? request.CreatedTime : start;
        }
    }
}
