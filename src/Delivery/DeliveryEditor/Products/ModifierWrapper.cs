using System;

using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products
{
    /// <summary>
    /// Immutable modifier snapshot. A null parent group marks the hold block.
    /// </summary>
    internal sealed class ModifierWrapper
    {
        private readonly Guid id;
        private readonly Product product;
        private readonly ProductGroup parentGroup;
        private readonly decimal amount;
        private readonly decimal price;

        /// <summary>
        /// Конструктор из модификатора заказа
        /// </summary>
        /// <param name="orderItem">модификатор заказа</param>
        public ModifierWrapper(OrderItemRecordBase orderItem, ProductGroup parentGroup)
            : this(orderItem.Id, orderItem.NotNullProduct, parentGroup, orderItem.Amount, orderItem.Price)
        {
        }

        /// <summary>
        /// Конструктор из отдельных полей, необходим для наследника модификатора product на основе dto (а не dish)
        /// </summary>
        /// <param name="id">Id записи заказа</param>
        /// <param name="product">товар</param>
        /// <param name="parentGroup">родительская группа или null (если из dto в холд-блоке)</param>
        /// <param name="amount">количество</param>
        /// <param name="price">цена</param>
        public ModifierWrapper(Guid id, Product product, ProductGroup parentGroup, decimal amount,
            decimal price)
        {
            // The product is stored without a null check.
            this.product = product;
            this.amount = amount;
            this.price = price;
            this.id = id;
            this.parentGroup = parentGroup;
        }

        public Guid Id
        {
            get { return id; }
        }

        public Product Product
        {
            get { return product; }
        }

        /// <summary>
        /// Группа для добавления, если null, то холд-блок
        /// </summary>
        public ProductGroup ParentGroup
        {
            get { return parentGroup; }
        }

        public decimal Amount
        {
            get { return amount; }
        }

        public decimal Price
        {
            get { return price; }
        }
    }
}
