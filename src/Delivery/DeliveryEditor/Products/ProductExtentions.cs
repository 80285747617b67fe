/*
 * Turns a product's ChoiceBinding list into simple and group binding objects, merges a modifier
 * schema with the product's redefinitions, decides when a free grouped modifier is hidden, and
 * checks product sizes against the product's scale. The merge methods call GetModifiers on either
 * the product's own modifiers or the schema's, then rebuild the bindings whose free or default
 * amounts are redefined. GetModifiers ranks the list and splits it by type, and
 * ConvertGroupModifier builds each group's children through ConvertChildModifiers and
 * ConvertChildModifier. IsModifierHidden rebuilds the merged groups on every call, and the size
 * methods rely on ScaleOfProductOrModifierSchema and DisabledSizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products
{
    /// <summary>
    /// Product extensions, specific for delivery.
    /// </summary>
    internal static class ProductExtentions
    {
        /// <summary>
        /// Gets modifiers, containing schema modifiers with additions.
        /// </summary>
        public static List<ISimpleChoiceBinding> GetMergedSimpleModifiersFromSchemaAndAdditions (this Product product)
        {
            // The schema is used only when both the schema and its redefinitions exist. With a
            // schema but null redefinitions, the product's own Modifiers list is converted
            // instead.
            if (product.ModifierSchema == null || product.ModifierSchemaRedefinitions == null) {
                return product.Modifiers.GetModifiers().Item1 ?? new List<ISimpleChoiceBinding>();
            }
            var schemaModifiers = product.ModifierSchema.Modifiers.GetModifiers().Item1 ?? new List<ISimpleChoiceBinding>();
            return schemaModifiers.Select (simpleModifier => {
                // SingleOrDefault throws InvalidOperationException if two simple redefinitions
                // target the same product. Only free and default amounts are overridden: schema
                // min 0, max 3, free 1, default 0 with a redefinition of free 2, default 1 gives
                // 0, 3, 2, 1, keeping the schema's rank and splittable flag.
                var addition = product.ModifierSchemaRedefinitions.SingleOrDefault (
                    a => a.IsSimpleModifier && a.Modifier.Equals (simpleModifier.Product));
                return addition == null
                    ? simpleModifier
                    : new SimpleChoiceBinding (
                        simpleModifier.Product, simpleModifier.MinimumAmount, simpleModifier.MaximumAmount,
                        addition.FreeOfChargeAmount, addition.DefaultAmount, simpleModifier.Rank, simpleModifier.IsSplittable
                    );
            }).ToList ();
        }

        /// <summary>
        /// Gets modifiers, containing schema modifiers with additions.
        /// </summary>
        public static List<IGroupChoiceBinding> GetMergedGroupModifiersFromSchemaAndAdditions (this Product product) {
            // Same fallback as the simple version: without both a schema and redefinitions, the
            // product's own groups are returned unmerged.
            if (product.ModifierSchema == null || product.ModifierSchemaRedefinitions == null) {
                return product.Modifiers.GetModifiers().Item2 ?? new List<IGroupChoiceBinding> ();
            }
            var schemaModifiers = product.ModifierSchema.Modifiers.GetModifiers().Item2 ?? new List<IGroupChoiceBinding> ();
            return schemaModifiers.Select (groupModifier => {
                var groupAddition = product.ModifierSchemaRedefinitions.SingleOrDefault (
                    a => a.Modifier.Equals (groupModifier.ProductGroup));
                // The redefinition's free amount replaces the group's. It is also handed below to
                // children that have no restrictions of their own.
                var groupFreeOfChargeAmount = groupAddition == null ? groupModifier.FreeOfChargeAmount : groupAddition.FreeOfChargeAmount;
                var children = groupModifier.ChildBindings.Select (childModifier => {
                    groupAddition = product.ModifierSchemaRedefinitions.SingleOrDefault (
                        a => Equals (a.Modifier, groupModifier.ProductGroup));
                    // A child override is searched only within the matching group redefinition, by
                    // child product. No group redefinition, or no ChildModifiers on it, means no
                    // override.
                    var childAddition = groupAddition == null || groupAddition.ChildModifiers == null
                                            ? null
                                            : groupAddition.ChildModifiers.SingleOrDefault (a => a.Modifier.Equals (childModifier.Product));
                    // There are three outcomes. An override gives the child its free and default
                    // amounts. Without one, a child built from group defaults is rebuilt with the
                    // merged group free amount; for example, a schema group free of 2 redefined to
                    // 4 gives such a child free 4. Any other child is reused as is.
                    return childAddition == null
                               ? (childModifier.IsNotContainOwnRestrictions
                                      ? (IChildChoiceBinding)new ChildChoiceBinding (
                                          childModifier.Product, childModifier.MinimumAmount, childModifier.MaximumAmount,
                                          groupFreeOfChargeAmount, childModifier.DefaultAmount, childModifier.HideIfDefaultAmount, true)
                                      : childModifier)
                               : new ChildChoiceBinding (
                                   childModifier.Product, childModifier.MinimumAmount, childModifier.MaximumAmount, childAddition.FreeOfChargeAmount, childAddition.DefaultAmount,
                                   childModifier.HideIfDefaultAmount, childModifier.IsNotContainOwnRestrictions
                               );
                }).ToList ();
                // Every group is rebuilt even without a redefinition. It keeps the schema's min,
                // max, rank and flags but carries the merged free amount and merged children.
                return (IGroupChoiceBinding)new GroupChoiceBinding (
                    groupModifier.ProductGroup, groupModifier.MinimumAmount, groupModifier.MaximumAmount,
                    groupFreeOfChargeAmount, groupModifier.Rank, children, groupModifier.IsSplittable, groupModifier.ChildModifiersHaveMinMaxRestrictions
                );
            }).ToList ();
        }

        /// <summary>
        /// Проверяет, должен ли модификатор быть скрытым в интерфейсах. 
        /// Например модификаторы со значением HIDE_IF_DEFAULT_AMOUNT скрыты при количестве, равном количеству по умолчанию.
        /// </summary>
        public static bool IsModifierHidden (this Product parentProduct, DeliveryOrderItemModifier modifier) {
            // отсеим модификаторы платные или без родительской группы
            if (modifier.Price != decimal.Zero || modifier.ModifierGroup == null) {
                // Paid modifiers and modifiers outside a group are never hidden.
                return false;
            }

            // The full merge is recomputed on each call, and a duplicate group match makes
            // SingleOrDefault throw.
            var group = parentProduct.GetMergedGroupModifiersFromSchemaAndAdditions ().SingleOrDefault (g => g.ProductGroup.Equals (modifier.ModifierGroup));
            if (group == null) {
                return false;
            }

            var childBinding = group.ChildBindings.SingleOrDefault (c => c.Product.Equals (modifier.Product));
            if (childBinding == null) {
                return false;
            }

            // Example: a child with HideIfDefaultAmount set and default 1 is hidden at amount 1
            // and shown at amount 2.
            return childBinding.HideIfDefaultAmount && modifier.Amount == childBinding.DefaultAmount;
        }

        /// <summary>
        /// Converts list of product / group product modifiers to simple choice bindings and group choice bindings.
        /// </summary>
        private static Tuple<List<ISimpleChoiceBinding>, List<IGroupChoiceBinding>> GetModifiers (this List<ChoiceBinding> modifiers) {
            // A null list yields two empty lists rather than null.
            if (modifiers == null) {
                return Tuple.Create (new List<ISimpleChoiceBinding> (), new List<IGroupChoiceBinding> ());
            }
            // Null bindings and bindings without a Modifier are dropped before indexing, so rank
            // counts only kept entries and runs across simple and group modifiers together. For
            // example, [simple A, null, group B, simple C] gives A rank 0, B rank 1 and C rank 2.
            var filterZipPairModifiers = modifiers
                .Where (m => m != null && m.Modifier != null)
                .Select ((m, index) => new { ChoiceBinding = m, Rank = index })
                .ToList ();
            // An entry matching neither type check still uses up a rank but appears in neither
            // list.
            var simpleModifiers = filterZipPairModifiers
                .Where (pair => pair.ChoiceBinding.Modifier is Product)
                .Select (pair => ConvertSimpleModifier (pair.ChoiceBinding, pair.Rank))
                .ToList ();
            var groupModifiers = filterZipPairModifiers
                .Where (pair => pair.ChoiceBinding.Modifier is ProductGroup)
                .Select (pair => ConvertGroupModifier (pair.ChoiceBinding, pair.Rank))
                .ToList ();

            return Tuple.Create (
                simpleModifiers.Count == 0 ? new List<ISimpleChoiceBinding> () : simpleModifiers,
                groupModifiers.Count == 0 ? new List<IGroupChoiceBinding> () : groupModifiers
            );
        }

        /// <summary>
        /// Конвертирует обычный модификатор  в <see cref="ISimpleChoiceBinding"/>.
        /// </summary>
        private static ISimpleChoiceBinding ConvertSimpleModifier (ChoiceBinding choiceBinding, int rank) {
            var product = choiceBinding.Modifier as Product;
            if (product == null) {
                throw new NullReferenceException ("product");
            }
            return new SimpleChoiceBinding (
                product, choiceBinding.MinimumAmount, choiceBinding.MaximumAmount, choiceBinding.FreeOfChargeAmount, choiceBinding.DefaultAmount,
                rank, choiceBinding.Splittable
            );
        }

        /// <summary>
        /// Конвертирует модификатор-группу в <see cref="IGroupChoiceBinding"/>.
        /// </summary>
        private static IGroupChoiceBinding ConvertGroupModifier (ChoiceBinding groupBinding, int rank) {
            var productGroup = groupBinding.Modifier as ProductGroup;
            if (productGroup == null) {
                throw new NullReferenceException ("productGroup");
            }
            // Children receive the group's restriction flag, maximum and free amount, which
            // ConvertChildModifier uses when the flag is off.
            var childBindings = ConvertChildModifiers (
                groupBinding, productGroup, groupBinding.ChildModifiersHaveMinMaxRestrictions, groupBinding.MaximumAmount,
                groupBinding.FreeOfChargeAmount
            );
            return new GroupChoiceBinding (
                productGroup, groupBinding.MinimumAmount, groupBinding.MaximumAmount, groupBinding.FreeOfChargeAmount, rank, childBindings,
                groupBinding.Splittable, groupBinding.ChildModifiersHaveMinMaxRestrictions
            );
        }

        /// <summary>
        /// Конвертирует модификаторы в <see cref="IChildChoiceBinding"/>.
        /// </summary>
        private static List<IChildChoiceBinding> ConvertChildModifiers (
            ChoiceBinding groupChoiceBinding, ProductGroup productGroup,
            bool withMinMaxRestrictions, int groupMaxAmount, int groupFreeOfChargeAmount
        ) {
            // Left outer join: each non-deleted MODIFIER child of the group appears, paired with
            // its explicit binding or with null. Bindings for products that are not such children
            // are dropped, and two bindings for one product yield two entries.
            var selectedPairs =
                from product in productGroup.GetNotDeletedChilds (ProductType.MODIFIER)
                join childBinding in groupChoiceBinding.ChildModifiers ?? new List<ChoiceBinding> ()
                    on product equals childBinding.Modifier into products
                from childBinding in products.DefaultIfEmpty ()
                select new { product, childBindings = childBinding };

            return selectedPairs.Select (a => {
                if (a.childBindings == null) {
                    // An unbound child gets min 0, the group's maximum and free amount, default 0
                    // and no hiding, and is marked as having no restrictions of its own.
                    IChildChoiceBinding childChoiceBindingDefault = new ChildChoiceBinding (a.product, 0, groupChoiceBinding.MaximumAmount, groupChoiceBinding.FreeOfChargeAmount, 0, false, true);
                    return childChoiceBindingDefault;
                } else {
                    return ConvertChildModifier (a.childBindings, withMinMaxRestrictions, groupMaxAmount, groupFreeOfChargeAmount);
                }
            }).Where (childBinding => childBinding.MaximumAmount > 0).
                OrderBy (item => item.Product.Position).
                ThenBy (item => item.Product.Name).
                ToList ();
        }

        /// <summary>
        /// Конвертирует модификатор-'ребенка' в <see cref="IChildChoiceBinding"/>.
        /// </summary>
        private static IChildChoiceBinding ConvertChildModifier (ChoiceBinding choiceBinding, bool withMinMaxRestrictions, int groupMaxAmount, int groupFreeOfChargeAmount) {
            int min, max, free;
            // With restrictions, the child's own limits apply; otherwise min is 0 and the group's
            // maximum and free amount are used. For example, group max 5, free 2 and child max 1,
            // free 0 give 0, 5, 2 when the flag is off. The default amount always comes from the
            // child binding.
            if (withMinMaxRestrictions) {
                min = choiceBinding.MinimumAmount;
                max = choiceBinding.MaximumAmount;
                free = choiceBinding.FreeOfChargeAmount;
            } else {
                min = 0;
                max = groupMaxAmount;
                free = groupFreeOfChargeAmount;
            }
            // Hiding is kept only for a nonzero default amount, so a child converted here with
            // default 0 is never hidden by IsModifierHidden. The cast throws InvalidCastException
            // if the bound modifier is not a Product.
            var hideIfDefaultAmount = choiceBinding.DefaultAmount != 0 && choiceBinding.HideIfDefaultAmount;
            return new ChildChoiceBinding ((Product)choiceBinding.Modifier, min, max, free, choiceBinding.DefaultAmount, hideIfDefaultAmount, false);
        }
        
        /// <summary>
        /// Валидация размера продукта.
        /// </summary>
        /// <param name="product">Продукт.</param>
        /// <param name="productSize">Размзер продукта.</param>
        /// <param name="availableSizes">Список доступных размеров для продукта. Если список не задан, то используется стандартный.</param>
        /// <returns>Текст ошибки либо null.</returns>
        public static string ValidateSizeForProduct (
            this Product product, ProductSize productSize, IList<ProductSize> availableSizes = null
        )
        {
            // A null product is treated as valid and returns no message.
            if (product == null) {
                return null;
            }

            // When no list is supplied, the available sizes come from the product's scale minus
            // its disabled sizes.
            if (availableSizes == null) {
                availableSizes = product.ScaleOfProductOrModifierSchema.GetAvailableSizes (product.DisabledSizes);
            }

            // A missing size is an error only when some size is available. With no available
            // sizes, a null size passes and reaches the final null.
            if (productSize == null && availableSizes.Any ())
                return Resources.ProductSizeMustBeSet;
            if (productSize != null && !availableSizes.Contains (productSize)) {
                return string.Format (
                    Resources.ProductSizeNotAvailable, product.NameLocal, productSize.NameLocal
                );
            }
            if (productSize != null && availableSizes.IsEmpty ()) {
                return string.Format (Resources.CannotAddScaledProductWithoutCompatibleSizesMessageFormat, product.NameLocal, productSize.NameLocal);
            }
            return null;
        }

        /// <summary>
        /// Получение размера для блюда по умолчанию (доступного).
        /// </summary>
        /// <param name="product">Блюдо, для которого запрашивается размер.</param>
        /// <returns>Размер по умолчанию, либо null.</returns>
        public static ProductSize GetAvailableDefaultSize (this Product product)
        {
            if (product == null) {
                throw new ArgumentNullException ("product");
            }
            if (product.ScaleOfProductOrModifierSchema == null) {
                return null;
            }
            // Delegates the choice to the scale, excluding the product's disabled sizes.
            return product.ScaleOfProductOrModifierSchema.GetAvailableDefaultSize (product.DisabledSizes);
        }

        /// <summary>
        /// Проверка, доступен ли данный размер для данного продукта.
        /// </summary>
        public static bool IsProductSizeAvailable (this Product product, ProductSize productSize) {
            if (product == null) {
                throw new ArgumentNullException ("product");
            }
            var availableSizes = product.ScaleOfProductOrModifierSchema;
            // No scale and no size means available; exactly one of them missing means not
            // available.
            if (availableSizes == null && productSize == null) {
                return true;
            }
            if (availableSizes == null || productSize == null) {
                return false;
            }
            // Otherwise the size must be undeleted, belong to this product's scale and not be
            // disabled for the product.
            return !productSize.Deleted && Equals (productSize.ProductScale, availableSizes) && !product.DisabledSizes.Contains (productSize);
        }
    }
}
