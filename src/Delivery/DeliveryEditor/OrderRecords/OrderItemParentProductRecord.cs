/*
 * Abstract base for order rows that own a list of child rows, such as combos. It holds the guest,
 * waiter, combo id and combo group id. Setting ComboId or ComboGroupId pushes the value down to
 * every descendant parent record. Any change to the children list, and the end of the outermost
 * batch update, calls UpdateModifiersSum, which subclasses implement. Rows inside a combo cannot
 * be deleted or have their amount edited directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
    internal abstract class OrderItemParentProductRecord : OrderItemRecordBase, IDisposable, IOrderItemTreeGroup
    {
        /// <summary>
        /// The child rows; GetAllChildren flattens them recursively.
        /// </summary>
        private readonly BindingList<OrderItemRecordBase> children = new BindingList<OrderItemRecordBase>();
        /// <summary>
        /// Shared with subclasses, which read it directly.
        /// </summary>
        protected PersonRecord personRecord;
        private bool childrensInBatchUpdate;
        private Guid? comboId;
        private Guid? comboGroupId;

        protected OrderItemParentProductRecord(bool pricePredefined) : base(pricePredefined)
        {
            // Every list change recalculates modifier sums. Dispose must detach this handler.
            Children.ListChanged += Children_ListChanged;
        }

        public BindingList<OrderItemRecordBase> Children
        {
            get { return children; }
        }

        public virtual bool JustAdded { get; set; }

        public override string PersonName
        {
            // Expects a guest to be set; the combo subclass overrides this with a null check.
            get { return personRecord.IsRoot ? string.Empty : personRecord.PersonName; }
            set { throw new NotSupportedException(); }
        }

        public override PersonRecord Person
        {
            get { return personRecord; }
            set { personRecord = value; }
        }

        public User Waiter { get; set; }

        public override bool IsRoot
        {
            get { return false; }
        }

        public abstract bool IsNewItem { get; }

        public override decimal TotalAmount
        {
            get { return Amount; }
        }

        /// <summary>
        /// Id составного заказа, если это позиция комбонабора
        /// </summary>
        public Guid? ComboId
        {
            get { return comboId; }
            set
            {
                comboId = value;
                // Each descendant's own setter cascades again, so in deep trees a value is set
                // more than once but ends up the same.
                foreach (OrderItemParentProductRecord component in GetAllChildren().OfType<OrderItemParentProductRecord>())
                    component.ComboId = value;
            }
        }

        /// <summary>
        /// Id группы в комбонаборе, если это позиция комбонабора
        /// </summary>
        public virtual Guid? ComboGroupId
        {
            get { return comboGroupId; }
            set
            {
                comboGroupId = value;
                foreach (OrderItemParentProductRecord component in GetAllChildren().OfType<OrderItemParentProductRecord>())
                    component.ComboGroupId = value;
            }
        }

        /// <summary>
        /// Пакетное обновление для дочерних записей
        /// </summary>
        public bool ChildrensInBatchUpdate
        {
            get { return childrensInBatchUpdate; }
            set
            {
                // Nested batches are counted. Example: true, true, false leaves the count at 1
                // with no recalculation. A second false brings it to 0 and calls
                // UpdateModifiersSum. An unmatched false throws.
                if (value) BatchUpdateCount++;
                else BatchUpdateCount--;

                if (BatchUpdateCount < 0)
                {
                    throw new InvalidOperationException("BatchUpdateCount must be greater than zero.");
                }

                // The flag holds only the last value set, not the nesting depth.
                childrensInBatchUpdate = value;

                if (!value && BatchUpdateCount == 0)
                {
                    UpdateModifiersSum();
                }
            }
        }

        private int BatchUpdateCount { get; set; }

        /// <summary>
        /// Помечены ли исключённые обязательные модификаторы
        /// </summary>
        public bool HasRequiredModifiersExcluded { get; protected set; }

        public abstract bool HasNotDeletedModifiers { get; }

        public override bool CanEditComment
        {
            // Comments stay editable on new rows and on rows not yet printed.
            get { return IsNewItem || !IsPrinted; }
        }

        public override bool CanDelete
        {
            // Rows belonging to a combo cannot be deleted one by one.
            get { return !IsDeleted && !ComboId.HasValue; }
        }

        protected static bool CanEditAmountInternal(OrderItemParentProductRecord record)
        {
            // A row's amount is editable only when it has a product and is not printed.
            return record.Product != null && !record.IsPrinted;
        }

        public override bool CanEditAmount
        {
            // Rows inside a combo never allow direct amount edits.
            get { return ComboId.HasValue ? false : CanEditAmountInternal(this); }
        }

        protected override void UpdateWaiterDependentPropertyChanged()
        {
            Waiter = ServerSession.CurrentSession.GetCurrentUser();
        }

        public abstract bool HaveRequiredModifers();

        public abstract void UpdateModifiersSum();

        public abstract void UpdateRecordHasRequiredModifiersExcluded(DeliveryTerminal deliveryTerminal, DateTime deliveryDate);

        public virtual bool HaveDeletedRequiredModifers()
        {
            // True only when the record has required modifiers and one of three holds. Either a
            // required simple modifier's product is deleted, or a required child inside a group is
            // deleted. Or a group with a nonzero minimum has all its children deleted, which
            // includes a group with no children.
            bool deletedSimpleModifiers = NotNullProduct.GetMergedSimpleModifiersFromSchemaAndAdditions()
                .Any(simpleChoiceBinding => simpleChoiceBinding.MinimumAmount != 0 && simpleChoiceBinding.Product.Deleted);

            var groupBindings = NotNullProduct.GetMergedGroupModifiersFromSchemaAndAdditions();
            var deletedChildrenInsideGroupWithAmount = groupBindings
                .SelectMany(g => g.ChildBindings)
                .Any(simpleChoiceBinding => simpleChoiceBinding.MinimumAmount != 0 && simpleChoiceBinding.Product.Deleted);
            bool groupsWithMinAmountAreEmpty = groupBindings
                .Any(g => g.MinimumAmount != 0 && g.ChildBindings.All(simpleChoiceBinding => simpleChoiceBinding.Product.Deleted));

            return HaveRequiredModifers() && (groupsWithMinAmountAreEmpty || deletedChildrenInsideGroupWithAmount
                || deletedSimpleModifiers);
        }

        public virtual OrderItemParentProductRecord CopyWithNewAmount(decimal amount)
        {
            // By default the record cannot be copied with a new amount; callers get null.
            return null;
        }

        protected override void OnIsPrintedChanged()
        {
            base.OnIsPrintedChanged();
            // Lets each subclass carry the new printed state down to its children.
            UpdateChildrenIsPrinted();
        }

        protected override void ValidateAmount(ErrorInfo info)
        {
            base.ValidateAmount(info);
            // A zero or negative amount is reported as a critical error, replacing anything the
            // base validation wrote.
            if (Amount <= 0)
            {
                info.ErrorText = Resources.DeliveryItemCountShouldBePositive;
                info.ErrorType = ErrorType.Critical;
            }
        }

        protected abstract void UpdateChildrenIsPrinted();

        private void Children_ListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            UpdateModifiersSum();
        }

        public abstract bool HaveModifiersWithDefaultAmounts();

        public void Dispose()
        {
            // Detaches the handler added in the constructor.
            Children.ListChanged -= Children_ListChanged;
        }

        public override IEnumerable<OrderItemRecordBase> GetAllChildren()
        {
            // Each child contributes itself plus all of its descendants.
            return Children.SelectMany(c => c.GetItemWithAllChildren());
        }

        /// <summary>
        /// Заменить старый дочерний итем на новый
        /// </summary>
        public virtual void ReplaceChild(OrderItemRecordBase oldItem, OrderItemRecordBase newItem)
        {
            // The new item is appended at the end, so the old item's position is not kept.
            Children.Remove(oldItem);
            Children.Add(newItem);
        }
    }
}
