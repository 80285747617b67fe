// Stand-in for the back-office host's delivery delay prediction (Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction):
// an order is cooked when its slowest cooking place is done, and then spends the delivery duration
// less the self-service (pick-up) duration on its way.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;

namespace Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction
{
    public sealed class DeliveryDelayPredictionResult
    {
        private DeliveryDelayPredictionResult() { }

        public bool Success { get; private set; }

        /// <summary>Why there is no prediction; null when there is simply none.</summary>
        public string Error { get; private set; }

        public DateTimeOffset? PredictedCookingCompleteTime { get; private set; }

        public TimeSpan? PredictedTimeOnWay { get; private set; }

        public DateTimeOffset? PredictedDeliveryTime { get; private set; }

        public static DeliveryDelayPredictionResult CreateUnsuccessResult(string error) =>
            new DeliveryDelayPredictionResult { Error = error };

        internal static DeliveryDelayPredictionResult CreateSuccessResult(DateTimeOffset cookingComplete, TimeSpan timeOnWay) =>
            new DeliveryDelayPredictionResult
            {
                Success = true,
                PredictedCookingCompleteTime = cookingComplete,
                PredictedTimeOnWay = timeOnWay,
                PredictedDeliveryTime = cookingComplete + timeOnWay,
            };
    }

    public static class CommonDeliveryDelayPredictionService
    {
        /// <param name="remainingCookingMinutes">The cooking still needed for the order, in minutes, by cooking place.</param>
        public static DeliveryDelayPredictionResult CalculateDeliveryDelayPrediction(DateTimeOffset now, DeliveryTerminalWorkload workload,
            Dictionary<CookingPlaceType, int> remainingCookingMinutes, long deliveryDurationInMinutes, long selfServiceDeliveryDurationInMinutes)
        {
            if (workload == null)
                return DeliveryDelayPredictionResult.CreateUnsuccessResult(null);
            var cooking = remainingCookingMinutes.Count == 0 ? 0 : remainingCookingMinutes.Values.Max();
            var onWay = Math.Max(0, deliveryDurationInMinutes - selfServiceDeliveryDurationInMinutes);
            return DeliveryDelayPredictionResult.CreateSuccessResult(now.AddMinutes(cooking), TimeSpan.FromMinutes(onWay));
        }
    }
}
