/*
 * Read-only view of a product-group choice: its group, a read-only collection of child bindings,
 * integer minimum, maximum and free-of-charge amounts, a rank, splittability, and whether child
 * modifiers have min/max limits.
 */
using System.Collections.ObjectModel;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
    internal interface IGroupChoiceBinding {

        ProductGroup ProductGroup { get; }

        ReadOnlyCollection<IChildChoiceBinding> ChildBindings { get; }

        int MinimumAmount { get; }

        int MaximumAmount { get; }

        int FreeOfChargeAmount { get; }

        int Rank { get; }

        bool IsSplittable { get; }

        bool ChildModifiersHaveMinMaxRestrictions { get; }
    }
}
