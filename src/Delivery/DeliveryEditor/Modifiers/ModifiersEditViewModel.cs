/*
 * Backs the window where a maintainer edits the modifiers of one ordered dish, either a plain item
 * or a compound item made of a top piece and an optional bottom piece. The constructor reads the
 * order item, picks its size and products, and builds the bindable modifier lists from each
 * product's simple and group choice bindings, pricing, menu and size constraints. Then it applies
 * defaults or stored amounts. List change events and per-item amount callbacks recalculate sums,
 * wrapped in a nesting batch counter so bulk rebuilds price only once. GetResultFromModel turns
 * the edited lists back into a new order item record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;

using DevExpress.XtraEditors.DXErrorProvider;

using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.Validation;

using Wintellect.PowerCollections;

using Product = Brarovo.Data.Product;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
    /// <summary>
    /// Модификаторы заказанного блюда
    /// </summary>
    /// <remarks>
    /// Список заказанных модификаторов храниться в заказываемом блюде. Модификаторов не закажут для не компаунд блюда.
    /// Список доступных для выбора модификаторов требуемый для отображения получается из свойств заказываемого блюда.
    /// Пример. Для компаунд блюда шаурма перец_огурцы/баранина_сосиска можно выбрать:
    ///     Пропавить перец_огурцы отдельно от баранины_сосиски.
    ///     Добавить сырный_соус на перец_огурцы.
    ///     Задать количество сырного_соуса, например, 2 штуки.
    ///     Выбрать только лаваш и не выбирать хлеб который идет по умолчанию.
    /// Все перечисленные выше характеристики будут храниться в заказываемом блюде.
    /// При следующем открытии блюда (возможно в другой дате с другим меню), можно ожидать, что:
    ///     Состояние описанное выше будет также восстановлено в данной окне для нового меню.
    ///     Состояние описанное выше будет приведено в соответствие с новым меню.
    /// </remarks>
    internal sealed class ModifiersEditViewModel : EditRecord, IDisposable
    {
        #region Свойства

        /// <summary>
        /// Modifiers that belong only to the top piece of a compound item; the list is rebuilt by
        /// TopProductChanged and SetAllModifiersFromCompoundOrderItem.
        /// </summary>
        public BindingList<DeliveryOrderModifierEditItemRecord> TopProductSpecificModifiers => topProductSpecificModifiers;

        /// <summary>
        /// Modifiers that belong only to the bottom piece; the list stays empty unless the item is
        /// split, and Concat clears it.
        /// </summary>
        public BindingList<DeliveryOrderModifierEditItemRecord> BottomProductSpecificModifiers => bottomProductSpecificModifiers;

        /// <summary>
        /// Summary line for the top piece, built from the count and sum of non-group rows; it is
        /// empty for a plain item.
        /// </summary>
        public string TopProductModifersTotal
        {
            get
            {
                // Plain items keep everything in CommonModifiers, so there is no top line to show.
                if (!IsCompound)
                    return string.Empty;

                var count = GetModifiersCount(TopProductSpecificModifiers);
                var sum = GetModifiersSum(TopProductSpecificModifiers);
                return String.Format(Resources.ChosenModifersToSum, count, sum, CurrencyHelper.GuiCurrencyName);
            }
        }
        /// <summary>
        /// Summary line for the bottom piece, shown only while the item is split.
        /// </summary>
        public string BottomProductModifersTotal
        {
            get
            {
                // Before a split the bottom list is empty, so an empty string is returned instead
                // of a zero total.
                if (!IsSplitted)
                    return string.Empty;
                var count = GetModifiersCount(BottomProductSpecificModifiers);
                var sum = GetModifiersSum(BottomProductSpecificModifiers);
                return String.Format(Resources.ChosenModifersToSum, count, sum, CurrencyHelper.GuiCurrencyName);
            }
        }

        /// <summary>
        /// Блюдо как компаунд
        /// </summary>
        private CompoundOrderItemRecord CompoundItem => baseOrderItem as CompoundOrderItemRecord;

        /// <summary>
        /// Первое из компаунд блюда
        /// </summary>
        public Product TopEditableProduct
        {
            get { return topEditableProduct; }
            // Setting the top product rebuilds the top and common modifier lists first, because
            // the size list and the title both read the new product.
            set
            {
                topEditableProduct = value;
                TopProductChanged();
                UpdateAvailableSizes();
                UpdateTitle();
            }
        }

        /// <summary>
        /// Второе из компаунд блюда
        /// </summary>
        public Product BottomEditableProduct
        {
            get { return bottomEditableProduct; }
            // Assigning null only clears the bottom piece: the modifier rebuild is skipped, but
            // sizes are recomputed from the top product alone and the title loses its second name.
            set
            {
                bottomEditableProduct = value;
                if (value != null)
                {
                    BottomProductChanged();
                }
                UpdateAvailableSizes();
                UpdateTitle();
            }
        }

        /// <summary>
        /// Инициализация ViewModel информацией о компаунд блюде
        /// </summary>
        /// <returns>Показывать ли окно редактирования модификаторов</returns>
        private bool InitModifiers(CompoundOrderItemRecord compoundOrderItem)
        {
            if (baseOrderItem == null)
            {
                throw new ArgumentNullException("compoundOrderItem");
            }

            // The base item is re-pointed at the compound record; the backing fields are written
            // directly, so the property setters and their rebuilds do not run here.
            baseOrderItem = compoundOrderItem;
            topEditableProduct = compoundOrderItem.PrimaryComponent.Product;
            // A compound item with no secondary component is unsplit, and bottomEditableProduct
            // stays null.
            if (compoundOrderItem.SecondaryComponent != null)
            {
                bottomEditableProduct = compoundOrderItem.SecondaryComponent.Product;
            }

            // The bool returned here becomes the constructor's showModifiersForm flag.
            return SetAllModifiersFromCompoundOrderItem();
        }

        /// <summary>   Разделить блюдо для редактирования пополам </summary>
        public void Split()
        {
            // The batch flag suppresses per-change repricing while both halves are rebuilt;
            // disposing the guard lowers the counter and, at the outermost level, triggers one
            // CalculateModifiersSum.
            ChildrenInBatchUpdate = true;
            var childrenInBatchUpdateDisposer = Disposable.Create(() => ChildrenInBatchUpdate = false);

            using (childrenInBatchUpdateDisposer)
            {
                IsSplitted = true;
                // The right-hand assignment re-sets the top product to itself so TopProductChanged
                // rebuilds the top and common lists; the bottom setter then builds the bottom list
                // for the same product.
                BottomEditableProduct = TopEditableProduct = topEditableProduct;
            }
            // Totals are raised after the batch guard closes so they read sums already
            // recalculated.
            Changed(nameof(TopProductModifersTotal));
            Changed(nameof(BottomProductModifersTotal));
            UpdateView();
        }

        /// <summary>
        /// Установить полный список (включая применения правил списка) модификаторов из информации о компаунд блюде
        /// </summary>
        /// <returns>Статус того, что установленный список не соответствует списку указанному при инициализации</returns>
        private bool SetAllModifiersFromCompoundOrderItem()
        {
            var compoundOrderItem = CompoundItem;
            // This path needs the base item to be compound; a plain item reaching here throws.
            if (compoundOrderItem == null)
            {
                throw new NullReferenceException("CompoundItem");
            }

            ChildrenInBatchUpdate = true;
            var childrenInBatchUpdateDisposer = Disposable.Create(() => ChildrenInBatchUpdate = false);

            using (childrenInBatchUpdateDisposer)
            {
                // Common and top-specific rows come from the same top-product bindings;
                // SetModifiersWithDefaultAndStoreValues separates them by their splittable flag
                // (false for common, true for top).
                var commomSimpleModifiers = GetBySimpleChoiceBindning(topEditableProduct).ToList();
                var commonGroupModifiers = GetByGroupChoiceBindning(topEditableProduct);
                var result1 = SetModifiersWithDefaultAndStoreValues(commomSimpleModifiers, commonGroupModifiers, baseOrderItem, null, CommonModifiers, false);
                var result2 = SetModifiersWithDefaultAndStoreValues(commomSimpleModifiers, commonGroupModifiers, compoundOrderItem.PrimaryComponent, topEditableProduct, TopProductSpecificModifiers, true);

                var result3 = false;
                if (bottomEditableProduct != null)
                {
                    var bottomSimpleModifiers = GetBySimpleChoiceBindning(bottomEditableProduct).ToList();
                    var bottomGroupModifiers = GetByGroupChoiceBindning(bottomEditableProduct);
                    result3 = SetModifiersWithDefaultAndStoreValues(bottomSimpleModifiers, bottomGroupModifiers, compoundOrderItem.SecondaryComponent, bottomEditableProduct, BottomProductSpecificModifiers, true);
                }

                // Non-short-circuit OR makes all three rebuilds run, and the result is true if any
                // of them applied default values.
                return result1 | result2 | result3;
            }
        }

        //При изменении размера для каждого блюда выполняем обновление множества модификаторов
        private void SizeChanged()
        {
            if (sizeModifiersConstraints.IsEmpty())
                return;

            // In the constructor SelectedSize is set before the products are known, so both
            // branches can find a null product and do nothing there.
            if (IsCompound && topEditableProduct != null)
            {
                SetAllModifiersFromCompoundOrderItem();
            }
            else if (editableProduct != null)
            {
                SetModifiersForSingleOrderItem();
            }
            ModifiersChanged();
        }

        /// <summary>
        /// При смене первого блюда, обновляем модификаторы
        /// </summary>
        private void TopProductChanged()
        {
            var commomSimpleModifiers = GetBySimpleChoiceBindning(topEditableProduct).ToList();
            var commonGroupModifiers = GetByGroupChoiceBindning(topEditableProduct);
            // When the base item is not compound, the component is null and
            // SetDefaultAndStoredValues treats the rows as just added, so defaults are applied.
            var topComponent = CompoundItem?.PrimaryComponent;
            SetModifiersWithDefaultAndStoreValues(commomSimpleModifiers, commonGroupModifiers, topComponent,
                topEditableProduct, TopProductSpecificModifiers, true);
            SetModifiersWithDefaultAndStoreValues(commomSimpleModifiers, commonGroupModifiers, baseOrderItem, null, CommonModifiers, false);

            ModifiersChanged();
        }

        /// <summary>
        /// При смене второго блюда, устанавливаем модификаторы
        /// </summary>
        private void BottomProductChanged()
        {
            if (bottomEditableProduct == null)
                return;

            var commomSimpleModifiers = GetBySimpleChoiceBindning(bottomEditableProduct).ToList();
            var commonGroupModifiers = GetByGroupChoiceBindning(bottomEditableProduct);
            var bottomComponent = CompoundItem?.SecondaryComponent;
            SetModifiersWithDefaultAndStoreValues(commomSimpleModifiers, commonGroupModifiers, bottomComponent,
                bottomEditableProduct, BottomProductSpecificModifiers, true);
            ModifiersChanged();
        }

        /// <summary>
        /// Расчисление цены модификаторов для сценария редактирования компаунд блюда
        /// </summary>
        private void CalculateModifiersSumForCompoundItem()
        {
            // Only rows that carry an amount, have a non-zero amount and can hold an amount are
            // sent for pricing; ConverToWrapper would throw on a row without an amount.
            var allCommonModifiers = CommonModifiers.Where(m => m.Amount != null && m.Amount.Value != decimal.Zero && m.MayHaveAmount).ToList();
            var allTopProductModifiers = TopProductSpecificModifiers.Where(m => m.Amount != null && m.Amount.Value != decimal.Zero && m.MayHaveAmount).ToList();
            var allBottomProductModifiers = BottomProductSpecificModifiers.Where(m => m.Amount != null && m.Amount.Value != decimal.Zero && m.MayHaveAmount).ToList();

            var commonModifiersWrappers = allCommonModifiers.Select(ConverToWrapper).ToList();
            var topProductModifiersWrappers = allTopProductModifiers.Select(ConverToWrapper).ToList();
            // A null bottom list tells the repository there is no bottom product.
            var bottomProductModifiersWrappers = bottomEditableProduct != null ? allBottomProductModifiers.Select(ConverToWrapper).ToList() : null;

            var modifiersPrices = PriceListsRepository.Instance.CalculateCompoundItemModifiersSum(
                topEditableProduct,
                bottomEditableProduct,
                baseOrderItem.Amount,
                commonModifiersWrappers,
                topProductModifiersWrappers,
                bottomProductModifiersWrappers);

            // The returned dictionary is keyed by wrapper; each row finds its wrapper by Id, which
            // is a fresh Guid per row, so Single finds exactly one.
            allCommonModifiers.ForEach(m =>
            {
                var modifierWrapper = commonModifiersWrappers.Single(w => Equals(w.Id, m.Id));
                m.Sum = modifiersPrices[modifierWrapper];
            });
            allTopProductModifiers.ForEach(m =>
            {
                var modifierWrapper = topProductModifiersWrappers.Single(w => Equals(w.Id, m.Id));
                m.Sum = modifiersPrices[modifierWrapper];
            });
            if (bottomEditableProduct != null && bottomProductModifiersWrappers != null)
            {
                allBottomProductModifiers.ForEach(m =>
                {
                    var modifierWrapper = bottomProductModifiersWrappers.Single(w => Equals(w.Id, m.Id));
                    m.Sum = modifiersPrices[modifierWrapper];
                });
            }

            // Every amount-capable row left out of pricing (null or zero amount) has its Sum reset
            // to zero, so a row that was cleared no longer shows its old price.
            var allModifiersWithNoAmount = CommonModifiers
                .Concat(TopProductSpecificModifiers)
                .Concat(BottomProductSpecificModifiers)
                .Except(allCommonModifiers)
                .Except(allTopProductModifiers)
                .Except(allBottomProductModifiers)
                .Where(m => m.MayHaveAmount);
            allModifiersWithNoAmount.ForEach(m => m.Sum = decimal.Zero);
        }

        #endregion

        #region Реализация под не компаунд блюдо

        /// <summary>
        /// Блюдо для которого выбираем модификаторы
        /// </summary>
        private Product EditableProduct
        {
            // Setting the product refreshes the sizes and the title, but not the modifier lists;
            // callers rebuild those separately.
            get { return editableProduct; }
            set
            {
                editableProduct = value;
                UpdateAvailableSizes();
                UpdateTitle();
            }
        }

        /// <summary>
        /// Инициализация ViewModel информацией о блюде
        /// </summary>
        /// <returns>Показывать ли окно редактирования модификаторов</returns>
        private bool InitModifiers(OrderItemRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // The property setter is used so sizes and the header are ready before the modifiers
            // are built.
            EditableProduct = record.Product;
            return SetModifiersForSingleOrderItem();
        }

        /// <summary>
        /// Установка модификаторов с учетом меню и правил заказа
        /// </summary>
        private bool SetModifiersForSingleOrderItem()
        {
            var simpleModifiers = GetBySimpleChoiceBindning(editableProduct).ToList();
            var groupModifiers = GetByGroupChoiceBindning(editableProduct);
            // The product is passed so SetStoreValues can check that the stored modifiers belong
            // to this same product.
            return SetModifiersWithDefaultAndStoreValues(simpleModifiers, groupModifiers, baseOrderItem, editableProduct, CommonModifiers, false, true);
        }

        /// <summary>
        /// Объединить блюдо обратно
        /// </summary>
        public void Concat()
        {
            ChildrenInBatchUpdate = true;
            var childrenInBatchUpdateDisposer = Disposable.Create(() => ChildrenInBatchUpdate = false);

            using (childrenInBatchUpdateDisposer)
            {
                IsSplitted = false;
                BottomEditableProduct = null;
                // Clearing the bottom list fires ListChanged, but the open batch keeps
                // CalculateModifiersSum from running until the guard is disposed.
                BottomProductSpecificModifiers.Clear();
                Changed(nameof(TopProductModifersTotal));
                UpdateView();
            }
        }

        /// <summary>
        /// Расчисление цены модификаторов для сценария редактирования одиночного (не компаунд) блюда
        /// </summary>
        private void CalculateModifiersSumForSingleItem()
        {
            var simpleModifiers =
                CommonModifiers.Where(
                    m => m.Amount != null && m.Amount.Value != decimal.Zero && m.MayHaveAmount).ToList();
            // The wrapper is built inline rather than by ConverToWrapper; the cast to Product
            // assumes rows here are simple modifiers with a product.
            var modifiersWrappers = simpleModifiers.Select(m => new ModifierWrapper(
                m.Id,
                (Product) m.ProductTreeEntity,
                (ProductGroup) m.ParentGroup?.ProductTreeEntity,
                m.Amount.Value,
                m.Price)).ToList();

            var modifiersPrices = PriceListsRepository.Instance.CalculateModifiersSum(
                EditableProduct,
                baseOrderItem.Amount,
                modifiersWrappers);

            simpleModifiers.ForEach(m => { m.Sum = modifiersPrices[m.Id]; });
            // Amount-capable rows that were not priced get a zero Sum, so cleared rows show no
            // stale price.
            CommonModifiers.Except(simpleModifiers).Where(m => m.MayHaveAmount).ForEach(m => { m.Sum = decimal.Zero; });
        }

        #endregion

        /// <summary> Событие, возникающие при изменении модификаторов </summary>
        public event Action ModifiersChanged = () => { };

        /// <summary>
        /// Общие для блюда модификаторы
        /// </summary>
        public BindingList<DeliveryOrderModifierEditItemRecord> CommonModifiers => commonModifiers;

        /// <summary>
        /// Схема модификаторов
        /// </summary>
        public ModifierSchema ModifierSchema => modifierSchema;

        /// <summary>
        /// Признак того, что блюдо разделено между двумя блюдами
        /// </summary>
        public bool IsSplitted
        {
            get { return isSplitted; }
            private set
            {
                isSplitted = value;
                Changed(nameof(IsSplitted));
            }
        }

        /// <summary>
        /// Признак того, что в заказываемом блюде поддерживаются модификаторы по компонентам
        /// </summary>
        public bool IsCompound => CompoundItem != null;

        /// <summary>
        /// Признак того, что для блюда поддерживается разделение на 50/50
        /// </summary>
        public bool CanSplitItem => modifierSchema != null && modifierSchema.SplittableProduct;

        /// <summary>
        /// Заголовок редактирования
        /// </summary>
        public string HeaderLabelText
        {
            get => headerLabelText;
            set
            {
                headerLabelText = value;
                Changed(nameof(HeaderLabelText));
            }
        }

        /// <summary>
        /// На какой панели отображать общие модификаторы
        /// </summary>
        public DockStyle CommonModifiersDockStyle
        {
            get => commonModifiersDockStyle;
            private set
            {
                commonModifiersDockStyle = value;
                Changed(nameof(CommonModifiersDockStyle));
            }
        }

        /// <summary>
        /// На какой панели отображать суммарная строка для общих модификаторов
        /// </summary>
        public DockStyle CommonModifiersTotalStringDockStyle
        {
            get => commonModifiersTotalStringDockStyle;
            private set
            {
                commonModifiersTotalStringDockStyle = value;
                Changed(nameof(CommonModifiersTotalStringDockStyle));
            }
        }

        /// <summary>
        /// На какой панели отображать модификаторы первого блюда
        /// </summary>
        public DockStyle TopModifiersDockStyle
        {
            get => topModifiersDockStyle;
            set
            {
                topModifiersDockStyle = value;
                Changed(nameof(TopModifiersDockStyle));
            }
        }

        /// <summary>
        /// Текст кнпуи разделения/объединения блюда
        /// </summary>
        public string SplitOrConcatItemButtonText
        {
            get { return splitOrConcatItemButtonText; }
            set
            {
                splitOrConcatItemButtonText = value;
                Changed(nameof(SplitOrConcatItemButtonText));
            }
        }

        /// <summary>
        /// Признак того, что расширенное редактирование разрешено
        /// </summary>
        public bool AllowEditModifiers => allowEditModifiers;

        /// <summary>
        /// Сумма общих модификаторов
        /// </summary>
        public string CommonModifersTotal
            => String.Format(Resources.ChosenModifersToSum, GetModifiersCount(CommonModifiers),
                       GetModifiersSum(CommonModifiers), CurrencyHelper.GuiCurrencyName);

        /// <summary>
        /// Сумма всех модификаторов
        /// </summary>
        public string ResultSumByAllModifiers
        {
            // Grand total across common, top and bottom rows; group header rows are excluded by
            // GetModifiersCount and GetModifiersSum.
            get
            {
                var allModifiers = GetAllModifiers();
                return String.Format(Resources.ResultChosenModifersToSum, GetModifiersCount(allModifiers),
                    GetModifiersSum(allModifiers), CurrencyHelper.GuiCurrencyName);
            }
        }

        /// <summary>
        /// Признак того, что для обязательной группы, выбранное число членов группы меньше минимального
        /// </summary>
        public bool HasRequiredUnfilledGroupModifiers
            => GetAllModifiers().Any(
                i =>
                    i.IsGroupModifer && i.Required &&
                    (decimal) i.Min > i.Children.Sum(m => m.Amount));

        /// <summary>
        /// Признак того, что присутствуют обязательные простые модификаторы у которых число штук меньше минимального
        /// </summary>
        public bool HasRequiredUnfilledSimpleModifiers
            => GetAllModifiers().Any(i => i.IsSimpleModifer && i.Required && (decimal) i.Min > i.Amount);

        /// <summary>
        /// Признак того, что присутствуют простые модификаторы
        /// </summary>
        public bool HasSimpleModifiers => CommonModifiers.Any(i => i.IsSimpleModifer);

        /// <summary>
        /// Доступные для выбора размеры для блюда
        /// </summary>
        public BindingList<ProductSize> AvailableSizes => availableSizes;

        /// <summary>
        /// Признак того, что размера для блюда можно изменить
        /// </summary>
        public bool SizeCanBeChanged
        {
            get { return sizeCanBeChanged; }
            private set
            {
                sizeCanBeChanged = value;
                Changed(nameof(SizeCanBeChanged));
            }
        }

        /// <summary>
        /// Блюда доступные для выбора
        /// </summary>
        public BindingList<Product> AvailableProductsForPiece => availableProductsForPiece;

        /// <summary>
        /// Выбранный размер блюда
        /// </summary>
        public ProductSize SelectedSize
        {
            get { return selectedSize; }
            set
            {
                selectedSize = value;
                SizeChanged();
                Changed(nameof(SelectedSize));
                UpdateAvailableProductsForPiece();
            }
        }

        /// <summary>
        /// Nestable batch flag: each true raises BatchUpdateCount, each false lowers it, and sums
        /// are recalculated only when the outermost guard closes.
        /// </summary>
        public bool ChildrenInBatchUpdate
        {
            get { return childrenInBatchUpdate; }
            set
            {
                // Example: Split opens a batch (1) and TopProductChanged's rebuild opens another
                // (2); the inner close drops to 1 without repricing, and only Split's close
                // reaches 0 and runs CalculateModifiersSum.
                if (value)
                {
                    BatchUpdateCount++;
                }
                else
                {
                    BatchUpdateCount--;
                }

                // Closing more often than opening drives the counter below zero and throws.
                if (BatchUpdateCount < 0)
                {
                    throw new InvalidOperationException("BatchUpdateCount must be greater than zero.");
                }

                // The plain field keeps only the last value written; CalculateModifiersSum reads
                // it, so an inner close sets it false even while outer batches remain open.
                childrenInBatchUpdate = value;
                if (!value && BatchUpdateCount == 0)
                {
                    //Сохраняем состояние простых модификаторов в блюде
                    // Если мы отмечанием/или что-то еще модификаторы еще в пакетном обновлении
                    // Не выполняем пересчет - иначе будем пересчитывать модификаторы нескольо раз
                    CalculateModifiersSum();
                }
            }
        }

        private int BatchUpdateCount { get; set; }

        #region Обновление панелей для модификаторов

        /// <summary>
        /// Вызвать обновления разметки окна для разделенного блюда и для одиночного.
        /// </summary>
        private void UpdateView()
        {
            UpdateTitle();
            UpdateControlsDockStyle();
            UpdateButtonText();
        }

        /// <summary>
        /// Обновление заголовка с названием блюда
        /// </summary>
        private void UpdateTitle()
        {
            if (!IsCompound)
            {
                // The header joins the product name and the amount with three decimals, e.g. a
                // name followed by " x 2.000" for an amount of 2.
                HeaderLabelText = $"{EditableProduct.NameLocal} x {baseOrderItem.Amount:n3}";
            }
            else
            {
                // A split compound item shows both names separated by a slash, before the amount.
                HeaderLabelText = bottomEditableProduct != null ?
                    $"{TopEditableProduct.NameLocal}/{BottomEditableProduct.NameLocal} x {baseOrderItem.Amount:n3}" :
                    $"{TopEditableProduct.NameLocal} x {baseOrderItem.Amount:n3}";
            }
        }

        /// <summary>
        /// Обновление разметки размещения модификаторов
        /// </summary>
        private void UpdateControlsDockStyle()
        {
            if (IsCompound)
            {
                CommonModifiersDockStyle = DockStyle.Top;
                CommonModifiersTotalStringDockStyle = DockStyle.Top;
                // While split, the top list docks at the top to make room for the bottom list;
                // otherwise it fills the panel.
                TopModifiersDockStyle = IsSplitted ? DockStyle.Top : DockStyle.Fill;
            }
            else
            {
                CommonModifiersDockStyle = DockStyle.Fill;
                CommonModifiersTotalStringDockStyle = DockStyle.Bottom;
            }
        }

        /// <summary>
        /// Обновление текста кнопки для разделения/объединения блюда
        /// </summary>
        private void UpdateButtonText()
        {
            SplitOrConcatItemButtonText = IsSplitted ? Resources.CombineBtnText : Resources.SplitBtnText;
        }

        //При смене блюда мы обновляем размеры, которые доступны для этого блюда
        private void UpdateAvailableSizes()
        {
            var sizes = new List<ProductSize>();

            if (IsCompound)
            {
                if (modifierSchema?.ProductScale != null)
                {
                    var sizesFirstProduct = GetAvailableSizes(modifierSchema.ProductScale, TopEditableProduct);

                    // For a split item only sizes available for both halves remain, via Intersect.
                    var commonSizes = BottomEditableProduct != null
                        ? sizesFirstProduct.Intersect(
                            GetAvailableSizes(modifierSchema.ProductScale, BottomEditableProduct))
                        : sizesFirstProduct;

                    sizes.Set(commonSizes);
                }
            }
            else
            {
                // A plain item takes its scale from the product or its modifier schema, and has no
                // sizes if there is none.
                var productScale = EditableProduct.ScaleOfProductOrModifierSchema;
                if (productScale != null)
                {
                    sizes.AddRange(GetAvailableSizes(productScale, EditableProduct));
                }
            }

            AvailableSizes.Set(sizes);
            UpdateAvailableProductsForPiece();

            // A selected size that is no longer offered is appended so the current value still
            // appears in the list.
            if (SelectedSize != null && !AvailableSizes.Contains(SelectedSize))
                AvailableSizes.Add(SelectedSize);

            // The size can be changed only when there is a real choice (more than one entry) and
            // editing is allowed.
            SizeCanBeChanged = AvailableSizes.Count > 1 && AllowEditModifiers;
        }

        /// <summary>
        /// Only compound items have pieces to choose; for a plain item the list is left as it is.
        /// </summary>
        private void UpdateAvailableProductsForPiece()
        {
            if (IsCompound)
            {
                var productFilter = new DeliveryProductFilter(deliveryTerminal, deliveryDate, ModifierSchema, SelectedSize?.ProductScale);
                availableProductsForPiece.Set(allowedProducts.Where(p => productFilter.IsMatch(p)));
                // The current top and bottom products are kept in the list even when the filter
                // drops them, so the current choice can still be shown.
                if (TopEditableProduct != null && !availableProductsForPiece.Contains(TopEditableProduct))
                    availableProductsForPiece.Add(TopEditableProduct);
                if (BottomEditableProduct != null && !availableProductsForPiece.Contains(BottomEditableProduct))
                    availableProductsForPiece.Add(BottomEditableProduct);
            }
        }

        /// <summary>
        /// Starts from the scale's sizes minus the product's disabled sizes, then narrows them by
        /// the size constraints for this product.
        /// </summary>
        private IEnumerable<ProductSize> GetAvailableSizes(ProductScale productScale, Product product)
        {
            var availableSizes = productScale.GetAvailableSizes(product.DisabledSizes);

            var constraints = sizeModifiersConstraints.Where(c => c.Product == product).ToList();
            // The narrowing applies only if every constraint for the product names a size; one
            // constraint with a null size leaves all scale sizes allowed.
            if (constraints.Any() && constraints.All(c => c.Size != null))
            {
                return availableSizes.Where(s => constraints.Any(c => s == c.Size));
            }

            return availableSizes;
        }

        #endregion

        #region Общие методы

        /// <summary>
        /// Подсчитать сумму выбранных модификаторов
        /// </summary>
        /// <param name="modifiers"></param>
        private decimal GetModifiersSum(IEnumerable<DeliveryOrderModifierEditItemRecord> modifiers)
        {
            if (modifiers == null)
            {
                throw new ArgumentNullException("modifiers");
            }

            // Group header rows are skipped; their price is zero and their children are counted on
            // their own.
            return modifiers.Where(m => !m.IsGroupModifer).Sum(m => m.Sum);
        }

        /// <summary>
        /// Подсчитать количество выбранных модификаторов
        /// </summary>
        /// <param name="modifiers"></param>
        private decimal GetModifiersCount(IEnumerable<DeliveryOrderModifierEditItemRecord> modifiers)
        {
            if (modifiers == null)
            {
                throw new ArgumentNullException("modifiers");
            }

            // Rows with no amount are skipped, so the count is the sum of amounts, e.g. 2 cheese
            // sauce plus 1 pepper gives 3.
            return modifiers.Where(i => !i.IsGroupModifer && i.Amount.HasValue).Sum(i => i.Amount.Value);
        }

        /// <summary>
        /// Получить доступные модификаторы для блюда
        /// </summary>
        /// <param name="product">Блюдо, для которого получаем модификаторы</param>
        /// <returns>Доступные модификаторы</returns>
        private IEnumerable<DeliveryOrderModifierEditItemRecord> GetBySimpleChoiceBindning(Product product)
        {
            var result = new List<DeliveryOrderModifierEditItemRecord>();

            // Constraints are matched against the given product and the currently selected size.
            var constraintsForCurrentSize = sizeModifiersConstraints.Where(c => c.Match(product, SelectedSize));
            var forbiddenModifiers = constraintsForCurrentSize.Select(c => c.ForbiddenModifiers).ToList();

            // A binding is offered only when its product is not deleted, is not forbidden for the
            // current size, and is in the menu for the terminal, size and date.
            product.GetMergedSimpleModifiersFromSchemaAndAdditions()
                .Where(m => !m.Product.Deleted)
                .Where(m => ModifierNotForbidden(forbiddenModifiers, m.Product))
                .Where(m => PriceListsRepository.Instance.IncludedInMenu(m.Product, deliveryTerminal, SelectedSize, deliveryDate, true))
                .ForEach(simpleChoiceBinding => result.Add(ConvertFromSimpleChoiceBinding(baseOrderItem, simpleChoiceBinding)));

            return result;
        }

        /// <summary>
        /// Получить доступные групповые модификаторы для блюда
        /// </summary>
        /// <param name="product">Блюдо, для которого получаем модификаторы</param>
        /// <returns>Доступные модификаторы</returns>
        private MultiDictionary<DeliveryOrderModifierEditItemRecord, DeliveryOrderModifierEditItemRecord> GetByGroupChoiceBindning(Product product)
        {
            // Each group row is a key with its child rows as values; false is the PowerCollections
            // flag that disallows duplicate values under a key.
            var result = new MultiDictionary<DeliveryOrderModifierEditItemRecord, DeliveryOrderModifierEditItemRecord>(false);

            product.GetMergedGroupModifiersFromSchemaAndAdditions()
                .Where(g => g.ChildBindings.Any())
                .ForEach(groupChoiceBinding => result.Add(ConvertFromGroupChoiceBindning(baseOrderItem, product, groupChoiceBinding)));

            return result;
        }

        /// <summary>
        /// Получить модификатор выбора для блюда из простой привязки модификаторов
        /// </summary>
        /// <param name="parentOrderItem">Заказанной объект родитель</param>
        /// <param name="simpleChoiceBinding">Привязка простых модификаторов</param>
        /// <returns>Выбор модификатора для ввода количества</returns>
        private DeliveryOrderModifierEditItemRecord ConvertFromSimpleChoiceBinding(OrderItemParentProductRecord
            parentOrderItem, ISimpleChoiceBinding simpleChoiceBinding)
        {
            if (parentOrderItem == null)
            {
                throw new ArgumentNullException("parentOrderItem");
            }

            if (simpleChoiceBinding == null)
            {
                throw new ArgumentNullException("simpleChoiceBinding");
            }

            var modifierPrice = PriceListsRepository.Instance.GetPrice(simpleChoiceBinding.Product, deliveryTerminal, parentOrderItem.Size, deliveryDate, true);
            var modifierRecord = new DeliveryOrderModifierEditItemRecord(
                    parentOrderItem.Amount,
                    parentOrderItem.IsPrinted,
                    Guid.NewGuid(),
                    simpleChoiceBinding.Product,
                    null,
                    simpleChoiceBinding.MinimumAmount,
                    simpleChoiceBinding.MaximumAmount,
                    simpleChoiceBinding.DefaultAmount,
                    simpleChoiceBinding.MinimumAmount > 0,
                    itemIncluted: false,
                    childModifiersHaveMinMaxRestrictions: false,
                    price: modifierPrice,
                    isSplittable: simpleChoiceBinding.IsSplittable,
                    rank: simpleChoiceBinding.Rank);

            // The stop-list balance is filled in before CancelChanging is called on the freshly
            // built row.
            UpdateModifierStopListStatus(modifierRecord);
            modifierRecord.CancelChanging();

            return modifierRecord;
        }

        /// <summary>
        /// Получить модификатор выбора для блюда из групповой привязки модификаторов
        /// </summary>
        /// <param name="parentOrderItem">Заказанной объект родитель</param>
        /// <param name="product"></param>
        /// <param name="groupChoiceBinding">Групповая привязка модификаторов</param>
        /// <returns>Выбор группового модификатора для ввода количества с перечнем простых модификаторов</returns>
        private KeyValuePair<DeliveryOrderModifierEditItemRecord, ICollection<DeliveryOrderModifierEditItemRecord>> ConvertFromGroupChoiceBindning(OrderItemParentProductRecord parentOrderItem, Product product, IGroupChoiceBinding groupChoiceBinding)
        {
            if (parentOrderItem == null)
            {
                throw new ArgumentNullException("parentOrderItem");
            }

            if (groupChoiceBinding == null)
            {
                throw new ArgumentNullException("groupChoiceBinding");
            }

            var groupEditItemRecord = new DeliveryOrderModifierEditItemRecord(
                parentOrderItem.Amount,
                parentOrderItem.IsPrinted,
                Guid.NewGuid(),
                groupChoiceBinding.ProductGroup,
                null,
                groupChoiceBinding.MinimumAmount,
                groupChoiceBinding.MaximumAmount,
                amount: 0,
                hideIfDefaultAmount: false,
                itemIncluted: groupChoiceBinding.MinimumAmount > 0,
                childModifiersHaveMinMaxRestrictions: groupChoiceBinding.ChildModifiersHaveMinMaxRestrictions,
                price: decimal.Zero,
                isSplittable: groupChoiceBinding.IsSplittable,
                rank: groupChoiceBinding.Rank);

            groupEditItemRecord.CancelChanging();

            var constraintsForCurrentSize = sizeModifiersConstraints.Where(c => c.Match(product, SelectedSize));
            var forbiddenModifiers = constraintsForCurrentSize.Select(c => c.ForbiddenModifiers).ToList();

            // Children are filtered the same way as simple modifiers: not deleted, not forbidden
            // for the current size and included in the menu.
            var simpleModifierRecords = groupChoiceBinding.ChildBindings
                .Where(m => !m.Product.Deleted)
                .Where(m => ModifierNotForbidden(forbiddenModifiers, m.Product))
                .Where(c => PriceListsRepository.Instance.IncludedInMenu(c.Product, deliveryTerminal, SelectedSize, deliveryDate, true))
                .Select(child =>
                {
                    var modifierPrice = PriceListsRepository.Instance.GetPrice(child.Product, deliveryTerminal, parentOrderItem.Size, deliveryDate, true);
                    var modifierRecord = new DeliveryOrderModifierEditItemRecord(
                        parentOrderItem.Amount,
                        parentOrderItem.IsPrinted,
                        Guid.NewGuid(),
                        child.Product,
                        groupEditItemRecord,
                        child.MinimumAmount,
                        child.MaximumAmount,
                        child.DefaultAmount,
                        child.HideIfDefaultAmount,
                        itemIncluted: false,
                        childModifiersHaveMinMaxRestrictions: false,
                        price: modifierPrice,
                        isSplittable: groupEditItemRecord.IsSplittable,
                        rank: groupEditItemRecord.Rank
                    );
                    modifierRecord.CancelChanging();
                    UpdateModifierStopListStatus(modifierRecord);
                    // Adding to the header's Children happens inside the deferred Select, so it
                    // runs only when ToList below enumerates it; enumerating the sequence again
                    // would add the children twice.
                    groupEditItemRecord.Children.Add(modifierRecord);

                    return modifierRecord;
                });

            return new KeyValuePair<DeliveryOrderModifierEditItemRecord, ICollection<DeliveryOrderModifierEditItemRecord>>(
                groupEditItemRecord,
                simpleModifierRecords.ToList());
        }

        /// <summary>
        /// A modifier counts as forbidden only when at least one constraint lists any product and
        /// every matching constraint lists it. Example: lists [A, B] and [A] forbid A but allow B;
        /// a single empty list forbids nothing.
        /// </summary>
        private static bool ModifierNotForbidden(List<List<Product>> forbiddenModifiers, Product modifierProduct)
        {
            return !forbiddenModifiers.Any(fm => fm.Any())
                || !forbiddenModifiers.All(fm => fm.Contains(modifierProduct));
        }

        private void UpdateModifierStopListStatus(DeliveryOrderModifierEditItemRecord modiferItemRecord)
        {
            // With no terminal, the stop-list balance is left as it is.
            if (deliveryTerminal == null)
                return;

            var stopListItem = StopListRepository.Instance.GetStopListItem((Product)modiferItemRecord.ProductTreeEntity, deliveryTerminal);
            modiferItemRecord.StopListProductBalance = stopListItem?.Balance;
        }

        /// <summary>
        /// Применить значения по умолчанию и значения ранее сохраненные
        /// </summary>
        /// <returns>Статус того, что установленный список не соответствует списку указанному при инициализации</returns>
        private bool SetDefaultAndStoredValues(OrderItemParentProductRecord orderItem, Product product, bool justAdded, IList<DeliveryOrderModifierEditItemRecord> modifierRecords)
        {
            if (justAdded)
                return SetDefaultValues(modifierRecords);

            if (orderItem != null)
                SetStoreValues(orderItem, product, modifierRecords);

            return false;
        }

        /// <summary>
        /// Применить значения по умолчанию для новой позиции
        /// </summary>
        /// <returns>Были ли применены значения по умолчанию</returns>
        private bool SetDefaultValues(IList<DeliveryOrderModifierEditItemRecord> modifierRecords)
        {
            var defaultValueWasApplied = false;
            foreach (var item in modifierRecords.Where(item => item.DefaultAmount != 0 || item.Min != 0))
            {
                item.Amount = item.DefaultAmount < item.Min ? item.Min : item.DefaultAmount;
                defaultValueWasApplied = true;
            }
            return defaultValueWasApplied;
        }

        /// <summary>
        /// Установка сохраненных значений
        /// </summary>
        private void SetStoreValues(OrderItemParentProductRecord orderItem, Product forProduct, IList<DeliveryOrderModifierEditItemRecord> modifierRecords)
        {
            // A base item that was just added has no saved modifiers to restore.
            if (baseOrderItem.JustAdded)
                return;

            // Compound items are called with a null product and are matched by component, while
            // plain items must pass their product.
            if (orderItem is CompoundOrderItemRecord)
            {
                if (forProduct != null)
                {
                    throw new InvalidOperationException("Compound order item can't contains product.");
                }
            }
            else
            {
                if (forProduct == null)
                {
                    throw new InvalidOperationException("Base order item must contains product.");
                }

                // If the product was changed in the dialog, the stored modifiers belong to the old
                // product and are not copied back.
                if (!orderItem.NotNullProduct.Equals(forProduct))
                    return;
            }

            foreach (var item in modifierRecords)
            {
                // Each edit row takes the amount of the first stored modifier that matches by
                // product and group.
                var modifer = orderItem.Children
                    .OfType<OrderItemModifierRecord>()
                    .FirstOrDefault(im => IsMatch(im, item));

                if (modifer == null)
                    continue;

                item.Amount = modifer.Amount;
                // A saved price is carried over only when it was predefined; otherwise the menu
                // price from the row is kept.
                if (modifer.PricePredefined)
                {
                    item.Price = modifer.Price;
                    item.PricePredefined = modifer.PricePredefined;
                }
            }
        }

        /// <summary>
        /// Сравнение модификатора заказанного блюда с записью модификатора из случае ввода количества
        /// </summary>
        /// <param name="itemModifer">Модификатор заказанного блюда</param>
        /// <param name="record">Модификатор случае ввода количества</param>
        /// <returns>true - модификаторы совпадают</returns>
        private static bool IsMatch(OrderItemModifierRecord itemModifer, DeliveryOrderModifierEditItemRecord @record)
        {
            if (itemModifer.Product == null)
            {
                throw new InvalidOperationException("Stored modifier must contains product");
            }

            // Ungrouped rows match on product alone; grouped rows need both the group and the
            // product to match, so a product stored under one group never fills the same product
            // under another.
            if (itemModifer.ProductGroup == null && @record.ParentGroup == null)
            {
                return itemModifer.Product.Equals(@record.ProductTreeEntity);
            }

            return itemModifer.ProductGroup != null && @record.ParentGroup != null &&
                   (itemModifer.ProductGroup.Equals(@record.ParentGroup.ProductTreeEntity)
                    && itemModifer.Product.Equals(@record.ProductTreeEntity));
        }

        /// <summary>
        /// Применить значения по умолчанию и значения ранее сохраненные
        /// </summary>
        /// <returns>Статус того, что установленный список не соответствует списку указанному при инициализации</returns>
        private bool SetModifiersWithDefaultAndStoreValues(List<DeliveryOrderModifierEditItemRecord> simpleModifiers, MultiDictionary<DeliveryOrderModifierEditItemRecord, DeliveryOrderModifierEditItemRecord> groupModifiers, OrderItemParentProductRecord orderItem, Product product, BindingList<DeliveryOrderModifierEditItemRecord> modifersDestination, bool splitted, bool ignoreIsSplittedFlag = false)
        {
            ChildrenInBatchUpdate = true;
            var childrenInBatchUpdateDisposer = Disposable.Create(() => ChildrenInBatchUpdate = false);

            using (childrenInBatchUpdateDisposer)
            {
                // The bulk wrapper groups the Clear and AddRange below into one update, and the
                // batch guard defers pricing until the rebuild is done.
                var bindingWrapper = modifersDestination.GetBulkWrapper();
                using (bindingWrapper)
                {
                    // The list is copied before Clear so amounts the user already chose can be
                    // restored after a product or size change.
                    var storedModifiers = modifersDestination.ToList();

                    // Common lists pass splitted false and piece lists pass true;
                    // ignoreIsSplittedFlag (plain items) keeps every row.
                    var modifers = simpleModifiers.Where(m => m.IsSplittable == splitted || ignoreIsSplittedFlag).ToList();
                    groupModifiers.ForEach(group =>
                    {
                        if (group.Key.IsSplittable == splitted || ignoreIsSplittedFlag)
                        {
                            // A group is added header first, then its children, so the stable
                            // OrderBy by Rank keeps children right behind their header when they
                            // share its rank.
                            modifers.Add(group.Key);
                            modifers.AddRange(group.Value);
                        }
                    });

                    modifersDestination.Clear();
                    modifersDestination.AddRange(modifers.OrderBy(m => m.Rank));
                    // A null order item (no matching component) is treated as just added, so
                    // defaults are applied.
                    var justAdded = orderItem == null || orderItem.JustAdded;
                    var result = SetDefaultAndStoredValues(orderItem, product, justAdded, modifersDestination);

                    foreach (var modifier in storedModifiers)
                    {
                        // Rows are matched by reference equality of ProductTreeEntity; the
                        // previous amount overrides any default or stored value, so user edits
                        // survive a rebuild.
                        var modiferEdit = modifersDestination.FirstOrDefault(md => md.ProductTreeEntity == modifier.ProductTreeEntity);
                        if (modiferEdit != null)
                            modiferEdit.Amount = modifier.Amount;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Получить результат редактирования модификаторов, в виде измененной заказанной позиции
        /// </summary>
        public OrderItemParentProductRecord GetResultFromModel()
        {
            OrderItemParentProductRecord resultItem;
            if (CompoundItem == null)
            {
                resultItem = new OrderItemRecord(EditableProduct, baseOrderItem.Amount, baseOrderItem.Comment,
                    baseOrderItem.Person, baseOrderItem.PricePredefined, baseOrderItem.Price, baseOrderItem.Size, baseOrderItem.IsPrinted);
            }
            else
            {
                // When split, each half gets half the amount, e.g. an amount of 1 gives two
                // components of 0.5 each.
                var amount = IsSplitted ? baseOrderItem.Amount / 2 : baseOrderItem.Amount;
                // A predefined price is kept only if the component still has the same product; a
                // swapped product falls back to a zero price that is not predefined.
                var pricePredefinedPrimarily = CompoundItem.PrimaryComponent.Product.Equals(TopEditableProduct) && CompoundItem.PrimaryComponent.PricePredefined;
                var pricePrimarily = pricePredefinedPrimarily ? CompoundItem.PrimaryComponent.Price : decimal.Zero;

                var productSplitted = new CompoundItemComponentRecord(TopEditableProduct, amount, baseOrderItem.Comment,
                    baseOrderItem.Person, IsSplitted, pricePredefinedPrimarily, pricePrimarily, baseOrderItem.IsPrinted, null);
                SetModifiersToResult(productSplitted, TopProductSpecificModifiers);

                CompoundItemComponentRecord productSplittedSecondary = null;
                if (bottomEditableProduct != null)
                {
                    var pricePredefinedSecondary = CompoundItem.SecondaryComponent != null &&
                        CompoundItem.SecondaryComponent.Product.Equals(BottomEditableProduct)
                        && CompoundItem.SecondaryComponent.PricePredefined;
                    var priceSecondary = pricePredefinedSecondary ? CompoundItem.SecondaryComponent.Price : decimal.Zero;

                    // The bottom component is always created with the split flag true, while the
                    // top takes IsSplitted.
                    productSplittedSecondary = new CompoundItemComponentRecord(BottomEditableProduct, amount, baseOrderItem.Comment, baseOrderItem.Person, true,
                        pricePredefinedSecondary, priceSecondary, baseOrderItem.IsPrinted, null);
                    SetModifiersToResult(productSplittedSecondary, BottomProductSpecificModifiers);
                }

                resultItem = new CompoundOrderItemRecord(Guid.NewGuid(), productSplitted, productSplittedSecondary,
                    baseOrderItem.Person, null, false);
            }

            // The common rows go onto the outer record for both plain and compound items, after
            // any component-level rows.
            SetModifiersToResult(resultItem, CommonModifiers);
            resultItem.Size = selectedSize;
            resultItem.ComboGroupId = baseOrderItem.ComboGroupId;
            resultItem.ComboId = baseOrderItem.ComboId;
            resultItem.ParentId = baseOrderItem.ParentId;

            return resultItem;
        }

        private void SetModifiersToResult(OrderItemParentProductRecord itemRecord,
            IEnumerable<DeliveryOrderModifierEditItemRecord> modifiers)
        {
            // Kept rows are those that can hold an amount and either have a non-zero amount or
            // have HideIfDefaultAmount set.
            var transformingModifers = modifiers
                .Where(r => (r.Amount != null && r.Amount.Value != decimal.Zero) || r.HideIfDefaultAmount)
                .Where(r => r.MayHaveAmount).ToList();
            // The target record's own batch flag is held while its children are replaced, and is
            // released by the disposable.
            itemRecord.ChildrensInBatchUpdate = true;
            var childrenInBatchUpdateDisposer = Disposable.Create(() => itemRecord.ChildrensInBatchUpdate = false);

            using (childrenInBatchUpdateDisposer)
            {
                var transformedModifers = transformingModifers
                    .Select(m => ConvertToDeliveryOrderItemModiferRecord(m, itemRecord)).ToList();

                foreach (var modifer in transformedModifers)
                {
                    modifer.UpdateStopListProductBalance(deliveryTerminal);
                }

                // Set replaces the whole child list, so modifiers that are no longer chosen
                // disappear from the result.
                itemRecord.Children.Set(transformedModifers);
            }
        }

        /// <summary>
        /// Конвертация модификатора в формат заказанного блюда
        /// </summary>
        /// <param name="modifer">Модификатор</param>
        /// <param name="parent">Родитель в заказанном блюде</param>
        /// <returns>Модификатор для сохранения в заказанном блюде</returns>
        private OrderItemModifierRecord ConvertToDeliveryOrderItemModiferRecord(
            DeliveryOrderModifierEditItemRecord modifer,
            OrderItemParentProductRecord parent)
        {
            if (modifer == null)
            {
                throw new ArgumentNullException("modifer");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            var modifierCode = (Product) modifer.ProductTreeEntity;
            if (modifierCode == null)
            {
                throw new InvalidOperationException("Can't convert modifier record without product.");
            }

            var modifierGroup = (ProductGroup) modifer.ParentGroup?.ProductTreeEntity;
            // The modifier takes the selected size when its product offers that size, and
            // otherwise its own default available size.
            var sizeOfModifier = Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ProductExtentions.IsProductSizeAvailable(modifierCode, SelectedSize) ? SelectedSize : Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ProductExtentions.GetAvailableDefaultSize(modifierCode);

            return new OrderItemModifierRecord(modifierCode, modifierGroup, modifer.Amount.GetValueOrDefault(),
                parent, modifer.PricePredefined, modifer.Price) {Size = sizeOfModifier, IsPrinted = parent.IsPrinted};
        }

        #endregion

        #region Валидация

        /// <summary>
        /// Значение свойств для валидации следует получить вручную
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            // The three modifier lists are validated together: the first row error is copied, then
            // the size constraint checks may overwrite it.
            if (propertyName == ("CommonModifiers") || propertyName == ("TopProductSpecificModifiers") ||
                propertyName == ("BottomProductSpecificModifiers"))
            {
                var error = GetFirstItemWithError();
                if (error != null)
                {
                    info.ErrorType = error.ErrorType;
                    info.ErrorText = error.ErrorText;
                }

                // Each piece is checked with the common rows plus its own rows, so a forbidden
                // common modifier is reported against both pieces.
                ValidateModifiers(TopEditableProduct, CommonModifiers.Concat(TopProductSpecificModifiers), sizeModifiersConstraints, info);
                ValidateModifiers(BottomEditableProduct, CommonModifiers.Concat(BottomProductSpecificModifiers), sizeModifiersConstraints, info);
            }

            if (propertyName == "SelectedSize" || propertyName == "TopEditableProduct" || propertyName == "BottomEditableProduct")
            {
                // Size errors are critical; for a compound item the top product is checked first
                // and the bottom only if the top passes.
                if (!IsCompound)
                {
                    var error = EditableProduct.ValidateSizeForProduct(SelectedSize, GetConstraintAvailableSizes(EditableProduct));
                    if (error != null)
                    {
                        info.ErrorText = error;
                        info.ErrorType = ErrorType.Critical;
                    }
                }
                else
                {
                    var error = TopEditableProduct.ValidateSizeForProduct(SelectedSize, GetConstraintAvailableSizes(TopEditableProduct))
                        ?? (BottomEditableProduct != null ? BottomEditableProduct.ValidateSizeForProduct(SelectedSize, GetConstraintAvailableSizes(BottomEditableProduct)) : null);
                    if (error != null)
                    {
                        info.ErrorText = error;
                        info.ErrorType = ErrorType.Critical;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the sizes allowed by constraints for the product, or null meaning no limit when
        /// there are none or any constraint has no size.
        /// </summary>
        private IList<ProductSize> GetConstraintAvailableSizes(Product product)
        {
            var sizes = sizeModifiersConstraints.Where(c => c.Product == product).Select(c => c.Size).ToList();
            if (!sizes.Any() || sizes.Any(s => s == null))
                return null;
            return sizes;
        }

        private void ValidateModifiers(Product selectedProduct,
            IEnumerable<DeliveryOrderModifierEditItemRecord> validatedModifiers,
            List<SizeModifiersConstraint> constraints,
            ErrorInfo info)
        {
            // Nothing is checked unless some constraint matches this product and the selected
            // size.
            if (!constraints.Any(c => c.Match(selectedProduct, SelectedSize)))
                return;

            // Only rows with a positive amount count as chosen; null amounts compare false and are
            // skipped.
            var modifiers = validatedModifiers.Where(m => m.Amount > decimal.Zero);
            // Among matching constraints the one with the fewest chosen forbidden rows is used, so
            // an error is raised only when every matching constraint forbids something chosen, the
            // same rule ModifierNotForbidden uses.
            var errorModifiers = constraints
                .Where(c => c.Match(selectedProduct, SelectedSize))
                .Select(c => new { Modifiers = modifiers.Where(m => c.ForbiddenModifiers.Contains<ProductTreeEntity>(m.ProductTreeEntity)) })
                .OrderBy(vc => vc.Modifiers.Count())
                .FirstOrDefault();
            if (errorModifiers != null && errorModifiers.Modifiers.Any())
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = String.Format(Resources.ModifiersForbiddenForSize, string.Join(", ", errorModifiers.Modifiers.Select(m => m.ProductTreeEntity.NameLocal)), SelectedSize);
            }
        }

        private ErrorInfo GetFirstItemWithError()
        {
            // Returns the first row error whose type is not None, in common, top, bottom order;
            // null if there is none.
            return GetAllModifiers()
                .Select(i => i.ValidateData())
                .FirstOrDefault(e => e != null && e.ErrorType != ErrorType.None);
        }

        /// <summary>
        /// Все модификаторы в виде объеденного списка
        /// </summary>
        private List<DeliveryOrderModifierEditItemRecord> GetAllModifiers()
        {
            return CommonModifiers
                .Concat(TopProductSpecificModifiers)
                .Concat(BottomProductSpecificModifiers).ToList();
        }

        #endregion

        #region События

        /// <summary>
        /// Called last in the constructor so the initial fill does not fire the handlers.
        /// </summary>
        private void Subscribe()
        {
            CommonModifiers.ListChanged += CommonModifiersOnListChanged;
            TopProductSpecificModifiers.ListChanged += TopProductSpecificModifiersOnListChanged;
            BottomProductSpecificModifiers.ListChanged += BottomProductSpecificModifiersOnListChanged;
        }

        private void CommonModifiersOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            // Handlers are re-attached on each list change so rows added by a rebuild also reprice
            // when their amount changes.
            UpdateModifiersListSubscriptions(CommonModifiers);
            CalculateModifiersSum();
            Changed(nameof(CommonModifersTotal));
            Changed(nameof(ResultSumByAllModifiers));
        }

        private void TopProductSpecificModifiersOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            UpdateModifiersListSubscriptions(TopProductSpecificModifiers);
            CalculateModifiersSum();
            Changed(nameof(TopProductModifersTotal));
            Changed(nameof(ResultSumByAllModifiers));
        }

        private void BottomProductSpecificModifiersOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            UpdateModifiersListSubscriptions(BottomProductSpecificModifiers);
            CalculateModifiersSum();
            Changed(nameof(BottomProductModifersTotal));
            Changed(nameof(ResultSumByAllModifiers));
        }

        /// <summary>
        /// Обновление подписок для модификаторов
        /// </summary>
        /// <remarks>Необходимо для обновления сумм при изменении количества</remarks>
        private void UpdateModifiersListSubscriptions(IEnumerable<DeliveryOrderModifierEditItemRecord> modifers)
        {
            // Assignment rather than += means calling this again for the same row keeps a single
            // callback.
            modifers.ForEach(i => { i.ActionOnAmountChanged = CalculateModifiersSum; });
        }

        /// <summary>
        /// Получить список моификаторов с суммами
        /// </summary>
        private void CalculateModifiersSum()
        {
            // Inside a batch nothing is priced; closing the outermost batch calls this method
            // again.
            if (ChildrenInBatchUpdate)
                return;

            // List change events are turned off while Sum values are written, so those writes do
            // not re-enter the ListChanged handlers that call this method.
            CommonModifiers.RaiseListChangedEvents = false;
            TopProductSpecificModifiers.RaiseListChangedEvents = false;
            BottomProductSpecificModifiers.RaiseListChangedEvents = false;

            if (!IsCompound)
            {
                CalculateModifiersSumForSingleItem();
            }
            else
            {
                CalculateModifiersSumForCompoundItem();
            }

            CommonModifiers.RaiseListChangedEvents = true;
            TopProductSpecificModifiers.RaiseListChangedEvents = true;
            BottomProductSpecificModifiers.RaiseListChangedEvents = true;
        }

        private static ModifierWrapper ConverToWrapper(DeliveryOrderModifierEditItemRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // Pricing needs a product; a group header row here throws.
            if (!(record.ProductTreeEntity is Product))
            {
                throw new InvalidOperationException("Can't convert modifier without product.");
            }

            if (!record.Amount.HasValue)
            {
                throw new InvalidOperationException("Can't convert modifier without amount");
            }

            return new ModifierWrapper(record.Id, (Product)record.ProductTreeEntity, (ProductGroup) record.ParentGroup?.ProductTreeEntity, record.Amount.Value, record.Price);
        }

        /// <summary>
        /// Hides the base Dispose and only detaches the three list handlers; the per-row amount
        /// callbacks are left as they are.
        /// </summary>
        public new void Dispose()
        {
            CommonModifiers.ListChanged -= CommonModifiersOnListChanged;
            TopProductSpecificModifiers.ListChanged -= TopProductSpecificModifiersOnListChanged;
            BottomProductSpecificModifiers.ListChanged -= BottomProductSpecificModifiersOnListChanged;
        }

        #endregion

        #region Поля

        /// <summary>    Блюдо. </summary>
        private Product topEditableProduct;
        /// <summary>    Блюдо. </summary>
        private Product bottomEditableProduct;
        
        /// <summary>
        /// Product being edited for a plain item; it stays null for compound items.
        /// </summary>
        private Product editableProduct;
        /// <summary>    Признак возможности редактирования модификаторов </summary>
        private readonly bool allowEditModifiers;

        /// <summary>    Заголовок. </summary>
        private string headerLabelText;
        /// <summary>   Выбранный размер </summary>
        private ProductSize selectedSize;

        /// <summary>    Заказанное блюдо. </summary>
        private OrderItemParentProductRecord baseOrderItem;
        /// <summary>    Признак возможности изменения размера </summary>
        private bool sizeCanBeChanged;
        /// <summary> Терминал для выбора модификаторов </summary>
        private readonly DeliveryTerminal deliveryTerminal;
        /// <summary> Дата, для которой выбираются модификаторы </summary>
        private readonly DateTime deliveryDate;
        /// <summary> Признак того, что блюдо разделено между двумя блюдами </summary>
        private bool isSplitted;
        /// <summary> Схема модификаторов </summary>
        private readonly ModifierSchema modifierSchema;
        /// <summary> Правила ограничения блюд размерами </summary>
        private readonly List<SizeModifiersConstraint> sizeModifiersConstraints;

        /// <summary>    На какой панели отображать общие модификаторы </summary>
        private DockStyle commonModifiersDockStyle;
        /// <summary>   На какой панели отображать суммарная строка для общих модификаторов </summary>
        private DockStyle commonModifiersTotalStringDockStyle;
        /// <summary>   На какой панели отображать модификаторы первого блюда </summary>
        private DockStyle topModifiersDockStyle;

        /// <summary>    Модификаторы первого блюда в компаунд блюда </summary>
        private readonly BindingList<DeliveryOrderModifierEditItemRecord> topProductSpecificModifiers = new BindingList<DeliveryOrderModifierEditItemRecord>();
        /// <summary>    Модификаторы второго блюда в компаунд блюда </summary>
        private readonly BindingList<DeliveryOrderModifierEditItemRecord> bottomProductSpecificModifiers = new BindingList<DeliveryOrderModifierEditItemRecord>();
        /// <summary>   Общие для блюда модификаторы</summary>
        private readonly BindingList<DeliveryOrderModifierEditItemRecord> commonModifiers = new BindingList<DeliveryOrderModifierEditItemRecord>();

        /// <summary>   Возможные размеры для блюда </summary>
        private readonly BindingList<ProductSize> availableSizes = new BindingList<ProductSize>();

        /// <summary>
        /// Products offered for the pieces of a compound item, filtered by terminal, date, schema
        /// and the scale of the selected size.
        /// </summary>
        private readonly BindingList<Product> availableProductsForPiece = new BindingList<Product>();

        /// <summary>   Текст кнпуи разделения/объединения блюда </summary>
        private string splitOrConcatItemButtonText;

        /// <summary>
        /// Last value written to ChildrenInBatchUpdate; the real nesting depth is kept in
        /// BatchUpdateCount.
        /// </summary>
        private bool childrenInBatchUpdate;

        /// <summary> Список доступных блюд </summary>
        private readonly IList<Product> allowedProducts;

        #endregion

        #region Конструктор

        /// <summary>
        /// Fills in the state in a fixed order: inputs, size, products and modifier lists, sizes
        /// and layout, then subscriptions; printed items may only be opened read-only.
        /// </summary>
        public ModifiersEditViewModel(
            OrderItemParentProductRecord baseOrderItem,
            DeliveryTerminal deliveryTerminal,
            DateTime deliveryDate,
            bool allowEditModifiers,
            IList<Product> allowedProducts,
            IEnumerable<SizeModifiersConstraint> sizeModifiersConstraints = null)
        {
            //Валидации входных данных
            if (baseOrderItem == null)
            {
                throw new ArgumentNullException("baseOrderItem");
            }

            if (allowedProducts == null)
            {
                throw new ArgumentNullException("allowedProducts");
            }

            if (baseOrderItem.IsDeleted)
            {
                throw new InvalidOperationException("Model can be created only for not deleted order item.");
            }

            if (baseOrderItem.IsPrinted && allowEditModifiers)
            {
                throw new InvalidOperationException("Printed item must be readonly.");
            }

            //Инициализация базовой информации, полученной из диалога
            this.deliveryTerminal = deliveryTerminal;
            this.deliveryDate = deliveryDate;
            this.allowEditModifiers = allowEditModifiers;
            this.baseOrderItem = baseOrderItem;
            // The constraints are copied into a new list, and a null argument becomes an empty
            // list, so later checks never see null.
            this.sizeModifiersConstraints = new List<SizeModifiersConstraint>(sizeModifiersConstraints ?? Enumerable.Empty<SizeModifiersConstraint>());
            this.allowedProducts = allowedProducts;
            // Set through the property, so SizeChanged and the piece filter run before the
            // products are known; both cope with null products.
            SelectedSize = baseOrderItem.Size;

            //Инфомрация для компаунд блюд
            bool showModifiersForm;
            if (baseOrderItem is CompoundOrderItemRecord compoundOrderItem)
            {
                modifierSchema = compoundOrderItem.ModifierSchema;
                // The split flag is set in the field, without raising change notifications, from
                // whether a secondary component exists.
                isSplitted = compoundOrderItem.SecondaryComponent != null;
                showModifiersForm = InitModifiers(compoundOrderItem);
            }
            else
            {
                isSplitted = false;
                showModifiersForm = InitModifiers((OrderItemRecord) baseOrderItem);
            }

            UpdateAvailableSizes();
            UpdateView();
            UpdateTitle();

            // When no default values were applied, CancelChanging is called on the view model;
            // otherwise the applied defaults stay as pending changes.
            if (!showModifiersForm)
            {
                CancelChanging();
            }
            Subscribe();
        }

        #endregion
    }
}
