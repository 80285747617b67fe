/*
 * Holds one modifier line of an order item in the delivery editor, always attached to a parent
 * product record. It can be built from a stored DeliveryOrderItemModifier, from a product and
 * group picked in the editor, or by copying another modifier onto a new parent. Each constructor
 * then reads the parent product's modifier schema to set the required, hidden and hide-if-default
 * flags. Amount and price changes are pushed to the parent's UpdateModifiersSum, and person and
 * total amount come from the parent. ToModel turns the record back into a
 * DeliveryOrderItemModifier.
 */
using System;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Product = Brarovo.Data.Product;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
    internal sealed class OrderItemModifierRecord : OrderItemRecordBase
    {
        /// <summary>
        /// With newGuid true the record gets a fresh Id while SourceId still points at the stored
        /// modifier; the printed state is taken from the parent, not from the source.
        /// </summary>
        public OrderItemModifierRecord(DeliveryOrderItemModifier sourceItem, OrderItemParentProductRecord parentRecord, bool newGuid = false)
            : base(sourceItem.PricePredefined)
        {
            if (sourceItem == null)
            {
                throw new ArgumentNullException("sourceItem");
            }

            if (parentRecord == null)
            {
                throw new ArgumentNullException("parentRecord");
            }

            ParentRecord = parentRecord;
            Id = newGuid ? Guid.NewGuid() : sourceItem.Id;
            SourceId = sourceItem.Id;
            ParentId = parentRecord.Id;
            ProductGroup = sourceItem.ModifierGroup;
            Product = sourceItem.Product;
            Price = sourceItem.Price;
            Amount = sourceItem.Amount;
            IsPrinted = parentRecord.IsPrinted;
            IsDeleted = sourceItem.Deleted;
            Size = sourceItem.Size;
            // Must run after Product, ProductGroup, Amount and Price are assigned, because the
            // schema lookup compares against all four.
            UpdateChoiceBindingProperties();
        }

        /// <summary>
        /// Builds a modifier with no stored source: new Id, not printed, not deleted, price 0
        /// unless given; SourceId and Size are not set here.
        /// </summary>
        public OrderItemModifierRecord(Product product, ProductGroup productGroup, decimal amount, OrderItemParentProductRecord parentRecord, bool pricePredefined = false, decimal price = 0)
            : base(pricePredefined)
        {
            Id = Guid.NewGuid();
            ParentId = parentRecord.Id;
            ParentRecord = parentRecord;
            ProductGroup = productGroup;
            Product = product;
            Amount = amount;
            IsPrinted = false;
            IsDeleted = false;
            Price = price;
            UpdateChoiceBindingProperties();
        }

        /// <summary>
        /// Copies only product, group and amount onto the new parent, so the copy gets a new Id,
        /// price 0 and pricePredefined false.
        /// </summary>
        public OrderItemModifierRecord(OrderItemModifierRecord sourceItem, OrderItemParentProductRecord parentRecord)
            : this(sourceItem.NotNullProduct, sourceItem.ProductGroup, sourceItem.Amount, parentRecord)
        {
        }

        public OrderItemParentProductRecord ParentRecord { get; private set; }

        public ProductGroup ProductGroup { get; private set; }

        public bool IsHidden { get; private set; }

        private bool isRequired;

        /// <summary>
        /// Starts true and stays true if no schema binding is found; simple schema modifiers set it
        /// false, group modifiers take the binding's value.
        /// </summary>
        private bool hideIfDefaultAmount = true;

        public bool HideIfDefaultAmount
        {
            get { return hideIfDefaultAmount; }
            private set { hideIfDefaultAmount = value; }
        }

        public override bool CanEditComment
        {
            get { return false; }
        }

        public override decimal TotalAmount
        {
            get
            {
                // Example: modifier amount 2 on a parent of amount 3 gives 6, or just 2 when the
                // product's amount is independent of the parent.
                return Product.AmountIndependentOfParentAmount
                    ? Amount
                    : ParentRecord.Amount * Amount;
            }
        }

        public override string PersonName
        {
            get
            {
                // Modifiers of the root person show an empty name rather than the root's name.
                return ParentRecord.Person.IsRoot
                    ? string.Empty
                    : ParentRecord.Person.PersonName;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override PersonRecord Person
        {
            get { return ParentRecord.Person; }
            set { throw new NotSupportedException(); }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override string ProductColumnStringView
        {
            get { return Product == null ? null : Product.NameLocal; }
        }

        protected override void OnAmountChanged()
        {
            Changed("Amount");
            // The parent recomputes the sum of all its modifiers, since a single modifier cannot
            // compute its own sum.
            ParentRecord.UpdateModifiersSum();
        }

        protected override void OnPriceChanged()
        {
            Changed("Price");
            ParentRecord.UpdateModifiersSum();
            // For a split compound component the shown price is half, e.g. Price 100 shows 50;
            // otherwise the shown price equals Price.
            var compound = ParentRecord as CompoundItemComponentRecord;
            if (compound != null && compound.CompoundItemSplitted)
            {
                PriceForView = Price / 2;
            }
            else
            {
                PriceForView = Price;
            }
        }

        protected override void UpdateSum()
        {
            // Any path that reaches the per-item sum update throws; the sum must come from the
            // parent's modifier recalculation.
            throw new InvalidOperationException("Modifier amount can be calculated only together with other modifiers.");
        }

        protected override void ValidateAmount(ErrorInfo info)
        {
            base.ValidateAmount(info);
            // Negative amounts are always critical; zero is critical only when the modifier may
            // not be hidden at its default, e.g. a simple schema modifier.
            if (Amount < 0 || (Amount == 0 && !HideIfDefaultAmount))
            {
                info.ErrorText = Resources.DeliveryItemCountShouldBePositive;
                info.ErrorType = ErrorType.Critical;
            }
        }

        #region Editor settings
        public override bool CanDelete
        {
            get
            {
                // Deletable only when the schema does not require it, it is not already deleted
                // and the parent is not part of a combo.
                return !isRequired && !IsDeleted && !ParentRecord.ComboId.HasValue;
            }
        }

        public override bool CanEditAmount
        {
            get { return false; }
        }
        #endregion

        protected override void UpdateWaiterDependentPropertyChanged() { }

        /// <summary>
        /// Without a group, the modifier is matched by product among the simple modifiers; with a
        /// group, by group and then by product among its child bindings. SingleOrDefault throws if
        /// more than one binding matches. Where no binding matches, the flags keep their current
        /// values.
        /// </summary>
        private void UpdateChoiceBindingProperties()
        {
            if (ProductGroup == null)
            {
                var modifierBinding = GetParentProduct().GetMergedSimpleModifiersFromSchemaAndAdditions().SingleOrDefault(m => m.Product.Equals(Product));
                if (modifierBinding == null)
                {
                    return;
                }

                // Required when the schema demands at least one unit.
                isRequired = modifierBinding.MinimumAmount > 0;
                IsHidden = false;
                HideIfDefaultAmount = false;
            }
            else
            {
                var groupModifierBinding = GetParentProduct().GetMergedGroupModifiersFromSchemaAndAdditions().SingleOrDefault(g => g.ProductGroup.Equals(ProductGroup));
                if (groupModifierBinding != null)
                {
                    isRequired = groupModifierBinding.MinimumAmount > 0;
                    var groupProductBinding = groupModifierBinding.ChildBindings
                                                                  .SingleOrDefault(p => p.Product.Equals(Product));
                    if (groupProductBinding != null)
                    {
                        // Example: hide flag set, default amount 1, amount 1 and price 0 gives
                        // hidden; the same with price 10 stays visible.
                        IsHidden = groupProductBinding.HideIfDefaultAmount
                                && groupProductBinding.DefaultAmount == Amount
                                && Price == 0;
                        HideIfDefaultAmount = groupProductBinding.HideIfDefaultAmount;
                    }
                }
            }
        }

        private Product GetParentProduct()
        {
            // For a compound order item the schema is read from its primary component's product,
            // not from the compound record itself.
            var compoundRecord = ParentRecord as CompoundOrderItemRecord;
            if (compoundRecord != null)
            {
                return compoundRecord.PrimaryComponent.Product;
            }
            return ParentRecord.Product;
        }

        public override void UpdateStopListProductBalance(DeliveryTerminal terminal)
        {
            // With no terminal or no product the current stop-list balance is left unchanged.
            if (terminal == null || Product == null)
            {
                return;
            }
            StopListProductBalance = StopListRepository.Instance.GetStopListBalance(Product, terminal);
        }

        public override void UpdatePredefinedPrice(DeliveryOrderEditRecord editRecord)
        {
            if (editRecord == null)
            {
                throw new ArgumentNullException("editRecord");
            }

            if (Product == null)
            {
                return;
            }
            // The flag is set before the price is fetched; the lookup uses the order edit record
            // and this modifier's Size.
            PricePredefined = true;
            Price = PriceListsRepository.Instance.GetPrice(Product, editRecord, Size, true);
        }

        public override string ToString()
        {
            return string.Format("mod {0} x {1} ({2})", Product.NameLocal, Amount, Id);
        }

        public DeliveryOrderItemModifier ToModel(bool common)
        {
            // The common flag comes from the caller; Sum is the value kept by the base record,
            // filled through the parent's modifier recalculation.
            return new DeliveryOrderItemModifier(
                Id,
                Amount,
                Price,
                Sum,
                Product)
            {
                Deleted = IsDeleted,
                DeletionMethod = DeletionMethod,
                ModifierGroup = ProductGroup,
                Size = Size,
                Common = common,
                PricePredefined = PricePredefined
            };
        }
    }
}
