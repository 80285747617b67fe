/*
 * Builds an editable combo model from a combo specification. Each specification product is matched
 * to the available products by code, and also by size name when one is given, and conversion
 * problems are collected along the way. The model is marked correct and its groups are filled only
 * when every group ends with at least one product and no size error was recorded. Otherwise the
 * collected messages are logged as a warning and Groups stays null. Nested ComboGroup and
 * ComboProduct records hold each group's products, with their price change, allowed size and
 * forbidden modifiers, which later feed a size constraint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Quarimex.Pos.Contracts.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    internal class ComboEditModel : EditRecord
    {
        /// <summary>
        /// One combo group: its products, an optional default item, and the identifiers of the
        /// source combo action and of the specification group.
        /// </summary>
        public class ComboGroup : EditRecord
        {
            public ComboGroup(Guid sourceComboActionId, ComboSpecification.ComboGroup specification,
                IEnumerable<ComboProduct> products, Guid? defaultItemId)
            {
                this.sourceComboActionId = sourceComboActionId;
                sourceSpecification = specification;
                Name = specification.Name;
                SourceId = specification.Id;
                Products = new BindingList<ComboProduct>(products.ToList());
                DefaultItemId = defaultItemId;
            }

            #region Public Properties

            public Guid sourceComboActionId { get; private set; }

            public ComboSpecification.ComboGroup sourceSpecification { get; private set; }

            public string Name { get; set; }

            public BindingList<ComboProduct> Products { get; set; }

            public Guid? DefaultItemId { get; private set; }

            public Guid SourceId { get; private set; }

            public IList<Product> AllowedProductsList
            {
                get { return Products.Select(p => p.Product).Distinct().ToList(); }
            }

            #endregion Public Properties

            [SuppressMessage("ReSharper", "ParameterHidesMember")]
            public override void GetPropertyError(string propertyName, ErrorInfo info)
            {
            }

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Group equality compares the products as sets, while the hash uses only the name,
            /// default item and source id, so equal groups still hash alike.
            /// </summary>
            public bool Equals(ComboGroup other)
            {
                return other != null && Name == other.Name && DefaultItemId == other.DefaultItemId && SourceId == other.SourceId &&
                       Products.SetEqual(other.Products);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as ComboGroup);
            }

            public override int GetHashCode()
            {
                return (((Name != null ? Name.GetHashCode() : 0)*397) ^ DefaultItemId.GetHashCode())*397 ^ SourceId.GetHashCode();
            }

            public static bool operator ==(ComboGroup left, ComboGroup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ComboGroup left, ComboGroup right)
            {
                return !Equals(left, right);
            }
        }

        /// <summary>
        /// One selectable product in a group. It holds its price change, the single size it is
        /// allowed in (null when the specification named no size) and the modifiers that may not be
        /// added to it.
        /// </summary>
        public class ComboProduct : EditRecord
        {
            public ComboProduct(Product product, decimal priceModifier, ProductSize allowedSize,
                IList<Product> forbiddenModifiers)
            {
                Product = product;
                PriceModificationAmount = priceModifier;
                AllowedSize = allowedSize;
                this.forbiddenModifiers = new List<Product>(forbiddenModifiers);
            }

            #region Public Properties

            public Product Product { get; private set; }

            public ProductSize AllowedSize { get; private set; }

            public decimal PriceModificationAmount { get; private set; }

            public string DisplayName
            {
                get { return Product.DisplayName; }
            }

            private decimal amount;

            /// <summary>
            /// Amount is the only mutable value and raises a change notification. It takes part in
            /// both equality and hashing.
            /// </summary>
            public decimal Amount
            {
                get { return amount; }
                set
                {
                    amount = value;
                    Changed("Amount");
                }
            }
            
            #region Forbidden modifiers

            private readonly List<Product> forbiddenModifiers;

            #endregion

            #endregion Public Properties

            /// <summary>
            /// Builds a fresh constraint on each call from the product, its allowed size and its
            /// forbidden modifiers.
            /// </summary>
            public SizeModifiersConstraint GetSizeConstraint()
            {
                return new SizeModifiersConstraint(Product, AllowedSize, forbiddenModifiers);
            }

            [SuppressMessage("ReSharper", "ParameterHidesMember")]
            public override void GetPropertyError(string propertyName, ErrorInfo info)
            {
            }

            public override string ToString()
            {
                return Product.ToString();
            }

            /// <summary>
            /// Forbidden modifiers are compared as sets, so their order does not matter; the hash
            /// leaves them out.
            /// </summary>
            public bool Equals(ComboProduct other)
            {
                return other != null && Product == other.Product && PriceModificationAmount == other.PriceModificationAmount &&
                       AllowedSize == other.AllowedSize && Amount == other.Amount &&
                       forbiddenModifiers.SetEqual(other.forbiddenModifiers);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as ComboProduct);
            }

            public override int GetHashCode()
            {
                return ((amount.GetHashCode() * 397 ^ Product.GetHashCode()) * 397 ^
                       (AllowedSize != null ? AllowedSize.GetHashCode() : 0)) * 397 ^
                       PriceModificationAmount.GetHashCode();
            }

            public static bool operator ==(ComboProduct left, ComboProduct right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ComboProduct left, ComboProduct right)
            {
                return !Equals(left, right);
            }
        }

        #region Private Fields

        /// <summary>
        /// fixedPrice is true only for the Set price modification type. price holds the
        /// specification's price modification amount whatever the type.
        /// </summary>
        private readonly bool fixedPrice;
        private readonly decimal price;
        private readonly BraratroCard5LogThrottleFilter log = BraratroCard5LogThrottleFilter.Instance;

        #endregion Private Fields

        #region Public Properties

        public ComboGroup[] Groups { get; private set; }

        public string Name { get; private set; }

        public string DynamicSuggestionText
        {
            get
            {
                // Example: with fixedPrice, the name Lunch and a price of 300, the text is the
                // resource format filled with Lunch and the money string for 300. Without
                // fixedPrice it is just Lunch.
                return fixedPrice ? string.Format(Resources.DynamicSuggestionCombo, Name, CurrencyHelper.MoneyToString(price)) : Name;
            }
        }

        /// <summary>
        /// True only after the constructor finishes without errors; Groups is null whenever this is
        /// false.
        /// </summary>
        public bool IsCorrect { get; private set; }

        public Guid SourceId { get; private set; }

        public Guid ProgramId { get; }

        #endregion

        #region Constructors

        public ComboEditModel(ComboSpecification specification, Guid programId, ICollection<Product> availableProducts, Dictionary<Guid, Guid?> defaultOrderItemIds)
        {
            var errors = new StringBuilder();
            this.Name = specification.Name;
            this.price = specification.PriceModification;
            this.fixedPrice = specification.PriceModificationType == ComboSpecification.ComboPriceModificationType.Set;
            this.SourceId = specification.SourceActionId;
            this.ProgramId = programId;
            var groups = new List<ComboGroup>();
            void errorAction(string e) => errors.AppendLine(e);
            foreach (var group in specification.Groups)
            {
                // ToList forces the lazy iterator to run now, so its errors are recorded before
                // the checks below. Null results are filtered out as a guard.
                var productsInGroup = group.Products
                                           .SelectMany(product => TryGetComboProduct(
                                                           availableProducts,
                                                           product,
                                                           group.Name,
                                                           errorAction)).
                                           Where(comboProduct => comboProduct != null)
                                           .ToList();
                // A null dictionary gives every group a null default item. A dictionary that is
                // given must hold every group id, because its indexer throws on a missing key.
                groups.Add(new ComboGroup(this.SourceId, group, productsInGroup, defaultOrderItemIds?[group.Id]));
            }

            // A group ends up empty when none of its codes match an available product. That is an
            // error for the whole combo, and the message names the first empty group through its
            // ToString, which returns the group name.
            if (groups.Any(g => g.Products.IsEmpty()))
            {
                errors.AppendLine(string.Format(Resources.ComboConversionError_EmptyGroup,
                    groups.First(g => g.Products.IsEmpty()), specification.Name));
                log.Warn(errors.ToString());
                return;
            }

            // A size error also rejects the combo, even when every group still has products.
            if (errors.Length > 0)
            {
                log.Warn(errors.ToString());
                return;
            }
            Groups = groups.ToArray();
            IsCorrect = true;
        }

        /// <summary>
        /// Lazy iterator that yields one ComboProduct for each available product matching the
        /// specification product, or yields nothing.
        /// </summary>
        private IEnumerable<ComboProduct> TryGetComboProduct(ICollection<Product> allProducts, ComboSpecification.ComboProduct product, string groupName, Action<String> addError)
        {
            // Codes are matched to product numbers while ignoring case.
            var materializedProductList = allProducts.Where(e => e.Num.Equals(product.Code, StringComparison.OrdinalIgnoreCase)).Memoize();
            // An unknown code only logs a warning and is skipped. It becomes an error only if it
            // leaves its group empty.
            if (materializedProductList.IsEmpty())
            {
                log.Warn($"Can not find combo product with code={product.Code}, product will be skiped");
                yield break;
            }
            // Each forbidden code may match several products, and only those of modifier type are
            // kept.
            var forbiddenModifiers = product.ForbiddenModifiersCodes
                .SelectMany(rm => allProducts.Where(p => ((Product)p).Num.Equals(rm, StringComparison.OrdinalIgnoreCase) &&
                                                         p.Type == ProductType.MODIFIER))
                .Where(p => p != null).ToList();
            // When no size is named, every product with the code is offered with a null allowed
            // size.
            if (string.IsNullOrWhiteSpace(product.Size))
            {
                foreach (var materializedProduct in materializedProductList)
                {
                    yield return new ComboProduct(materializedProduct, product.PriceModificationAmount, null, forbiddenModifiers);

                }
                yield break;
            }
            // Otherwise, only products with a scale that has a size named like product.Size
            // (ignoring case) are kept, each paired with its matching sizes. Example: code X
            // matches product A, whose scale has size L, and product B, which has no scale. For
            // size L only A is offered, with that size.
            var materializedProductsWithSizeList = materializedProductList.Where(p => p.ScaleOfProductOrModifierSchema != null)
                .Select(p => new {Product = p, Sizes = p.ScaleOfProductOrModifierSchema.GetSizes(p).Where(s=>s.NameLocal.Equals(product.Size, StringComparison.OrdinalIgnoreCase))})
                .Where(ps => ps.Sizes.Any()).Memoize();
            if(materializedProductsWithSizeList.IsEmpty())
            {
                // When no product has the requested size, an error is recorded, and that error
                // makes the whole model incorrect.
                addError(string.Format(Resources.ComboConversionError_Size, groupName, product.Code, product.Size));
            }
            else
            {
                foreach (var materializedProduct in materializedProductsWithSizeList)
                {
                    yield return new ComboProduct(materializedProduct.Product, product.PriceModificationAmount, materializedProduct.Sizes.First(), forbiddenModifiers);
                }
            }
        }

        #endregion Constructors

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        /// <summary>
        /// Groups are compared as sets, so their order does not matter.
        /// </summary>
        public bool Equals(ComboEditModel other)
        {
            return other != null && Name == other.Name && price == other.price && fixedPrice == other.fixedPrice &&
                   SourceId == other.SourceId &&
                   Groups.SetEqual(other.Groups);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ComboEditModel);
        }

        public override int GetHashCode()
        {
            return (((((Name != null ? Name.GetHashCode() : 0)*397) ^ IsCorrect.GetHashCode())*397) ^
                    SourceId.GetHashCode())*397 ^ price.GetHashCode();
        }
    }
}
