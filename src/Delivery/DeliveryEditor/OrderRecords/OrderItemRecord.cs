/*
 * Represents one product line of a delivery order in the editor. It can be built from a server
 * item, as a copy of another record, or from user input, and each path fills the same fields,
 * rebuilds the modifier children inside a batch update, and then recomputes the sum and the
 * children's printed flag. Modifier children follow their parent: amount changes recalculate their
 * sums through the price list repository, and deletion and printed state cascade to them.
 * Validation reads a flag filled by UpdateRecordHasRequiredModifiersExcluded and raises a critical
 * error on the Product property when it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.XtraEditors.DXErrorProvider;

using Brarovo.Data;
using Brarovo.Framework;
using Brarovo.Framework.Common;
using Brarovo.UI.Validation;

using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
	/// <summary>
	/// Состав заказа.
	/// </summary>
	internal class OrderItemRecord : OrderItemParentProductRecord
	{
		/// <summary>
		/// Server item this record was loaded from; it stays null for records copied or created
		/// locally, which is what makes IsNewItem true.
		/// </summary>
		private DeliveryOrderItem sourceItem;

		/// <summary>
		/// Loads an existing server line, taking the predefined-price flag from it; Rank is set
		/// only here and in the copy constructor, since InitByServerItem does not copy it.
		/// </summary>
		public OrderItemRecord(DeliveryOrderItem sourceItem, PersonRecord personRecord)
			: base(sourceItem.PricePredefined)
		{
			InitByServerItem(sourceItem, personRecord);
			ComboGroupId = sourceItem.ComboGroupId;
			ComboId = sourceItem.ComboId;
			Rank = sourceItem.Rank;
		}

		/// <summary>
		/// Copy constructor: the copy gets a fresh Id, has no source item so it counts as new,
		/// keeps the same person, and always passes false for the predefined-price flag whatever
		/// the source had.
		/// </summary>
		public OrderItemRecord(OrderItemRecord sourceItem) : base(false)
		{
			if (sourceItem == null)
				throw new ArgumentNullException("sourceItem");

			InitBySourceItem(sourceItem, sourceItem.Person);
			ComboGroupId = sourceItem.ComboGroupId;
			ComboId = sourceItem.ComboId;
			Rank = sourceItem.Rank;
		}

		/// <summary>
		/// Creates an empty line with no product for the given person, attributed to the current
		/// session user as waiter.
		/// </summary>
		public OrderItemRecord(PersonRecord personRecord) : base(false)
		{
			if (personRecord == null)
				throw new ArgumentNullException("personRecord");

			Id = Guid.NewGuid();
			Waiter = ServerSession.CurrentSession.GetCurrentUser();
			this.personRecord = personRecord;
			ParentId = personRecord.Id;
		}

		/// <summary>
		/// Builds a new line from user input; InitByInputArguments throws when product or person is
		/// null.
		/// </summary>
		public OrderItemRecord(Product product, decimal amount, string comment, PersonRecord personRecord, 
			bool pricePredefined = false, decimal price = 0m, ProductSize size = null, bool isPrinted = false) : base(pricePredefined)
		{
			InitByInputArguments(product, amount, comment, personRecord, price, size, isPrinted);
		}

		protected OrderItemRecord(bool pricePredefined) : base(pricePredefined) { }

		public sealed override Guid Id
		{
			get { return base.Id; }
			protected set { base.Id = value; } // Нельзя менять Id вне конструктора.
		}

		public DeliveryOrderItem SourceItem
		{
			get { return sourceItem; }
		}

		public override bool IsNewItem
		{
			get { return sourceItem == null; }
		}

		/// <summary>
		/// For example, product "Pizza" with size "Large" gives "Pizza Large", no size gives
		/// "Pizza", and no product gives null.
		/// </summary>
		public override string ProductColumnStringView
		{
			get
			{
				if (Product == null) 
					return null;
				if (Size == null) 
					return Product.NameLocal;
				return string.Format("{0} {1}", Product.NameLocal, Size.NameLocal);
			}
		}
		
		public override bool HasNotDeletedModifiers
		{
			get { return Children.Any(c => !c.IsDeleted); }
		}

		/// <summary>
		/// Goes through the copy constructor, so the result has a new Id and no source item, then
		/// overrides the amount and clears the printed flag.
		/// </summary>
		public override OrderItemParentProductRecord CopyWithNewAmount(decimal amount)
		{
			return new OrderItemRecord(this)
			{
				Amount = amount, 
				IsPrinted = false
			};
		}

		/// <summary>
		/// Keeps the existing person when person is null, and otherwise rebinds ParentId to it.
		/// </summary>
		protected void InitByServerItem(DeliveryOrderItem serverItem, PersonRecord person)
		{
			if (serverItem == null)
				throw new ArgumentNullException("serverItem");

			sourceItem = serverItem;

			if (person != null)
			{
				personRecord = person;
				ParentId = person.Id;
			}

			Id = serverItem.Id;
			Product = serverItem.Product;
			Amount = serverItem.Amount;
			// Server comments use bare line feeds; for example "a\nb" becomes "a\r\nb" on Windows
			// so the editor shows separate lines.
			Comment = serverItem.Comment != null ? serverItem.Comment.Replace("\n", Environment.NewLine) : null;
			Price = serverItem.Price;
			// Any preparation status other than NotPrinted counts as printed.
			IsPrinted = serverItem.Status != SessionOrderItemPreparationStatus.NotPrinted;
			IsDeleted = serverItem.Deleted;
			DeletionMethod = serverItem.DeletionMethod;
			Waiter = serverItem.Waiter;
			Size = serverItem.Size;
			ComboGroupId = serverItem.ComboGroupId;
			ComboId = serverItem.ComboId;
			// While this flag is set, UpdateModifiersSum returns at once, so sums are not
			// recalculated while the children are being replaced.
			ChildrensInBatchUpdate = true;
			// Only modifiers whose Common flag is false become children of the line.
			Children.Set(serverItem.Modifiers.Where(m => !m.Common).Select(m => new OrderItemModifierRecord(m, this, false)));
			ChildrensInBatchUpdate = false;
			UpdateCalculableProps();
		}

		/// <summary>
		/// Copies the fields under a new Id and does not set sourceItem.
		/// </summary>
		protected void InitBySourceItem(OrderItemRecord itemToCopy, PersonRecord person) 
		{
			if (itemToCopy == null)
				throw new ArgumentNullException("itemToCopy");

			if (person != null)
			{
				personRecord = person;
				ParentId = person.Id;
			}

			Id = Guid.NewGuid();
			Product = itemToCopy.Product;
			Amount = itemToCopy.Amount;
			Comment = itemToCopy.Comment;
			Price = itemToCopy.Price;
			IsPrinted = itemToCopy.IsPrinted;
			IsDeleted = itemToCopy.IsDeleted;
			DeletionMethod = itemToCopy.DeletionMethod;
			Waiter = itemToCopy.Waiter;
			Size = itemToCopy.Size;
			ComboGroupId = itemToCopy.ComboGroupId;
			ComboId = itemToCopy.ComboId;
			ChildrensInBatchUpdate = true;
			// Each modifier is re-created with this record as its parent, so the copy does not
			// share child records with the original.
			Children.Set(itemToCopy.Children.OfType<OrderItemModifierRecord>().Select(m => new OrderItemModifierRecord(m, this)));
			ChildrensInBatchUpdate = false;
			UpdateCalculableProps();
		}

		protected void InitByInputArguments(Product product, decimal amount, string comment, PersonRecord person, decimal price, 
			ProductSize size = null, bool isPrinted = false)
		{
			if (product == null)
				throw new ArgumentNullException("product");
			if (person == null)
				throw new ArgumentNullException("person");

			Id = Guid.NewGuid();
			Product = product;
			Amount = amount;
			IsPrinted = isPrinted;
			IsDeleted = false;
			Comment = comment;
			personRecord = person;
			ParentId = person.Id;
			Waiter = ServerSession.CurrentSession.GetCurrentUser();
			Price = price;
			// An explicit size wins; otherwise the product's available default size is applied if
			// no size is set yet.
			if (size == null)
				SetDefaultSizeIfNeeded();
			else Size = size;
			UpdateCalculableProps();
		}

		/// <summary>
		/// Sum is recalculated first, then the printed flag is pushed down to the modifiers.
		/// </summary>
		private void UpdateCalculableProps()
		{
			UpdateSum();
			UpdateChildrenIsPrinted();
		}

		/// <summary>
		/// A line without a product can neither be deleted nor commented.
		/// </summary>
		public override bool CanDelete
		{
			get { return base.CanDelete && Product != null; }
		}

		public override bool CanEditComment
		{
			get { return Product != null && base.CanEditComment; }
		}

		/// <summary>
		/// A modifier is required when a direct simple binding or a whole group has MinimumAmount
		/// above zero; the children inside groups are not checked here.
		/// </summary>
		public override bool HaveRequiredModifers()
		{
			if (Product == null)
				return false;
			if (Product.GetMergedSimpleModifiersFromSchemaAndAdditions().Any(c => c.MinimumAmount > 0))
				return true;
			return Product.GetMergedGroupModifiersFromSchemaAndAdditions().Any(c => c.MinimumAmount > 0);
		}

		/// <summary>
		/// Unlike HaveRequiredModifers, this looks inside groups at their child bindings instead of
		/// at the groups themselves.
		/// </summary>
		public override bool HaveModifiersWithDefaultAmounts()
		{
			if (Product == null) return false;
			if (Product.GetMergedSimpleModifiersFromSchemaAndAdditions().Any(
				simpleChoiceBinding => simpleChoiceBinding.DefaultAmount > 0)) return true;
			if (Product.GetMergedGroupModifiersFromSchemaAndAdditions().SelectMany(g => g.ChildBindings).Any(
					childChoiceBinding => childChoiceBinding.DefaultAmount > 0)) return true;
			return false;
		}

		/// <summary>
		/// Editable when the product has a scale, or when any simple binding, direct or inside a
		/// group, allows a positive amount, is in the menu for the order's terminal, size and
		/// delivery time, and is not deleted.
		/// </summary>
		public override bool ModifiersCanBeEdited(DeliveryOrderEditRecord deliveryRecord, PriceListsRepository priceListsRepository)
		{
			if (Product == null)
				return false;
			bool hasScaleModifier = Product.ScaleOfProductOrModifierSchema != null;
			bool hasSimpleModifiers = Product.GetMergedSimpleModifiersFromSchemaAndAdditions().Any(s => s.MaximumAmount > 0
				&& priceListsRepository.IncludedInMenu(s.Product, deliveryRecord.DeliveryTerminal, Size, deliveryRecord.GetDeliveryDateTime(), true)
				&& !s.Product.Deleted);
			bool hasGroups = Product.GetMergedGroupModifiersFromSchemaAndAdditions().SelectMany(g => g.ChildBindings) // все простые модификаторы групп
				.Any(s => s.MaximumAmount > 0 && priceListsRepository.IncludedInMenu(s.Product, deliveryRecord.DeliveryTerminal, Size, deliveryRecord.GetDeliveryDateTime(), true)
				&& !s.Product.Deleted);
			return hasScaleModifier || hasGroups || hasSimpleModifiers;
		}

		protected override void OnProductChanged()
		{
			// The default size is applied before the base handler runs, and a size already chosen
			// is kept.
			SetDefaultSizeIfNeeded();
			base.OnProductChanged();
		}

		protected override void OnAmountChanged()
		{
			// The base handler runs first so the modifier sums below use the new amount.
			base.OnAmountChanged();
			UpdateModifiersSum();
		}

		protected override void UpdateChildrenIsPrinted()
		{
			Children.ForEach(m => m.IsPrinted = IsPrinted);
		}

		private void SetDefaultSizeIfNeeded()
		{
			// Keeps the current size when one is set; otherwise asks the product for its available
			// default.
			Size = Size ?? NotNullProduct.GetAvailableDefaultSize();
		}

		public override void UpdateStopListProductBalance(DeliveryTerminal terminal)
		{
			// Without a terminal or a product, no balances are touched.
			if (terminal == null)
				return;
			if (Product == null)
				return;
			Children.Where(m => !m.IsDeleted && !m.IsEmpty).ForEach(m =>
				m.StopListProductBalance = StopListRepository.Instance.GetStopListBalance(m.Product, terminal));
			StopListProductBalance = StopListRepository.Instance.GetStopListBalance(Product, terminal);
		}

		/// <summary>
		/// Обновление цены по прайс-листу.
		/// </summary>
		/// <param name="editRecord"> Форма с заказом. </param>
		/// <exception cref="ArgumentNullException">Передан параметр. Он не должен быть нулевым.</exception>
		public override void UpdatePredefinedPrice(DeliveryOrderEditRecord editRecord)
		{
			if (editRecord == null) 
				throw new ArgumentNullException("editRecord");
			// Modifiers are repriced before the line itself; deleted, empty or product-less
			// modifiers are skipped.
			Children.Where(m => !m.IsDeleted && !m.IsEmpty && m.Product != null).ForEach(m => m.UpdatePredefinedPrice(editRecord));
			base.UpdatePredefinedPrice(editRecord);
		}

		/// <summary>
		/// Проверка на наличие обязательных модификаторов у блюда.
		/// </summary>
		/// <param name="deliveryTerminal">Доставочный терминал.</param>
		/// <param name="deliveryDate">Дата доставки.</param>
		public override void UpdateRecordHasRequiredModifiersExcluded(DeliveryTerminal deliveryTerminal, DateTime deliveryDate)
		{
			// Empty lines keep their previous flag value.
			if (IsEmpty)
				return;
			// This check uses MinimumAmount != 0, whereas HaveRequiredModifers tests for values
			// above zero.
			bool hasRequiredSimpleModifiersExcluded = NotNullProduct.GetMergedSimpleModifiersFromSchemaAndAdditions()
				.Any(simpleChoiceBinding => simpleChoiceBinding.MinimumAmount != 0 
					&& (!PriceListsRepository.Instance.IncludedInMenu(simpleChoiceBinding.Product, deliveryTerminal, Size, deliveryDate, true) 
						|| simpleChoiceBinding.Product.Deleted));
			bool hasRequiredModifierGroupsExcluded = NotNullProduct.GetMergedGroupModifiersFromSchemaAndAdditions()
				.SelectMany(g => g.ChildBindings) // все простые модификаторы групп
				.Any(simpleChoiceBinding => simpleChoiceBinding.MinimumAmount != 0 
					&& (!PriceListsRepository.Instance.IncludedInMenu(simpleChoiceBinding.Product, deliveryTerminal, Size, deliveryDate, true) 
						|| simpleChoiceBinding.Product.Deleted));
			// For example, a group with MinimumAmount 1 whose two options are both out of the menu
			// sets the flag, even if neither option is itself required.
			bool hasRequiredModifierGroupsWithEmptyOptionsExcluded = NotNullProduct.GetMergedGroupModifiersFromSchemaAndAdditions()
				.Any(g => g.MinimumAmount != 0 // все группы с минимумом выбираемых у родительской группы больше 0
					&& g.ChildBindings.All(simpleChoiceBinding => // и все простые модификаторы из такой группы
						!PriceListsRepository.Instance.IncludedInMenu(simpleChoiceBinding.Product, deliveryTerminal, Size, deliveryDate, true) 
						|| simpleChoiceBinding.Product.Deleted));
			HasRequiredModifiersExcluded =
				hasRequiredSimpleModifiersExcluded
				|| hasRequiredModifierGroupsExcluded
				|| hasRequiredModifierGroupsWithEmptyOptionsExcluded ;
		}

		public override void MarkDeleted(DeletionMethod deletionMethod)
		{
			base.MarkDeleted(deletionMethod);
			// Every child is marked with the same deletion method, including children already
			// deleted.
			Children.ForEach(c => c.MarkDeleted(deletionMethod));
		}

		public override void UpdateModifiersSum()
		{
			// Skipped during batch child replacement and when there are no children.
			if (ChildrensInBatchUpdate) return;
			if (Children.IsEmpty()) return;
			List<ModifierWrapper> wrappers = Children.OfType<OrderItemModifierRecord>().Select(m => new ModifierWrapper(m, m.ProductGroup)).ToList();
			// The result is keyed by modifier Id; the lookup below expects an entry for every
			// child, otherwise the indexer throws KeyNotFoundException.
			Dictionary<Guid, decimal> modifiersSum = PriceListsRepository.Instance.CalculateModifiersSum(NotNullProduct, Amount, wrappers);
			Children.ForEach(m => m.Sum = modifiersSum[m.Id]);
		}

		public override void GetPropertyError(string propertyName, ErrorInfo info)
		{
			base.GetPropertyError(propertyName, info);
			// Only adds an error when the base check found none and the property is Product, so
			// the flag must have been refreshed by UpdateRecordHasRequiredModifiersExcluded
			// beforehand.
			if (!info.HasError())
			{
				if ("Product" == propertyName)
				{
					if (HasRequiredModifiersExcluded)
					{
						info.ErrorText = string.Format(Resources.ProductHasRequiredModifiersExcluded, NotNullProduct.NameLocal);
						info.ErrorType = ErrorType.Critical;
					}
				}
			}
		}

		public override string ToString()
		{
			// For example, "Pizza x 2 (id); mods: Cheese, Olives"; with no children the text ends
			// after "mods: " because string.Format writes null as empty.
			if (!IsEmpty)
				return string.Format("{0} x {1} ({2}); mods: {3}", NotNullProduct.NameLocal, Amount, Id,
					Children.Count > 0 ? string.Join(", ", Children.Select(mod => mod.ToString())) : null);
			return "<empty record>";
		}
	}
}
