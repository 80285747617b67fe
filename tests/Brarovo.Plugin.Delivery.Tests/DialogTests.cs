/*
 * Supplies the UI harness shared by the plugin's tests and uses it on the delivery editor's
 * dialogs. Ui runs every test body on one background STA thread fed from a queue. Modal dialogs
 * are answered by timers that tick inside their message loops. WhenShown registers an answer
 * before the code under test opens the dialog, and a failure inside an answer is stored and then
 * rethrown by Run once the body ends. Editor builds an edit controller and a new order record, and
 * adds products as the items grid does. Each test arms its answers, opens a form or calls the
 * controller, and asserts on the model after Run returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Brarovo.CefGlue;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.DeliveryEditor.PrintedOrderItemDeletion;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.ExternalMapper.UI;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.Server;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.Common.Controls.MVVM;
using DevExpress.XtraEditors;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    /// <summary>
    /// The one STA thread the WinForms tests run on, and the driving of the dialogs that the code under
    /// test opens (they are answered from a timer running inside their modal loop).
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Work for the UI thread, consumed one action at a time, so test bodies never overlap on
        /// it.
        /// </summary>
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

        /// <summary>What failed while a dialog was answered (the dialog is then cancelled).</summary>
        private static Exception answerError;

        /// <summary>
        /// A background thread lets the test process exit while the thread waits for more work. STA
        /// is what WinForms controls and modal dialogs expect.
        /// </summary>
        static Ui()
        {
            var thread = new Thread(() =>
            {
                foreach (var action in Queue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            // Written on the UI thread and read here only after done is set, so the read sees the
            // body's outcome.
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Queue.Add(() =>
                {
                    // Reset for every run, because the field is shared by all runs on the one UI
                    // thread.
                    answerError = null;
                    // A dialog nobody answers is cancelled once seen twice, so the test fails instead of hanging.
                    Form seen = null;
                    // Example: a dialog that is still the top modal form two seconds later is
                    // cancelled, with an error naming it. A different dialog only becomes the one
                    // seen.
                    var watchdog = new System.Windows.Forms.Timer { Interval = 2000 };
                    watchdog.Tick += (s, e) =>
                    {
                        var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                        if (dialog != null && dialog == seen)
                        {
                            // The first recorded failure wins, so an earlier answer's error is not
                            // replaced by the watchdog's.
                            answerError = answerError ?? new InvalidOperationException("Nobody answered '" + dialog.Text + "'.");
                            dialog.DialogResult = DialogResult.Cancel;
                        }
                        seen = dialog;
                    };
                    try
                    {
                        watchdog.Start();
                        action();
                    }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        watchdog.Dispose();
                        // An answer's failure outranks the body's exception, so the report shows
                        // what went wrong inside the dialog rather than what followed from
                        // cancelling it.
                        error = answerError ?? error;
                        done.Set();
                    }
                });
                // The watchdog only catches dialogs; a body that blocks outside any message loop
                // is bounded by this two-minute wait instead.
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "The UI thread did not finish.");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs <paramref name="act"/> on the next shown form that matches.</summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, including inside a modal dialog's loop,
            // which is how answers reach forms shown with ShowDialog.
            var timer = new System.Windows.Forms.Timer { Interval = 30 };
            timer.Tick += (s, e) =>
            {
                // Takes the newest visible match, so when both a dialog and a message box on top
                // of it match, the box is answered.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                // Stopped before act runs, so a modal loop opened by act cannot tick this timer
                // again and answer a second time.
                timer.Stop();
                timer.Dispose();
                try
                {
                    act(form);
                }
                catch (Exception error)
                {
                    answerError = answerError ?? error;
                    // Cancelling ends the modal loop, so Run reports the error at once instead of
                    // waiting for the watchdog.
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
        }

        public static void WhenShown<T>(Action<T> act) where T : Form => WhenShown(f => f is T, f => act((T)f));

        /// <summary>Closes the next message box (the host's error and question boxes are plain dialogs).</summary>
        public static void CloseMessageBox(DialogResult answer = DialogResult.Cancel) =>
            WhenShown(f => f.Text == "Back office", f =>
            {
                // Setting DialogResult ends a modal box; Close also closes one that was shown
                // without a modal loop.
                f.DialogResult = answer;
                f.Close();
            });

        /// <summary>
        /// Searches all descendants; Single fails the test if the name is missing or appears twice.
        /// </summary>
        public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

        /// <summary>Moves the focus away as a click does, so the editors write their values to the model.</summary>
        public static void Click(Form form, string buttonName)
        {
            // Without validation, a value typed into the focused editor would not yet be in the
            // model when the click handler checks it.
            form.ValidateChildren();
            Find<Button>(form, buttonName).PerformClick();
        }

        /// <summary>The entries a look-up or completion offers.</summary>
        public static object[] Offered(LookUpEditBase edit) =>
            ((IListSource)edit.Properties.DataSource).GetList().Cast<DataRowView>().Select(r => r["Value"]).Where(v => !(v is DBNull)).ToArray();
    }

    /// <summary>An editor controller and a new order, as the tab manager makes them.</summary>
    internal static class Editor
    {
        /// <summary>The licence stand-in refuses the loyalty card's slot: <paramref name="loyalty"/> applies the card without it.</summary>
        public static DeliveryEditController Controller(bool loyalty = false)
        {
            // Starts the server on every call, so each test can rely on it however the tests are
            // ordered.
            BackOfficeServer.Start();
            return new DeliveryEditController(DeliveryOrderRepository.Instance, StopListRepository.Instance, DeliveryExchangeStateRepository.Instance,
                DeliveryTerminalRepository.Instance, PriceListsRepository.Instance, CitiesRepository.Instance, BraratroCard5ServiceFacade.Instance,
                BraratroCard5LicenseManager.Instance, DeliveryStreetAddressRepository.Instance, loyalty);
        }

        public static DeliveryOrderEditRecord Order(DeliveryEditController controller)
        {
            // Builds a blank new order record, and prices are initialized before any product is
            // added.
            var record = new DeliveryOrderBuilder(DeliveryOrderRepository.Instance, DeliveryExchangeStateRepository.Instance,
                DeliveryTerminalRepository.Instance, DeliveryStreetAddressRepository.Instance).CreateNewDeliveryOrderEditRecord(false);
            controller.InitializePrices(record);
            return record;
        }

        /// <summary>Adds a product to the order as the items grid does.</summary>
        public static OrderItemParentProductRecord Add(DeliveryEditController controller, DeliveryOrderEditRecord record, string productName, decimal amount = 1)
        {
            // Fills the grid's trailing empty row. OnProductChanged lets the controller react to
            // the product, and RecalculateSums refreshes the order's totals.
            var item = record.ItemRecords.GetCurrentEmptyRecord();
            item.Product = Entity<Product>(productName);
            item.Amount = amount;
            controller.OnProductChanged(record, item);
            record.RecalculateSums(true);
            // Finds the parent item by its product, so adding the same product twice makes Single
            // throw.
            return record.ItemRecords.OfType<OrderItemParentProductRecord>().Single(i => Equals(i.Product, item.Product));
        }

        /// <summary>
        /// Fails unless exactly one entity that is not deleted carries the name.
        /// </summary>
        public static T Entity<T>(string name) where T : NamedEntity =>
            EntityManager.INSTANCE.GetAllNotDeleted<T>().Single(e => e.Name == name);
    }

    public class DialogTests
    {
        [Fact]
        public void CancelCauseFormOffersTheServersCausesAndReturnsTheChosenOne()
        {
            // Started here because this test makes no Editor.Controller call, which would
            // otherwise start the server.
            BackOfficeServer.Start();
            var model = new DeliveryCancelCauseModel();
            var refused = false;
            Ui.Run(() =>
            {
                using (var form = new DeliveryCancelCauseForm(model, null))
                {
                    Ui.WhenShown<DeliveryCancelCauseForm>(f =>
                    {
                        var causes = Ui.Find<Brarovo.UI.Common.BrarovoCompletion>(f, "completionDeliveryCancelCause");
                        // Reserved causes must not be offered. Both lists are sorted by id,
                        // because only the set of causes is checked, not the order they are
                        // offered in.
                        Assert.Equal(EntityManager.INSTANCE.GetAllNotDeleted<DeliveryCancelCause>().Where(c => !c.Reserved).OrderBy(c => c.Id),
                            Ui.Offered(causes).Cast<DeliveryCancelCause>().OrderBy(c => c.Id));

                        // OK with no cause chosen shows a message box, so its closer is armed
                        // before the click.
                        Ui.CloseMessageBox();
                        Ui.Click(f, "buttonOk");
                        // A form that is still visible with DialogResult None shows that the click
                        // did not accept it.
                        refused = f.Visible && f.DialogResult == DialogResult.None;

                        causes.EditValue = Ui.Offered(causes).First();
                        Ui.Find<MemoEdit>(f, "memoDeliveryCancelComment").EditValue = "Rain";
                        Ui.Click(f, "buttonOk");
                    });
                    Assert.Equal(DialogResult.OK, form.ShowDialog());
                }
            });
            Assert.True(refused);
            Assert.False(model.DeliveryCancelCause.Reserved);
            Assert.Equal("Rain", model.DeliveryCancelComment);
        }

        [Fact]
        public void ProblemFormSetsAndClearsTheOrdersProblem()
        {
            DeliveryEditController controller = null;
            DeliveryOrderEditRecord record = null;
            Ui.Run(() =>
            {
                // The controller and record are built inside Run because the dialog needs the UI
                // thread; the assertions after Run read them through the captured variables.
                controller = Editor.Controller();
                record = Editor.Order(controller);
                Ui.WhenShown<DeliveryProblemForm>(f =>
                {
                    Ui.Find<CheckEdit>(f, "checkEditDeliveryHasProblem").Checked = true;
                    // The padded text checks that the problem is stored trimmed.
                    Ui.Find<MemoEdit>(f, "memoEditDeliveryProblem").EditValue = "  Courier is ill ";
                    Ui.Click(f, "buttonOk");
                });
                controller.SetDeliveryProblem(record);
            });
            Assert.True(record.Problem.HasProblem);
            Assert.Equal("Courier is ill", record.Problem.Problem);

            Ui.Run(() =>
            {
                Ui.WhenShown<DeliveryProblemForm>(f =>
                {
                    Ui.Find<CheckEdit>(f, "checkEditDeliveryHasProblem").Checked = false;
                    // A second pass clears the flag and the text, and must leave the problem
                    // empty; a null or an empty string are both accepted.
                    Ui.Find<MemoEdit>(f, "memoEditDeliveryProblem").EditValue = null;
                    Ui.Click(f, "buttonOk");
                });
                controller.SetDeliveryProblem(record);
            });
            Assert.False(record.Problem.HasProblem);
            Assert.True(string.IsNullOrEmpty(record.Problem.Problem));
        }

        [Fact]
        public void ModifiersOutsideTheSchemasLimitsAreRefusedAndTheChosenOnesApplied()
        {
            DeliveryOrderEditRecord record = null;
            var refused = false;
            var applied = false;
            Ui.Run(() =>
            {
                var controller = Editor.Controller();
                record = Editor.Order(controller);
                var item = Editor.Add(controller, record, "Margherita");
                Ui.WhenShown<DeliveryOrderModifersForm>(f =>
                {
                    var cheese = Ui.Find<DeliveryOrderModifersControl>(f, "deliveryOrderModifersControl1").ViewModel.CommonModifiers
                        .Single(m => m.ProductTreeEntity.Name == "Extra cheese");
                    // One above the schema's maximum: OK shows a message and the form stays open.
                    cheese.Amount = cheese.Max + 1;
                    Ui.CloseMessageBox();
                    Ui.Click(f, "buttonOk");
                    refused = f.Visible;

                    // 2 lies within the schema's limits, so the next OK closes the form.
                    cheese.Amount = 2;
                    Ui.Click(f, "buttonOk");
                });
                // True is returned only once the form was accepted; the modifier then sits among
                // the pizza item's children.
                applied = controller.SetItemModifers(record, item, true);
            });
            Assert.True(refused);
            Assert.True(applied);
            var result = record.ItemRecords.OfType<OrderItemParentProductRecord>().Single(i => i.Product?.Name == "Margherita");
            Assert.Equal(2m, result.GetItemWithAllChildren().OfType<OrderItemModifierRecord>().Single(m => m.Product.Name == "Extra cheese").Amount);
        }

        [Fact]
        public void DiscountsDialogListsTheDiscountTypesAndTheChosenManualSumChangesTheOrdersDiscount()
        {
            DeliveryOrderEditRecord record = null;
            DiscountsEditModel model = null;
            Ui.Run(() =>
            {
                var controller = Editor.Controller();
                record = Editor.Order(controller);
                Editor.Add(controller, record, "Margherita", 2);
                // The dialog edits this model, not the record. The record changes only when the
                // test applies the selection after Run.
                model = new DiscountsEditModel(record, controller.BraratroCard5Controller);
                var flexible = EntityManager.INSTANCE.GetAllNotDeleted<DiscountCardType>().First(t => t.Mode == DiscountCardMode.FLEXIBLE_SUM);
                using (var dialog = new DiscountsControl(model))
                {
                    Ui.WhenShown<DiscountsControl>(f =>
                    {
                        // One check per discount type the discounts service can process, which is
                        // compared by name against the server's reference.
                        var checks = f.Controls.Find("discountCheck", true).Cast<MVVMCheckEdit>().ToList();
                        Assert.Equal(
                            EntityManager.INSTANCE.GetAllNotDeleted<DiscountCardType>().Where(ServiceFactory.Instance.DiscountsService.CanProcessDiscount).Select(t => t.NameLocal).OrderBy(n => n),
                            checks.Select(c => c.Text).OrderBy(n => n));
                        // Armed before the flexible-sum type is ticked, because ticking it opens
                        // this setter, where 3 is entered.
                        Ui.WhenShown<DiscountSumSetterControl>(s =>
                        {
                            Ui.Find<SpinEdit>(s, "discountSumSpinEdit").EditValue = 3m;
                            Ui.Click(s, "okButton");
                        });
                        checks.Single(c => c.Text == flexible.NameLocal).Checked = true;
                        // Exactly one discount name label must exist after the flexible type is
                        // ticked.
                        Assert.Single(f.Controls.Find("labelDiscountName", true));
                        // The card type asks for the card's number.
                        Ui.WhenShown<DiscountCardNumberEditor>(c =>
                        {
                            Ui.Find<TextEdit>(c, "textEditCardNumber").EditValue = "1000001";
                            Ui.Click(c, "buttonOk");
                        });
                        // The name must match a discount type in the server's reference data;
                        // ticking it is what brings up the card-number editor armed just above.
                        checks.Single(c => c.Text == "Regular customer 10%").Checked = true;
                        Ui.Click(f, "buttonOk");
                    });
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                }
            });
            // What the editor does with the dialog's OK.
            record.DiscountItems.Set(model.BaseSelectedDiscounts);
            record.RecalculateSums(true);
            // Only the card discount carries a card number, and exactly one such item must exist.
            Assert.Equal("1000001", record.DiscountItems.OfType<Discounts.CardDiscountItem>().Single().CardNumber);
            // The 3 chosen by hand and the card's 10% of the two pizzas' 20.
            Assert.Equal(3m + 2m, record.TotalDiscountSum);
        }

        [Fact]
        public void DeletionFormOffersTheRemovalTypesAndReturnsTheChosenOne()
        {
            BackOfficeServer.Start();
            var model = new DeletionMethodModel("Margherita", false, null);
            var refused = false;
            Ui.Run(() =>
            {
                using (var form = new OrderItemDeletionForm(model, new OrderItemDeletionFormController(model)))
                {
                    Ui.WhenShown<OrderItemDeletionForm>(f =>
                    {
                        var types = Ui.Find<LookUpEdit>(f, "lookUpRemovalType");
                        // The look-up's data source must be the removal types themselves, in the
                        // same order.
                        Assert.Equal(EntityManager.INSTANCE.GetAllNotDeleted<RemovalType>(), (IEnumerable<RemovalType>)types.Properties.DataSource);
                        Ui.CloseMessageBox();
                        Ui.Click(f, "buttonOk");
                        // OK with no removal type chosen shows a message box and keeps the form
                        // visible.
                        refused = f.Visible;

                        types.EditValue = EntityManager.INSTANCE.GetAllNotDeleted<RemovalType>().Last();
                        Ui.Find<MemoEdit>(f, "memoComment").EditValue = "Dropped";
                        Ui.Click(f, "buttonOk");
                    });
                    Assert.Equal(DialogResult.OK, form.ShowDialog());
                }
            });
            Assert.True(refused);
            Assert.Equal(EntityManager.INSTANCE.GetAllNotDeleted<RemovalType>().Last(), model.SelectedRemovalType);
            Assert.Equal("Dropped", model.Comment);
        }
            /// <summary>
            /// Both map providers share one form and one controller; each model builds its own page
            /// from the same terminal and address.
            /// </summary>
            [Fact]
        public void RegionsMapFormShowsEachProvidersPageAndAssignsTheTerminalClickedOnTheMap()
        {
            BackOfficeServer.Start();
            var terminal = BackOfficeServer.Instance.Reference.Terminals[0];
            // A zone with two points: the first provider's page must carry its coordinates, and
            // the second provider's page the zone's name through the allowed terminal.
            var zone = new DeliveryZone { Name = "Centre" };
            zone.Coordinates.Add(new DeliveryZonePoint { X = 55.761, Y = 37.601 });
            zone.Coordinates.Add(new DeliveryZonePoint { X = 55.742, Y = 37.633 });
            // The address point must appear in each page as written, with dots as decimal
            // separators.
            var address = new DeliveryZonePoint { X = 55.755, Y = 37.625 };
            var google = new GoogleDeliveryRegionsMapModel(true, new[] { zone }, new GoogleAllowedDeliveryTerminal[0], "Main Street, 12",
                new[] { terminal }, new[] { terminal }, null, address);
            var yandex = new YandexDeliveryRegionsMapModel(true, "http://maps.local/regions",
                new[] { new YandexAllowedDeliveryTerminal(terminal, new AllowedDeliveryRestrictionItem { Zone = "Centre", Priority = 1 }) },
                "Main Street, 12", new[] { terminal }, new[] { terminal }, null, address);

            foreach (var model in new IDeliveryRegionsMapModel[] { google, yandex })
            {
                string page = null;
                Ui.Run(() =>
                {
                    using (var form = new DeliveryRegionsMapForm(model, new DeliveryRegionsMapController(model)))
                    {
                        Ui.WhenShown<DeliveryRegionsMapForm>(f =>
                        {
                            var browser = Ui.Find<PanelControl>(f, "pnlBody").Controls.OfType<BrarovoCefWebBrowser>().Single();
                            page = browser.DocumentText;
                            // Simulates the page calling back with a terminal id; the form then
                            // closes with OK, and the model's selected terminal is that terminal.
                            browser.RaiseJavaScriptFunction("assigningTerminal", terminal.Id.ToString());
                        });
                        Assert.Equal(DialogResult.OK, form.ShowDialog());
                    }
                });
                // The browser gets exactly the model's HTML, and no @@ placeholder may remain in
                // it.
                Assert.Equal(model.MapHtml, page);
                Assert.DoesNotContain("@@", page);
                Assert.Contains("assigningTerminal('", page);
                Assert.Contains("55.755", page);
                Assert.Contains("37.625", page);
                Assert.Equal(terminal, model.SelectedTerminal);
            }
            Assert.Contains("55.761", google.MapHtml);
            Assert.Contains("37.633", google.MapHtml);
            Assert.Contains("Centre", yandex.MapHtml);

            // A workstation writing decimals with a comma gives the page the same coordinates.
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes decimals with a comma, yet the page must still carry 55.755,
            // so the HTML must not depend on the thread's culture.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Contains("55.755", new YandexDeliveryRegionsMapModel(true, "http://maps.local/regions", new YandexAllowedDeliveryTerminal[0],
                    "Main Street, 12", new[] { terminal }, new[] { terminal }, null, address).MapHtml);
            }
            finally
            {
                // Restored because the runner's thread is shared with later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
