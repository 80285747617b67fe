/*
 * Holds one modifier product's amount limits inside a group. The constructor stores every value
 * once, and each interface property returns its field unchanged, so an instance never changes
 * after creation. ProductExtentions builds instances from stored child bindings, from group
 * defaults, or as copies carrying merged free and default amounts.
 */
namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
    internal sealed class ChildChoiceBinding : IChildChoiceBinding {
        private readonly Brarovo.Data.Product modifier;
        private readonly int minAmount;
        private readonly int maxAmount;
        private readonly int freeOfChargeAmount;
        private readonly int defaultAmount;
        private readonly bool hideIfDefaultAmount;
        /// <summary>
        /// True for children built from group defaults in ConvertChildModifiers and false for those
        /// converted from their own binding. While no redefinition overrides the child, a true
        /// value lets the merge step swap in the group's merged free amount.
        /// </summary>
        private readonly bool isNotContainOwnRestrictions;

        /// <summary>
        /// Only the modifier is checked. Amounts are stored as given, with no ordering enforced
        /// between minimum, maximum and default.
        /// </summary>
        internal ChildChoiceBinding (Brarovo.Data.Product modifier, int minimumAmount, int maximumAmount, int freeOfChargeAmount, int defaultAmount, bool hideIfDefaultAmount, bool isNotContainOwnRestrictions) {
            if (modifier == null) {
                throw new System.ArgumentNullException ("modifier");
            }

            this.modifier = modifier;

            minAmount = minimumAmount;
            maxAmount = maximumAmount;
            this.freeOfChargeAmount = freeOfChargeAmount;
            this.defaultAmount = defaultAmount;
            this.hideIfDefaultAmount = hideIfDefaultAmount;
            this.isNotContainOwnRestrictions = isNotContainOwnRestrictions;
        }

        /// <inheritdoc />
        public Brarovo.Data.Product Product {
            get {
                if (modifier == null) {
                    throw new System.InvalidOperationException ("Product is null");
                }
                return modifier;
            }
        }

        /// <inheritdoc />
        public int MinimumAmount {
            get { return minAmount; }
        }

        /// <inheritdoc />
        public int MaximumAmount {
            get { return maxAmount; }
        }

        /// <inheritdoc />
        public int FreeOfChargeAmount {
            get { return freeOfChargeAmount; }
        }

        /// <inheritdoc />
        public int DefaultAmount {
            get { return defaultAmount; }
        }

        /// <inheritdoc />
        public bool HideIfDefaultAmount {
            get { return hideIfDefaultAmount; }
        }

        /// <inheritdoc />
        public bool IsNotContainOwnRestrictions {
            get { return isNotContainOwnRestrictions; }
        }
    }
}
