/*
 * Represents a combo set in the delivery order editor as a parent record whose children are the
 * set's dishes. It has no product and no unit price of its own; it carries a fixed combo Sum
 * instead. The constructor fills Children and stamps each child with the combo id and, when one is
 * given, the guest. Most members then aggregate over the children or forward calls to them: amount
 * is the children's maximum, and setting it writes every child. The modifier checks are true when
 * any child reports them, and the displayed sum is Sum times Amount, rounded for the currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
    /// <summary>
    /// Элемент типа combo
    /// </summary>
    internal sealed class ComboOrderItemRecord : OrderItemParentProductRecord
    {
        /// <summary>
        /// The combo's own identity. It is fixed at construction because the Id setter throws.
        /// </summary>
        private readonly Guid id;

        /// <summary>
        /// Создание элемента типа Combo
        /// </summary>
        /// <param name="id">Id составного заказа</param>
        /// <param name="name">Имя составного заказа</param>
        /// <param name="campaignId">Id акции составного заказа</param>
        /// <param name="programId">Id Program (CombinedItem), которая создала блюдо</param>
        /// <param name="children">Дочерние элементы</param>
        /// <param name="personRecord">Информация о госте</param>
        /// <param name="sum">Цена комбо</param>
        public ComboOrderItemRecord(Guid id, string name, Guid campaignId, Guid programId,
            IEnumerable<OrderItemParentProductRecord> children, PersonRecord personRecord,
            decimal sum) : base(false)
        {
            SourceId = campaignId;
            ProgramId = programId;
            Name = name;
            this.id = id;
            // Setting the list and stamping each child both run inside the bulk wrapper scope,
            // which ends with the using block.
            using (Children.GetBulkWrapper())
            {
                Children.Set(children);
                Children.OfType<OrderItemParentProductRecord>().ForEach(c =>
                {
                    // For a compound component, the ParentId link is written on its owning
                    // CompoundItem rather than on the component itself.
                    var component = c as CompoundItemComponentRecord;
                    if (component != null)
                        component.CompoundItem.ParentId = id;
                    else
                        c.ParentId = id;
                    // The ComboId setter also cascades the id to every descendant parent record of
                    // the child.
                    c.ComboId = id;
                    // When no guest is given, each child keeps whatever Person it already had.
                    if (personRecord != null)
                        c.Person = personRecord;
                });
            }
            // With a null guest the combo keeps no person and its ParentId stays unset; PersonName
            // then returns an empty string.
            if (personRecord != null)
            {
                this.personRecord = personRecord;
                // Links the combo to the guest record through the guest's Id.
                ParentId = personRecord.Id;
            }
            // The combo counts as printed only when every child is printed; with no children, All
            // returns true.
            IsPrinted = children.All(c => c.IsPrinted);
            Sum = sum;
        }

        /// <summary>
        /// Unlike the base implementation, this one tolerates a missing guest. The root guest also
        /// yields an empty name.
        /// </summary>
        public override string PersonName
        {
            get { return personRecord == null || personRecord.IsRoot ? string.Empty : personRecord.PersonName; }
            set { throw new NotSupportedException(); }
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        /// <summary>
        /// Left empty, so a change to the combo's IsPrinted is not pushed back down to its
        /// children.
        /// </summary>
        protected override void UpdateChildrenIsPrinted()
        {
        }

        /// <summary>
        /// IsPrinted блюда набора не проверяется, чтобы не усложнять логику изменения блюда
        /// </summary>
        public override bool CanDelete
        {
            get
            {
                // This replaces the base rule, which would refuse deletion whenever ComboId is
                // set. Here the combo is deletable only while no child is printed or deleted; an
                // empty list allows it.
                return Children.All(c => !c.IsPrinted && !c.IsDeleted);
            }
        }

        public override PersonRecord Person
        {
            get { return personRecord; }
            set { personRecord = value; }
        }

        /// <summary>Id акции составного заказа</summary>
        public Guid SourceId { get; }

        /// <summary>
        /// Id CombinedItem, которая создала эту запись
        /// </summary>
        public Guid ProgramId { get; }

        public string Name { get; }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override bool IsNewItem
        {
            // The combo is new as soon as any child dish is new.
            get { return Children.OfType<OrderItemParentProductRecord>().Any(c => c.IsNewItem); }
        }

        public override decimal Amount
        {
            // Enumerable.Max throws on an empty list. Example: children with amounts 2 and 2 give
            // 2.
            get
            {
                // EDGE-83: можно считать, что это корнева€ запись, поэтому количество берЄтс€ по своим детЄнышам,
                // а не от родител€, а то от родител€ количество 0 б€см).
                return Children.Max(c => c.Amount);
            }

            set
            {
                // Only OrderItemParentProductRecord children receive the value, so the getter
                // returns it back only when every child is of that type.
                Children.OfType<OrderItemParentProductRecord>().ForEach(c => c.Amount = value);
            }
        }

        public override string Comment { get; set; }

        public override Guid Id
        {
            get { return id; }

            // The combo's Id can come only from the constructor argument.
            protected set { throw new InvalidOperationException("Can't set Id for splitted item");}
        }

        /// <summary>
        /// цена, отображаема€ в таблице редактора
        /// </summary>
        public override decimal PriceForView
        {
            // The per-unit price shown for the combo is the fixed combo Sum.
            get { return Sum;  }
        }

        public override decimal SumForView
        {
            // Example: Sum 350 and Amount 2 give 700 before the currency-specific rounding.
            get { return CurrencyHelper.CurrencySpecificMoneyRound(Sum * Amount, false); }
        }

        public override Product Product
        {
            get { return null; }
            set { throw new InvalidOperationException("Combo order item can't be a product"); }
        }

        public override decimal Price
        {
            // Pricing goes through Sum, not Price, so the combo reports zero here.
            get { return decimal.Zero; }
        }

        public override bool CanEditProduct
        {
            // The combo has no product of its own, so there is nothing to choose.
            get { return false; }
        }

        public override bool HasNotDeletedModifiers
        {
            get { return Children.OfType<OrderItemParentProductRecord>().Any(c => c.HasNotDeletedModifiers); }
        }

        public override bool CanEditComment
        {
            get { return true; }
        }

        public override bool CanEditAmount
        {
            get
            {
                using (Children.GetBulkWrapper())
                {
                    // Calls the static check directly because each child's own CanEditAmount
                    // returns false once ComboId is set. Compound children are left out. If no
                    // children remain, the result is true.
                    return Children.OfType<OrderItemParentProductRecord>().Where(c => !(c is CompoundOrderItemRecord))
                        .All(CanEditAmountInternal);
                }
            }
        }

        public override bool HaveRequiredModifers()
        {
            return Children.OfType<OrderItemParentProductRecord>().Any(c => c.HaveRequiredModifers());
        }

        public override void UpdateModifiersSum()
        {
            Children.OfType<OrderItemParentProductRecord>().ForEach(c => c.UpdateModifiersSum());
        }

        public override void UpdateRecordHasRequiredModifiersExcluded(DeliveryTerminal deliveryTerminal,
            DateTime deliveryDate)
        {
            // Each child evaluates the same terminal and delivery date itself.
            Children.OfType<OrderItemParentProductRecord>().ForEach(c => c.UpdateRecordHasRequiredModifiersExcluded(deliveryTerminal, deliveryDate));
        }

        public override decimal TotalAmount
        {
            // Combo quantity is simply the children-derived Amount.
            get { return Amount; }
        }

        public override string ProductColumnStringView
        {
            // The product column shows the combo's name.
            get { return Name; }
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        protected override void UpdateWaiterDependentPropertyChanged()
        {
            // Each child gets the current session user as its waiter; the combo's own Waiter is
            // left unchanged.
            foreach (OrderItemParentProductRecord record in Children.OfType<OrderItemParentProductRecord>())
            {
                record.Waiter = ServerSession.CurrentSession.GetCurrentUser();
            }
        }

        public override bool HaveModifiersWithDefaultAmounts()
        {
            return Children.OfType<OrderItemParentProductRecord>().Any(c => c.HaveModifiersWithDefaultAmounts());
        }

        public override bool ModifiersCanBeEdited(DeliveryOrderEditRecord deliveryRecord,
            PriceListsRepository priceListsRepository)
        {
            return Children.OfType<OrderItemParentProductRecord>()
                .Any(c => c.ModifiersCanBeEdited(deliveryRecord, priceListsRepository));
        }

        public override void UpdateStopListProductBalance(DeliveryTerminal terminal)
        {
            if (terminal == null)
                return;

            // A null terminal does nothing. Children that are deleted or empty are skipped.
            Children.Where(m => !m.IsDeleted && !m.IsEmpty).ForEach(m => m.UpdateStopListProductBalance(terminal));
        }

        public override void UpdatePredefinedPrice(DeliveryOrderEditRecord editRecord)
        {
            // The null check applies even when the combo has no children to update.
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");

            Children.Where(m => !m.IsDeleted && !m.IsEmpty).ForEach(m => m.UpdatePredefinedPrice(editRecord));
        }

        public override void ReplaceChild(OrderItemRecordBase oldItem, OrderItemRecordBase newItem)
        {
            // The base removes the old child and appends the new one at the end of Children.
            base.ReplaceChild(oldItem, newItem);

            var newParentItem = newItem as OrderItemParentProductRecord;
            var oldParentItem = oldItem as OrderItemParentProductRecord;
            if (newParentItem == null || oldParentItem == null)
            {
                throw new InvalidOperationException("ComboOrderItemRecord can have only OrderItemParentProductRecord as Children");
            }

            // The replacement joins this combo and inherits the old dish's combo group, so
            // GetGroupItems keeps mapping that group.
            newParentItem.ComboId = Id;
            newParentItem.ComboGroupId = oldParentItem.ComboGroupId;
        }

        public Dictionary<Guid, Guid?> GetGroupItems()
        {
            var groups = new Dictionary<Guid, Guid?>();
            foreach (var record in Children.OfType<OrderItemParentProductRecord>())
            {
                // Maps each combo group id to the id of the child filling it. Value throws for a
                // child without a group. If two children share a group, the later one wins.
                groups[record.ComboGroupId.Value] = record.Id;
            }
            return groups;
        }
    }
}
