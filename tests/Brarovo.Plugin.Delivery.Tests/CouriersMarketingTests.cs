/*
 * Drives the couriers map and the marketing payment wizard on the shared UI thread. The map tests
 * give a map model its couriers' locations, which are loaded synchronously from the courier
 * location service using the map's demo-enabled status. They then inspect the page text and the
 * scripts the embedded browser control has executed. The wizard tests build an order with a sum of
 * 12 in the delivery editor and step the wizard with its Next button or its controller.
 * ShowsMessage watches for the host's message box, which tells a refused step from an accepted
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brarovo.CefGlue;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.BraratroNet;
using Brarovo.Plugin.Delivery.DeliveryCourier;
using Brarovo.Server;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    public class CouriersMarketingTests : HostTest
    {
        /// <summary>
        /// The courier that SaveOrder assigns and that the map scripts and demo toggles are checked
        /// for; the server's reference users must contain it.
        /// </summary>
        private static readonly Guid CourierId = new Guid("00000000-0000-4000-8000-000000000121");

        [Fact]
        public void CouriersMapShowsEachOnlineCourierWithHisTrackAndOrders() => Ui.Run(() =>
        {
            var order = SaveOrder();
            using (var map = new DeliveryCouriersMap())
            {
                var model = new DeliveryCourierMapModel();
                map.SetModel(model);
                // Turns demo mode on before the first load, and the first script the browser runs
                // marks this courier in demoModeCouriers.
                map.InitDemoMode();
                map.UpdateHtmlResourcesParameters();
                // Assigning the locations pushes an update script; the last executed script
                // carries the courier, his track, the saved order and the departments' addresses.
                model.CouriersLocations = LoadCouriers(map);

                var page = Browser(map).DocumentText;
                // The executed scripts call setParameters and refer to the status constants, so
                // the page itself must define them.
                foreach (var defined in new[] { "function setParameters(", "function updateMap(", "function OnGotFocus(", "var STATUS_DELIVERY_ONWAY =", "var STATUS_DELIVERY_DELIVERED =" })
                    Assert.Contains(defined, page);
                Assert.Contains("OnDeliveryOpen('", page);
                Assert.Contains("OnCourierDemoToggle(", page);
                // No settings-name placeholder may be left unreplaced in the page text.
                Assert.DoesNotContain("{YandexGeocodeApiFormatSettingsName}", page);
                var scripts = Browser(map).ExecutedScripts;
                Assert.Contains("demoModeCouriers['" + CourierId + "'] = true;", scripts[0]);
                Assert.EndsWith("setParameters(globParams);", scripts[1]);
                Assert.Contains("courier.id = \"" + CourierId + "\";", scripts.Last());
                // The track point is written as a JavaScript array with dots as decimal
                // separators.
                Assert.Contains("courier.track[1].pos = [51.5101, -0.134];", scripts.Last());
                Assert.Contains(".id = '" + order.Id + "';", scripts.Last());
                Assert.Contains("STATUS_DELIVERY_ONWAY", scripts.Last());
                // The page geocodes in the server's format, starting from the departments' addresses.
                Assert.Contains(BackOfficeServer.Instance.Setup.ServerProperties["yandex-geocode-api-format"], Browser(map).DocumentText);
                Assert.Contains("department.address=\"Main Street, 1\";", scripts.Last());
            }
        });

        [Fact]
        public void ACourierWhoseDemoIsSwitchedOffComesWithoutPositionsAndIsLeftOffTheMap() => Ui.Run(() =>
        {
            using (var map = new DeliveryCouriersMap())
            {
                var model = new DeliveryCourierMapModel();
                map.SetModel(model);
                var browser = Browser(map);

                // The page's callback takes the courier id and the flag joined by a colon. With
                // true, the next pushed script leaves the courier out; after false, it names him
                // again.
                browser.RaiseJavaScriptFunction("OnCourierDemoToggle", CourierId + ":true");
                model.CouriersLocations = LoadCouriers(map);
                Assert.DoesNotContain(CourierId.ToString(), browser.ExecutedScripts.Last());

                browser.RaiseJavaScriptFunction("OnCourierDemoToggle", CourierId + ":false");
                model.CouriersLocations = LoadCouriers(map);
                Assert.Contains("courier.id = \"" + CourierId + "\";", browser.ExecutedScripts.Last());
            }
        });

        [Fact]
        public void MarketingWizardAuthorizesShowsCampaignsAndTakesAPaymentWithinTheMaximum() => Ui.Run(() =>
        {
            var model = NewWizardModel();
            var controller = new BraratroNetWizardController(model);
            // Init must succeed before the control is built; the wizard then starts on
            // authorization, using the phone set by NewWizardModel.
            Assert.True(controller.Init());
            using (var wizard = new BraratroNetWizardControl(model, controller))
            {
                wizard.Show();
                // Processes pending messages so the shown form is fully created before its buttons
                // are clicked.
                Application.DoEvents();

                wizard.buttonNext.PerformClick();
                Assert.Equal(BraratroNetWizardStep.MarketingCampaignFreeProducts, model.CurrentStep);
                Assert.Equal("Cola 0.5", model.FreeProducts.Single().Name);
                wizard.buttonNext.PerformClick();
                Assert.Equal(BraratroNetWizardStep.MarketingCampaignDiscounts, model.CurrentStep);
                // Each Next click advances one step, so the free products, the discount and the
                // payment maximum are each checked on their own step.
                Assert.Equal(1.2m, model.TotalDiscount);
                wizard.buttonNext.PerformClick();
                Assert.Equal(BraratroNetWizardStep.Payment, model.CurrentStep);
                Assert.Equal(5.4m, model.MaxPaymentSum);

                // 6 is above the 5.4 maximum: the click shows a message box and the wizard does
                // not complete. 5 is within the maximum and completes it.
                model.CustomerPaymentSum = 6m;
                Assert.True(ShowsMessage(() => wizard.buttonNext.PerformClick()));
                Assert.False(model.Completed);

                model.CustomerPaymentSum = 5m;
                wizard.buttonNext.PerformClick();
                Assert.True(model.Completed);
                // The completed payment item carries both the campaign discount and the sum the
                // customer chose.
                Assert.Equal(1.2m, model.PaymentItemProperties.Discount);
                Assert.Equal(5m, model.PaymentItemProperties.PaymentSum);
            }
        });

        [Fact]
        public void AnUnknownGuestIsRefusedWithTheServersReasonAndTheWizardStaysOnAuthorization() => Ui.Run(() =>
        {
            var model = NewWizardModel();
            var controller = new BraratroNetWizardController(model);
            controller.Init();
            // A number the server does not know, so authorization is refused with the server's
            // message.
            model.CustomerAuthorizationInfo.AuthorizationCode = "+15550009999";

            // Starts as true so that the following assertion proves Forward itself returned false.
            var forwarded = true;
            Assert.True(ShowsMessage(() => forwarded = controller.Forward()));
            Assert.False(forwarded);
            Assert.Equal(BraratroNetWizardStep.Authorization, model.CurrentStep);
            Assert.Empty(model.FreeProducts);
        });

        /// <summary>
        /// Passes the map's demo-enabled status, so whichever couriers the page toggled shape what
        /// the service returns.
        /// </summary>
        private static List<DeliveryCourierLocationsPackage> LoadCouriers(DeliveryCouriersMap map) =>
            DeliveryServiceClientFactory.DeliveryCourierLocationService.LoadAllOnlineCourierLocations(map.CouriersDemoEnabledStatus).CallSync();

        /// <summary>
        /// The map holds exactly one panel containing exactly one browser; Single throws if that
        /// layout changes.
        /// </summary>
        private static BrarovoCefWebBrowser Browser(DeliveryCouriersMap map) =>
            map.Controls.OfType<Panel>().Single().Controls.OfType<BrarovoCefWebBrowser>().Single();

        /// <summary>An order of Anna's, on its way with the courier, kept by the server (taken on a phone that is no customer's).</summary>
        private static DeliveryOrder SaveOrder()
        {
            // The order is saved as on its way and assigned to CourierId, so the map's script for
            // that courier must name its id.
            var reference = BackOfficeServer.Instance.Reference;
            var orderType = EntityManager.INSTANCE.GetAll<OrderType>().First(t => t.OrderServiceType == OrderServiceType.DELIVERY_BY_COURIER);
            var order = new DeliveryOrder(Guid.NewGuid(), reference.Customers.First(c => c.Name == "Anna"), DeliveryStatus.ON_WAY, "+15550000177", 12m,
                new DeliveryAddress { Street = reference.Streets[0], House = "12" }, DateTime.Now.AddHours(1), null, "77", orderType, DateTime.Now, false)
            {
                CustomerName = "Anna",
                DeliveryTerminal = reference.Terminals[0],
                Courier = reference.Users.First(u => u.Id == CourierId),
            };
            // Stored through the service before the map loads, so the server has it when the
            // couriers' locations are loaded.
            DeliveryServiceClientFactory.DeliveryOrdersService.SaveDeliveryOrder(order).CallSync();
            return order;
        }

        /// <summary>The wizard's model for a new order of a pizza and a cola (12), paid with the marketing payment type by Anna.</summary>
        private static BraratroNetWizardModel NewWizardModel()
        {
            var controller = Editor.Controller();
            var record = Editor.Order(controller);
            Editor.Add(controller, record, "Margherita");
            Editor.Add(controller, record, "Cola 0.5");
            // Guards the sum of 12 that the wizard's discount and maximum payment figures are
            // checked against.
            Assert.Equal(12m, record.OrderSum);
            // Exactly one marketing settings entity that is not deleted must exist; its related
            // payment type is passed as both type arguments.
            var paymentType = EntityManager.INSTANCE.GetAllNotDeleted<BraratroNetSettings>().Single().RelatedType;
            var model = new BraratroNetWizardModel(record, paymentType, paymentType);
            model.CustomerAuthorizationInfo.AuthorizationCode = "+15551234567";
            return model;
        }

        /// <summary>Whether the action shows the host's message box (which is closed).</summary>
        private static bool ShowsMessage(Action action)
        {
            var shown = false;
            // The watcher is armed before the action, so a box opened modally inside it is caught
            // by the timer ticking in the box's own loop. If no box opens, shown stays false, but
            // the timer keeps polling and may close a later box in the same run.
            Ui.WhenShown(f => f.Text == "Back office", f =>
            {
                shown = true;
                f.Close();
            });
            action();
            return shown;
        }
    }
}
