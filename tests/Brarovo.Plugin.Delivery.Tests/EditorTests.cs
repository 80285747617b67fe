/*
 * Drives the delivery order editor end to end on a WinForms STA thread: each test opens or reopens
 * an editor tab, edits the bound record and its controller directly, clicks private buttons
 * through reflection and then loads the order from the server to check what was stored. The
 * helpers keep no instance state; Field reads private controls by name and ClickControl raises
 * their Click handlers. Answering polls every 50 ms for new modal forms, records their text and
 * sets their DialogResult, so a blocking ShowDialog inside the action returns. OnSta wraps each
 * test and closes any editor tabs left open. The tests rely on shared data: two terminals, named
 * streets, products 101, 201 and M1, a 10% card type and named customers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Server;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    /// <summary>
    /// The order editor as the program joins it: a tab opened through DeliveryOrderTabManager.Instance, the
    /// record edited on it, its buttons clicked and the order read back from the server through
    /// DeliveryOrderRepository. Each dialog an action shows is answered by the test.
    /// </summary>
    public class EditorTests : HostTest
    {
        /// <summary>
        /// Ids of the two delivery terminals the tests look up in DeliveryTerminalRepository;
        /// FillOrder assigns the first of them.
        /// </summary>
        private static readonly Guid CentralTerminalId = new Guid("00000000-0000-4000-8000-000000000110");
        private static readonly Guid NorthTerminalId = new Guid("00000000-0000-4000-8000-000000000111");

        [Fact]
        public void ANewOrderFilledInTheEditorIsSavedWithTheSumsItShows() => OnSta(() =>
        {
            // Eve has no saved address: her street is picked from the editor's list.
            var control = OpenNewOrder("Eve");
            // The record is the model the editor binds to; changing its properties updates what
            // the control shows.
            var record = control.EditDelivery;
            // Set from the street list entry; FillOrder then sets the same street again, along
            // with the house, terminal, date and items.
            record.DeliveryStreetAddress = StreetAddress("Main Street");
            // Shown as in its tab, so the labels show the record.
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            // FillOrder marks the date as set by the user and assigns a terminal; the next two
            // lines undo both so that the assign button has to choose the terminal.
            FillOrder(control);
            // The operator gives no time. The terminal of Main Street's zone (Central first) is
            // assigned by the address.
            record.IsDeliveryDateSetByUser = false;
            record.DeliveryTerminal = null;
            // Assert.Empty: assigning the terminal shows no dialog at all.
            Assert.Empty(Answering(text => DialogResult.OK, () => Click(control, "buttonAssignDeliveryTerminal")));
            // Single asserts that the completion offers exactly one concept and exactly one
            // courier for this order.
            record.Conception = (Conception)Ui.Offered(Field<Brarovo.UI.Common.BrarovoCompletion>(control, "brarovoCompletionConception")).Single();
            record.Courier = (User)Ui.Offered(Field<Brarovo.UI.Common.BrarovoCompletion>(control, "brarovoCompletionCourier")).Single();
            var cheese = Product("M1");
            var pizza = record.ItemRecords.GetAllItems().Single(i => Equals(i.Product, Product("101")));
            Assert.Equal(cheese, pizza.Children.OfType<OrderItemModifierRecord>().Single().Product);
            // The discount is added to the record before the sums are recalculated, so
            // RecalculateSums applies it.
            record.DiscountItems.Add(new SimpleDiscountItem(EntityManager.INSTANCE.GetAllNotDeleted<DiscountCardType>().First(t => t.Percent == 10)));
            record.RecalculateSums(true);
            // Paid after recalculating, so the payment covers the discounted sum and not the
            // earlier one.
            PayExactly(control);
            var shownSum = record.OrderSum;
            // A small pizza 10, extra cheese 1.5 and a cola 2, less 10%.
            Assert.Equal(12.15m, shownSum);
            Assert.Equal(record.OrderSumText, Field<Control>(control, "labelOrderSum").Text);
            // The single payment row holds the whole sum.
            Assert.Equal(shownSum, record.PaymentItemRecords.Sum());

            // The first save moves the time to now plus Central's duration and stops; saved again a
            // minute later, that time stays.
            var givenTime = record.DeliveryDateTime;
            // Every dialog is answered OK; the tab stays open after this first save, as the next
            // assertion shows.
            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));
            Assert.True(TabManager.INSTANCE.ContainsTab(record.DeliveryId.ToString()));
            Assert.NotEqual(givenTime, record.DeliveryDateTime);
            // One minute before the adjusted time; the second save has to store exactly this value
            // (checked against DeliveryDate below) without moving it again.
            var deliveryTime = record.DeliveryDateTime.AddMinutes(-1);
            record.DeliveryDateTime = deliveryTime;
            var messages = Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            Assert.Empty(messages);
            Assert.False(TabManager.INSTANCE.ContainsTab(record.DeliveryId.ToString()));
            var saved = DeliveryOrderRepository.Instance.Load(record.DeliveryId);
            // The control is removed before the form is disposed, because disposing a WinForms
            // form also disposes its child controls, and the tab manager still owns this control.
            form.Controls.Clear();
            form.Dispose();
            Assert.Equal(shownSum, saved.OrderSum);
            // Two live items: the pizza and the cola. The cheese is stored as the pizza's
            // modifier, not as a separate item.
            Assert.Equal(2, saved.Items.Count(i => !i.Deleted));
            Assert.Equal(cheese, saved.Items.Single(i => Equals(i.Product, pizza.Product)).Modifiers.Single().Product);
            Assert.Equal(shownSum, saved.PaymentItems.Single().Sum);
            Assert.Single(saved.Discounts);
            Assert.Equal(CentralTerminalId, saved.DeliveryTerminal.Id);
            Assert.Equal("12", saved.Address.House);
            Assert.Equal(record.Conception, saved.Conception);
            Assert.Equal(record.Courier, saved.Courier);
            Assert.Equal(deliveryTime.DateTime, saved.DeliveryDate);
        });

        [Fact]
        public void TheCustomersMarksOnAClosedOrderAreSavedWithTheirAverages() => OnSta(() =>
        {
            // Closed on the server first, because a customer opinion can only be added to a closed
            // order (CanAddCustomerOpinion).
            var id = SaveNewOrder();
            BackOfficeServer.Instance.ForceCloseDeliveries(new[] { DeliveryOrderRepository.Instance.Load(id) });

            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var record = control.EditDelivery;
            Assert.True(record.CanAddCustomerOpinion);
            var marks = record.OpinionMarks.ToList();
            // One mark for each survey item: food, courier and operator.
            Assert.Equal(3, marks.Count);
            // True counts as 1 and false as 0: the food average is 1, the courier average is 0,
            // the operator average stays null without a mark, and the overall average is (1 + 0) /
            // 2 = 0.5.
            record.SetCustomerMark(marks.Single(m => m.SurveyItem.Type == SurveyType.DELIVERY_FOOD), true);
            record.SetCustomerMark(marks.Single(m => m.SurveyItem.Type == SurveyType.COURIER), false);
            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            var saved = DeliveryOrderRepository.Instance.Load(id);
            // Only the two marks that were set are stored.
            Assert.Equal(2, saved.OpinionMarks.Count);
            Assert.Equal(1d, saved.AvgFoodMark);
            Assert.Equal(0d, saved.AvgCourierMark);
            Assert.Null(saved.AvgOperatorMark);
            Assert.Equal(0.5d, saved.AvgMark);
        });

        [Fact]
        public void AReopenedOrderShowsItsDataAndAnAmountChangeRaisesItsRevision() => OnSta(() =>
        {
            var id = SaveNewOrder();
            var before = DeliveryOrderRepository.Instance.Load(id);

            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var record = control.EditDelivery;
            Assert.Equal(before.OrderSum, record.OrderSum);
            Assert.Equal("Anna", record.CustomerName);
            Assert.Equal(CentralTerminalId, record.DeliveryTerminal.Id);

            var cola = record.ItemRecords.GetAllItems().Single(i => Equals(i.Product, Product("201")));
            // Raising the cola from 1 to 3 at 2 each adds (3 - 1) × 2 = 4 to the sum.
            cola.Amount = 3;
            record.RecalculateSums(true);
            // Paid again so that the payment matches the new sum before saving.
            PayExactly(control);
            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            var after = DeliveryOrderRepository.Instance.Load(id);
            Assert.True(after.Revision > before.Revision);
            // The server keeps the amount as sent (3, not 3.0).
            Assert.Equal("3", after.Items.Single(i => Equals(i.Product, cola.Product)).Amount.ToString());
            Assert.Equal(before.OrderSum + 4m, after.OrderSum);
        });

        [Fact]
        public void AnOrderWithoutAPhoneIsNotSavedAndTheEditorSaysWhy() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);
            // The phone is cleared after FillOrder, which leaves every other required field valid.
            control.EditDelivery.CustomerPhone = null;

            var messages = Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            // The save is refused with one message, the tab stays open, and the server has no
            // order with this id.
            Assert.Contains(Properties.Resources.InputPhone, messages.Single());
            Assert.True(TabManager.INSTANCE.ContainsTab(control.EditDelivery.DeliveryId.ToString()));
            Assert.Null(DeliveryOrderRepository.Instance.Load(control.EditDelivery.DeliveryId));
            // Close answers Yes, so the unsaved order is discarded.
            Close(control);
        });

        [Fact]
        public void ADishOnTheTerminalsStopListIsNotSaved() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);
            // The North terminal has no cola left.
            control.EditDelivery.DeliveryTerminal = DeliveryTerminalRepository.Instance.Data[NorthTerminalId];

            var messages = Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            // The refusal message names the dish that is on the stop list.
            Assert.Contains(messages, text => text.Contains("Cola 0.5"));
            Assert.Null(DeliveryOrderRepository.Instance.Load(control.EditDelivery.DeliveryId));
            Close(control);
        });

        [Fact]
        public void AnAddressOutsideItsTerminalsZoneIsNotSavedWhenTheOperatorDoesNotOverride() => OnSta(() =>
        {
            // The Central terminal's zone holds Main Street only; the order goes to Oak Avenue, a street the editor offers.
            var control = OpenNewOrder();
            FillOrder(control);
            // Only the street changes; the terminal stays Central.
            control.EditDelivery.DeliveryStreet = StreetAddress("Oak Avenue").Street;

            // Every dialog is answered No, including the question about saving to an address
            // outside the zone, so the save stops.
            var messages = Answering(text => DialogResult.No, () => Click(control, "buttonSaveAndClose"));

            Assert.Contains("does not deliver to this address", messages.Single());
            Assert.Null(DeliveryOrderRepository.Instance.Load(control.EditDelivery.DeliveryId));
            Close(control);
        });

        [Fact]
        public void MovingAnOrderToTheOtherTerminalSavesItThroughMove() => OnSta(() =>
        {
            var id = SaveNewOrder();
            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var record = control.EditDelivery;
            // ToList takes a snapshot first, because DeleteItem changes the item list while it is
            // being walked.
            record.ItemRecords.GetAllItems().Where(i => Equals(i.Product, Product("201"))).ToList()
                .ForEach(cola => Controller(control).DeleteItem(record, cola));
            // The colas are removed first, because the North terminal cannot deliver them.
            record.DeliveryTerminal = DeliveryTerminalRepository.Instance.Data[NorthTerminalId];
            PayExactly(control);

            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            var moved = DeliveryOrderRepository.Instance.Load(id);
            Assert.Equal(NorthTerminalId, moved.DeliveryTerminal.Id);
            // The move keeps the order active; it is not cancelled and created again.
            Assert.NotEqual(DeliveryStatus.CANCELLED, moved.DeliveryStatus);
            // Deleted items can stay on the order with their Deleted flag set, so only live colas
            // are checked.
            Assert.DoesNotContain(moved.Items, i => !i.Deleted && Equals(i.Product, Product("201")));
        });

        [Fact]
        public void CancellingAnOrderAsksTheCauseAndStoresTheOrderCancelled() => OnSta(() =>
        {
            var id = SaveNewOrder();
            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var cause = EntityManager.INSTANCE.GetAllNotDeleted<DeliveryCancelCause>().First();

            // Other dialogs get OK. On the cancel form the test fills the cause and comment and
            // clicks the form's own OK button, and returns null so the form closes itself with its
            // own result.
            Answering(form =>
            {
                var cancelForm = form as DeliveryCancelCauseForm;
                if (cancelForm == null)
                    return DialogResult.OK;
                cancelForm.Model.DeliveryCancelCause = cause;
                Field<DevExpress.XtraEditors.MemoEdit>(cancelForm, "memoDeliveryCancelComment").EditValue = "Changed his mind";
                Click(cancelForm, "buttonOk");
                return null;
            }, () => Click(control, "buttonCancelDelivery"));

            var cancelled = DeliveryOrderRepository.Instance.Load(id);
            Assert.Equal(DeliveryStatus.CANCELLED, cancelled.DeliveryStatus);
            Assert.Equal(cause, cancelled.DeliveryCancelCause);
            Assert.Equal("Changed his mind", cancelled.DeliveryCancelComment);
            // Cancelling also removes the order's payments.
            Assert.Empty(cancelled.PaymentItems);
        });

        [Fact]
        public void TheProblemDialogPutsTheProblemOnTheSavedOrder() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);

            // Other dialogs are answered Yes. The problem form is filled through its private model
            // field and closed with OK, which applies the model to the record.
            Answering(form =>
            {
                var problemForm = form as DeliveryProblemForm;
                if (problemForm == null)
                    return DialogResult.Yes;
                var model = Field<DeliveryProblemModel>(problemForm, "model");
                model.HasProblem = true;
                model.Problem = "Call before delivery";
                return DialogResult.OK;
            }, () => Click(control, "buttonDeliveryProblem"));
            Assert.True(control.EditDelivery.Problem.HasProblem);
            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            var saved = DeliveryOrderRepository.Instance.Load(control.EditDelivery.DeliveryId);
            Assert.True(saved.Problem.HasProblem);
            Assert.Equal("Call before delivery", saved.Problem.Problem);
        });

        [Fact]
        public void ASaveThatConflictsKeepsADraftWhichTheEditorOpensAndDeletes() => OnSta(() =>
        {
            var id = SaveNewOrder();
            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var record = control.EditDelivery;
            // Meanwhile another operator saves the order.
            var elsewhere = DeliveryOrderRepository.Instance.Load(id);
            elsewhere.Comment = "Changed elsewhere";
            Assert.True(DeliveryOrderRepository.Instance.Save(elsewhere, null).Succeed);
            record.DeliveryComment = "Ring twice";

            // The save is refused and the server's conflict message is shown.
            var shown = Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));

            Assert.Contains(BackOfficeServer.Instance.Setup.ConflictMessage, shown);
            // The editor replaces its record with the server's version, marked HasConflict. The
            // operator's own edit moves to a draft, which the next lines open.
            Assert.NotSame(record, control.EditDelivery);
            Assert.True(control.EditDelivery.HasConflict);
            Assert.Equal("Changed elsewhere", control.EditDelivery.DeliveryComment);

            // Opens the draft in its own editor tab.
            Click(control, "buttonSwitchBetweenDraftAndOrder");
            var draft = EditorTabs().Single(c => c.EditDelivery.IsDraft);
            Assert.Equal("Ring twice", draft.EditDelivery.DeliveryComment);

            // Yes confirms the draft deletion; this clears the conflict and closes the draft tab.
            Answering(text => DialogResult.Yes, () => Click(control, "buttonDeleteDraft"));
            Assert.False(control.EditDelivery.HasConflict);
            Assert.DoesNotContain(EditorTabs(), c => c.EditDelivery.IsDraft);
            // The order then saves without a new conflict.
            control.EditDelivery.DeliveryComment = "Ring twice";
            Assert.Empty(Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose")));
            Assert.Equal("Ring twice", DeliveryOrderRepository.Instance.Load(id).Comment);
        });

        [Fact]
        public void AnOldOrderAndAPreferredDishFromTheCustomersHistoryAreCopiedIntoANewOne() => OnSta(() =>
        {
            var oldId = SaveNewOrder();
            var control = OpenNewOrder();
            var record = control.EditDelivery;
            // The history and preferred dishes are checked against the terminal that is set here.
            record.DeliveryTerminal = DeliveryTerminalRepository.Instance.Data[CentralTerminalId];

            Click(control, "buttonHistoryVisibility");
            var history = Field<DevExpress.XtraTreeList.TreeList>(control, "treeListOrdersHistory");
            // GetRecord can return null for nodes that are not orders, hence the null-conditional
            // comparison.
            history.SetFocusedNode(history.Nodes.Single(n =>
                history.GetRecord<Delivery.DeliveryEditor.History.HistoryOrder>(n)?.Id == oldId));
            Click(control, "buttonCopyOrder");

            // Empty item rows are skipped; only the copied dishes are compared, sorted by number.
            var copied = record.ItemRecords.GetAllItems().Where(i => !i.IsEmpty).Select(i => i.Product.Num).OrderBy(n => n);
            Assert.Equal(new[] { "101", "201" }, copied);
            // 13.5 is the old order's undiscounted sum: pizza 10, cheese 1.5 and cola 2.
            Assert.Equal(12m + 1.5m, record.OrderSum);

            // A preferred dish joins the same open line.
            var preferred = Field<DevExpress.XtraTreeList.TreeList>(control, "treeListPreferredDishes");
            var colaNode = preferred.Nodes.First(n =>
                preferred.GetRecord<Delivery.DeliveryEditor.History.PreferredDishesItemBase>(n)?.Product?.Num == "201");
            var preferredCola = preferred.GetRecord<Delivery.DeliveryEditor.History.PreferredDishesItemBase>(colaNode);
            preferred.SetFocusedNode(colaNode);
            Click(control, "buttonCopyPreferredDishes");
            // The preferred cola is added to the existing cola line instead of a new one, so
            // Single holds and the amount becomes 1 plus the preferred amount.
            Assert.Equal(1m + preferredCola.Amount, record.ItemRecords.GetAllItems().Single(i => i.Product?.Num == "201").Amount);

            // The history is checked again on another terminal: the North one has no cola left.
            record.DeliveryTerminal = DeliveryTerminalRepository.Instance.Data[NorthTerminalId];
            // Changing the terminal recalculates the stop-list balance of the preferred item.
            Assert.Equal(0m, preferredCola.StopListProductBalance);
            Close(control);
        });

        [Fact]
        public void TheConfirmationButtonSaysWhenConfirmationIsOffAndTheLoyaltyAreaStaysOff() => OnSta(() =>
        {
            var id = SaveNewOrder();
            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
            var control = (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(id.ToString());
            var status = control.EditDelivery.DeliveryStatus;

            // The button only shows that confirmation is off; the next assertion checks that the
            // status is unchanged.
            var shown = Answering(text => DialogResult.OK, () => Click(control, "buttonDeliveryConfirmation"));

            Assert.Equal(Properties.Resources.DeliveryConfirmationIsNotEnabled, shown.Single());
            Assert.Equal(status, control.EditDelivery.DeliveryStatus);
            // The licence stand-in refuses the loyalty slot, so the card controller never runs.
            Assert.Null(Controller(control).BraratroCard5Controller);
            // With no card controller, the coupon and referrer buttons stay disabled and the card
            // panel reports itself unsupported.
            Assert.False(Field<Control>(control, "couponButton").Enabled);
            Assert.False(Field<Control>(control, "referrerButton").Enabled);
            Assert.False(Field<Delivery.DeliveryEditor.PaymentItems.BraratroCard5.DynamicBraratroCard5Panel>(control, "dynamicBraratroCard5Panel").Supported);
            Close(control);
        });

        [Fact]
        public void TheDialogButtonsOpenTheirDialogsAndCancellingThemChangesNothing() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);
            var record = control.EditDelivery;
            var sum = record.OrderSum;
            var pizza = record.ItemRecords.GetAllItems().Single(i => Equals(i.Product, Product("101")));
            var items = Field<DevExpress.XtraTreeList.TreeList>(control, "treeListItems");
            // The tree's node ids are the records' indexes in ItemRecords, so this focuses the
            // pizza row.
            items.SetFocusedNode(items.FindNodeByID(record.ItemRecords.IndexOf(pizza)));
            // The Modifiers button reads the focused row from the items' binding source.
            Assert.Same(pizza, Field<BindingSource>(control, "itemRecordsBindingSource").Current);

            var birthdate = record.CustomerAdditionalInfo.Birthdate;
            var opened = new List<string>();
            // Each dialog is cancelled. The additional-info form has its birthdate changed first,
            // so the test shows that cancelling throws that edit away.
            foreach (var button in new[] { "buttonAdditionalInfo", "buttonModifers", "simpleButtonDiscounts", "buttonDeliveryRegionsMap" })
                Answering((Form form) =>
                {
                    opened.Add(form.GetType().Name);
                    foreach (var info in Descendants(form).OfType<CustomerAdditionalInfoControl>())
                        info.Customer.Birthdate = new DateTime(1990, 5, 17);
                    return DialogResult.Cancel;
                }, () => Click(control, button));

            // Each button shows exactly one modal form, in the order the buttons are clicked.
            Assert.Equal(new[] { "CustomerAdditionalInfoEditForm", "DeliveryOrderModifersForm", "DiscountsControl", "DeliveryRegionsMapForm" }, opened);
            // After all four cancels, the terminal, birthdate, sum and the pizza's single modifier
            // are all unchanged.
            Assert.Same(DeliveryTerminalRepository.Instance.Data[CentralTerminalId], record.DeliveryTerminal);
            Assert.Equal(birthdate, record.CustomerAdditionalInfo.Birthdate);
            Assert.Equal(sum, record.OrderSum);
            Assert.Single(pizza.Children);
            Close(control);
        });

        [Fact]
        public void ClosingAChangedOrderAsksAndAnAnsweredNoKeepsTheTab() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);
            var tabId = control.EditDelivery.DeliveryId.ToString();

            // No keeps the changed order open; exactly one question is asked.
            var asked = Answering(text => DialogResult.No, () => Click(control, "buttonClose"));
            Assert.Single(asked);
            Assert.True(TabManager.INSTANCE.ContainsTab(tabId));

            // Yes discards the changes and closes the tab.
            Answering(text => DialogResult.Yes, () => Click(control, "buttonClose"));
            Assert.False(TabManager.INSTANCE.ContainsTab(tabId));
        });

        [Fact]
        public void TheBlackListDialogMarksTheCustomerAndTheMarkIsSaved() => OnSta(() =>
        {
            // Boris: the other tests open Anna's orders, which a black-listed Anna would stop.
            var control = OpenNewOrder("Boris");
            FillOrder(control);

            Answering(form =>
            {
                // The black-list dialog is recognised as a modal form with a single checkbox;
                // every other dialog gets OK. SingleOrDefault throws if a form has more than one
                // checkbox.
                var inBlackList = Descendants(form).OfType<CheckBox>().SingleOrDefault();
                if (inBlackList == null)
                    return DialogResult.OK;
                inBlackList.Checked = true;
                Descendants(form).OfType<TextBox>().Single().Text = "Never pays";
                // The dialog's own OK button is clicked and null is returned, so the form closes
                // with its own result.
                ClickControl(Descendants(form).OfType<Button>().First(b => b.Text == "OK"));
                return null;
            }, () => Click(control, "buttonBlackList"));
            Assert.True(control.EditDelivery.CustomerInBlackList);

            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));
            var customer = DeliveryOrderRepository.Instance.Load(control.EditDelivery.DeliveryId).Customer;
            Assert.True(customer.BlackListInfo.InBlackList);
            Assert.Equal("Never pays", customer.BlackListInfo.BlackListReason);
        });

        [Fact]
        public void CallingTheCustomerDialsTheNormalizedPhone() => OnSta(() =>
        {
            var control = OpenNewOrder();
            FillOrder(control);
            // The first editor tab logs in to the PBX in the background.
            var pbx = Brarovo.UI.Pbx.PbxManager.Instance;
            // Waits up to 100 × 50 ms = 5 s. DoEvents lets the background login finish its work on
            // this UI thread while the test waits.
            for (var waited = 0; !pbx.Model.ReadyForCall && waited < 100; waited++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }

            Answering(text => DialogResult.OK, () => Click(control, "buttonCallToCustomer"));

            // EndsWith, because normalisation can put a prefix in front of the stored digits.
            Assert.EndsWith("5551234567", pbx.Model.DialledNumber);
            Assert.Equal("Anna", pbx.Model.DialledName);

            // The courier can be called once one is chosen.
            Assert.False(Field<Control>(control, "buttonCallToCourier").Enabled);
            control.EditDelivery.Courier = EntityManager.INSTANCE.GetAllNotDeleted<User>().Single(u => u.Name == "Carl Courier");
            Answering(text => DialogResult.OK, () => Click(control, "buttonCallToCourier"));
            Assert.EndsWith("5550000002", pbx.Model.DialledNumber);
            Close(control);
        });

        [Fact]
        public void AReturnedControlIsReusedForTheNextOrderWithoutItsOldHandlers() => OnSta(() =>
        {
            var first = OpenNewOrder();
            Close(first);
            var second = OpenNewOrder();

            // A closed editor goes back to a pool, and the next new order gets the same instance
            // with a new order id.
            Assert.Same(first, second);
            Assert.NotEqual(Guid.Empty, second.EditDelivery.DeliveryId);
            // The private flag shows that the reused control has its event handlers attached
            // again.
            Assert.True(Field<bool>(second, "eventsSubscribed"));
            Close(second);

            // A full pool drops the next control returned, unsubscribed and detached as well.
            var opened = Enumerable.Range(0, Configuration.DeliveryConfiguration.Instance.DeliveryEditControlCacheMaxSize + 1).Select(_ => OpenNewOrder()).ToList();
            opened.ForEach(Close);
            Assert.False(Field<bool>(opened.Last(), "eventsSubscribed"));
            Assert.Null(opened.Last().Parent);
        });

        /// <summary>A new order for the customer (Anna unless named), opened in an editor tab as the customer screen's action opens it.</summary>
        private static DeliveryOrderEditControl OpenNewOrder(string customerName = "Anna")
        {
            // Single requires the customer name to be unique among the customers.
            var customer = BrdCustomers().Single(c => c.Name == customerName);
            DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(customer);
            // The new order's tab is the last one in TabIds.
            return (DeliveryOrderEditControl)TabManager.INSTANCE.GetControlById(TabManager.INSTANCE.TabIds.Last());
        }

        /// <summary>The editors open in tabs.</summary>
        private static List<DeliveryOrderEditControl> EditorTabs() =>
            TabManager.INSTANCE.TabIds.Select(TabManager.INSTANCE.GetControlById).OfType<DeliveryOrderEditControl>().ToList();

        private static IEnumerable<Customer> BrdCustomers() => Brarovo.UI.BrdCustomers.BrdCommonEntitiesManager.Instance.GetAllCustomers();

        /// <summary>
        /// Fills the order as an operator does: Main Street (from the editor's streets) and house 12, the Central
        /// terminal, tomorrow at noon, a pizza with extra cheese and a cola (from the editor's dishes).
        /// </summary>
        private static void FillOrder(DeliveryOrderEditControl control)
        {
            var record = control.EditDelivery;
            var controller = Controller(control);
            record.DeliveryStreet = StreetAddress("Main Street").Street;
            record.DeliveryHouse = "12";
            record.DeliveryTerminal = DeliveryTerminalRepository.Instance.Data[CentralTerminalId];
            record.DeliveryDate = DateTime.Today.AddDays(1);
            record.DeliveryTime = DateTime.Today.AddHours(12);
            record.IsDeliveryDateSetByUser = true;

            // Dishes are added to the last guest that is not the root.
            var guest = record.ItemRecords.GetAllGuests().Last(p => !p.IsRoot);
            // Only dishes the editor's completion offers for this order are used, so their prices
            // come from the price lists.
            var dishes = new DeliveryProductCompletionModel(record, controller, PriceListsRepository.Instance).CreateDataSource().Select(d => d.Product).ToList();
            var pizza = controller.CreateDeliveryOrderItem(record, dishes.Single(p => p.Num == "101"), 1m, null, guest);
            // The modifier is created with the pizza as its parent, added both to the pizza's
            // children and to the flat record list, and then the pizza's price is updated to
            // include it.
            var cheese = new OrderItemModifierRecord(Product("M1"), null, 1m, pizza);
            pizza.Children.Add(cheese);
            record.ItemRecords.Add(cheese);
            controller.UpdateRecordPriceWithChildren(record, pizza);
            controller.CreateDeliveryOrderItem(record, dishes.Single(p => p.Num == "201"), 1m, null, guest);
            // Recalculates the sums and then refreshes which tree rows are visible, so the new
            // rows appear.
            record.RecalculateSums(true);
            control.TreeListItemsAdjustRecordsVisibility();
        }

        /// <summary>Anna's order as the first test saves it; its id.</summary>
        private static Guid SaveNewOrder()
        {
            var control = OpenNewOrder();
            FillOrder(control);
            PayExactly(control);
            Answering(text => DialogResult.OK, () => Click(control, "buttonSaveAndClose"));
            var id = control.EditDelivery.DeliveryId;
            // Fails the calling test if the save did not reach the server.
            Assert.NotNull(DeliveryOrderRepository.Instance.Load(id));
            return id;
        }

        /// <summary>Pays the whole order with the payment row (the cash one a new order starts with), as the "no change" button does.</summary>
        private static void PayExactly(DeliveryOrderEditControl control)
        {
            // Row 0 is focused first because the no-change button fills the focused payment row.
            Field<DevExpress.XtraGrid.Views.Grid.GridView>(control, "gridViewPaymentItems").FocusedRowHandle = 0;
            Click(control, "buttonNoChange");
        }

        private static void Close(DeliveryOrderEditControl control) =>
            Answering(text => DialogResult.Yes, () => Click(control, "buttonClose"));

        /// <summary>The street's entry in the editor's street list.</summary>
        private static DeliveryStreetAddress StreetAddress(string name) =>
            DeliveryStreetAddressRepository.Instance.GetSortedDeliveryStreetAddresses().Single(s => s.Street.Name == name);

        private static Product Product(string number) => EntityManager.INSTANCE.GetAllNotDeleted<Product>().Single(p => p.Num == number);

        private static DeliveryEditController Controller(DeliveryOrderEditControl control) => Field<DeliveryEditController>(control, "controller");

        /// <summary>
        /// Looks up the field on the runtime type, public or not. Private fields declared only in a
        /// base class are not found, and then GetValue fails on a null FieldInfo.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// <summary>Clicks a button of a form or control as the user does (its Click handlers run).</summary>
        private static void Click(object owner, string buttonName) => ClickControl(Field<Control>(owner, buttonName));

        private static void ClickControl(Control button)
        {
            // OnClick would run the handlers even on a disabled button, so the test requires the
            // button to be enabled, as a user would.
            Assert.True(button.Enabled, button.Name + " is not enabled");
            // Control.OnClick is protected; calling it raises the button's Click event.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs the action answering each message it shows with the given reply; the texts shown.</summary>
        private static List<string> Answering(Func<string, DialogResult> reply, Action action) =>
            Answering(form => reply(DialogText(form)), action);

        /// <summary>
        /// Runs the action handing each dialog it shows to answer: a result closes the dialog with it, null
        /// leaves the dialog to close itself. Message boxes reach answer as they are; the texts shown are returned.
        /// </summary>
        private static List<string> Answering(Func<Form, DialogResult?> answer, Action action)
        {
            // The handled set makes sure each modal form is answered only once, even while it
            // stays open on later ticks after a null answer.
            var texts = new List<string>();
            var handled = new HashSet<Form>();
            // A WinForms timer ticks on this UI thread. The ticks are processed inside the modal
            // loop of any ShowDialog the action blocks in, so dialogs can be answered while the
            // action waits. The timer is disposed once the action returns, so later dialogs are
            // not answered.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !handled.Contains(f)).ToList())
                    {
                        handled.Add(dialog);
                        texts.Add(DialogText(dialog));
                        var result = answer(dialog);
                        // Setting DialogResult on a modal form closes it and makes ShowDialog
                        // return that result.
                        if (result.HasValue)
                            dialog.DialogResult = result.Value;
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>The text a dialog shows: a message box's message, or the labels of a form.</summary>
        private static string DialogText(Form dialog)
        {
            // Forms with a private msgbox_text field are treated as message boxes; their message
            // is read directly.
            var message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (message != null)
                return (string)message.GetValue(dialog);
            return string.Join(Environment.NewLine, Descendants(dialog).OfType<Label>().Select(l => l.Text));
        }

        /// <summary>
        /// Returns every nested control, each one before its own children.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// Runs the test on the one STA thread of the WinForms tests; the editor tabs it leaves open
        /// (a failed test) are closed, so the next test starts without them.
        /// </summary>
        private static void OnSta(Action action) => Ui.Run(() =>
        {
            // The finally block runs even when an assertion fails, so the next test does not start
            // with editor tabs left open; each one is closed with Yes, which discards its changes.
            try
            {
                action();
            }
            finally
            {
                EditorTabs().ForEach(Close);
            }
        });
    }
}
