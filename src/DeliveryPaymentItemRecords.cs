/*
 * Holds a delivery order's payment records as a binding list that keeps one empty placeholder
 * record, with PaymentType null, for entering a new payment. Adding, removing and replacing
 * records each restore that placeholder, and the sums and filters skip it.
 */
namespace Brarovo.Plugin.Delivery {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Framework.Common;

    /// <summary>
    /// Записи об оплате
    /// </summary>
    internal class DeliveryPaymentItemRecords : BindingList<DeliveryPaymentItemRecord> {
        private readonly DeliveryOrderEditRecord deliveryOrderEditRecord;

        /// <summary>
        /// Leaves the edit record null, so any placeholder this list creates also gets a null edit
        /// record.
        /// </summary>
        protected DeliveryPaymentItemRecords() {
        }

        public DeliveryPaymentItemRecords(DeliveryOrderEditRecord deliveryOrderEditRecord) {
            this.deliveryOrderEditRecord = deliveryOrderEditRecord;
        }

        /// <summary>
        /// The sum
        /// </summary>
        public decimal Sum() => GetNotEmpty().Sum(i => i.Sum);

        /// <summary>
        /// Get the sum of items of non-cash payment types with IsExternal == true
        /// </summary>
        /// <returns>Sum of all external non-cash payment items</returns>
        public decimal SumNonCashExternal() => GetNotEmpty().Where(i => i.IsExternal && !i.IsCashPaymentItem()).Sum(i => i.Sum); 

        public IEnumerable<DeliveryPaymentItemRecord> GetNotEmpty() {
            return this.Where(p => !p.IsEmpty);
        }

        public IEnumerable<DeliveryPaymentItemRecord> GetNotEmptyExclude(DeliveryPaymentItemRecord record) {
            // Records are matched by Id, not by reference.
            return GetNotEmpty().Where(r => r.Id != record.Id);
        }

        public void AddRecord(DeliveryPaymentItemRecord record) {
            // SingleOrDefault throws InvalidOperationException if more than one empty record is
            // present.
            var emptyRecord = this.SingleOrDefault(p => p.IsEmpty);
            if (emptyRecord != null) {
                var index = IndexOf(emptyRecord);
                // Inserting at the placeholder's index puts the new record just before it, so the
                // placeholder stays after the filled records and no new one is needed.
                InsertItem(index, record);
            }
            else {
                // With no placeholder present, the record goes at the end and a fresh placeholder
                // is appended after it.
                Add(record);
                AddEmptyRecordIfNotExists();
            }
        }

        public void RemoveRecord(DeliveryPaymentItemRecord record) {
            Remove(record);
            AddEmptyRecordIfNotExists();
        }

        public void Set(IEnumerable<DeliveryPaymentItemRecord> records) {
            Clear();
            this.AddRange(records);
            AddEmptyRecordIfNotExists();
        }

        public void AddEmptyRecordIfNotExists() {
            if (!this.Any(r => r.IsEmpty)) {
                Add(new DeliveryPaymentItemRecord(deliveryOrderEditRecord));
            }
        }
    }
}
