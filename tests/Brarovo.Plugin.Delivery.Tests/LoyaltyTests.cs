using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BraratroCard5;
using Brarovo.Server;
using Brarovo.UI.Validation;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Guests;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    /// <summary>
    /// The loyalty card: the service facade over the POS server stand-in (its data: HostData.json, "LoyaltyPos"),
    /// the check-in payment wizard and the referrer dialog. The card's licence slot is refused, so the classes
    /// behind it are created directly.
    /// </summary>
    public class LoyaltyTests
    {
        private const string PosAddress = "http://127.0.0.1:9042/";
        private const string AnnaPhone = "+15551234567";
        private const string BorisPhone = "+15557654321";
        private static readonly Guid BonusCampaignId = new Guid("00000000-0000-4000-8000-000000000712");
        private static readonly Guid ClaraId = new Guid("00000000-0000-4000-8000-000000000763");

        private static BraratroCard5ServiceFacade Facade => BraratroCard5ServiceFacade.Instance;

        [Fact]
        public void FacadeAuthorizesACardAndReturnsTheServersLoyaltyResultForAnOrder()
        {
            OnSta(() =>
            {
                var settings = UseSettings();
                Facade.Ping(settings);
                Assert.True(Facade.IsPosServerAvailable);

                var order = NewOrder(AnnaPhone, 2);
                var authorized = Facade.Authorize(
                    new AuthorizeRequest(new BraratroCard51AuthorizationData { Credential = "7700000000000017", SearchScope = BraratroCard51SearchScope.CardNumber }.ToApi(), order.OrderId),
                    settings);
                Assert.Equal("Anna", authorized.UserData.Name);
                Assert.Equal(25m, authorized.ApplicableMarketingCampaignInfos.Single().PaymentLimit.MaxSum);

                var result = Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);
                var pizzaDays = result.LoyaltyResult.ProgramResults.Single(p => p.Name == "Pizza days");
                Assert.Equal(PizzaSum(order) / 10, pizzaDays.Operations.Sum(o => o.DiscountSum));
                Assert.Equal("201", pizzaDays.FreeProducts.Single().Products.Single().Code);
                Assert.Equal(new[] { "201" }, pizzaDays.Upsales.Single().ProductCodes);
                Assert.Equal("Anna", result.UserData.Name);
            });
        }

        [Fact]
        public void FacadeTurnsServerFaultsAndUnreachableServersIntoCardErrors()
        {
            OnSta(() =>
            {
                var settings = UseSettings();
                var error = Assert.Throws<BraratroCard5Exception>(() => Facade.Authorize(
                    new AuthorizeRequest(new AuthData("0000", UserSearchScope.CardNumber), Guid.NewGuid()), settings));
                Assert.Equal(Resources.IikoCard5FaultReasonCardNotFound, error.Message);

                error = Assert.Throws<BraratroCard5Exception>(() => Facade.UpdateOrder(
                    BraratroCard5RequestGenerator.CreateUpdateOrderRequest(NewOrder(AnnaPhone, 1, "NOSUCHCOUPON")), settings));
                Assert.Contains("NOSUCHCOUPON", error.Message);

                Assert.Equal(Resources.IikoCard5DataExchangeWithPosDisabled,
                    Assert.Throws<BraratroCard5Exception>(() => Facade.RegisterGuest(new RegisterGuestRequest(), null)).Message);

                try
                {
                    // No client endpoint is configured for another address, so the channel cannot be built.
                    Facade.Ping(new BraratroCard51Settings { PosServerAddress = "http://127.0.0.2:9043/" });
                    Assert.False(Facade.IsPosServerAvailable);
                }
                finally
                {
                    Facade.Ping(settings);
                }
            });
        }

        [Fact]
        public void CheckinWizardGivesTheAuthorizedGuestsPaymentBack()
        {
            OnSta(() =>
            {
                var paymentType = new BraratroCard51PaymentType { Id = Guid.NewGuid(), Name = "Bonus card" };
                var settings = UseSettings(paymentType);
                var order = NewOrder(AnnaPhone, 2);
                Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);

                var model = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
                var controller = new CheckinWizardController(model, Facade, false);
                Assert.True(controller.Init());
                Assert.Equal(Math.Min(25m, PizzaSum(order)), model.MaxPaymentSum);

                using (var wizard = new CheckinWizardControl(model, controller))
                {
                    wizard.Shown += (s, e) =>
                    {
                        model.CustomerPaymentSum = 5m;
                        wizard.buttonNext.PerformClick();
                    };
                    // Mono reports the dialog's own closing as the user's, so the wizard asks to confirm it.
                    AnswerNextMessage(() => Assert.Equal(DialogResult.OK, wizard.ShowDialog(MainFormInstance.MainForm)), DialogResult.Yes);
                }

                Assert.True(model.Completed);
                Assert.Equal(5m, model.InitializedPayment.Sum);
                Assert.Equal(order.CustomerPhone.Value, model.InitializedPayment.AuthorizationData.Credential);
            });
        }

        [Fact]
        public void CheckinWizardRefusesAnEmptyCodeAndASumAboveTheMaximum()
        {
            OnSta(() =>
            {
                var paymentType = new BraratroCard51PaymentType { Id = Guid.NewGuid(), Name = "Bonus card" };
                var settings = UseSettings(paymentType);
                var order = NewOrder(AnnaPhone, 1);
                Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);

                var empty = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
                empty.AuthorizationInfo.AuthorizationCode = " ";
                Assert.Equal(Resources.AuthorizationCodeIsEmpty, empty.ValidateData().ErrorText);
                var shown = AnswerNextMessage(() => Assert.False(new CheckinWizardController(empty, Facade, false).Init()));
                Assert.Equal(Resources.AuthorizationCodeIsEmpty, shown);

                var model = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
                var controller = new CheckinWizardController(model, Facade, false);
                Assert.True(controller.Init());
                model.CustomerPaymentSum = model.MaxPaymentSum.Value + 1;
                Assert.Equal(Resources.CustomerBonusPaymentSumIsTooLarge, model.ValidateData().ErrorText);
                shown = AnswerNextMessage(() => Assert.False(controller.Forward()));
                Assert.Equal(Resources.CheckinWizardMaxPaymentSumExceeded, shown);
                Assert.Null(model.InitializedPayment);

                // A payment already made cannot be edited down to zero.
                var properties = new BraratroCard51PaymentItemProperties(model.AuthData);
                var existing = CheckinWizardModel.CreateModelForExistingPaymentItem(order, null, paymentType, paymentType, 5m, properties);
                controller = new CheckinWizardController(existing, Facade, false);
                Assert.True(controller.Init());
                existing.CustomerPaymentSum = 0m;
                shown = AnswerNextMessage(() => Assert.False(controller.Forward()));
                Assert.Equal(Resources.CheckinWizardCanNotEditPaymentSumToZero, shown);
            });
        }

        [Fact]
        public void CheckinWizardHasNoPageWhenTheServerDoesNotKnowTheOrder()
        {
            OnSta(() =>
            {
                var paymentType = new BraratroCard51PaymentType { Id = Guid.NewGuid(), Name = "Bonus card" };
                UseSettings(paymentType);
                var model = CheckinWizardModel.CreateModelForNewPaymentItem(NewOrder(AnnaPhone, 1), null, paymentType, paymentType);

                Assert.False(new CheckinWizardController(model, Facade, false).Init());
                Assert.Null(model.ApplicableMarketingCampaignInfos);
                Assert.Null(model.InitializedPayment);
            });
        }

        [Fact]
        public void ReferrerDialogShowsTheGuestsReferrerAndSavesANewOne()
        {
            OnSta(() =>
            {
                var settings = UseSettings();
                var phone = "+1555" + new Random().Next(1000000, 9999999);
                Facade.RegisterGuest(new RegisterGuestRequest { Name = "Eve", PhoneNumber = phone, ReferrerId = ClaraId }, settings);
                var order = NewOrder(phone, 1);

                using (var card = new DynamicIikoCard5Controller(Facade, PriceListsRepository.Instance))
                {
                    Assert.True(card.TryGetReferrerInfo(order, out var referrer));
                    using (var dialog = new EditReferrerForm(referrer))
                    {
                        string shownReferrer = null;
                        dialog.Shown += (s, e) =>
                        {
                            shownReferrer = dialog.Controls.Find("labelCurrentReferrerValue", true).Single().Text;
                            dialog.Controls.Find("textPhone", true).OfType<DevExpress.XtraEditors.TextEdit>().Single().EditValue = BorisPhone;
                            dialog.Controls.Find("buttonOk", true).OfType<Button>().Single().PerformClick();
                        };
                        Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                        Assert.Contains("Clara Novak", shownReferrer);
                        Assert.Equal("Boris Ivanov", card.SetReferrer(order, dialog.ReferrerPhone, dialog.ReferrerEmail, dialog.Delete).FullName);
                    }

                    Assert.Equal(BorisPhone, Facade.GetReferrerInfo(new AuthData(phone, UserSearchScope.Phone), settings).Phone);
                    Assert.Null(card.SetReferrer(order, null, null, true));
                    Assert.True(card.TryGetReferrerInfo(order, out var removed));
                    Assert.Null(removed);
                }
            });
        }

        private static BraratroCard51Settings UseSettings(PaymentType paymentType = null)
        {
            var settings = new BraratroCard51Settings { PosServerAddress = PosAddress };
            if (paymentType != null)
                settings.MarketingCampaigns.Add(new LoyaltyMarketingCampaign { Id = BonusCampaignId, Name = "Bonus card", PaymentTypes = { paymentType } });
            BraratroCard51SettingsRepository.Instance.TryGetSingleton = settings;
            return settings;
        }

        /// <summary>A new order for the phone, as the tab manager builds it, with pizzas at 10 each.</summary>
        private static DeliveryOrderEditRecord NewOrder(string phone, decimal pizzas, string coupon = null)
        {
            var builder = new DeliveryOrderBuilder(DeliveryOrderRepository.Instance, DeliveryExchangeStateRepository.Instance,
                DeliveryTerminalRepository.Instance, DeliveryStreetAddressRepository.Instance);
            var order = builder.CreateNewDeliveryOrderEditRecord(phone);
            order.CustomerName = "Guest";
            var pizza = EntityManager.INSTANCE.GetAllNotDeleted<Product>().Single(p => p.Num == "101");
            var empty = order.ItemRecords.GetCurrentEmptyRecord();
            order.ItemRecords.ReplaceItems(empty, new OrderItemRecord(pizza, pizzas, string.Empty, empty.Person, true, 10m), order.SplitBetweenPersons);
            order.RecalculateSums(true);
            order.BraratroCard5Coupon = coupon;
            return order;
        }

        private static decimal PizzaSum(DeliveryOrderEditRecord order) => order.ItemRecords.GetAllItems().Where(i => !i.IsEmpty).Sum(i => i.Sum);

        /// <summary>Runs the action on an STA thread (as the host's window does) once the back office has started.</summary>
        private static void OnSta(Action action)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    BackOfficeServer.Start();
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Runs the action and answers the message box it shows; returns the message's text.</summary>
        private static string AnswerNextMessage(Action action, DialogResult answer = DialogResult.OK)
        {
            string text = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Message boxes are the framework's own forms; the plug-in's dialogs are not.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Assembly == typeof(Form).Assembly);
                    if (box == null)
                        return;
                    text = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)).FirstOrDefault(v => !string.IsNullOrEmpty(v));
                    box.DialogResult = answer;
                };
                timer.Start();
                action();
            }
            return text;
        }
    }
}
