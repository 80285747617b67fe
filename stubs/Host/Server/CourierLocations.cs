// Stand-in for the back-office server's courier-location service and its client (DeliveryServiceClientFactory.DeliveryCourierLocationService): the online couriers' last positions from section "CourierLocations" of HostData.json, each with the server's orders the courier carries.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;
using Brarovo.Server;

namespace Brarovo.Framework.Common
{
    public static partial class DeliveryServiceClientFactory
    {
        public static DeliveryCourierLocationService DeliveryCourierLocationService { get; } = new DeliveryCourierLocationService();
    }

    public sealed class DeliveryCourierLocationService
    {
        private static readonly Lazy<CourierLocationsData> data = new Lazy<CourierLocationsData>(() => BackOfficeServer.ReadSection<CourierLocationsData>("CourierLocations"));

        /// <summary>
        /// Every courier on shift (in the data) with his track and his orders that are neither closed nor
        /// cancelled. A demo courier whose demo the map switched off (true in <paramref name="demoDisabledByCourierId"/>)
        /// is answered without positions.
        /// </summary>
        public IServiceMethodCall<List<DeliveryCourierLocationsPackage>> LoadAllOnlineCourierLocations(Dictionary<string, bool> demoDisabledByCourierId) =>
            new ServiceMethodCall<List<DeliveryCourierLocationsPackage>>(() =>
            {
                var server = BackOfficeServer.Instance;
                var loaded = server.GetAllDeliveryOrdersBrdData(new DeliveryOrdersBrdDataLoadingRequest
                {
                    DeliveryOrdersLoadingRequest = new DeliveryOrdersLoadingRequest(DateTime.MinValue, DateTime.MaxValue, -1),
                }).DeliveryOrdersLoadingResponse;
                var activeOrders = loaded.DeliveryOrders.Concat(loaded.ConflictedOrders)
                    .Where(o => o.DeliveryStatus != DeliveryStatus.CLOSED && o.DeliveryStatus != DeliveryStatus.CANCELLED).ToList();
                return data.Value.Couriers
                    .Select(c => new { Shift = c, Courier = server.Reference.Users.FirstOrDefault(u => u.Id == c.CourierId) })
                    .Where(c => c.Courier != null)
                    .Select(c => new DeliveryCourierLocationsPackage
                    {
                        Courier = c.Courier,
                        StartTime = c.Shift.StartTime,
                        Locations = IsDemoSwitchedOff(c.Courier, demoDisabledByCourierId) ? new List<CourierLocation>() : c.Shift.Locations.ToList(),
                        Orders = activeOrders.Where(o => o.Courier?.Id == c.Courier.Id).ToList(),
                    })
                    .ToList();
            });

        public IServiceMethodCall<DeliveryCourierDemoInfo> GetCouriersDemoInfo() =>
            new ServiceMethodCall<DeliveryCourierDemoInfo>(() => new DeliveryCourierDemoInfo
            {
                DemoModeIsEnabled = data.Value.DemoModeIsEnabled,
                Couriers = BackOfficeServer.Instance.Reference.Users.Where(u => data.Value.DemoCourierIds.Contains(u.Id)).ToList(),
            });

        private static bool IsDemoSwitchedOff(User courier, Dictionary<string, bool> demoDisabledByCourierId) =>
            data.Value.DemoModeIsEnabled && data.Value.DemoCourierIds.Contains(courier.Id)
            && demoDisabledByCourierId != null && demoDisabledByCourierId.TryGetValue(courier.Id.ToString(), out var disabled) && disabled;

        private sealed class CourierLocationsData
        {
            public bool DemoModeIsEnabled { get; set; }

            public List<Guid> DemoCourierIds { get; set; } = new List<Guid>();

            public List<CourierShift> Couriers { get; set; } = new List<CourierShift>();
        }

        private sealed class CourierShift
        {
            public Guid CourierId { get; set; }

            public DateTime? StartTime { get; set; }

            public List<CourierLocation> Locations { get; set; } = new List<CourierLocation>();
        }
    }
}
