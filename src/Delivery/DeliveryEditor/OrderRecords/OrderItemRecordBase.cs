/*
 * Abstract base for one line of a delivery order that holds product, amount, price, sum, comment,
 * size and printed/deleted state, raising Changed notifications only when a value actually
 * changes, except for Size. The Amount and Price setters both lead into UpdateSum, so Sum follows
 * Price times TotalAmount, where TotalAmount comes from subclasses. Subclasses also decide whether
 * the line can be deleted or edited and refresh waiter-dependent properties. GetPropertyError
 * supplies validation for Amount, Product and Comment, while UpdatePredefinedPrice and MarkDeleted
 * drive repricing from the price list and deletion state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
    internal abstract class OrderItemRecordBase : OrderItemPersonRecord, IDeliveryOrderItem
    {
        protected Product product;
        // Пересчитана ли цена по прайсу
        private bool pricePredefined;
        private decimal amount;
        private decimal sum;
        private decimal price;
        /// <summary>
        /// Optional display price; while it is null, PriceForView falls back to price.
        /// </summary>
        private decimal? priceForView;
        private bool isPrinted;
        private bool isDeleted;
        private string comment;
        private ProductSize size;

        public abstract bool CanDelete { get; }
        public abstract bool CanEditAmount { get; }
        public abstract bool CanEditComment { get; }
        public abstract decimal TotalAmount { get; }
        public abstract string ProductColumnStringView { get; }

        public abstract void UpdateStopListProductBalance(DeliveryTerminal terminal);

        /// <summary>
        /// The flag is written to the field directly, so construction raises no PricePredefined
        /// notification.
        /// </summary>
        protected OrderItemRecordBase(bool pricePredefined)
        {
            this.pricePredefined = pricePredefined;
        }

        // Идентификатор блюда в терминале.
        public Guid SourceId { get; set; }
        
        // Ранг в терминале.
        public int Rank { get; set; }

        public bool PricePredefined
        {
            get { return pricePredefined; }
            set
            {
                if (pricePredefined != value)
                {
                    pricePredefined = value;
                    Changed("PricePredefined");
                }
            }
        }

        public override decimal Amount
        {
            get { return amount; }
            set
            {
                // Assigning the same amount does nothing; a real change notifies Amount,
                // recomputes Sum through OnAmountChanged, then lets the subclass refresh
                // waiter-dependent properties.
                if (amount != value)
                {
                    amount = value;
                    OnAmountChanged();
                    UpdateWaiterDependentPropertyChanged();
                }
            }
        }

        public override string Comment
        {
            get { return comment; }
            set
            {
                if (comment != value)
                {
                    comment = value;
                    Changed("Comment");

                    UpdateWaiterDependentPropertyChanged();
                }
            }
        }

        protected abstract void UpdateWaiterDependentPropertyChanged();

        public override decimal Sum
        {
            get { return sum; }
            set
            {
                if (sum != value)
                {
                    sum = value;
                    Changed("Sum");
                }
            }
        }

        public override decimal SumForView
        {
            get { return Sum; }
        }
        public override decimal Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    price = value;
                    OnPriceChanged();
                }
            }
        }
        public override decimal PriceForView
        {
            // Example: with price 100 and priceForView null the view shows 100; after setting 90
            // it shows 90, and setting null again restores the fallback.
            get { return priceForView ?? price; }
            set
            {
                if (priceForView != value)
                {
                    priceForView = value;
                    Changed("PriceForView");
                }
            }
        }

        public override Product Product
        {
            get { return product; }
            set
            {
                if (!Equals(product, value))
                {
                    // The new product is stored first, then Amount is reset to 1, which notifies
                    // Amount and recomputes Sum with the current Price before Product itself is
                    // announced.
                    product = value;
                    Amount = decimal.One;
                    OnProductChanged();
                }
            }
        }

        public Product NotNullProduct
        {
            get
            {
                if (Product == null)
                {
                    // Throws instead of returning null, so callers that require a product fail at
                    // this property.
                    throw new NullReferenceException("NotNullProduct must be not null");
                }
                return Product;
            }
        }

        public bool Excluded { get; set; }
        public bool InStopList
        {
            // Any balance counts, including zero; only a null balance means the product is not in
            // the stop list.
            get { return StopListProductBalance.HasValue; }
        }
        public virtual decimal? StopListProductBalance { get; set; }

        public bool IsPrinted
        {
            get { return isPrinted; }
            internal set
            {
                if (isPrinted != value)
                {
                    isPrinted = value;
                    OnIsPrintedChanged();
                }
            }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            protected set
            {
                if (isDeleted != value)
                {
                    isDeleted = value;
                    OnIsDeletedChanged();
                }
            }
        }

        public DeletionMethod DeletionMethod { get; protected set; }

        public virtual bool CanEditProduct
        {
            // The product can be picked only while the line has none; overrides may change this.
            get { return Product == null; }
        }

        public decimal? SumAmountOfSameProduct { get; set; }

        public virtual bool IsEmpty { get { return (Product == null); } }
        
        public virtual ProductSize Size
        {
            get { return size; }
            set
            {
                // There is no equality check here, so every assignment raises Size, even with an
                // unchanged value.
                size = value;
                Changed("Size");
            }
        }

        /// <summary>
        /// MaxAmount is the bound that ValidateAmount enforces.
        /// </summary>
        public const decimal MinAmount = 1M, MaxAmount = 999.999M;
        
        protected virtual void OnAmountChanged()
        {
            Changed("Amount");
            UpdateSum();
        }

        protected virtual void OnPriceChanged()
        {
            Changed("Price");
            UpdateSum();
        }

        protected virtual void OnProductChanged()
        {
            Changed("Product");
        }

        protected virtual void OnIsDeletedChanged()
        {
            Changed("IsDeleted");
        }

        protected virtual void OnIsPrintedChanged()
        {
            Changed("IsPrinted");
        }

        protected virtual void ValidateAmount(ErrorInfo info)
        {
            // Only the upper bound is tested: 1000 is flagged as critical, while 999.999 passes.
            if (amount > MaxAmount)
            {
                info.ErrorText = String.Format(Resources.PostionAmountGreaterThenMaxAmount, MaxAmount);
                info.ErrorType = ErrorType.Critical;
            }
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            // Lines with no product report no errors for any property.
            if (IsEmpty)
                return;

            if ("Amount" == propertyName)
            {
                ValidateAmount(info);
            }
            
            if ("Product" == propertyName)
            {
                // Later checks in this branch can overwrite this error text.
                if (Excluded)
                {
                    info.ErrorText = String.Format(Resources.ProductIsExcludedFromMenu, Product.NameLocal);
                    info.ErrorType = ErrorType.Critical;
                }
                // Printed lines are skipped. A lifted comparison with a null
                // SumAmountOfSameProduct is false, so only a known total counts. Example: with a
                // balance of 2, a TotalAmount of 3 gives an error, while 2 does not.
                if (InStopList && !IsPrinted && (TotalAmount > StopListProductBalance || SumAmountOfSameProduct > StopListProductBalance))
                {
                    StopListErrorProcessor.ProcessStopListError(
                        info,
                        product.NameLocal,
                        StopListProductBalance);
                }
                // Modifier records stop here and skip size validation.
                if (this is OrderItemModifierRecord)
                {
                    return;
                }
                // A non-blank text from the product replaces any earlier error on this property.
                String errorText = Product.ValidateSizeForProduct(Size);
                if (!String.IsNullOrWhiteSpace(errorText))
                {
                    info.ErrorText = errorText;
                    info.ErrorType = ErrorType.Critical;
                    return;
                }
            }
            else if ("Comment" == propertyName)
            {
                // A comment made only of whitespace is rejected as critical.
                if (Comment.IsWhiteSpace())
                {
                    info.ErrorText = Resources.ItemCommentCannotBeBlank;
                    info.ErrorType = ErrorType.Critical;
                    return;
                }
            }

        }

        public virtual bool ModifiersCanBeEdited(DeliveryOrderEditRecord deliveryRecord, PriceListsRepository priceLists)
        {
            // Lines of the base kind never allow modifier editing; subclasses override this.
            return false;
        }

        // Пометить элемент заказа как удаленный
        public virtual void MarkDeleted(DeletionMethod deletionMethod)
        {
            // DeletionMethod is set before IsDeleted, so handlers of the IsDeleted notification
            // already see how the line was deleted.
            DeletionMethod = deletionMethod;
            IsDeleted = true;
        }

        // Пересчитать сумму позиции
        protected virtual void UpdateSum()
        {
            // Example: Price 120.50 and TotalAmount 2 give 241.00 before currency rounding; the
            // Sum setter then notifies only if the result differs.
            Sum = (Price*TotalAmount).CurrencySpecificMoneyRound();
        }
        
        // Пересчитать цену позиции из прайс-листа
        public virtual void UpdatePredefinedPrice(DeliveryOrderEditRecord editRecord)
        {
            // The argument is checked even when there is no product to price.
            if (editRecord == null)
            {
                throw new ArgumentNullException("editRecord");
            }
            if (Product != null)
            {
                // Lines without a product keep their price and flag. The flag is raised first,
                // then the Price setter recomputes Sum if the looked-up price differs.
                PricePredefined = true;
                Price = PriceListsRepository.Instance.GetPrice(Product, editRecord, Size, false);
            }
        }

        /// <summary>
        /// Гарантированно позиция и все дочерние обходятся
        /// </summary>
        public IEnumerable<OrderItemRecordBase> GetItemWithAllChildren()
        {
            // The item itself comes first, followed by whatever GetAllChildren yields; in the base
            // class that is nothing.
            return this.AsSequence().Concat(GetAllChildren());
        }

        /// <summary>
        /// Могут обойтись не все дочерние позиции
        /// </summary>
        public virtual IEnumerable<OrderItemRecordBase> GetAllChildren()
        {
            return Enumerable.Empty<OrderItemRecordBase>();
        }

        public bool NotInProductCategory(ICollection<ProductCategory> categories)
        {
            // Empty lines return false, while a product with no category counts as outside every
            // category set.
            return !IsEmpty && (Product.Category == null || !categories.Contains(Product.Category));
        }

        /// <summary>
        /// Reads the field directly, so a line without a product throws here.
        /// </summary>
        public Guid GetProductId() => product.Id;

        public decimal GetAmount() => amount;

        public Guid GetGuestId()
        {
            return Person.Id;
        }

        public string GetGuestName()
        {
            return PersonName;
        }

        public bool IsItemPrinted()
        {
            // Returns the backing field, the same value as IsPrinted.
            return isPrinted;
        }
    }
}
