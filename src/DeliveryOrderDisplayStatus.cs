/*
 * Maps a delivery order to one of eleven fixed display statuses and decides whether that order is
 * overdue. The instances are singletons built through a private constructor. Each carries a
 * localized name and an Order rank from 0 to 10, which Before compares.
 * GetDeliveryOrderDisplayStatus checks ForceClosed first, then the order's DeliveryStatus. For NEW
 * orders it derives a cooking stage from the terminal's clock and the item statuses.
 * CalculateIsOverdue is then called on the resulting status with the same order.
 */
using System;
using System.Linq;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery;

using GuiProperties = Brarovo.GuiCommon.Properties.Resources;
namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Статусы заказов доставки для отображения
    /// </summary>
    internal class DeliveryOrderDisplayStatus : IComparable
    {
        /// <summary>
        /// Order values rise along the order's lifecycle, and Before compares them, so changing a
        /// number changes which statuses count as earlier.
        /// </summary>
        public static readonly DeliveryOrderDisplayStatus Unprocessed = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Unprocessed, 0);
        public static readonly DeliveryOrderDisplayStatus Unconfirmed = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Unconfirmed, 1);
        public static readonly DeliveryOrderDisplayStatus WaitCooking = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_WaitCooking, 2);
        public static readonly DeliveryOrderDisplayStatus ReadyForCooking = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_ReadyForCooking, 3);
        public static readonly DeliveryOrderDisplayStatus CookingStarted = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_CookingStarted, 4);
        public static readonly DeliveryOrderDisplayStatus CookingCompleted = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_CookingCompleted, 5);
        public static readonly DeliveryOrderDisplayStatus Waiting = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Waiting, 6);
        public static readonly DeliveryOrderDisplayStatus OnWay = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_OnWay, 7);
        public static readonly DeliveryOrderDisplayStatus Delivered = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Delivered, 8);
        public static readonly DeliveryOrderDisplayStatus Closed = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Closed, 9);
        public static readonly DeliveryOrderDisplayStatus Cancelled = new DeliveryOrderDisplayStatus(GuiProperties.DeliveryDisplayStatus_Cancelled, 10);

        public string Name { get; private set; }
        public int Order { get; private set; }

        /// <summary>
        /// Builds a new array on each call, listed in ascending Order, so a caller that changes it
        /// affects no other caller.
        /// </summary>
        public static DeliveryOrderDisplayStatus[] Values
        {
            get
            {
                return new[]
                {
                    Unprocessed,
                    Unconfirmed,
                    WaitCooking,
                    ReadyForCooking,
                    CookingStarted,
                    CookingCompleted,
                    Waiting,
                    OnWay,
                    Delivered,
                    Closed,
                    Cancelled
                };
            }
        }

        /// <summary>
        /// Being private, no other instances can exist, so == between statuses is a reference check
        /// against these eleven fields.
        /// </summary>
        private DeliveryOrderDisplayStatus(string name, int order)
        {
            Order = order;
            Name = name;
        }

        /// <summary>
        /// Strictly less, so a status is never before itself; a null argument throws.
        /// </summary>
        public bool Before(DeliveryOrderDisplayStatus displayStatus)
        {
            return Order < displayStatus.Order;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsClosed
        {
            get { return this == Closed || this == Cancelled; }
        }

        /// <summary>
        /// Sorts by the localized Name text rather than by Order, so sorted lists follow the
        /// alphabetical display names. Null sorts first, and a non-status argument throws
        /// InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            var asDeliveryOrderDisplayStatus = (DeliveryOrderDisplayStatus)obj;
            return Name.CompareTo(asDeliveryOrderDisplayStatus.Name);
        }

        public static DeliveryOrderDisplayStatus GetDeliveryOrderDisplayStatus(AbstractDeliveryOrder order)
        {
            // ForceClosed overrides whatever DeliveryStatus the order holds.
            if (order.ForceClosed)
            {
                return Closed;
            }

            if (order.DeliveryStatus == DeliveryStatus.UNCONFIRMED)
            {
                return Unconfirmed;
            }

            if (order.DeliveryStatus == DeliveryStatus.NEW)
            {
                return CalculateNew(order);
            }

            if (order.DeliveryStatus == DeliveryStatus.WAITING)
            {
                return Waiting;
            }

            if (order.DeliveryStatus == DeliveryStatus.ON_WAY)
            {
                return OnWay;
            }

            if (order.DeliveryStatus == DeliveryStatus.DELIVERED)
            {
                return Delivered;
            }

            if (order.DeliveryStatus == DeliveryStatus.CLOSED)
            {
                return Closed;
            }

            if (order.DeliveryStatus == DeliveryStatus.CANCELLED)
            {
                return Cancelled;
            }

            // Reached for any DeliveryStatus not matched above.
            throw new BrarovoException();
        }

        private static DeliveryOrderDisplayStatus CalculateNew(AbstractDeliveryOrder order)
        {
            // Without a terminal there is no clock to read, so the order stays Unprocessed; every
            // later step dereferences DeliveryTerminal.
            if (order.DeliveryTerminal == null)
            {
                return Unprocessed;
            }
            
            var itemsNotDeleted = order.Items.Where(i => !i.Deleted).ToList();
            // The order has no non-deleted items, or at least one of them is NOT_READY. The
            // terminal's current time is compared with the cooking start time: earlier gives
            // WaitCooking, equal or later gives ReadyForCooking.
            if (itemsNotDeleted.IsEmpty() || itemsNotDeleted.Any(i => i.Status == DeliveryOrderItemStatus.NOT_READY))
            {
                return order.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime < order.GetCookingStartTime()
                    ? WaitCooking
                    : ReadyForCooking;
            }

            // Here no live item is NOT_READY. If any item is still COOKING or READY the result is
            // CookingStarted, otherwise CookingCompleted.
            return itemsNotDeleted.Any(i => i.Status.In(DeliveryOrderItemStatus.COOKING, DeliveryOrderItemStatus.READY))
                ? CookingStarted
                : CookingCompleted;
        }

        /// <summary>
        /// Only OnWay and Delivered can be overdue, and every other status returns false. Both
        /// checks read DeliveryTerminal, so it must be set.
        /// </summary>
        public bool CalculateIsOverdue(AbstractDeliveryOrder order)
        {
            if (this == OnWay)
            {
                return CalculateOnWay(order);
            }

            return this == Delivered && CalculateDelivered(order);
        }

        private bool CalculateOnWay(AbstractDeliveryOrder order)
        {
            var now = order.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // Overdue unless now lies strictly between SendTime and DeliveryDate; a time equal to
            // either bound counts as overdue.
            return !(order.SendTime.GetValueOrFakeDefault() < now && now < order.DeliveryDate);
        }

        private bool CalculateDelivered(AbstractDeliveryOrder order)
        {
            var now = order.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
            // The trip length is the difference of the two times of day. It is negative across
            // midnight, so one day is added: sent at 23:30 and delivered at 00:10 gives -23:20,
            // which becomes 00:40.
            var timeParameter = order.ActualTime.GetValueOrFakeDefault().TimeOfDay - order.SendTime.GetValueOrFakeDefault().TimeOfDay;
            if (timeParameter < TimeSpan.Zero)
            {
                timeParameter = timeParameter.Add(TimeSpan.FromDays(1));
            }
            // Overdue once the time since ActualTime reaches the trip length. With a 00:40 trip
            // and ActualTime 00:10, at 00:50 the elapsed time is 00:40, which is not less than
            // 00:40, so the result is true.
            return !(now.Subtract(order.ActualTime.GetValueOrFakeDefault()) < timeParameter);
        }
    }
}
