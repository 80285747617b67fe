/*
 * Base for suggestions that are shown by their text and act on an order when selected. Two
 * suggestions are equal only when they have the same runtime type and the same text. The hash uses
 * the text alone, so derived classes can add fields to equality and equal objects still hash
 * alike.
 */
using System;
using System.Diagnostics;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    [DebuggerDisplay("{Text}")]
    internal abstract class DynamicSuggestion: IEquatable<DynamicSuggestion>
    {
        public abstract void Select(DeliveryEditController controller, DeliveryOrderEditRecord order);

        protected DynamicSuggestion(string text)
        {
            Text = text;
        }
        public string Text { get; }

        public virtual bool Equals(DynamicSuggestion other)
        {
            return other != null && this.GetType() == other.GetType() && this.Text == other.Text;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DynamicSuggestion);
        }

        public override int GetHashCode()
        {
            return this.Text.GetHashCode();
        }
    }
}
