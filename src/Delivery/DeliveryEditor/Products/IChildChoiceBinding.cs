/*
 * Read-only view of one product choice within a group: its product, integer minimum, maximum,
 * free-of-charge and default amounts, and two flags.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products {
    internal interface IChildChoiceBinding {

        Product Product { get; }

        int MinimumAmount { get; }

        int MaximumAmount { get; }

        int FreeOfChargeAmount { get; }

        int DefaultAmount { get; }

        bool HideIfDefaultAmount { get;  }

        bool IsNotContainOwnRestrictions { get; }
    }
}
