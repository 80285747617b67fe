/*
 * Builds and edits the chosen items of one combo group in a tree bound to SelectedItems, whose
 * first record is the group's main product (orderComboProductItem). Init must run first: it stores
 * the group model, edit record and controller, restricts the product completion to the group's
 * products and seeds the list from the group's default item. Picking a product in the tree goes
 * through itemProductCompletion_EditValueChanged into OnProductChanged, which swaps the record,
 * chooses a size, applies modifiers, reprices and stamps ComboGroupId. Each repricing stores the
 * combo price in PriceForView, which the sum column shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.Common;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
    internal partial class ComboGroupControl : UserControl
    {
        /// <summary>
        /// Set in Init from the group specification's Id and stamped on every record this control
        /// puts into SelectedItems.
        /// </summary>
        public Guid ComboGroupId { get; private set; }
        /// <summary>
        /// The order record matching the model's DefaultItemId, found in Init; it stays null if
        /// none matches and is reset to null once the user picks another product.
        /// </summary>
        public OrderItemParentProductRecord SourceItem { get; private set; }

        /// <summary>
        /// Raised by SetItemModifers when the new product still has required modifier groups
        /// unfilled; the empty default delegate lets it be invoked without a null check.
        /// </summary>
        public event Action RequireModifier = delegate { };

        /// <summary>
        /// Raised from treeListItems_ShowingEditor just before the product cell editor opens,
        /// passing this control.
        /// </summary>
        public event Action<ComboGroupControl> ProductSelected = delegate { };

        /// <summary>
        /// Создает объект.
        /// </summary>
        public ComboGroupControl()
        {
            // The designer fields must exist before the handlers below can be attached to them.
            InitializeComponent();
            // Becomes the tree's data source in Init; the record at index 0 is treated as the
            // combo product.
            SelectedItems = new DeliveryOrderItemRecords();
            SelectedItems.ListChanged += SelectedItems_ListChanged;
            itemProductCompletion.EditValueChanged += itemProductCompletion_EditValueChanged;
            itemProductCompletion.CustomDisplayText += itemProductCompletion_CustomDisplayText;
            itemProductCompletion.GetNotInListValue += itemProductCompletion_GetNotInListValue;
            treeListItems.ShowingEditor += treeListItems_ShowingEditor;
            // On dispose, the list handler is detached before Clear, so clearing does not re-run
            // SelectedItems_ListChanged.
            Disposed += ComboGroupControl_Disposed;
        }

        private void ComboGroupControl_Disposed(object sender, EventArgs e)
        {
            SelectedItems.ListChanged -= SelectedItems_ListChanged;
            SelectedItems.Clear();
        }
        
        /// <summary>
        /// Данные по группе.
        /// </summary>
        public Data.ComboEditModel.ComboGroup Model { get; private set; }

        /// <summary>
        /// Rows shown in treeListItems; ReplaceItems and RemoveAllButFilledProducts keep it limited
        /// to filled products after each change.
        /// </summary>
        internal DeliveryOrderItemRecords SelectedItems { get; private set; }

        /// <summary>
        /// Модификаторы доступны для редактирования.
        /// </summary>
        public bool ModifiersCanBeEdited
        {
            // Reads editRecord and deliveryController, so it is only valid after Init.
            get { return editRecord.CanEdit && deliveryController.ModifiersCanBeEdited(orderComboProductItem, editRecord); }
        } 

        /// <summary>
        /// Set in Init; used for stop-list status, price updates and combo pricing.
        /// </summary>
        private DeliveryEditController deliveryController; 
        private DeliveryOrderEditRecord editRecord;
        /// <summary>
        /// Not set directly: SelectedItems_ListChanged assigns it whenever a record is added at
        /// index 0 or the list is reset.
        /// </summary>
        private OrderItemParentProductRecord orderComboProductItem;

        /// <summary>
        /// Обработчик запроса получения значения, которое не находится в списке.
        /// Необходим для отображения надбавки к цене продукта в комбо.
        /// </summary>
        private void itemProductCompletion_GetNotInListValue(object sender, GetNotInListValueEventArgs e)
        {
            // Only the second lookup column is filled here, and only while the completion source
            // is a list of products.
            if (e.FieldName == itemProductCompletion.Columns[1].FieldName && itemProductCompletion.DataSource is IList<Product>)
            {
                var productId = ((IList<Product>) itemProductCompletion.DataSource)[e.RecordIndex].Id;
                // Several combo entries can share the product (for example one per size); the
                // smallest price modification among them is shown.
                var priceModificationAmount =
                    Model.Products
                        .Where(cp => cp.Product.Id == productId)
                        .OrderBy(cp => cp.PriceModificationAmount)
                        .First()
                        .PriceModificationAmount;

                // For example, a modification of 0 shows an empty cell rather than a zero amount.
                e.Value = priceModificationAmount != 0
                    ? CurrencyHelper.MoneyToString(priceModificationAmount)
                    : string.Empty;
            }
        }
 
        /// <summary>
        /// Обработчик события открытия списка позиций продукта для редактирования. Предотвращает его, 
        /// т.к. должен редактироваться выбором только из списка.
        /// </summary>
        private void treeListItems_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Every column other than the product column is read-only in the tree.
            if (treeListItems.FocusedColumn != colItemProduct)
            {
                e.Cancel = true;
                return;
            }

            // Raised before the row type is checked, so it also fires for modifier and component
            // rows whose editor is then cancelled.
            ProductSelected(this);

            var currentFocusedRecord = treeListItems.GetFocusedRecord<OrderItemRecordBase>();

            // Modifier rows and compound-dish component rows hang under a product; only product
            // rows can be swapped.
            if (currentFocusedRecord is OrderItemModifierRecord ||
                currentFocusedRecord is CompoundItemComponentRecord)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Обработчик запроса на отображение текста.
        /// Выводит локальное название продукта.
        /// </summary>
        private void itemProductCompletion_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            if (e.Value != null)
            {
                // The editor value is assumed to be a Product; its local name replaces the default
                // text.
                e.DisplayText = ((Product)e.Value).NameLocal;
            }
        }
        
        /// <summary>
        /// Обработчик выбора продукта в строке группы: строка заменяется записью нового продукта.
        /// </summary>
        private void itemProductCompletion_EditValueChanged(object sender, EventArgs e)
        {
            var newProduct = ((BaseEdit)sender).EditValue as Product;
            var focusedRecord = treeListItems.GetFocusedRecord<OrderItemParentProductRecord>();
            // A cleared cell or a row that is not a product leaves the group as it is.
            if (newProduct == null || focusedRecord == null)
                return;

            // The row is replaced rather than edited, so focusedRecord must not be used after this
            // call.
            OnProductChanged(focusedRecord, newProduct);
        }

        /// <summary>
        /// Обновить интерфейс при изменении списка.
        /// </summary>
        private void SelectedItems_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Adding at index 0 or resetting the list can change which record is the combo
            // product; this keeps orderComboProductItem and its group id in step.
            if ((e.ListChangedType == ListChangedType.ItemAdded && e.NewIndex == 0) || 
                e.ListChangedType == ListChangedType.Reset)
            {
                if (SelectedItems.Count > 0)
                {
                    orderComboProductItem = (OrderItemParentProductRecord) SelectedItems[0];
                    orderComboProductItem.ComboGroupId = ComboGroupId;
                }
            }

            // Only property changes on an existing record trigger this; changes without a property
            // descriptor are skipped.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null)
            {
                treeListItems.CollapseExpandToLevel(true, 2); //двухуровневое сворачивание
            }
        }

        /// <summary>
        /// Обработчик обновления продукта текущей записи.
        /// Необходим для обновления состава составного блюда.
        /// </summary>
        /// <param name="focusedRecord">Меняемая запись.</param>
        /// <param name="newProduct">Новый продукт.</param>
        private void OnProductChanged(OrderItemParentProductRecord focusedRecord, Product newProduct)
        {
            // Sizes the group allows for the new product; entries without a size constraint
            // contribute null.
            var sizes = Model.Products
                .Where(cp => Equals(cp.Product, newProduct))
                .Select(cp => cp.AllowedSize)
                .ToList();

            OrderItemParentProductRecord newFocusedRecord;

            //Создается отдельный рекорд для составного блюда
            if (newProduct.ModifierSchema != null)
            {
                // An empty row starts at amount 1; a filled row keeps its amount, so swapping a
                // product on a row with amount 2 keeps 2.
                var amount = focusedRecord.IsEmpty ? 1 : focusedRecord.Amount;
                newFocusedRecord = new CompoundOrderItemRecord(newProduct, amount, null, focusedRecord.Person, null);
                SelectedItems.ReplaceItems(focusedRecord, newFocusedRecord, editRecord.SplitBetweenPersons);
                SelectedItems.RemoveAllButFilledProducts();
            }
            else
            {
                var amount = focusedRecord.IsEmpty ? 1 : focusedRecord.Amount;
                newFocusedRecord = new ModifyableOrderItemRecord(focusedRecord.Person, newProduct, ComboGroupId, amount);
                SelectedItems.ReplaceItems(focusedRecord, newFocusedRecord, editRecord.SplitBetweenPersons);
                SelectedItems.RemoveAllButFilledProducts();
            }

            // выбор размера продукта
            if (sizes.All(s => s != null && !Equals(s, newFocusedRecord.Size)))
            {
                newFocusedRecord.Size = sizes.OrderBy(s => s.Priority).FirstOrDefault();
            }

            // JustAdded is raised only while default and required modifiers are applied, then
            // cleared.
            newFocusedRecord.JustAdded = true;
            if (newFocusedRecord.HaveModifiersWithDefaultAmounts() || newFocusedRecord.HaveRequiredModifers())
            {
                // Replaces newFocusedRecord inside SelectedItems with a record built from modifier
                // data; the lines below still use the local reference.
                SetItemModifers(newFocusedRecord);
            }
            newFocusedRecord.JustAdded = false;
            deliveryController.UpdateItemRecordsStopListStatus(SelectedItems, editRecord.DeliveryTerminal);
            deliveryController.UpdateRecordPriceWithChildren(editRecord, newFocusedRecord);

            // Required-modifier exclusions are recalculated for every product record of the order,
            // not only for this group.
            editRecord.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach(
                i => i.UpdateRecordHasRequiredModifiersExcluded(
                    editRecord.DeliveryTerminal,
                    editRecord.GetDeliveryDateTime()));

            UpdatePriceModificationAmount(newFocusedRecord);

            newFocusedRecord.ComboGroupId = ComboGroupId;

            // Expands the tree so the new record's modifier and component rows are visible.
            treeListItems.ExpandAll();

            SourceItem = null;

            // For a compound dish the combo entries are matched against its primary component's
            // product rather than the dish itself.
            var compoundRecord = newFocusedRecord as CompoundOrderItemRecord;
            var newRecordProduct = compoundRecord != null
                ? compoundRecord.PrimaryComponent.Product
                : newFocusedRecord.Product;

            var matchingComboProducts = Model.Products.Where(p => p.Product == newRecordProduct).Memoize();

            // Runs when no sized combo entry matches the record's size. For example, entries S
            // with modification 0 and L with 50 and a record size of M give S; if the cheapest
            // entry has no size, the current size is kept.
            if (matchingComboProducts.Where(cp => cp.AllowedSize != null).All(cp => !Equals(cp.AllowedSize, newFocusedRecord.Size)))
            {
                //выбирается размер продукта из комбо с наименьшей надбавкой
                newFocusedRecord.Size = matchingComboProducts.OrderBy(cp => cp.PriceModificationAmount).First().AllowedSize ?? newFocusedRecord.Size;
            }
        }
 
        /// <summary>
        /// Set modifiers with required groups for new product.
        /// </summary>
        /// <param name="itemRecord">Edited record.</param>
        private void SetItemModifers(OrderItemParentProductRecord itemRecord)
        {
            // A fresh modifiers controller is created for each call; none is shared between calls.
            var modifiersController = new DeliveryOrderModifiersController();

            // One size constraint per combo entry of this product, passed on so the modifier data
            // respects the group's allowed sizes.
            var sizes =
                Model.Products
                    .Where(cp => cp.Product.Equals(itemRecord.Product))
                    .Select(cp => cp.GetSizeConstraint())
                    .ToList();

            var modifersData = modifiersController.CreateDeliveryOrderModifersData(
                editRecord,
                itemRecord,
                Model.Products.Select(cp => cp.Product).ToList(),
                sizes);

            // The host is told to open modifier editing, but the record is still stored with the
            // modifiers resolved so far.
            if (modifersData.HasRequiredUnfilledGroupModifiers)
            {
                RequireModifier();
            }

            // Applies the computed modifiers to SelectedItems through the same path the host uses
            // with SetModifiers.
            SetModifiers(itemRecord, modifersData);
        }

        /// <summary>
        /// Set modifiers with data from controls.
        /// </summary>
        /// <param name="itemRecord">Edited Item record.</param>
        internal void SetModifiers(OrderItemParentProductRecord itemRecord, ModifiersEditViewModel modifersData)
        {
            // The result is a new record built from the modifier model; itemRecord is the one it
            // replaces.
            var productRecord = modifersData.GetResultFromModel();
            // The price is computed before the predefined price and modifier sum are updated, and
            // all three before the record enters the list.
            deliveryController.UpdateRecordPriceWithChildren(editRecord, productRecord);
            productRecord.UpdatePredefinedPrice(editRecord);
            productRecord.UpdateModifiersSum();
            SelectedItems.ReplaceItems(itemRecord, productRecord, editRecord.SplitBetweenPersons);
            SelectedItems.RemoveAllButFilledProducts();

            UpdatePriceModificationAmount(productRecord);

            // Set after the replacement, on the record now held in SelectedItems.
            productRecord.ComboGroupId = ComboGroupId;
        }
        
        /// <summary>
        /// Инициализация.
        /// </summary>
        internal void Init(Data.ComboEditModel.ComboGroup model, DeliveryOrderEditRecord editRecord, DeliveryEditController controller, decimal amount)
        {
            // Must be set before any record is added, because the list handler and record
            // constructors copy it.
            ComboGroupId = model.sourceSpecification.Id;

            deliveryController = controller;
            groupNameLabel.Text = model.Name;
            Model = model;
            treeListItems.DataSource = SelectedItems;
            this.editRecord = editRecord;

            // Completion offers only products whose Num matches a product of this group.
            itemProductCompletion.DataModel = new ProductCompletionModel().AddHardFilter(string.Empty, 
                p => Model.Products.Any(mp => mp.Product.Num == p.Num));

            SourceItem = editRecord.ItemRecords.OfType<OrderItemParentProductRecord>().FirstOrDefault(
                i => i.Id == model.DefaultItemId);

            if (SourceItem is CompoundOrderItemRecord)
            {
                // The default item is copied at the combo amount; its children are collected below
                // and added as separate rows.
                var newRecord = new CompoundOrderItemRecord((CompoundOrderItemRecord) SourceItem, null) {Amount = amount};
                // Added at index 0, so the list handler makes it orderComboProductItem.
                SelectedItems.Add(newRecord);
                newRecord.ComboGroupId = ComboGroupId;

                var allNewRecordChildren = newRecord.GetAllChildren();

                foreach (var orderItemRecord in allNewRecordChildren)
                {
                    SelectedItems.Add(orderItemRecord);
                    UpdatePriceModificationAmount(orderItemRecord);
                }
            }
            else
            {
                // A null SourceItem yields an empty row carrying only the person of the order's
                // current empty record and the group id.
                SelectedItems.Add(new ModifyableOrderItemRecord(editRecord.ItemRecords.GetCurrentEmptyRecord().Person, (OrderItemRecord) SourceItem, ComboGroupId, amount));

                if (SourceItem != null)
                {
                    // Only modifier children are copied, each rescaled to the combo amount.
                    foreach (var sourceItemChild in SourceItem.Children.OfType<OrderItemModifierRecord>())
                    {
                        // For example, a modifier amount of 2 on a source of amount 1 with a combo
                        // amount of 3 becomes 6.
                        var newRecord = new OrderItemModifierRecord(
                            sourceItemChild.NotNullProduct,
                            sourceItemChild.ProductGroup,
                            sourceItemChild.Amount/SourceItem.Amount*amount,
                            orderComboProductItem,
                            sourceItemChild.PricePredefined,
                            sourceItemChild.Price);
                        
                        SelectedItems.Add(newRecord);
                        // orderComboProductItem here is the row just added at index 0, set by the
                        // list handler.
                        orderComboProductItem.Children.Add(newRecord);
                    }

                    UpdatePriceModificationAmount(orderComboProductItem);
                }
            }

            // Reprices the combo product with all children added above.
            deliveryController.UpdateRecordPriceWithChildren(editRecord, orderComboProductItem);
        }

        /// <summary>
        /// Обработчик отображения ячейки в дереве - отрисовка пустых ячеек цены и суммы, у которых цена = 0.
        /// </summary>
        private void treeListItems_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Price and sum cells are read as decimal; a zero value is drawn as an empty cell.
            if (e.Column.In(colItemPrice, colItemSum) && (decimal)e.CellValue == 0)
            {
                e.CellText = string.Empty;
                return;
            }

            if(e.Column.Equals(colItemProduct))
            {
                // Product cells use the record's own display text; rows that are not order item
                // records get empty text.
                var record = treeListItems.GetRecord<OrderItemPersonRecord>(e.Node) as OrderItemRecordBase;
                e.CellText = record != null ? record.ProductColumnStringView : string.Empty;
            }
        }
        
        /// <summary>
        /// Заполняет данные для контрола модификаторов.
        /// </summary>
        /// <param name="modifiersControl">Контрол модификаторов.</param>
        /// <returns>Data per product modifiers.</returns>
        internal ModifiersEditViewModel SetModifiersData(DeliveryOrderModifersControl modifiersControl)
        {
            var modifiersController = new DeliveryOrderModifiersController();

            // Unlike SetItemModifers, this uses the group's whole allowed products list and every
            // size constraint, for the combo product record.
            var model = modifiersController.CreateDeliveryOrderModifersData(
                editRecord,
                orderComboProductItem,
                Model.AllowedProductsList,
                Model.Products.Select(cp => cp.GetSizeConstraint()).ToList());

            // The host control and the returned model share the same controller and data.
            modifiersControl.Init(model, modifiersController);

            return model;
        }

        private void UpdatePriceModificationAmount(OrderItemRecordBase record)
        {
            // Order discounts are recalculated on every call and passed into the combo price.
            var discounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(
                editRecord, editRecord.DiscountItems, true);
            // The result goes into PriceForView, which the sum column shows.
            record.PriceForView = deliveryController.BraratroCard5Controller.GetComboProductPrice(Model.sourceComboActionId, Model.sourceSpecification, record, discounts);
        }

        /// <summary>Внутренний класс, отслеживающий запись заказа и продукт, выбранный для нее.</summary>
        private sealed class ModifyableOrderItemRecord : Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemRecord
        {
            #region Constructors

            /// <summary>
            /// A null source leaves product, size and amount unset and assigns only the group id.
            /// </summary>
            public ModifyableOrderItemRecord(PersonRecord personRecord, OrderItemRecord source, Guid comboGroupId,
                decimal amount) : base(personRecord)
            {
                if (source != null)
                {
                    // The Product setter may reset Size and Amount; the assignments after it
                    // overwrite both with the source's values.
                    Product = source.Product;
                    Size = source.Size;
                    Amount = amount;
                }

                ComboGroupId = comboGroupId;
            }

            public ModifyableOrderItemRecord(PersonRecord personRecord, Product product, Guid comboGroupId,
                decimal amount) : base(personRecord)
            {
                Product = product;
                // Assigned after the Product setter, so the product's default size wins over any
                // size the setter cleared.
                Size = product.DefaultSize;
                Amount = amount;
                ComboGroupId = comboGroupId;
            }

            #endregion

            #region Properties

            public override Product Product
            {
                get
                {
                    return product;
                }
                set
                {
                    // Assigning the same product again does nothing and raises no change.
                    if (!Equals(product, value))
                    {
                        product = value;
                        // A product row is never left at amount 0: it becomes 1.
                        if (Amount == 0)
                        {
                            Amount = 1;
                        }
                        // The size is dropped when the product is null, has no scale, or its scale
                        // does not offer the current size outside DisabledSizes.
                        if (product == null || product.ScaleOfProductOrModifierSchema == null || !product.ScaleOfProductOrModifierSchema.GetAvailableSizes(product.DisabledSizes).Contains(Size))
                        {
                            Size = null;
                        }
                        OnProductChanged();
                    }
                }
            }

            #endregion
        }
    }
}
