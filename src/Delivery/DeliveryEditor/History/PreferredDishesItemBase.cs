/*
 * Base for rows in the preferred-dishes list. It shares id, parent, product, amount and sum with
 * history rows, and holds a fixed title given at construction. It reports cell errors to the
 * DevExpress grid for exclusion, invalid modifier combinations and stop-list shortage on Title.
 * For rows implementing IHistoryItemModifier, it also reports min and max limits on Amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
    internal abstract class PreferredDishesItemBase : IDXDataErrorInfo, IHistoryItemBase
    {
        private readonly List<IHistoryItemBase> notValidModifiers = new List<IHistoryItemBase>();

        internal PreferredDishesItemBase(Guid id, Guid parentId, Product product, ProductSize productSize, string title, decimal amount, decimal sum)
        {
            Id = id;
            ParentId = parentId;
            Product = product;
            ProductSize = productSize;
            Sum = sum;
            Amount = amount;
            Title = title;
        }

        public Guid Id { get; protected set; }
        public Guid ParentId { get; protected set; }

        public Product Product { get; protected set; }
        public ProductSize ProductSize { get; protected set; }

        public decimal Amount { get; protected set; }
        public decimal Sum { get; protected set; }

        public string Title { get; protected set; }

        public bool Excluded { get; set; }
        public IHistoryItemBase ExcludedBecauseOf { get; set; }

        public bool ContainsNotValidModifiers { get { return notValidModifiers.Any(); } }

        public List<IHistoryItemBase> NotValidModifiers { get { return notValidModifiers; } }

        public bool InStopList { get { return StopListProductBalance != null; } }
        public decimal? StopListProductBalance { get; set; }

        /// <summary>
        /// Unlike history rows, there is no deleted-product check. The Title branches run in
        /// priority order: exclusion, invalid modifiers, then stop-list shortage.
        /// </summary>
        public virtual void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (propertyName == nameof(Title) && Excluded)
            {
                if (ExcludedBecauseOf == null)
                    info.ErrorText = string.Format(Resources.ProductIsExcludedFromMenu, Title);
                else
                    info.ErrorText = string.Format(Resources.ProductIsExcludedFromMenu, ExcludedBecauseOf.Title);

                info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
            }
            else if (propertyName == nameof(Title) && ContainsNotValidModifiers)
            {
                // This lists up to three names and appends ", ..." when there are more than three.
                // Two modifiers X and Y give "X, Y".
                string notValidModifierTilte = notValidModifiers[0].Product.NameLocal;

                for (int i = 1; i < 3 && i < notValidModifiers.Count; ++i)
                {
                    notValidModifierTilte += ", " + notValidModifiers[i].Product.NameLocal;
                }

                if (notValidModifiers.Count > 3)
                    notValidModifierTilte += ", ...";

                info.ErrorText = string.Format(Resources.ProductHasNotValidModifiersCombination, notValidModifierTilte);
                info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
            }

            else if (propertyName == nameof(Title) && InStopList && Amount > StopListProductBalance)
            {
                StopListErrorProcessor.ProcessStopListError(info, Product.NameLocal, StopListProductBalance);
            }
            else if (propertyName == nameof(Amount) && this is IHistoryItemModifier)
            {
                var historyModifier = (IHistoryItemModifier)this;
                if (historyModifier.MinAmount != null && Amount < historyModifier.MinAmount)
                {
                    info.ErrorText = string.Format(Resources.MinModificatorAmountError, historyModifier.MinAmount);
                    info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
                }
                // The two limit checks are independent. If both conditions hold, the max message
                // is the one left in info.
                if (historyModifier.MaxAmount != null && Amount > historyModifier.MaxAmount)
                {
                    info.ErrorText = string.Format(Resources.MaxModificatorAmountError, historyModifier.MaxAmount);
                    info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
                }
            }
        }

        public void GetError(ErrorInfo info)
        {
        }

        /// <summary>
        /// Produces text such as "dish: Soup x 2, sum: 300". Rows of type
        /// PreferredDishesHistoryItemModifier are labelled "mod", and every other row is labelled
        /// "dish".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1} x {2}, sum: {3}",
                this is PreferredDishesHistoryItemModifier ? "mod" : "dish",
                Product.Name,
                Amount,
                Sum);
        }
    }
}
