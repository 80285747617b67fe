/*
 * Keeps the discount editor's view of a delivery order in step with the order and with the user's
 * picks. The base discount list is the working selection. It starts from the order's discount
 * items, follows the order's list changes, and takes picks and un-picks from the available-item
 * models. After each change, Update asks the discounts service for applied discounts, available
 * discounts and the discounted sum, then merges them into the two bound collections. Construct
 * first, and call OnEditExit when editing ends so the order's list event is released.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Quarimex.Pos.Contracts.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.Common.EditRecords;


namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts
{
    internal sealed class DiscountsEditModel : EditRecord
    {
        private readonly DeliveryOrderEditRecord order;
        /// <summary>
        /// Only ManualConditionChanged uses this controller; the constructor accepts it without a
        /// null check.
        /// </summary>
        private readonly DynamicIikoCard5Controller braratroCard5Controller;

        /// <summary>
        /// Holds two kinds of model: manual-condition models, added once in the constructor, and
        /// discount models, which Update adds and removes.
        /// </summary>
        private readonly ObservableCollection<IAvailableDiscountItemModel> availableItems = new ObservableCollection<IAvailableDiscountItemModel>();

        private readonly ObservableCollection<SelectedDiscountItemModel> selectedItems = new ObservableCollection<SelectedDiscountItemModel>();

        /// <summary>
        /// Working selection keyed by discount type; the event handler and DiscountSelected each
        /// keep at most one entry per type.
        /// </summary>
        private readonly List<BaseDiscountItem> baseSelectedDiscounts = new List<BaseDiscountItem>();

        private string orderSumWithDiscounts;

        public DiscountsEditModel(DeliveryOrderEditRecord order, DynamicIikoCard5Controller braratroCard5Controller)
        {
            if (order == null)
            {
                throw new ArgumentNullException("order");
            }

            this.order = order;
            this.braratroCard5Controller = braratroCard5Controller;

            baseSelectedDiscounts.Set(order.DiscountItems);

            // Each manual condition starts ticked when its Id is already in the order's applied
            // list. Its callback re-evaluates every ticked condition.
            availableItems.Set(order.ManualConditions.Select(mc => new ManualConditionModel(mc, ManualConditionChanged, order.AppliedManualConditions.Contains(mc.Id))));

            // The subscription keeps this model reachable from the order until OnEditExit removes
            // it.
            order.DiscountItems.ListChanged += DiscountItems_ListChanged;

            Update();
        }

        private void DiscountItems_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded)
            {
                var addedItem = order.DiscountItems[e.NewIndex];
                // Drops any earlier entry of the same type before adding, so a newly added order
                // discount replaces the previous one of that type.
                baseSelectedDiscounts.RemoveAll(bd => Equals(bd.DiscountType, addedItem.DiscountType));
                baseSelectedDiscounts.Add(addedItem);
            }
            else if (e.ListChangedType == System.ComponentModel.ListChangedType.Reset)
            {
                baseSelectedDiscounts.Set(order.DiscountItems);
            }
            else if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted)
            {
                // Keeps only entries the order still holds, so an entry added locally through
                // DiscountSelected is also dropped here.
                baseSelectedDiscounts.RemoveAll(bd => !order.DiscountItems.Contains(bd));
            }

            // Other change kinds, such as ItemChanged, leave the list alone but still recalculate.
            Update();
        }

        public string OrderSum
        {
            get { return order.SumWithoutDiscount.MoneyToString(true); }
        }

        public string OrderSumWithDiscounts
        {
            get { return orderSumWithDiscounts; }
            set { orderSumWithDiscounts = value; Changed("OrderSumWithDiscounts"); }
        }

        public IReadOnlyList<IAvailableDiscountItemModel> AvailableItems
        {
            get { return availableItems; }
        }

        public IReadOnlyList<SelectedDiscountItemModel> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// Returns the live list, so a caller's edits take effect without Update running.
        /// </summary>
        public List<BaseDiscountItem> BaseSelectedDiscounts
        {
            get
            {
                return baseSelectedDiscounts;
            }
        }

        /// <summary>
        /// Applies the ticked conditions only for the duration of the card controller's update.
        /// Disposing the handle puts the order's previous list back, even if UpdateSync throws.
        /// </summary>
        private void ManualConditionChanged(ManualConditionModel condition)
        {
            var copy = order.AppliedManualConditions.ToList();
            using (Disposable.Create(() => { order.AppliedManualConditions.Set(copy); }))
            {
                // The condition argument is not read; the applied set is rebuilt from every ticked
                // manual-condition model.
                order.AppliedManualConditions.Set(AvailableItems.OfType<ManualConditionModel>().Where(mc => mc.Selected).Select(mc => mc.ConditionId));
                braratroCard5Controller.UpdateSync(order, false);
            }
        }

        private void Update()
        {
            var selectedAppliedDiscounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(order, baseSelectedDiscounts, false);

            // The join runs over a snapshot, because selectedItems is changed inside the loop.
            // Matching on discount type keeps existing model instances, so bound rows update in
            // place. Example: models for types A and B, with results for B and C: A is removed, B
            // is updated, C is added.
            selectedItems.ToList().FullOuterJoin(selectedAppliedDiscounts,
               m => m.AppliedDiscountItem.Discount.DiscountType,
               d => d.Discount.DiscountType).ForEach(pair =>
               {
                   if (pair.First.HasValue && !pair.Second.HasValue)
                       selectedItems.Remove(pair.First.Value);
                   else if (!pair.First.HasValue && pair.Second.HasValue)
                       selectedItems.Add(new SelectedDiscountItemModel(pair.Second.Value, order.SumWithoutDiscount));
                   else
                       pair.First.Value.Update(pair.Second.Value);
               });

            var availableAppliedDiscounts = ServiceFactory.Instance.DiscountsService.GetAvailableAppliedDiscountItems(order);

            // OfType limits the join to discount models, so manual-condition models are never
            // removed here.
            availableItems.OfType<AvailableDiscountItemModel>().ToList().FullOuterJoin(availableAppliedDiscounts,
                m => m.AppliedDiscountItem.Discount.DiscountType,
                m => m.Discount.DiscountType).ForEach(pair =>
                {
                    if (pair.First.HasValue && !pair.Second.HasValue)
                        availableItems.Remove(pair.First.Value);
                    else if (!pair.First.HasValue && pair.Second.HasValue)
                        availableItems.Add(CreateAvailableDiscountItemModelByAppliedDiscount(pair.Second.Value));
                    else
                        pair.First.Value.Update(pair.Second.Value);
                });

            // Only non-deleted items and modifiers that carry a product count toward the
            // discounted sum.
            var recordsToConsider = order.ItemRecords.GetAllItemsAndModifiersWithProduct().Where(i => !i.IsDeleted).ToList();

            var paymentItemRecordsToConsider = order.PaymentItemRecords.GetNotEmpty().ToList();

            // Assigning through the property raises the change notification for the bound label.
            OrderSumWithDiscounts = ServiceFactory.Instance.DiscountsService.CalculateSumWithDiscount(
                items: recordsToConsider,
                discountItems: baseSelectedDiscounts,
                paymentItems: paymentItemRecordsToConsider,
                deliveryTerminal: order.DeliveryTerminal,
#pragma warning disable 612,618
                canEdit: order.CanEdit).MoneyToString(true);
#pragma warning restore 612,618
        }

        private IAvailableDiscountItemModel CreateAvailableDiscountItemModelByAppliedDiscount(AppliedDiscountItem appliedDiscountItem)
        {
            if (appliedDiscountItem == null)
            {
                throw new ArgumentNullException("appliedDiscountItem");
            }

            var discountType = appliedDiscountItem.Discount.DiscountType;

            // A card discount that is not also manual gets the card model, which also receives the
            // customer's card number.
            var availableItem = discountType.IsCard && !discountType.IsManual
                            ? new CardAvailableDiscountItemModel(appliedDiscountItem, order.SumWithoutDiscount, order.CustomerCardNumber) as AvailableDiscountItemModel
                            : new AvailableDiscountItemModel(appliedDiscountItem, order.SumWithoutDiscount);

            availableItem.DiscountSelected += DiscountSelected;
            availableItem.DiscountDeselected += DiscountDeselected;

            // A type already in the working selection is shown as ticked. DiscountSelected ignores
            // types already present, so this preselection cannot add a duplicate.
            if (baseSelectedDiscounts.Select(d => d.DiscountType).Contains(appliedDiscountItem.Discount.DiscountType))
            {
                availableItem.Selected = true;
            }

            return availableItem;
        }

        private void DiscountSelected(BaseDiscountItem discountItem)
        {
            if (discountItem == null)
            {
                throw new ArgumentNullException("discountItem");
            }

            //Already selected
            if (baseSelectedDiscounts.Select(d => d.DiscountType).Contains(discountItem.DiscountType))
            {
                return;
            }

            baseSelectedDiscounts.Add(discountItem);
            Update();
        }

        private void DiscountDeselected(AppliedDiscountItem appliedDiscountItem)
        {
            if (appliedDiscountItem == null)
            {
                throw new ArgumentNullException("appliedDiscountItem");
            }

            // SingleOrDefault expects at most one entry per type and throws
            // InvalidOperationException if there are two. A type that is not selected is ignored
            // without recalculating.
            var baseDiscountItem = baseSelectedDiscounts.SingleOrDefault(d => Equals(d.DiscountType, appliedDiscountItem.Discount.DiscountType));
            if (baseDiscountItem == null)
            {
                return;
            }

            baseSelectedDiscounts.Remove(baseDiscountItem);
            Update();
        }

        /// <summary>
        /// Reports no property errors, so the editor never shows validation messages for this
        /// record.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        public void OnEditExit()
        {
            // Without this, later changes to the order's discount list would keep calling Update
            // on a closed editor.
            order.DiscountItems.ListChanged -= DiscountItems_ListChanged;
        }
    }
}
