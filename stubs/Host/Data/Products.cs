// Stand-in for the back-office host's menu entities (Brarovo.Data): products, groups, sizes, scales, modifier schemas, the stop list.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brarovo.Data
{
    /// <summary>A node of the menu tree: a product or a group of products.</summary>
    public abstract class ProductTreeEntity : NamedEntity
    {
        /// <summary>
        /// The group holding the node. Not written to JSON (the group's Children hold the tree);
        /// whoever builds the tree sets it.
        /// </summary>
        [JsonIgnore]
        public ProductGroup Parent { get; set; }

        /// <summary>The groups above the node, from the root down to its parent.</summary>
        public IEnumerable<ProductGroup> GroupsHierarchy
        {
            get
            {
                var result = new List<ProductGroup>();
                for (var group = Parent; group != null; group = group.Parent)
                {
                    result.Insert(0, group);
                }

                return result;
            }
        }

        /// <summary>The modifier schema the node follows, if any.</summary>
        public ModifierSchema ModifierSchema { get; set; }
    }

    /// <summary>A group of the menu tree. It holds its child products and groups.</summary>
    public class ProductGroup : ProductTreeEntity
    {
        public List<ProductTreeEntity> Children { get; set; } = new List<ProductTreeEntity>();

        /// <summary>The group's child products of the given type that are not deleted.</summary>
        public IEnumerable<Product> GetNotDeletedChilds(ProductType type) =>
            Children.OfType<Product>().Where(p => !p.Deleted && Equals(p.Type, type));
    }

    /// <summary>A dish, a good, a modifier or a service of the menu.</summary>
    public class Product : ProductTreeEntity
    {
        public string Num { get; set; }

        public string Description { get; set; }

        /// <summary>The name shown in lists: the article number (where there is one) and the name.</summary>
        public string DisplayName => string.IsNullOrEmpty(Num) ? Name : Num + " " + Name;

        /// <summary>Whether one of the product's modifiers (its own or its schema's) must be chosen.</summary>
        public bool ContainsRequiredModifier =>
            (ModifierSchema != null ? ModifierSchema.Modifiers : Modifiers).Any(m => m != null && m.MinimumAmount > 0);

        public ProductType Type { get; set; }

        public ProductCategory Category { get; set; }

        /// <summary>The product's place among its group's children.</summary>
        public int Position { get; set; }

        public decimal? DefaultSalePrice { get; set; }

        /// <summary>Whether the product is in the menu where no price list says otherwise.</summary>
        public bool DefaultIncludedInMenu { get; set; }

        /// <summary>Sold at the cash desk only (not for delivery).</summary>
        public bool CanBuyFromCashdesk { get; set; }

        /// <summary>Charged by the time spent (billiards and the like).</summary>
        public bool IsTimePayProduct { get; set; }

        /// <summary>For a modifier: its amount does not grow with its parent's amount.</summary>
        public bool AmountIndependentOfParentAmount { get; set; }

        /// <summary>Sold from its stock balance as a whole (counts once in cooking time).</summary>
        public bool UseBalanceForSell { get; set; }

        public CookingPlaceType PlaceType { get; set; }

        /// <summary>Cooked together with the main dish (takes no cooking time of its own).</summary>
        public bool CookWithMainDish { get; set; }

        /// <summary>The cooking time outside peak hours, in milliseconds, where the product has its own.</summary>
        public long? CookingTimeNormal { get; set; }

        /// <summary>The cooking time in peak hours, in milliseconds, where the product has its own.</summary>
        public long? CookingTimePeak { get; set; }

        /// <summary>The product's own size scale; where it has none, the modifier schema's.</summary>
        public ProductScale ProductScale { get; set; }

        public ProductScale ScaleOfProductOrModifierSchema => ProductScale ?? ModifierSchema?.ProductScale;

        /// <summary>The default size of the product's scale.</summary>
        public ProductSize DefaultSize => ScaleOfProductOrModifierSchema?.DefaultProductSize;

        /// <summary>
        /// The sizes the product is sold in: its scale's sizes less the deleted and disabled ones.
        /// A product without a scale is sold "without a size": one null entry.
        /// </summary>
        public List<ProductSize> ProductSizes
        {
            get
            {
                var scale = ScaleOfProductOrModifierSchema;
                return scale == null
                    ? new List<ProductSize> { null }
                    : scale.Sizes.Where(s => !s.Deleted && !DisabledSizes.Contains(s)).ToList();
            }
        }

        /// <summary>Sizes of the scale this product may not be sold in.</summary>
        public List<ProductSize> DisabledSizes { get; set; } = new List<ProductSize>();

        /// <summary>The product's own modifiers (used where it follows no schema).</summary>
        public List<ChoiceBinding> Modifiers { get; set; } = new List<ChoiceBinding>();

        /// <summary>The product's changes to its schema's modifiers (free and default amounts).</summary>
        public List<ChoiceBinding> ModifierSchemaRedefinitions { get; set; } = new List<ChoiceBinding>();
    }

    /// <summary>The accounting category of a product.</summary>
    public class ProductCategory : NamedEntity
    {
    }

    /// <summary>A set of sizes (small, medium, large …) a product may be sold in.</summary>
    public class ProductScale : NamedEntity
    {
        public ProductSize DefaultProductSize { get; set; }

        public List<ProductSize> Sizes { get; set; } = new List<ProductSize>();

        /// <summary>The scale's sizes the product may be sold in (not deleted, not disabled for it).</summary>
        public IEnumerable<ProductSize> GetSizes(Product product) =>
            Sizes.Where(s => !s.Deleted && !product.DisabledSizes.Contains(s));
    }

    /// <summary>A size of a scale.</summary>
    public class ProductSize : NamedEntity
    {
        public ProductScale ProductScale { get; set; }

        /// <summary>Lower comes first where a size has to be picked.</summary>
        public int Priority { get; set; }
    }

    /// <summary>A named set of modifiers (and a size scale) products may follow.</summary>
    public class ModifierSchema : NamedEntity
    {
        /// <summary>Products of the schema may be split (half-and-half compound items).</summary>
        public bool SplittableProduct { get; set; }

        public ProductScale ProductScale { get; set; }

        public List<ChoiceBinding> Modifiers { get; set; } = new List<ChoiceBinding>();
    }

    /// <summary>
    /// A modifier of a product or schema: a single modifier product, or a group of them with the
    /// rules for its children.
    /// </summary>
    public class ChoiceBinding
    {
        /// <summary>A <see cref="Product"/> or a <see cref="ProductGroup"/>.</summary>
        public ProductTreeEntity Modifier { get; set; }

        public int MinimumAmount { get; set; }

        public int MaximumAmount { get; set; }

        public int FreeOfChargeAmount { get; set; }

        public int DefaultAmount { get; set; }

        public bool HideIfDefaultAmount { get; set; }

        public bool Splittable { get; set; }

        public bool ChildModifiersHaveMinMaxRestrictions { get; set; }

        /// <summary>For a group: the bindings of its children.</summary>
        public List<ChoiceBinding> ChildModifiers { get; set; } = new List<ChoiceBinding>();

        public bool IsSimpleModifier => Modifier is Product;
    }

    /// <summary>How much of a product a terminal has left (a stop-list entry).</summary>
    public class DeliveryStopListItem : Entity
    {
        /// <summary>Raised by the server each time it stores the entry.</summary>
        public int Revision { get; set; }

        public Product Product { get; set; }

        public DeliveryTerminal DeliveryTerminal { get; set; }

        public Guid DeliveryTerminalId { get; set; }

        public decimal Balance { get; set; }
    }

    /// <summary>The name of a product in a size.</summary>
    public static class ProductSizeKey
    {
        public static string AsString(Product product, ProductSize size) => AsString(product?.NameLocal, size?.NameLocal);

        public static string AsString(string productName, string sizeName) =>
            string.IsNullOrEmpty(sizeName) ? productName : productName + " (" + sizeName + ")";
    }

    /// <summary>Where a product is cooked (kitchen, bar, pizza oven …).</summary>
    public class CookingPlaceType : NamedEntity
    {
        /// <summary>The cooking time of a product without its own, outside peak hours, in milliseconds.</summary>
        public long DefaultCookingTimeMillis { get; set; }

        /// <summary>The same in peak hours.</summary>
        public long DefaultCookingTimePeakMillis { get; set; }
    }
}
