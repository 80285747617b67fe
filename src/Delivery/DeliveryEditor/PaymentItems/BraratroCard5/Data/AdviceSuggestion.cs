/*
 * Text-only suggestion: it carries just its display text, and selecting it leaves the order and
 * the controller untouched because Select has an empty body.
 */
using System.Diagnostics;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    [DebuggerDisplay("{Text}")]
    internal class AdviceSuggestion : DynamicSuggestion
    {
        public AdviceSuggestion(string suggestionText) :
            base(suggestionText)
        {
        }

        public override void Select(DeliveryEditController controller, DeliveryOrderEditRecord order)
        {
        }
    }
}
