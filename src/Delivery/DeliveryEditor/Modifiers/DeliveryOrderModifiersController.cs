/*
 * Builds the view model for editing one order item's modifiers and handles the form's cancel,
 * validate and split actions on it. When no product list is given, every product is allowed; size
 * constraints are passed through to the view model unchanged. Editing is allowed only when the
 * order can be edited and the item is not printed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
	internal class SizeModifiersConstraint
	{
		public SizeModifiersConstraint(Product product, ProductSize size, List<Product> forbiddenModifiers)
		{
			Product = product;
			Size = size;
			// Copies the caller's list, so later changes to that list do not alter this
			// constraint.
			ForbiddenModifiers = new List<Product>(forbiddenModifiers);
		}

		public Product Product { get; private set; }
		public ProductSize Size { get; private set; }
		public List<Product> ForbiddenModifiers { get; private set; }

		public bool Match(Product product, ProductSize size)
		{
			// A null product argument matches any constraint, and a constraint with no size
			// matches any size; for example, Match(null, s) is true when Size is null or equals s.
			return (product == null || product.Equals(Product)) && (Size == null || Equals(size, Size));
		}
	}

	internal class DeliveryOrderModifiersController
	{
		public ModifiersEditViewModel CreateDeliveryOrderModifersData(DeliveryOrderEditRecord editRecord,
		                                                        OrderItemParentProductRecord itemRecord,
		                                                        IList<Product> allowedProducts = null,
		                                                        IList<SizeModifiersConstraint> sizeModifiersConstraints = null)
		{
			if (itemRecord == null)
				throw new System.ArgumentNullException("itemRecord");

			if (allowedProducts == null)
				allowedProducts = EntityManager.INSTANCE.GetAll<Product>();

			bool isChangableOrder = editRecord.CanEdit && !itemRecord.IsPrinted;
			var viewModel = new ModifiersEditViewModel(itemRecord, editRecord.DeliveryTerminal, editRecord.GetDeliveryDateTime(), isChangableOrder, allowedProducts, sizeModifiersConstraints);
			if (viewModel.IsCompound)
			{
				// Compound items get their piece products filtered by the order, the modifier
				// schema and the selected size's scale, or no scale when no size is selected.
				var filter = new DeliveryProductFilter(editRecord, viewModel.ModifierSchema, viewModel.SelectedSize?.ProductScale);

				viewModel.AvailableProductsForPiece.Set(allowedProducts.Where(p => filter.IsMatch(p)));
			}
			return viewModel;
		}

		public bool OnCancel(ModifiersEditViewModel model)
		{
			// Closes without asking when edits are not allowed or nothing changed; otherwise
			// closes only on a Yes answer.
			return !model.AllowEditModifiers || !model.IsChanged || GuiUtil.ContinueWithUnsavedData(MainFormInstance.MainForm) == DialogResult.Yes;
		}

		public bool Validate(ModifiersEditViewModel model)
		{
			return model.ValidateDataWithProcessing();
		}

		public void SplitOrConcatItem(ModifiersEditViewModel model)
		{
			if (!model.IsCompound)
				throw new System.InvalidOperationException("Can concat or split only compound item.");

			// Each call toggles the state: a split item is concatenated, otherwise it is split.
			if (model.IsSplitted)
			{
				model.Concat();
			}
			else
			{
				model.Split();
			}
		}
	}
}
