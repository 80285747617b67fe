/*
 * Keeps the latest courier location packages and turns them into a JavaScript string that rebuilds
 * department and courier data and ends by calling updateMap. Setting CouriersLocations refills the
 * internal list and then raises OnCouriersChanged. UpdateCouriersJs reads that list together with
 * all non-deleted departments from EntityManager and writes one statement after another into a
 * single string with no line breaks. Couriers with no recorded locations are left out, together
 * with their orders.
 */
namespace Brarovo.Plugin.Delivery.DeliveryCourier
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Common;
    using Data;
    using Delivery;
    using Framework.Common;
    using Framework.Data;
    using Framework.UI.Common;

    using Brarovo.Common;
    using Brarovo.Common.Extensions;

    using UI.Common;
    using UI.Common.EditRecords;

    using DevExpress.XtraEditors.DXErrorProvider;

    using ProgramResources = Properties.Resources;
    using System;

    /// <summary>
    /// Courier map Model.
    /// </summary>
    public sealed class DeliveryCourierMapModel : EditRecord
    {
        /// <summary>
        /// This list object is never replaced. The setter hands new data to its Set extension, so
        /// the same instance is read by UpdateCouriersJs.
        /// </summary>
        private readonly List<DeliveryCourierLocationsPackage> couriersLocations = new List<DeliveryCourierLocationsPackage>();

        /// <summary>
        /// Делегат события появления новых точек для курьеров.
        /// </summary>
        public delegate void CouriersChangedDelegate();

        /// <summary>
        /// Список курьеров.
        /// Надо дешёвые вычисления, чтобы не тормозить GUI.
        /// </summary>
        public List<DeliveryCourierLocationsPackage> CouriersLocations
        {
            // Private, so only this class reads the list. Outside code can only assign it.
            private get
            {
                return this.couriersLocations;
            }

            set
            {
                this.couriersLocations.Set(value);

                // Raised after the list is refilled, so handlers see the new data. It fires on
                // every assignment, even when the data is unchanged, and nothing happens if there
                // are no subscribers.
                this.OnCouriersChanged?.Invoke();
            }
        }
        
        /// <summary>
        /// Обновление точек курьеров.
        /// </summary>
        /// <returns> Код JS для обновления карты.</returns>
        public string UpdateCouriersJs()
        {
            var buffer = new StringBuilder();

            buffer.Append("var departments = [];");
            buffer.Append("var department;");

            // Every non-deleted department is written, whether or not any courier is shown.
            var departments = EntityManager.INSTANCE.GetAllNotDeleted<Department>();
            foreach (var item in departments)
            {
                buffer.Append("department = new Object();");
                buffer.Append($"department.id=\"{item.Id}\";");
                // Text values pass through ToJsString because they sit inside double quotes. The
                // id is written as is.
                buffer.Append($"department.name=\"{item.Name.ToJsString()}\";");
                buffer.Append($"department.address=\"{item.Address.ToJsString()}\";");
                buffer.Append("departments.push(department);");
            }

            buffer.Append("var newCouriers = [];");
            buffer.Append("var courier;");
            // Packages with an empty Locations list are skipped. For example, three packages where
            // one has no points give two courier objects, and that courier's deliveries are not
            // shown.
            var couriersLocationsPackage = this.CouriersLocations.Where(
                loc => loc.Locations.Any());
            foreach (var courierLocationPackgage in couriersLocationsPackage)
            {
                var courier = courierLocationPackgage.Courier;
                var deliveries = courierLocationPackgage.Orders;

                buffer.Append("courier = {};");
                buffer.Append("courier.id = \"" + courier.IdString + "\";");
                buffer.Append("courier.name = \"" + (courier.Name.ToString()).ToJsString() + "\";");
                // When StartTime has no value, the courier object simply lacks a startTime
                // property.
                if (courierLocationPackgage.StartTime.HasValue)
                {
                    var startTime = courierLocationPackgage.StartTime.GetValueOrFakeDefault();
                    buffer.Append("courier.startTime = " + startTime.ToJSDateNewObject() + ";");
                }

                buffer.Append("courier.track = [];");
                var courierTrack = courierLocationPackgage.Locations;
                // Index for track entries. It is reset to 0 before the deliveries loop so both
                // arrays start at index 0.
                int i = 0;
                foreach (var coordinate in courierTrack)
                {
                    // Invariant culture keeps a dot as the decimal separator, so 55.75 doesn't
                    // become "55,75", which would split into two array elements inside pos.
                    var lat = coordinate.Latitude.ToString(CultureInfo.InvariantCulture);
                    var lon = coordinate.Longitude.ToString(CultureInfo.InvariantCulture);
                    buffer.Append(string.Format("courier.track[{0}] = new Object();", i));
                    buffer.Append(string.Format("courier.track[{0}].pos = [{1}, {2}];", i, lat, lon));
                    buffer.Append(string.Format("courier.track[{0}].trackTime = {1};", i, coordinate.Date.ToJSDateNewObject()));
                    buffer.Append(string.Format("courier.track[{0}].prec = {1};", i, coordinate.Accuracy));
                    ++i;
                }

                buffer.Append("courier.deliveries = [];");
                i = 0;
                foreach (var delivery in deliveries)
                {
                    buffer.Append(string.Format("courier.deliveries[{0}] = new Object();", i));
                    buffer.Append(string.Format("courier.deliveries[{0}].id = '{1}';", i, delivery.Id));
                    // ON_WAY and DELIVERED map to named statuses, and every other status stays
                    // "null". The value is written without quotes, so the script gets a bare
                    // identifier or the literal null.
                    var status = "null";
                    if (delivery.DeliveryStatus == DeliveryStatus.ON_WAY)
                    {
                        status = "STATUS_DELIVERY_ONWAY";
                    }
                    else if (delivery.DeliveryStatus == DeliveryStatus.DELIVERED)
                    {
                        status = "STATUS_DELIVERY_DELIVERED";
                    }

                    buffer.Append(string.Format("courier.deliveries[{0}].status = {1};", i, status.ToJsString()));
                    buffer.Append(string.Format("courier.deliveries[{0}].deliveryTime = {1};", i, delivery.DeliveryDate.ToJSDateNewObject()));
                    var addressLine1 = delivery.Address.GetOrCalculateLine1(false);
                    var addressSearchLine = string.Format(ProgramResources.AddressLine1Line2FormatWithDelimiter, addressLine1, ProgramResources.AddressPartsDelimiter, delivery.Address.CalculateLine2());
                    buffer.Append(string.Format("courier.deliveries[{0}].city = '{1}';", i, delivery.Address.Street.City.Name.ToJsString()));
                    buffer.Append(string.Format("courier.deliveries[{0}].address = '{1}';", i, addressSearchLine.ToJsString()));
                    buffer.Append(string.Format("courier.deliveries[{0}].searchAddress = '{1}';", i, addressLine1.ToJsString()));
                    buffer.Append(string.Format("courier.deliveries[{0}].departmentId = '{1}';", i, delivery.DeliveryTerminal.DepartmentEntityId.GetValueOrFakeDefault()));
                    buffer.Append(string.Format("courier.deliveries[{0}].number = {1};", i, delivery.DeliveryNumber));
                    buffer.Append(string.Format("courier.deliveries[{0}].problem = new Object();", i));
                    // bool.ToString gives "True" or "False", so it is lowercased to form a
                    // JavaScript literal.
                    buffer.Append(string.Format("courier.deliveries[{0}].problem.hasProblem = {1};", i, delivery.Problem.HasProblem.ToString().ToLower()));
                    // The problem text is written only when it is non-empty. Otherwise the problem
                    // object holds just hasProblem.
                    if (!string.IsNullOrEmpty(delivery.Problem.Problem))
                    {
                        buffer.Append(string.Format("courier.deliveries[{0}].problem.problem = '{1}';", i, delivery.Problem.Problem.ToJsString()));
                    }

                    // Invariant culture for the same reason as the coordinates: the sum is written
                    // as a bare numeric literal.
                    var orderSum = delivery.OrderSum.ToString(CultureInfo.InvariantCulture);
                    buffer.Append(string.Format("courier.deliveries[{0}].orderSum = {1};", i, orderSum));

                    buffer.Append(string.Format("courier.deliveries[{0}].customer = new Object();", i));
                    // With a linked customer, its name is used and a phone is written only if
                    // MainOrFirstPhone exists. Without one, the delivery's own CustomerName and
                    // PhoneNumber are both written.
                    if (delivery.Customer != null)
                    {
                        buffer.Append(string.Format("courier.deliveries[{0}].customer.name = '{1}';", i, delivery.Customer.Name.ToJsString()));
                        if (delivery.Customer?.MainOrFirstPhone != null)
                        {
                            buffer.Append(string.Format("courier.deliveries[{0}].customer.phone = '{1}';", i,
                                delivery.Customer.MainOrFirstPhone.PhoneNumber.ToJsString()));
                        }
                    }
                    else
                    {
                        buffer.Append(string.Format("courier.deliveries[{0}].customer.name = '{1}';", i, delivery.CustomerName.ToJsString()));
                        buffer.Append(string.Format("courier.deliveries[{0}].customer.phone = '{1}';", i, delivery.PhoneNumber.ToJsString()));
                    }

                    ++i;
                }

                buffer.Append("newCouriers.push(courier);");
            }

            // The last statement passes both arrays to updateMap in one object, after all couriers
            // have been pushed.
            buffer.Append("updateMap({\"couriers\": newCouriers, \"departments\": departments});");

            return buffer.ToString();
        }

        /// <param name="propertyName">
        /// Name of the property.
        /// </param>
        /// <param name="info">
        /// The info.
        /// </param>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        /// <summary>
        /// Событие появления новых точек для курьеров.
        /// </summary>
        public event CouriersChangedDelegate OnCouriersChanged;
    }
}
