/*
 * Builds warning text for delivery orders that are stuck in exchange or running late, returning
 * null when there is nothing to report. CheckExchangeProblem looks for a call-center change the
 * terminal has not picked up within the processing timeout. It then checks late confirmation for
 * unconfirmed orders, or a late cooking start for all others. CheckDeliveryWithoutTerminalProblem
 * checks whether the cooking start time has passed, and also checks late confirmation for
 * unconfirmed orders. Each check appends one line per problem to a shared StringBuilder, and "now"
 * always comes from the order terminal's date-time provider.
 */
using System;
using System.Text;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.Repository;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Delivery;

namespace Brarovo.Plugin.Delivery
{
    internal static class DeliveryOrdersExchangeChecker
    {
        public static string CheckExchangeProblem(DeliveryOrder deliveryOrder, DeliveryOrderDisplayStatus displayStatus, DeliveryTerminalExchangeState terminalExchangeState)
        {
            // Force-closed orders never report a problem.
            if (deliveryOrder.ForceClosed)
                return null;

            var deliveryProcessingTimeout = DeliveryConfiguration.Instance.DeliveryProcessingTimeout;
            // A missing exchange state gives -1, so a revision of 0 or more counts as not yet
            // known to the terminal.
            var lastRevision = terminalExchangeState == null ? -1 : terminalExchangeState.KnownRevision;
            var builder = new StringBuilder();
            if (deliveryOrder.LastUpdateWasFromCallCenter())
            {
                // The exchange check runs only for a call-center change with a modify date and a
                // revision newer than the terminal knows. Orders cancelled with the ES-deleted
                // cause are excluded.
                if (deliveryOrder.LastModifyDate.HasValue && deliveryOrder.Revision > lastRevision && (deliveryOrder.DeliveryCancelCause == null ||
                                                                                                       deliveryOrder.DeliveryCancelCause.Id !=
                                                                                                       PredefinedGuids.DELIVERY_CANCEL_CAUSE_ES_DELETED.Id))
                {
                    CheckExchange(deliveryOrder, deliveryProcessingTimeout, builder);
                }
            }

            // The confirmation and cooking checks are exclusive; the exchange line above can be
            // added by either branch.
            if (displayStatus == DeliveryOrderDisplayStatus.Unconfirmed)
            {
                var deliveryConfirmingTimeout = DeliveryConfiguration.Instance.DeliveryConfirmingTimeout;
                CheckLateConfirmation(deliveryOrder, deliveryConfirmingTimeout, deliveryProcessingTimeout, builder);
            }
            else
            {
                CheckLateCooking(deliveryOrder, deliveryProcessingTimeout, builder, displayStatus);
            }
            // Returns null, not an empty string, when no check appended a line.
            return builder.Length > 0 ? builder.ToString() : null;
        }

        public static string CheckDeliveryWithoutTerminalProblem(DeliveryOrder deliveryOrder)
        {
            // Cancelled and force-closed orders are skipped.
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.CANCELLED ||
                deliveryOrder.ForceClosed)
                return null;
            var builder = new StringBuilder();
            CheckTerminalAssignationTime(deliveryOrder, builder);
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.UNCONFIRMED)
            {
                var deliveryConfirmingTimeout = DeliveryConfiguration.Instance.DeliveryConfirmingTimeout;
                var deliveryProcessingTimeout = DeliveryConfiguration.Instance.DeliveryProcessingTimeout;
                CheckLateConfirmation(deliveryOrder, deliveryConfirmingTimeout, deliveryProcessingTimeout, builder);
            }
            return builder.Length > 0 ? builder.ToString() : null;
        }

        private static void CheckExchange(DeliveryOrder deliveryOrder, TimeSpan deliveryProcessingTimeout, StringBuilder builder)
        {
            var now = deliveryOrder.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // With a 5 minute timeout, a change at 10:00 and now at 10:07, 7 minutes exceeds 5 and
            // the error is added.
            if (now.Subtract(deliveryOrder.LastModifyDate.GetValueOrFakeDefault()) > deliveryProcessingTimeout)
            {
                // The leading space lets the terminal name fit the format; with no terminal the
                // slot is empty.
                string terminalName = deliveryOrder.DeliveryTerminal != null ? string.Format(" {0}", deliveryOrder.DeliveryTerminal.DisplayName) : string.Empty;
                var errorMessage = string.Format(Properties.Resources.ExchangeError, deliveryOrder.DeliveryNumber, terminalName);
                builder.AppendLine(errorMessage);
            }
        }

        private static void CheckLateCooking(DeliveryOrder deliveryOrder, TimeSpan deliveryProcessingTimeout, StringBuilder builder, DeliveryOrderDisplayStatus displayStatus)
        {
            // The whole check is off unless the cafe's delivery settings enable the time-to-cook
            // notification.
            if (!CafeSetup.INSTANCE.DeliverySettings.ShowTimeToCookNotification)
                return;

            var cookingStartTime = deliveryOrder.GetCookingStartTime();
            var now = deliveryOrder.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // Reported only before cooking has started and once more than the timeout has passed
            // since the cooking start. With a start of 12:00 and a timeout of 10 minutes, 12:15 is
            // reported but 12:05 is not.
            if (displayStatus.Before(DeliveryOrderDisplayStatus.CookingStarted) &&
                now > cookingStartTime &&
                now.Subtract(cookingStartTime) > deliveryProcessingTimeout)
            {
                var errorMessage = string.Format(Properties.Resources.LateCookingError, deliveryOrder.DeliveryNumber) ;
                builder.AppendLine(errorMessage);
            }
        }

        private static void CheckLateConfirmation(DeliveryOrder deliveryOrder, TimeSpan deliveryConfirmingTimeout, TimeSpan deliveryProcessingTimeout, StringBuilder builder)
        {
            var cookingStartTime = deliveryOrder.GetCookingStartTime();
            // The confirmation deadline is the cooking start minus the confirming timeout, unless
            // that is earlier than creation. Created 11:00 with cooking at 12:00 and a 30 minute
            // timeout gives 11:30; created 11:50 gives a 10 minute gap, so the deadline is 11:50.
            var lateConfirmationTime = cookingStartTime.Subtract(deliveryOrder.CreatedTime) < deliveryConfirmingTimeout
                ? deliveryOrder.CreatedTime
                : cookingStartTime.Subtract(deliveryConfirmingTimeout);
            var now = deliveryOrder.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // The processing timeout is a grace period after that deadline.
            if (now > lateConfirmationTime && now.Subtract(lateConfirmationTime) > deliveryProcessingTimeout)
            {
                var errorMessage = string.Format(Properties.Resources.LateConfirmationError, deliveryOrder.DeliveryNumber);
                builder.AppendLine(errorMessage);
            }
        }

        private static void CheckTerminalAssignationTime(DeliveryOrder deliveryOrder, StringBuilder builder)
        {
            var cookingStartTime = deliveryOrder.GetCookingStartTime();
            var now = deliveryOrder.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // Reported as soon as the cooking start time has passed, with no grace period.
            if (now > cookingStartTime)
            {
                var errorMessage = string.Format(Properties.Resources.TimeToAssignTerminalError, deliveryOrder.DeliveryNumber);
                builder.AppendLine(errorMessage);
            }
        }
    }
}
