/*
 * Immutable binding for a modifier product chosen on its own rather than through a group. The
 * constructor rejects a null product and stores each value, and every property returns its field
 * unchanged. ProductExtentions creates instances when converting a product's bindings, and again
 * when a schema redefinition replaces the free and default amounts while the other values are
 * copied over.
 */
namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
    /// <summary>
    /// Simple choice binding.
    /// </summary>
    internal class SimpleChoiceBinding : ISimpleChoiceBinding {
        /// <summary>
        /// The modifier product itself; it is never null after construction.
        /// </summary>
        private readonly Brarovo.Data.Product modifier;
        private readonly int minAmount;
        private readonly int maxAmount;
        private readonly int freeOfChargeAmount;
        private readonly int defaultAmount;
        /// <summary>
        /// Position of this modifier among the product's non-null bindings, counted together with
        /// group modifiers, as assigned by GetModifiers.
        /// </summary>
        private readonly int rank;
        /// <summary>
        /// Copied from ChoiceBinding.Splittable during conversion.
        /// </summary>
        private readonly bool isSplittable;

        /// <summary>
        /// Creates instance of <see cref="SimpleChoiceBinding"/>.
        /// </summary>
        /// <param name="modifier">Simple modifier.</param>
        /// <param name="minAmount">Minumum amount.</param>
        /// <param name="maxAmount">Maximum amount.</param>
        /// <param name="freeOfChargeAmount">Free modifier amount</param>
        /// <param name="defaultAmount">Default amount.</param>
        /// <param name="rank">Rank.</param>
        /// <param name="isSplittable">Is splittable modifier.</param>
        public SimpleChoiceBinding (
            Brarovo.Data.Product modifier,
            int minAmount,
            int maxAmount,
            int freeOfChargeAmount,
            int defaultAmount,
            int rank,
            bool isSplittable) {
            // Amounts are not validated; only the product is required, so any combination of
            // minimum, maximum and default is accepted.
            if (modifier == null) {
                throw new System.ArgumentNullException ("modifier");
            }

            this.modifier = modifier;
            this.minAmount = minAmount;
            this.maxAmount = maxAmount;
            this.freeOfChargeAmount = freeOfChargeAmount;
            this.defaultAmount = defaultAmount;
            this.rank = rank;
            this.isSplittable = isSplittable;
        }

        #region Implementation of ISimpleChoiceBinding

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
        public int Rank {
            get { return rank; }
        }

        /// <inheritdoc />
        public bool IsSplittable {
            get { return isSplittable; }
        }

        #endregion
    }
}
