/*
 * Shared base for suggestions that turn order items into a combo. The static factory picks the
 * concrete kind from the combo model. Both kinds, and the edit overload here, pass a
 * ComboBuilderForm to ProcessComboBuilderResults, which removes the replaced items and builds the
 * new ComboOrderItemRecord. Callers then place that record in the order and reprice it. Equality
 * adds the combo model to the type-and-text check of the base class.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Common;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    internal abstract class BaseComboSuggestion : DynamicSuggestion
    {
        protected readonly ComboEditModel Specification;

        protected BaseComboSuggestion(ComboEditModel specification)
            : base(specification.DynamicSuggestionText)
        {
            this.Specification = specification;
        }

        public static BaseComboSuggestion CreateSuggestion(ComboEditModel specification)
        {
           // If every group has a default item, an AssembleComboSuggestion is returned. If even
           // one group lacks a default item, a ComboBuilderSuggestion is returned and the user
           // picks the products.
           return specification.Groups.All(g => g.DefaultItemId.HasValue) ? new AssembleComboSuggestion(specification)
                : (BaseComboSuggestion)new ComboBuilderSuggestion(specification);
        }
        public Guid ComboId => Specification.SourceId;

        /// <summary>
        /// Edits an existing combo by showing the form. Only when the form closes with OK is the
        /// old record swapped for a rebuilt one that keeps its Id and person. The predefined price
        /// is updated first and the price with children after it.
        /// </summary>
        public void Select(DeliveryEditController controller, DeliveryOrderEditRecord order, ComboOrderItemRecord comboRecord)
        {
            using (var comboBuilder = new ComboBuilderForm(this.Specification, order, controller))
            {
                if (comboBuilder.ShowDialog() == DialogResult.OK)
                {
                    var newComboRecord = ProcessComboBuilderResults(ComboId, Specification.ProgramId, order, comboBuilder, comboRecord);

                    order.ItemRecords.ReplaceItems(comboRecord, newComboRecord, order.SplitBetweenPersons);
                    newComboRecord.UpdatePredefinedPrice(order);
                    controller.UpdateRecordPriceWithChildren(order, newComboRecord);
                }
            }
        }

        protected static ComboOrderItemRecord ProcessComboBuilderResults(Guid comboSourceId, Guid programId, DeliveryOrderEditRecord order, ComboBuilderForm comboBuilder, ComboOrderItemRecord comboRecord = null)
        {
            using (BindingListHelper.GetBulkWrapper(order.ItemRecords))
            {
                var itemsToRemove = comboBuilder.ReplacedProducts.ToArray();

                foreach (var orderItemRecord in itemsToRemove)
                {
                    order.ItemRecords.RemoveItem(orderItemRecord);
                }

                // The person is chosen in this order: the edited combo's person; else the first
                // removed item whose person is set and is not the root; else the person of the
                // current empty record; else the order's first person when no empty record exists.
                PersonRecord person;
                if (comboRecord != null)
                {
                    person = comboRecord.Person;
                }
                else if (itemsToRemove.Any(oi => oi.Person != null && !oi.Person.IsRoot))
                {
                    person = itemsToRemove.First(oi => oi.Person != null && !oi.Person.IsRoot).Person;
                }
                else
                {
                    person = order.ItemRecords.ExistsEmptyRecord ? order.ItemRecords.GetCurrentEmptyRecord().Person : order.ItemRecords.GetFirstPerson();
                }
                var price = default(decimal);
                price = comboBuilder.GetComboPrice();
                // The record reuses the edited combo's Id, or gets a new Guid for a new combo. Its
                // name comes from the order's combo specification with this source id, and Single
                // throws unless exactly one specification matches.
                var newComboRecord = new ComboOrderItemRecord(comboRecord?.Id ?? Guid.NewGuid(), order.ComboSpecifications.Single(cs => cs.SourceActionId == comboSourceId).Name, comboSourceId, programId,
                    comboBuilder.SelectedProducts,
                    person,
                    price);
               
                return newComboRecord;
            }

        }

        public override bool Equals(DynamicSuggestion other)
        {
            return base.Equals(other) && other is BaseComboSuggestion && Specification.Equals(((BaseComboSuggestion)other).Specification);
        }

        public bool Equals(BaseComboSuggestion other)
        {
            return base.Equals(other) && Specification.Equals(other.Specification);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BaseComboSuggestion);
        }

        public override int GetHashCode()
        {
            return (Text.GetHashCode() * 397) ^ Specification.GetHashCode();
        }
    }
}
