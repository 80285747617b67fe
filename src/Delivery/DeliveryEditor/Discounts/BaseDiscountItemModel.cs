/*
 * Holds the display logic shared by discount rows: it wraps an applied discount and the order
 * total and turns them into a name, a signed money string and a signed percentage of the order. A
 * positive discount sum is shown with a minus and a negative one with a plus. Update swaps in a
 * newer applied item of the same discount type and raises change notifications for the two derived
 * strings.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal abstract class BaseDiscountItemModel : EditRecord {
        private readonly decimal orderSum;

        protected BaseDiscountItemModel(AppliedDiscountItem appliedDiscountItem, decimal orderSum) {
            AppliedDiscountItem = appliedDiscountItem;
            this.orderSum = orderSum;
        }

        public AppliedDiscountItem AppliedDiscountItem { get; private set; }

        public decimal OrderSum {
            get { return orderSum; }
        }

        public string Name {
            get { return AppliedDiscountItem.Discount.DiscountType.NameLocal; }
        }

        public string DiscountSumString {
            get {
                decimal sum = AppliedDiscountItem.GetDiscountSum();
                if (sum == 0)
                    return string.Empty;
                // Example: a sum of 150 shows as the money string for 150 with a minus prefix,
                // while -20 shows with a plus.
                return String.Format(sum > 0 ? "-{0}" : "+{0}", CurrencyHelper.MoneyToString(Math.Abs(AppliedDiscountItem.GetDiscountSum()), true));
            }
        }

        public string AdditionalText {
            get {
                decimal sum = AppliedDiscountItem.GetDiscountSum();
                // A zero order sum is caught here so the percentage below never divides by zero.
                if (sum == 0 || orderSum == 0)
                    return string.Empty;

                // Example: a sum of 50 on an order of 400 gives 50/400*100 = 12.5, rounded to two
                // places and shown with a minus sign.
                return String.Format(sum > 0 ? "-{0}%" : "+{0}%", Math.Round(Math.Abs(sum) / orderSum * 100M, 2));
            }
        }

        public void Update(AppliedDiscountItem newAppliedDiscountItem) {
            if (newAppliedDiscountItem == null)
                throw new ArgumentNullException("newAppliedDiscountItem");

            // Only an item of the same discount type may replace the current one; Name comes from
            // that type and is not re-announced.
            if (!newAppliedDiscountItem.Discount.DiscountType.Equals(AppliedDiscountItem.Discount.DiscountType))
                throw new InvalidOperationException("Can update only on discount with same type.");

            AppliedDiscountItem = newAppliedDiscountItem;

            Changed("DiscountSumString");
            Changed("AdditionalText");
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info) {
        }
    }
}
