/*
 * Combo suggestion that is used when every combo group already has a default item. Selecting it
 * creates a combo builder form over the order and turns the products the form reports as replaced
 * into one combo record. That record is then added to the order for its person, and its price is
 * recalculated together with its children.
 */
using Brarovo.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    internal class AssembleComboSuggestion : BaseComboSuggestion
    {
        public AssembleComboSuggestion(ComboEditModel specification) :
            base(specification)
        {
        }

        public override void Select(DeliveryEditController controller, DeliveryOrderEditRecord order)
        {
            using (var f = new ComboBuilderForm(this.Specification, order, controller))
            {
                // With no replaced products there is nothing to assemble, so the order is left
                // unchanged.
                if (f.ReplacedProducts.IsEmpty())
                {
                    return;
                }

                var comboRecord = ProcessComboBuilderResults(
                    this.ComboId,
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
