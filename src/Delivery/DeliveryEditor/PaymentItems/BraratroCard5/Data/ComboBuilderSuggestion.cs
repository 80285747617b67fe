/*
 * Combo suggestion used when at least one combo group has no default item, so the user builds the
 * combo in the form. Only when the dialog closes with OK are the chosen products turned into a new
 * combo record, which is added for that record's person and repriced with its children.
 */
using System.Windows.Forms;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    internal class ComboBuilderSuggestion : BaseComboSuggestion
    {
        public ComboBuilderSuggestion(ComboEditModel specification) :
            base(specification)
        {
        }

        public override void Select(DeliveryEditController controller, DeliveryOrderEditRecord order)
        {
            using (var f = new ComboBuilderForm(this.Specification, order, controller))
            {
                // Cancelling or closing the dialog leaves the order untouched.
                if (f.ShowDialog() == DialogResult.OK)
                {
                    var comboRecord = ProcessComboBuilderResults(
                        ComboId,
                        this.Specification.ProgramId,
                        order,
                        f);
                    controller.AddDeliveryOrderItem(order, comboRecord, comboRecord.Person);
                    order.ItemRecords.ReplaceItems(comboRecord, comboRecord, order.SplitBetweenPersons);
                    controller.UpdateRecordPriceWithChildren(order, comboRecord);
                }
            }
        }
    }
}
