/*
 * Exercises the loyalty card end to end against a local loyalty server reached over HTTP: the
 * service facade's authorize, order-update, registration and referrer calls, the check-in payment
 * wizard's model, controller and dialog, the referrer dialog, and the order editor's loyalty panel
 * and discounts dialog. Each test first installs fresh card settings in the settings repository
 * through UseSettings, then builds an order with NewOrder. Dialogs run inside Ui.Run, with a
 * Ui.WhenShown script registered before ShowDialog blocks. Until pumps window messages while the
 * editor waits for the server's asynchronous answer, and two helpers capture log4net events and
 * message box text to show what the controller logged or showed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BraratroCard5;
using Brarovo.UI.Validation;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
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
    public class LoyaltyTests : HostTest
    {
        /// <summary>
        /// Phones the server's data knows: the first belongs to the card holder charged in the
        /// wizard, the second becomes the new referrer in the referrer test.
        /// </summary>
        private const string AnnaPhone = "+15551234567";
        private const string BorisPhone = "+15557654321";
        /// <summary>
        /// These ids have to match the server's data: the bonus campaign whose payment limit the
        /// wizard reads, and the referrer given to the guest registered in the referrer test.
        /// </summary>
        private static readonly Guid BonusCampaignId = new Guid("00000000-0000-4000-8000-000000000712");
        private static readonly Guid ClaraId = new Guid("00000000-0000-4000-8000-000000000763");

        /// <summary>
        /// The facade is a process-wide singleton, so the availability flag that Ping sets carries
        /// over from one test to the next.
        /// </summary>
        private static BraratroCard5ServiceFacade Facade => BraratroCard5ServiceFacade.Instance;

        [Fact]
        public void FacadeAuthorizesACardAndReturnsTheServersLoyaltyResultForAnOrder()
        {
            var settings = UseSettings();
            // IsPosServerAvailable reflects the outcome of the last Ping, so the check has to come
            // after it.
            Facade.Ping(settings);
            Assert.True(Facade.IsPosServerAvailable);

            // The order's id identifies it to the server in both the authorize request and the
            // later update.
            var order = NewOrder(AnnaPhone, 2);
            // ToApi turns the editor's authorization data into the facade's AuthData; the card
            // number is searched for in the card-number scope.
            var authorized = Facade.Authorize(
                new AuthorizeRequest(new BraratroCard51AuthorizationData { Credential = "7700000000000017", SearchScope = BraratroCard51SearchScope.CardNumber }.ToApi(), order.OrderId),
                settings);
            Assert.Equal("Anna", authorized.UserData.Name);
            // The single applicable campaign caps payment at 25, the wallet amount the wizard
            // later compares with the order.
            Assert.Equal(25m, authorized.ApplicableMarketingCampaignInfos.Single().PaymentLimit.MaxSum);

            var result = Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);
            var pizzaDays = result.LoyaltyResult.ProgramResults.Single(p => p.Name == "Pizza days");
            // The program takes a tenth of the order: two pizzas at 10 make 20, so its operations'
            // discounts sum to 2.
            Assert.Equal(order.OrderSum / 10, pizzaDays.Operations.Sum(o => o.DiscountSum));
            // The free product and the upsale both name product code 201, which the editor test
            // later finds in the order as the gift.
            Assert.Equal("201", pizzaDays.FreeProducts.Single().Products.Single().Code);
            Assert.Equal(new[] { "201" }, pizzaDays.Upsales.Single().ProductCodes);
            Assert.Equal("Anna", result.UserData.Name);
            // The order takes the programs' discounts under the loyalty card's default discount type.
            var discounts = new System.Collections.Generic.List<Discounts.BaseDiscountItem>();
            // Turns the loyalty result into discount items appended to the empty list; the one
            // program with a discount yields exactly one item.
            Services.ServiceFactory.Instance.DiscountsService.CreateOrUpdateIikoCardDiscounts(discounts, result.LoyaltyResult);
            Assert.True(discounts.Single().DiscountCardType.IsDefaultIikoCard51);
        }

        [Fact]
        public void FacadeTurnsServerFaultsAndUnreachableServersIntoCardErrors()
        {
            var settings = UseSettings();
            // An unknown card number comes back as a server fault, which the facade maps to the
            // localized card-not-found message.
            var error = Assert.Throws<BraratroCard5Exception>(() => Facade.Authorize(
                new AuthorizeRequest(new AuthData("0000", UserSearchScope.CardNumber), Guid.NewGuid()), settings));
            Assert.Equal(Resources.IikoCard5FaultReasonCardNotFound, error.Message);

            // The server rejects an unknown coupon on the order, and the error text names the
            // coupon.
            error = Assert.Throws<BraratroCard5Exception>(() => Facade.UpdateOrder(
                BraratroCard5RequestGenerator.CreateUpdateOrderRequest(NewOrder(AnnaPhone, 1, "NOSUCHCOUPON")), settings));
            Assert.Contains("NOSUCHCOUPON", error.Message);

            // With null settings the facade refuses before any call is made, reporting that data
            // exchange with the POS is disabled.
            Assert.Equal(Resources.IikoCard5DataExchangeWithPosDisabled,
                Assert.Throws<BraratroCard5Exception>(() => Facade.RegisterGuest(new RegisterGuestRequest(), null)).Message);

            // The finally block pings the working address again even if the assertion fails, so
            // later tests see the server as available.
            try
            {
                // No client endpoint is configured for another address, so no channel can be built to it.
                Facade.Ping(new BraratroCard51Settings { PosServerAddress = "http://127.0.0.2:9043/" });
                // Ping turns the failure to build a channel into an unavailable flag rather than
                // letting an exception escape.
                Assert.False(Facade.IsPosServerAvailable);
            }
            finally
            {
                Facade.Ping(settings);
            }
        }

        [Fact]
        public void CheckinWizardGivesTheAuthorizedGuestsPaymentBack()
        {
            var paymentType = UseBonusPayment(out var settings);
            var order = NewOrder(AnnaPhone, 2);
            // Sending the order first lets the server know it, so the wizard can fetch the
            // campaigns that apply to it.
            Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);

            var model = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
            var controller = new CheckinWizardController(model, Facade, false);
            // The authorization step, never shown, is skipped once on the way to the payment page.
            Assert.Equal(1, AuthorizationsLoggedBy(order, () => Assert.True(controller.Init())));
            // Anna's 25 on the wallet, at most the order's 20 less the server's 10% on pizzas.
            Assert.Equal(18m, model.MaxPaymentSum);

            // Filled in by the shown-dialog callback and checked only after ShowDialog has
            // returned.
            string[] guestShown = null;
            Ui.Run(() =>
            {
                using (var wizard = new CheckinWizardControl(model, controller))
                {
                    // The script is registered before ShowDialog blocks and runs once the wizard
                    // appears.
                    Ui.WhenShown<CheckinWizardControl>(f =>
                    {
                        var page = Ui.Find<CheckinWizardPaymentControl>(f, "CheckinWizardPaymentControl");
                        // Reads the two layout items on the payment page that show the guest,
                        // reaching the private fields through the list tests' lookup helper.
                        guestShown = new[] { "simpleLabelItem4", "simpleLabelItem5" }.Select(name =>
                            ListTests.Ui.Field<DevExpress.XtraLayout.BaseLayoutItem>(page, name).Text).ToArray();
                        // 5 is below the maximum of 18, so the step is valid.
                        Ui.Find<SpinEdit>(f, "spinPaymentSum").EditValue = 5m;
                        // Mono reports the dialog's own closing as the user's, so the wizard asks to confirm it.
                        Ui.CloseMessageBox(DialogResult.Yes);
                        // Next on the payment page is the last step, so the wizard closes with OK.
                        Ui.Click(f, "buttonNext");
                    });
                    Assert.Equal(DialogResult.OK, wizard.ShowDialog(MainFormInstance.MainForm));
                }
            });

            // The page shows the order's customer name and phone, not the card holder's name held
            // by the server.
            Assert.Equal(new[] { "Guest", AnnaPhone }, guestShown);
            Assert.True(model.Completed);
            Assert.Equal(5m, model.InitializedPayment.Sum);
            // The payment is authorized by the order's phone number rather than the card number
            // used in the facade test.
            Assert.Equal(order.CustomerPhone.Value, model.InitializedPayment.AuthorizationData.Credential);
        }

        [Fact]
        public void CheckinWizardRefusesAnEmptyCodeASumAboveTheMaximumAndAZeroEdit()
        {
            var paymentType = UseBonusPayment(out var settings);
            // With one pizza the order is 10.
            var order = NewOrder(AnnaPhone, 1);
            Facade.UpdateOrder(BraratroCard5RequestGenerator.CreateUpdateOrderRequest(order), settings);

            Ui.Run(() =>
            {
                var empty = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
                // A code of only whitespace counts as empty.
                empty.AuthorizationInfo.AuthorizationCode = " ";
                Assert.Equal(Resources.AuthorizationCodeIsEmpty, empty.ValidateData().ErrorText);
                // Init validates the model first and refuses, showing the same text in a message
                // box.
                Assert.Equal(Resources.AuthorizationCodeIsEmpty, MessageShownBy(() => Assert.False(new CheckinWizardController(empty, Facade, false).Init())));

                var model = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);
                var controller = new CheckinWizardController(model, Facade, false);
                Assert.True(controller.Init());
                // One above the maximum: the model reports its own error, while Forward shows a
                // different wizard message.
                model.CustomerPaymentSum = model.MaxPaymentSum.Value + 1;
                Assert.Equal(Resources.CustomerBonusPaymentSumIsTooLarge, model.ValidateData().ErrorText);
                Assert.Equal(Resources.CheckinWizardMaxPaymentSumExceeded, MessageShownBy(() => Assert.False(controller.Forward())));
                // A refused Forward leaves no payment on the model.
                Assert.Null(model.InitializedPayment);

                // A payment already made cannot be edited down to zero.
                var existing = CheckinWizardModel.CreateModelForExistingPaymentItem(order, null, paymentType, paymentType, 5m,
                    new BraratroCard51PaymentItemProperties(model.AuthData));
                // Reuses the authorization data from the model initialized above, with an existing
                // payment of 5.
                controller = new CheckinWizardController(existing, Facade, false);
                Assert.True(controller.Init());
                existing.CustomerPaymentSum = 0m;
                // For an existing payment a zero sum is refused by Forward with its own message.
                Assert.Equal(Resources.CheckinWizardCanNotEditPaymentSumToZero, MessageShownBy(() => Assert.False(controller.Forward())));
            });
        }

        [Fact]
        public void CheckinWizardHasNoPageWhenTheServerDoesNotKnowTheOrder()
        {
            // This order is never sent to the server, so the server has no loyalty result for it.
            var paymentType = UseBonusPayment(out _);
            var order = NewOrder(AnnaPhone, 1);
            var model = CheckinWizardModel.CreateModelForNewPaymentItem(order, null, paymentType, paymentType);

            // The check-in itself succeeds and is logged once, yet Init returns false because no
            // campaigns come back.
            Assert.Equal(1, AuthorizationsLoggedBy(order, () => Assert.False(new CheckinWizardController(model, Facade, false).Init())));
            Assert.Null(model.ApplicableMarketingCampaignInfos);
            Assert.Null(model.InitializedPayment);
        }

        [Fact]
        public void ReferrerDialogShowsTheGuestsReferrerAndSavesANewOne()
        {
            var settings = UseSettings();
            // A random phone gives a guest the shared server does not know yet, so the
            // registration below succeeds on each run.
            var phone = "+1555" + new Random().Next(1000000, 9999999);
            // Registering with a referrer id sets the referrer the dialog shows first.
            Facade.RegisterGuest(new RegisterGuestRequest { Name = "Eve", PhoneNumber = phone, ReferrerId = ClaraId }, settings);
            var order = NewOrder(phone, 1);

            Ui.Run(() =>
            {
                using (var card = new DynamicIikoCard5Controller(Facade, PriceListsRepository.Instance))
                {
                    // True means the lookup worked; the referrer itself can still be null, as it
                    // is at the end of the test.
                    Assert.True(card.TryGetReferrerInfo(order, out var referrer));
                    using (var dialog = new EditReferrerForm(referrer))
                    {
                        string shownReferrer = null;
                        Ui.WhenShown<EditReferrerForm>(f =>
                        {
                            shownReferrer = Ui.Find<LabelControl>(f, "labelCurrentReferrerValue").Text;
                            // The new referrer is entered by phone; the form exposes the entry as
                            // ReferrerPhone.
                            Ui.Find<TextEdit>(f, "textPhone").EditValue = BorisPhone;
                            Ui.Click(f, "buttonOk");
                        });
                        Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                        Assert.Contains("Clara Novak", shownReferrer);
                        // SetReferrer saves the dialog's choice and returns the referrer found by
                        // that phone.
                        Assert.Equal("Boris Ivanov", card.SetReferrer(order, dialog.ReferrerPhone, dialog.ReferrerEmail, dialog.Delete).FullName);
                    }

                    // Reading the referrer back through the facade by the guest's phone confirms
                    // the server stored the change.
                    Assert.Equal(BorisPhone, Facade.GetReferrerInfo(new AuthData(phone, UserSearchScope.Phone), settings).Phone);
                    // With delete set, the referrer is removed and null is returned.
                    Assert.Null(card.SetReferrer(order, null, null, true));
                    Assert.True(card.TryGetReferrerInfo(order, out var removed));
                    Assert.Null(removed);
                }
            });
        }

        [Fact]
        public void TheEditorsLoyaltyAreaFollowsTheTerminalAndTheDishesAndAddsTheGift()
        {
            UseSettings();
            Ui.Run(() =>
            {
                var controller = Editor.Controller(true);
                var order = NewOrder(AnnaPhone, 0, controller: controller);
                // InitializeView binds the order to the control, so the loyalty panel follows the
                // order's later property changes.
                using (var control = new DeliveryOrderEditControl(controller, DeliveryOrderTabManager.Instance))
                {
                    control.InitializeView(order, null);
                    var panel = ListTests.Ui.Field<DynamicBraratroCard5Panel>(control, "dynamicBraratroCard5Panel");
                    // The panel reacts to the terminal change: this terminal has no loyalty card,
                    // so the panel shows the unavailable text formatted with the card's name.
                    order.DeliveryTerminal = Terminal("North");
                    Assert.False(panel.Supported);
                    var emptyLabel = ListTests.Ui.Field<LabelControl>(panel, "dynamicPanelEmptyLabel");
                    Assert.Equal(string.Format(Resources.IikoCard5UnavailableForTerminal, "braratroCard"), emptyLabel.Text);
                    order.DeliveryTerminal = Terminal("Central");
                    Assert.True(panel.Supported);

                    // Two pizzas bring the server's 10% on them and its gift, a free cola without sizes.
                    Editor.Add(controller, order, "Margherita", 2);
                    // The panel's suggestions arrive asynchronously after the dishes are added, so
                    // messages are pumped until the gift shows up.
                    Until(() => order.Suggestions.OfType<GiftSuggestion>().Any());
                    // Two pizzas at 10, less the server's 10%: 20 - 2 = 18.
                    Assert.Equal(18m, order.OrderSum);
                    // A double click on the gift's line in the panel adds it once.
                    var tree = ListTests.Ui.Field<TreeList>(panel, "suggestionsTreeList");
                    using (ListTests.Ui.Show(control))
                    {
                        // The tree list's rows are drawn by a DataGridView child found among its
                        // controls.
                        var grid = tree.Controls.OfType<DataGridView>().Single();
                        var row = grid.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells[0].Value, order.Suggestions.OfType<GiftSuggestion>().Single().Text));
                        var cell = grid.GetCellDisplayRectangle(0, row.Index, false);
                        // A point five pixels inside the gift's cell, so the click lands on that
                        // row.
                        var click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0);
                        foreach (var raise in new[] { "OnMouseClick", "OnMouseDoubleClick" })
                        {
                            // OnMouseClick and OnMouseDoubleClick are protected, so they are
                            // invoked by reflection, in the order a real double click raises them.
                            typeof(Control).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { click });
                        }
                    }
                    var gift = order.ItemRecords.OfType<OrderItemParentProductRecord>().Single(i => i.Product?.Num == "201");
                    Assert.Null(gift.Size);
                    // The gift comes in at zero price, so the order sum stays at 18.
                    Assert.Equal(0m, gift.Price);
                    Assert.Equal(18m, order.OrderSum);

                    // Ticking the birthday in the discounts dialog takes its 15% of the pizzas' 20 off there too.
                    var discounts = new DiscountsEditModel(order, controller.BraratroCard5Controller);
                    discounts.AvailableItems.OfType<ManualConditionModel>().Single().SelectDiscountCommand.Execute(true);
                    // 20 less the 10% (2) and the birthday's 15% (3) leaves 15, formatted as
                    // money.
                    Assert.Equal(15m.MoneyToString(true), discounts.OrderSumWithDiscounts);
                    // Detaches the discounts model and the editor control from the order before
                    // the control is disposed.
                    discounts.OnEditExit();
                    control.UnsubscribeFromEvents();
                }
            });
        }

        [Fact]
        public void ABuiltComboMakesTheOrdersSumItsPrice()
        {
            UseSettings();
            Ui.Run(() =>
            {
                var controller = Editor.Controller(true);
                var order = NewOrder(AnnaPhone, 1, controller: controller);
                order.DeliveryTerminal = Terminal("Central");
                Editor.Add(controller, order, "Cola 0.5");
                // One pizza plus a cola; asking the server again makes it offer a combo.
                controller.OnBraratroCard5DependentPropertyChanged(order);
                Until(() => order.Suggestions.OfType<AssembleComboSuggestion>().Any());

                order.Suggestions.OfType<AssembleComboSuggestion>().Single().Select(controller, order);
                // Selecting the suggestion builds a combo record priced at 11.5.
                Assert.Equal(11.5m, order.ItemRecords.OfType<ComboOrderItemRecord>().Single().Sum);
                controller.OnBraratroCard5DependentPropertyChanged(order);
                // The order sum matches the combo price only after the next server answer is
                // applied, so the update is requested again and awaited.
                Until(() => order.OrderSum == 11.5m);
            });
        }

        private static DeliveryTerminal Terminal(string name)
        {
            // Update reloads the terminals first; Single fails if the name is missing or appears
            // twice.
            DeliveryTerminalRepository.Instance.Update();
            return DeliveryTerminalRepository.Instance.GetActiveTerminals().Single(t => t.Name == name);
        }

        /// <summary>Lets the window messages run until the loyalty server's answer is applied.</summary>
        private static void Until(Func<bool> done)
        {
            // Waits at most 100 rounds of 50 ms, about five seconds; DoEvents runs the callbacks
            // queued on this thread.
            for (var waited = 0; !done() && waited < 100; waited++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // Checks once more, so a timeout fails the test instead of passing silently.
            Assert.True(done());
        }

        /// <summary>The back office's card settings, reaching the loyalty server at its address.</summary>
        private static BraratroCard51Settings UseSettings()
        {
            var settings = new BraratroCard51Settings { PosServerAddress = "http://127.0.0.1:9042/" };
            // Replaces the repository's singleton, so the plug-in's code reads this object; each
            // call starts from fresh settings, dropping campaigns added by an earlier test.
            BraratroCard51SettingsRepository.Instance.TryGetSingleton = settings;
            return settings;
        }

        /// <summary>A card payment type whose payments go through the server's bonus campaign.</summary>
        private static BraratroCard51PaymentType UseBonusPayment(out BraratroCard51Settings settings)
        {
            // A new id on each call, so the payment type is new to the campaign.
            var paymentType = new BraratroCard51PaymentType { Id = Guid.NewGuid(), Name = "Bonus card" };
            settings = UseSettings();
            // The campaign id must match the server's campaign for its payment limit to apply; the
            // payment type ties the card's payments to it.
            settings.MarketingCampaigns.Add(new LoyaltyMarketingCampaign { Id = BonusCampaignId, Name = "Bonus card", PaymentTypes = { paymentType } });
            return paymentType;
        }

        /// <summary>A new order of the guest with that phone, with Margherita pizzas in it.</summary>
        private static DeliveryOrderEditRecord NewOrder(string phone, decimal pizzas, string coupon = null, DeliveryEditController controller = null)
        {
            // A controller passed in lets the editor tests add dishes to the same order
            // afterwards.
            controller = controller ?? Editor.Controller();
            var order = Editor.Order(controller);
            order.CustomerName = "Guest";
            order.CustomerPhones.Add(new CustomerPhoneRecord { PhoneNumber = phone });
            // The order's phone is what the wizard and the referrer lookup authorize by.
            order.CustomerPhone = order.CustomerPhones[0];
            // A count of zero leaves the order without dishes.
            if (pizzas > 0)
                Editor.Add(controller, order, "Margherita", pizzas);
            order.BraratroCard5Coupon = coupon;
            return order;
        }

        /// <summary>Runs the action; returns how many authorizations of the order the wizard logged meanwhile.</summary>
        private static int AuthorizationsLoggedBy(DeliveryOrderEditRecord order, Action action)
        {
            // A MemoryAppender keeps the events in memory; BasicConfigurator attaches it to the
            // log repository of the controller's assembly.
            var appender = new log4net.Appender.MemoryAppender();
            var log = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(CheckinWizardController).Assembly);
            log4net.Config.BasicConfigurator.Configure(log, appender);
            try
            {
                action();
            }
            finally
            {
                // Removing the appender in finally stops later tests from collecting into it.
                log.Root.RemoveAppender(appender);
            }
            // Counts only check-in messages that contain this order's delivery id, ignoring log
            // lines about other orders.
            return appender.GetEvents().Count(e => e.RenderedMessage.StartsWith("Checkin succeeded") && e.RenderedMessage.Contains(order.DeliveryId.ToString()));
        }

        /// <summary>Runs the action, answering the message box it shows; returns the box's text.</summary>
        private static string MessageShownBy(Action action)
        {
            string text = null;
            // The message box is recognized by its caption.
            Ui.WhenShown(f => f.Text == "Back office", f =>
            {
                // Mono's message box keeps its text in a field of its own.
                text = f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(field => field.FieldType == typeof(string)).Select(field => (string)field.GetValue(f)).FirstOrDefault(v => !string.IsNullOrEmpty(v));
                // Setting DialogResult closes the modal box, so the action can return.
                f.DialogResult = DialogResult.OK;
            });
            action();
            // Null if no box with that caption appeared.
            return text;
        }
    }
}
