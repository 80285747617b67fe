/*
 * Supplies the product choices for a delivery order's search lookup editor. CreateDataSource keeps
 * each non-deleted product that passes the order's DeliveryProductFilter. It turns each one into a
 * row with its number, default-size price, one-line description, group path, category and
 * stop-list balance, sorted by local name ignoring case. SetupLookUpEdit configures the editor
 * itself, binds it to the edit record's AvailableProducts and rebuilds its popup grid columns in a
 * fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.GuiCommon.Properties;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.UI.Common;
using EntityManager = Brarovo.Framework.Data.EntityManager;

namespace Brarovo.Plugin.Delivery
{
	internal class DeliveryProductCompletionModel : EntityCompletionDataModel<Product>
	{
		private readonly DeliveryOrderEditRecord editRecord;
		private readonly DeliveryEditController controller;
		private readonly PriceListsRepository priceListsRepository;

		/// <summary>
		/// All three dependencies are required; any null argument throws ArgumentNullException
		/// naming it.
		/// </summary>
		public DeliveryProductCompletionModel(DeliveryOrderEditRecord editRecord, DeliveryEditController controller,
			PriceListsRepository priceListsRepository)
		{
			if (editRecord == null) throw new ArgumentNullException("editRecord");
			if (controller == null) throw new ArgumentNullException("controller");
			if (priceListsRepository == null) throw new ArgumentNullException("priceListsRepository");

			this.editRecord = editRecord;
			this.controller = controller;
			this.priceListsRepository = priceListsRepository;
		}

		public IList<DeliveryProductModel> CreateDataSource()
		{
			var productsFilter = new DeliveryProductFilter(editRecord, null, null);
			// Newlines in a description become spaces so each row stays on one line, and a blank
			// description becomes empty. A product with a parent gets at most the first four
			// groups of its reversed hierarchy, joined by backslashes: a reversed hierarchy A, B,
			// C, D, E gives "A\B\C\D". A product without a parent gets an empty path.
			var result = EntityManager.INSTANCE.GetAllNotDeleted<Product>()
				.Where(p => productsFilter.IsMatch(p))
				.Select(p => new DeliveryProductModel(p, p.Num, GetPrice(p)
					, string.IsNullOrWhiteSpace(p.Description) ? string.Empty : p.Description.Replace('\n', ' ')
					, p.Parent != null ? p.GroupsHierarchy.Reverse().Take(4).Select(g => g.NameLocal).Join("\\") : string.Empty
					, p.Category != null ? p.Category.NameLocal : string.Empty, GetStopListBalanceString(p)))
				.ToList();
			// Sorts in place by Product.NameLocal, case-insensitively; a row without a product
			// counts as an empty name and so sorts first.
			result.Sort(new ProductNameComparer());
			return result;
		}

		public void SetupLookUpEdit(RepositoryItemSearchLookUpEdit lookUpEdit)
		{
			// Single throws unless the editor has exactly one Combo button. With that arrow
			// hidden, ImmediatePopup opens the list as the user types.
			lookUpEdit.Buttons.Single(b => b.Kind == ButtonPredefines.Combo).Visible = false;
			lookUpEdit.ImmediatePopup = true;
			lookUpEdit.TextEditStyle = TextEditStyles.Standard;
			lookUpEdit.ValidateOnEnterKey = true;
			lookUpEdit.ShowAddNewButton = false;
			lookUpEdit.ShowClearButton = false;
			lookUpEdit.PopupFilterMode = PopupFilterMode.Default;
			// Rows display the product's local name, but the editor's value is the Product object
			// itself.
			lookUpEdit.DisplayMember = "Product.NameLocal";
			lookUpEdit.ValueMember = "Product";
			lookUpEdit.BestFitMode = BestFitMode.BestFitResizePopup;
			lookUpEdit.DataSource = editRecord.AvailableProducts;
			
			SetupView(lookUpEdit.View);
		}

		private void SetupView(GridView gridView)
		{
			// Clearing first keeps repeated setup calls from stacking duplicate columns, so only
			// these seven fields show, ordered by their visible indexes.
			gridView.Columns.Clear();

			AddCustomColumn(gridView, "Product.NameLocal", Resources.NameCaption, 1);
			AddCustomColumn(gridView, "Code", Resources.Code, 2);
			AddCustomColumn(gridView, "Price", Properties.Resources.Price, 3);
			AddCustomColumn(gridView, "Description", Resources.Description, 4);
			AddCustomColumn(gridView, "GroupsHierarchy", Resources.GroupsHierarchy, 5);
			AddCustomColumn(gridView, "Category", Resources.Category, 6);
			AddCustomColumn(gridView, "StopListBalance", Properties.Resources.StopListBalance, 7);
		}

		private void AddCustomColumn(GridView gridView, string name, string caption, int index)
		{
			GridColumn column = gridView.Columns.AddField(name);
			column.Caption = caption;
			column.VisibleIndex = index;
		}

		private string GetStopListBalanceString(Product product)
		{
			return controller.GetStopListBalanceString(product, editRecord.DeliveryTerminal);
		}

		/// <summary>
		/// Prices the product at its default size for this order through the price-list repository
		/// and formats the result as money text.
		/// </summary>
		private string GetPrice(Product product)
		{
			var defaultSize = product.DefaultSize;
			return priceListsRepository.GetPrice(product, editRecord, defaultSize, false).MoneyToString();
		}

		private sealed class ProductNameComparer : IComparer<DeliveryProductModel>
		{
			private readonly IComparer comparer = new CaseInsensitiveComparer();

			private string GetProductName(DeliveryProductModel p)
			{
				return p.Product == null ? string.Empty : p.Product.NameLocal;
			}

			public int Compare(DeliveryProductModel x, DeliveryProductModel y)
			{
				// CaseInsensitiveComparer makes "apple" and "Apple" compare equal.
				return comparer.Compare(GetProductName(x), GetProductName(y));
			}
		}
	}
}
