/*
 * Builds the courier picker for a delivery order. Users are shown by their local name and narrowed
 * to those with the courier permission who also appear in the courier workload of the order's
 * delivery terminal. A column gives each courier's delivery count there. The column and the second
 * filter look up the workload on every call, so they follow the edit record's current terminal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common;
using Brarovo.Plugin.Delivery.Properties;


namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Модель автодополнения курьеров доставки
    /// </summary>
    internal sealed class DeliveryCourierCompletionModel : EntityCompletionDataModel<User>
    {
        public DeliveryCourierCompletionModel(DeliveryOrderEditRecord editRecord,
            IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> workloadByTerminal)
            : base(user => user.NameLocal, true)
        {
            if (editRecord == null) throw new ArgumentNullException("editRecord");
            if (workloadByTerminal == null) throw new ArgumentNullException("workloadByTerminal");

            // The not-specified entry is offered only when the order is not on the way.
            if (editRecord.DeliveryStatus != DeliveryStatus.ON_WAY)
            {
                InitCustomString(Resources.DeliveryCourierNotSpecified);
            }

            AddColumn("DeliveriesCount", Resources.DeliveryCourierCompletionColumnDeliveriesCount, courier =>
            {
                var deliveryTerminalWorkload = GetDeliveryTerminalWorkload(editRecord, workloadByTerminal);
                // The cell is empty when the order has no terminal or the terminal has no workload
                // entry.
                return deliveryTerminalWorkload == null ? null : GetDeliveriesCount(courier, deliveryTerminalWorkload.CourierWorkload).ToString();
            });

            AddHardFilter(Resources.DeliveryCourierCompletionPermissionFilter, user => 
                user.HasPermission(Permission.CAN_DELIVERY_COURIER));
            AddHardFilter(Resources.DeliveryCourierCompletionPersonalSessionFilter, user =>
            {
                var deliveryTerminalWorkload = GetDeliveryTerminalWorkload(editRecord, workloadByTerminal);

                // When there is no terminal, or no workload for it, no user passes this filter.
                return deliveryTerminalWorkload != null &&
                    deliveryTerminalWorkload.CourierWorkload.Any(cw => user.Equals(cw.Courier));
            });
        }

        private static DeliveryTerminalWorkload GetDeliveryTerminalWorkload(DeliveryOrderEditRecord editRecord,
            IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> workloadByTerminal)
        {
            if (editRecord.DeliveryTerminal == null) return null;

            DeliveryTerminalWorkload result;
            if (!workloadByTerminal.TryGetValue(editRecord.DeliveryTerminal, out result))
                return null;

            return result;
        }

        private static int GetDeliveriesCount(User courier, IEnumerable<CourierWorkload> courierWorkload)
        {
            // Single needs exactly one workload entry for the courier and throws if there is none
            // or more than one.
            return courierWorkload.Single(cw => courier.Equals(cw.Courier)).DeliveriesCount;
        }
    }
}
