/*
 * Read-only view of a single product choice with integer minimum, maximum, free-of-charge and
 * default amounts, a rank and splittability.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
    internal interface ISimpleChoiceBinding {

        Product Product { get; }

        int MinimumAmount { get; }

        int MaximumAmount { get; }

        int FreeOfChargeAmount { get; }

        int DefaultAmount { get; }

        int Rank { get; }

        bool IsSplittable { get; }
    }
}
