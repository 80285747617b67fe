/*
 * Immutable group modifier binding. The constructor fills get-only properties and keeps the child
 * list by reference, and ChildBindings exposes that list read-only. Rank is the group's position
 * among the product's filtered modifiers, counted in one sequence with the simple modifiers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
               internal sealed class GroupChoiceBinding : IGroupChoiceBinding {

        private readonly List<IChildChoiceBinding> childBindings;

        internal GroupChoiceBinding (
            Brarovo.Data.ProductGroup productGroup, int minAmount, int maxAmount, int freeOfChargeAmount, int rank,
            List<IChildChoiceBinding> children, bool isSplittable, bool childModifiersHaveMinMaxRestrictions) {
            ProductGroup = productGroup;
            MinimumAmount = minAmount;
            MaximumAmount = maxAmount;
            FreeOfChargeAmount = freeOfChargeAmount;
            Rank = rank;
            IsSplittable = isSplittable;
            childBindings = children;
            ChildModifiersHaveMinMaxRestrictions = childModifiersHaveMinMaxRestrictions;
        }

        /// <inheritdoc />
        public int MinimumAmount {
            get;
        }

        /// <inheritdoc />
        public int MaximumAmount {
            get;
        }

        /// <inheritdoc />
        public int FreeOfChargeAmount {
            get;
        }

        /// <inheritdoc />
        public int Rank {
            get;
        }

        /// <inheritdoc />
        public Brarovo.Data.ProductGroup ProductGroup {
            get;
        }

        /// <inheritdoc />
        public ReadOnlyCollection<IChildChoiceBinding> ChildBindings {
            // AsReadOnly wraps the list rather than copying it, so later changes to the list
            // passed to the constructor show through. A null list yields the shared empty
            // collection instead.
            get { return (childBindings != null ? childBindings.AsReadOnly () : EmptyChildren); }
        }

        /// <inheritdoc />
        public bool IsSplittable {
            get;
        }

        /// <inheritdoc />
        public bool ChildModifiersHaveMinMaxRestrictions {
            get;
        }

        /// <summary>
        /// One empty collection shared by every instance that has no children; because it is
        /// read-only, callers cannot add to it.
        /// </summary>
        private static readonly ReadOnlyCollection<IChildChoiceBinding> EmptyChildren = new List<IChildChoiceBinding> ().AsReadOnly ();
    }
}
