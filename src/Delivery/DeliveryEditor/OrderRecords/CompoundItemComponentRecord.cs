using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
    /// <summary>
    /// Элемент типа component
    /// </summary>
    internal sealed class CompoundItemComponentRecord : OrderItemRecord
    {
        /// <summary>
        /// Создает новую запись компонента составного пункта меню
        /// </summary>
        /// <param name="sourceItem">Исходное блюдо</param>
        /// <param name="personRecord">Информация о госте</param>
        /// <param name="compoundItemSplitted">Бьется на части</param>
        public CompoundItemComponentRecord(DeliveryOrderItem sourceItem, PersonRecord personRecord,
            bool compoundItemSplitted)
            : base(sourceItem.PricePredefined)
        {
            // Set before the init call so the price handling during init already sees whether the
            // dish is split.
            CompoundItemSplitted = compoundItemSplitted;
            InitByServerItem(sourceItem, personRecord);
        }

        public CompoundItemComponentRecord(Product product, decimal amount, string comment, PersonRecord personRecord,
            bool compoundItemSplitted, bool pricePredefined, decimal price, bool isPrinted, ProductSize size)
            : base(pricePredefined)
        {
            CompoundItemSplitted = compoundItemSplitted;
            InitByInputArguments(product, amount, comment, personRecord, price, size, isPrinted);
        }

        /// <summary>
        /// Создает копию записи с заданным гостем. Позиции модификаторов не копируются в новый объект.
        /// </summary>
        /// <param name="sourceItem">Исходный компонент</param>
        /// <param name="personRecord">Информация о госте для новой записи</param>
        public CompoundItemComponentRecord(CompoundItemComponentRecord sourceItem, PersonRecord personRecord)
            : base(false)
        {
            CompoundItemSplitted = sourceItem.CompoundItemSplitted;
            InitBySourceItem(sourceItem, personRecord);
        }

        /// <summary>
        /// Создает копию записи (для разбиения на список). Позиции модификаторов не копируются в новый объект.
        /// </summary>
        /// <param name="sourceItem">Исходный компонент</param>
        public CompoundItemComponentRecord(CompoundItemComponentRecord sourceItem)
            : base(sourceItem.Product, sourceItem.Amount, sourceItem.Comment, sourceItem.Person, false, 0, (ProductSize)null, false)
        {
            CompoundItemSplitted = sourceItem.CompoundItemSplitted;
            OnPriceChanged();
        }

        /// <summary>
        /// Составной пункт меню, которому принадлежит компонент
        /// </summary>
        public CompoundOrderItemRecord CompoundItem { get; set; }

        public bool CompoundItemSplitted { get; set; }

        public override string ProductColumnStringView
        {
            get
            {
                // A split component shows its name with the piece marker so both halves are
                // visible as parts of one dish.
                return CompoundItemSplitted
                    ? string.Format("{0} ({1})", Product.NameLocal, Resources.PieceOfItem)
                    : Product.NameLocal;
            }
        }

        /// <summary>
        /// Нельзя регулировать количество у компонентов комбонаборов
        /// </summary>
        public override bool CanEditAmount
        {
            get { return false; }
        }

        public override Product Product
        {
            get { return base.Product; }
            set { base.Product = value; }
        }

        public override bool CanEditComment
        {
            get { return false; }
        }

        protected override void OnPriceChanged()
        {
            base.OnPriceChanged();
            // A split component shows half the price, for example 300 shown as 150, since the dish
            // is made of two halves.
            PriceForView = CompoundItemSplitted ? Price/2 : Price;
        }

        /// <summary>
        /// Запрещаем напрямую удалять компоненты, т.к. связано с изменением цены
        /// </summary>
        public override bool CanDelete
        {
            get { return false; }
        }

        /// <summary>
        /// Empty on purpose, so list changes and the end of a batch update do nothing for a
        /// component.
        /// </summary>
        public override void UpdateModifiersSum()
        {
        }
    }
}
