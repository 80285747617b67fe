/*
 * Shared state and validation for rows in the order-history grid. Each row has an id, a parent id,
 * an optional product and size, and amount, price and sum values. It can also carry flags for menu
 * exclusion, invalid modifiers and stop-list balance. The DevExpress grid calls GetPropertyError
 * to decide the warning or critical marker for a cell. GetItemWithAllChildren flattens a row and
 * its descendants so that a model can add them to one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
	internal abstract class HistoryOrderItemBase : IDXDataErrorInfo, IHistoryItemBase
	{
        private readonly List<IHistoryItemBase> notValidModifiers = new List<IHistoryItemBase>();

		internal HistoryOrderItemBase(Guid id, Guid parentId, decimal sum, string comment)
		{
			Id = id;
			Sum = sum;
			// Stored comments use bare line feeds. They are converted to the platform newline for
			// display. A null comment stays null.
			Comment = comment?.Replace("\n", Environment.NewLine);
			ParentId = parentId;
		}

		public Guid Id { get; protected set; }

		public Guid ParentId { get; set; }

		public Product Product { get; protected set; }

		public ProductSize ProductSize { get; protected set; }

		public decimal Sum { get; protected set; }

		public decimal Amount { get; protected set; }

		public decimal Price { get; protected set; }

		public string Comment { get; protected set; }

		public bool Excluded { get; set; }

		public IHistoryItemBase ExcludedBecauseOf { get; set; }

		/// <summary>
		/// The list is only filled through NotValidModifiers by outside code, so this is false
		/// until someone adds to that list.
		/// </summary>
		public bool ContainsNotValidModifiers { get { return notValidModifiers.Any(); } }

        public List<IHistoryItemBase> NotValidModifiers { get { return notValidModifiers; } }

		/// <summary>
		/// Any non-null balance, including zero, counts as being on the stop list.
		/// </summary>
		public bool InStopList { get { return StopListProductBalance != null; } }
		public decimal? StopListProductBalance { get; set; }

		public abstract string Title { get; }

		public abstract bool CanEditComment { get; }

        /// <summary>
        /// Only the Title column is checked here. The branches are exclusive and run in priority
        /// order: deleted product, excluded from menu, invalid modifiers, then stop-list shortage.
        /// Only the first match writes to info.
        /// </summary>
        public virtual void GetPropertyError(string propertyName, ErrorInfo info)
	    {
	        if (propertyName == nameof(Title) && Product != null && Product.Deleted)
	        {
	            info.ErrorText = string.Format(Resources.ProductIsDeleted, Title);
	            info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
	        }
	        else if (propertyName == nameof(Title) && Excluded)
	        {
	            info.ErrorText = string.Format(Resources.ProductIsExcludedFromMenu, ExcludedBecauseOf == null ? Title : ExcludedBecauseOf.Title);
	            info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
	        }
	        else if (propertyName == nameof(Title) && ContainsNotValidModifiers)
            {
                // At most three modifier names are listed. For example, with five invalid
                // modifiers A to E the text is "A, B, C, ...". With exactly three it is "A, B, C".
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
            else if (propertyName == nameof(Title) && Product != null && InStopList && Amount > StopListProductBalance) 
	        {
	            StopListErrorProcessor.ProcessStopListError(info, Product.NameLocal, StopListProductBalance);
	        }
	    }

        public void GetError(ErrorInfo info)
        {
        }

	    public IEnumerable<HistoryOrderItemBase> GetItemWithAllChildren()
	    {
	        // The row comes first, followed by whatever GetAllChildren yields. By default that is
	        // nothing, so a plain row yields only itself.
	        return this.AsSequence().Concat(GetAllChildren());
	    }

        public virtual IEnumerable<HistoryOrderItemBase> GetAllChildren() => Enumerable.Empty<HistoryOrderItemBase>();
    }
}
