/*
 * Models one order line built from a primary component and an optional secondary component, plus
 * modifiers shared by both. The constructors link each component back to this record through
 * ParentId and CompoundItem, and copy the line-level state from the primary component or from a
 * source record. Setting Size, ComboGroupId, JustAdded, IsPrinted, Waiter, deletion or amount on
 * the compound pushes the change down to its components. Modifier prices are worked out together
 * for the shared and per-component modifiers in one call to the price lists repository, then
 * written back to each modifier's Sum.
 */
using System.Linq;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
	internal sealed class CompoundOrderItemRecord : OrderItemParentProductRecord
	{
		private readonly Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord primaryComponent;
		private readonly Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord secondaryComponent;
		private readonly Brarovo.Data.ModifierSchema modifierSchema;
		private readonly System.Guid id;
		private bool justAdded;

		/// <summary>
		/// Creates a compound with a fresh id and only a primary component, built from the product,
		/// with no secondary component and no shared modifiers.
		/// </summary>
		public CompoundOrderItemRecord(Brarovo.Data.Product product, decimal amount, string comment, Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord personRecord, Brarovo.Data.ProductSize productSize = default(Brarovo.Data.ProductSize)) : this(System.Guid.NewGuid(), new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord(product, amount, comment, personRecord, false, false, decimal.Zero, false, productSize), default(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord), personRecord, default(System.Collections.Generic.IEnumerable<Brarovo.Data.DeliveryOrderItemModifier>), default(bool))
		{
		}
		/// <summary>
		/// Links both components to this record and copies line state from the primary component.
		/// When newGuid is set, it is passed on to each shared modifier record created from
		/// commonModifiers.
		/// </summary>
		public CompoundOrderItemRecord(System.Guid aggregationId, Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord primaryComponent, Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord secondaryComponent, Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord personRecord, System.Collections.Generic.IEnumerable<Brarovo.Data.DeliveryOrderItemModifier> commonModifiers, bool newGuid = default(bool)) : base(default(bool))
		{
			id = aggregationId;
			this.primaryComponent = primaryComponent;
			this.secondaryComponent = secondaryComponent;
			IsNewItem = primaryComponent.IsNewItem;
			primaryComponent.ParentId = id;
			primaryComponent.CompoundItem = this;
			if (secondaryComponent != null)
			{
				secondaryComponent.ParentId = id;
				secondaryComponent.CompoundItem = this;
			}
			if (personRecord != null)
			{
				Person = personRecord;
				ParentId = personRecord.Id;
			}
			modifierSchema = ((Brarovo.Data.ProductTreeEntity)primaryComponent.NotNullProduct).ModifierSchema;
			// Amount covers both components, so with a secondary component it is double the
			// primary amount: a primary amount of 0.5 gives Amount 1.
			Amount = secondaryComponent != null ? primaryComponent.Amount * 2 : primaryComponent.Amount;
			// Stored comments may use bare "\n"; they are turned into the platform line break for
			// display.
			Comment = primaryComponent.Comment?.Replace("\n", System.Environment.NewLine);
			IsPrinted = primaryComponent.IsPrinted;
			IsDeleted = primaryComponent.IsDeleted;
			DeletionMethod = primaryComponent.DeletionMethod;
			Waiter = primaryComponent.Waiter;
			Size = primaryComponent.Size;
			ComboGroupId = primaryComponent.ComboGroupId;
			if (commonModifiers != null)
			{
				// Keeps UpdateModifiersSum from running while the children are being filled,
				// because it returns early while ChildrensInBatchUpdate is true.
				ChildrensInBatchUpdate = true;
				Brarovo.Framework.Common.CollectionHelper.Set<OrderItemRecordBase, OrderItemModifierRecord>(Children, commonModifiers.Select(m => new OrderItemModifierRecord(m, this, newGuid)));
				ChildrensInBatchUpdate = false;
			}
			UpdateSum();
		}
		/// <summary>
		/// Copies sourceItem under a new id. The person argument goes only to the component copies;
		/// Person and ParentId are still taken from sourceItem, and shared modifiers are cloned
		/// onto this record.
		/// </summary>
		public CompoundOrderItemRecord(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundOrderItemRecord sourceItem, Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord person = default(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord)) : base(sourceItem.PricePredefined)
		{
			id = System.Guid.NewGuid();
			primaryComponent = person == null
				? new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord(sourceItem.primaryComponent)
				: new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord(sourceItem.primaryComponent, person);
			secondaryComponent = sourceItem.secondaryComponent != null
				? (person == null
					? new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord(sourceItem.secondaryComponent)
					: new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord(sourceItem.secondaryComponent, person))
				: null;
			IsNewItem = sourceItem.IsNewItem;
			primaryComponent.ParentId = id;
			primaryComponent.CompoundItem = this;
			if (secondaryComponent != null)
			{
				secondaryComponent.ParentId = id;
				secondaryComponent.CompoundItem = this;
			}
			Person = sourceItem.Person;
			ParentId = sourceItem.ParentId;
			modifierSchema = sourceItem.ModifierSchema;
			Amount = sourceItem.Amount;
			Comment = sourceItem.Comment;
			IsPrinted = sourceItem.IsPrinted;
			IsDeleted = sourceItem.IsDeleted;
			DeletionMethod = sourceItem.DeletionMethod;
			Waiter = sourceItem.Waiter;
			Size = sourceItem.Size;
			ComboGroupId = sourceItem.ComboGroupId;
			ChildrensInBatchUpdate = true;
			Brarovo.Framework.Common.CollectionHelper.Set<OrderItemRecordBase, OrderItemModifierRecord>(Children, sourceItem.Children.OfType<OrderItemModifierRecord>().Select(m => new OrderItemModifierRecord(m, this)));
			ChildrensInBatchUpdate = false;
			UpdateSum();
		}
		public override System.Guid Id
		{
			get
			{
				return id;
			}
			protected set
			{
				// The id is fixed at construction and the components store it as their ParentId,
				// so it cannot be reassigned.
				throw new System.InvalidOperationException("Can't set Id for compound item");
			}
		}
		public override Brarovo.Data.Product Product
		{
			get
			{
				// The compound carries no product, price or sum of its own; products and prices
				// live in the components and modifiers.
				return null;
			}
			set
			{
				throw new System.InvalidOperationException("Compound order item can't contains product");
			}
		}
		public override decimal Price
		{
			get
			{
				return decimal.Zero;
			}
			set
			{
				throw new System.InvalidOperationException("Compound order item can't contains price");
			}
		}
		public override decimal Sum
		{
			get
			{
				return decimal.Zero;
			}
			set
			{
				throw new System.InvalidOperationException("Compound order item can't contains sum");
			}
		}
		public override bool CanEditAmount
		{
			get
			{
				// Amount can be edited only if every present component allows it and the line is
				// not part of a combo.
				return CanEditAmountInternal(primaryComponent)
					&& (secondaryComponent == null || CanEditAmountInternal(secondaryComponent))
					&& !ComboId.HasValue;
			}
		}
		public override bool IsNewItem
		{
			get;
		}
		public override bool IsEmpty
		{
			get
			{
				return false;
			}
		}
		public override bool CanEditProduct
		{
			get
			{
				return false;
			}
		}
		public override string ProductColumnStringView
		{
			get
			{
				// Combines the schema name and size name. With schema "Pizza" and size "Large" the
				// result is "Pizza Large"; with no size it is "Pizza"; with a blank schema it is
				// "Large".
				string schemaName = ModifierSchema != null ? ModifierSchema.NameLocal : string.Empty;
				if (Size == null)
				{
					return schemaName;
				}
				if (!Brarovo.Framework.Common.StringExtensions.IsNullOrWhiteSpace(schemaName))
				{
					return schemaName + " " + Size.NameLocal;
				}
				return Size.NameLocal;
			}
		}
		public Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord PrimaryComponent
		{
			get
			{
				return primaryComponent;
			}
		}
		public Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.CompoundItemComponentRecord SecondaryComponent
		{
			get
			{
				return secondaryComponent;
			}
		}
		public override System.Nullable<System.Guid> ComboGroupId
		{
			get
			{
				return base.ComboGroupId;
			}
			set
			{
				// The combo group is kept the same on the compound and on each of its components.
				base.ComboGroupId = value;
				primaryComponent.ComboGroupId = value;
				if (secondaryComponent != null)
				{
					secondaryComponent.ComboGroupId = value;
				}
			}
		}
		public override bool HasNotDeletedModifiers
		{
			get
			{
				// True if any shared modifier, or any modifier on either component, is not
				// deleted.
				return Children.Any(m => !m.IsDeleted)
					|| primaryComponent.HasNotDeletedModifiers
					|| (secondaryComponent != null && secondaryComponent.HasNotDeletedModifiers);
			}
		}
		public override Brarovo.Data.ProductSize Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// The value is read back through the Size getter, which returns base.Size, so the
				// components get whatever the base stored.
				base.Size = value;
				PrimaryComponent.Size = Size;
				if (SecondaryComponent != null)
				{
					SecondaryComponent.Size = Size;
				}
			}
		}
		public Brarovo.Data.ModifierSchema ModifierSchema
		{
			get
			{
				return modifierSchema;
			}
		}
		public override bool JustAdded
		{
			get
			{
				return justAdded;
			}
			set
			{
				// Components are updated only when the flag actually changes.
				if (justAdded != value)
				{
					justAdded = value;
					PrimaryComponent.JustAdded = value;
					if (SecondaryComponent != null)
					{
						SecondaryComponent.JustAdded = value;
					}
				}
			}
		}
		public override bool HaveRequiredModifers()
		{
			// Each of these checks is true if either component satisfies it.
			return primaryComponent.HaveRequiredModifers() || (secondaryComponent != null && secondaryComponent.HaveRequiredModifers());
		}
		public override bool HaveModifiersWithDefaultAmounts()
		{
			return primaryComponent.HaveModifiersWithDefaultAmounts() || (secondaryComponent != null && secondaryComponent.HaveModifiersWithDefaultAmounts());
		}
		public override bool HaveDeletedRequiredModifers()
		{
			return primaryComponent.HaveDeletedRequiredModifers() || (secondaryComponent != null && secondaryComponent.HaveDeletedRequiredModifers());
		}
		public override bool ModifiersCanBeEdited(Brarovo.Plugin.Delivery.DeliveryOrderEditRecord deliveryRecord, Brarovo.Plugin.Delivery.PriceListsRepository priceListsRepository)
		{
			return primaryComponent.ModifiersCanBeEdited(deliveryRecord, priceListsRepository)
				|| (secondaryComponent != null && secondaryComponent.ModifiersCanBeEdited(deliveryRecord, priceListsRepository));
		}
		public override Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemParentProductRecord CopyWithNewAmount(decimal amount)
		{
			// The copy keeps the same person, is marked as not printed, and has its price treated
			// as not predefined.
			return new CompoundOrderItemRecord(this, Person)
			{
				Amount = amount,
				IsPrinted = false,
				PricePredefined = false
			};
		}
		public override void MarkDeleted(Brarovo.Data.DeletionMethod deletionMethod)
		{
			// Deletion cascades to the compound, its shared modifiers and both components, all
			// with the same deletion method.
			base.MarkDeleted(deletionMethod);
			Children.ForEach(c => c.MarkDeleted(deletionMethod));
			primaryComponent.MarkDeleted(deletionMethod);
			if (secondaryComponent != null)
			{
				secondaryComponent.MarkDeleted(deletionMethod);
			}
		}
		public override void UpdateModifiersSum()
		{
			// Skipped while children are being filled in bulk; the constructors fill them first
			// and only afterwards can sums be recalculated.
			if (ChildrensInBatchUpdate)
			{
				return;
			}
			System.Collections.Generic.List<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper> commonWrappers = Children
				.OfType<OrderItemModifierRecord>()
				.Select(m => new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper(m, m.ProductGroup))
				.ToList();
			System.Collections.Generic.List<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper> primaryWrappers = primaryComponent.Children
				.OfType<OrderItemModifierRecord>()
				.Select(m => new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper(m, m.ProductGroup))
				.ToList();
			// Stays null when there is no secondary component, and is then passed as null to the
			// repository.
			System.Collections.Generic.List<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper> secondaryWrappers = secondaryComponent?.Children
				.OfType<OrderItemModifierRecord>()
				.Select(m => new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper(m, m.ProductGroup))
				.ToList();
			// Prices all three modifier groups in one call, using both products and the total
			// Amount. The result maps each wrapper to its sum.
			System.Collections.Generic.Dictionary<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper, decimal> modifiersPrices = Brarovo.Plugin.Delivery.PriceListsRepository.Instance.CalculateCompoundItemModifiersSum(primaryComponent.Product, secondaryComponent?.Product, Amount, commonWrappers, primaryWrappers, secondaryWrappers);
			UpdateModifiersSumByWrappers(Children, commonWrappers, modifiersPrices);
			UpdateModifiersSumByWrappers(primaryComponent.Children, primaryWrappers, modifiersPrices);
			if (secondaryComponent != null)
			{
				UpdateModifiersSumByWrappers(secondaryComponent.Children, secondaryWrappers, modifiersPrices);
			}
		}
		/// <summary>
		/// Writes each priced sum back to its modifier. Each item in childrenCollection must match
		/// exactly one wrapper by Id, or Single throws; that wrapper must also be a key in
		/// modifiersPrices, or the lookup throws.
		/// </summary>
		private void UpdateModifiersSumByWrappers(System.ComponentModel.BindingList<OrderItemRecordBase> childrenCollection, System.Collections.Generic.List<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper> wrappers, System.Collections.Generic.Dictionary<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper, decimal> modifiersPrices)
		{
			Brarovo.Framework.Common.BindingListHelper.ExecuteBulk<OrderItemRecordBase>(childrenCollection, m =>
			{
				Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products.ModifierWrapper wrapper = wrappers.Single(w => object.Equals(w.Id, m.Id));
				decimal price = modifiersPrices[wrapper];
				// The callback reports false when the sum is unchanged and true when it assigns a
				// new one.
				if (m.Sum == price)
				{
					return false;
				}
				m.Sum = price;
				return true;
			});
		}
		public override void UpdateStopListProductBalance(Brarovo.Data.DeliveryTerminal terminal)
		{
			// Without a terminal there is nothing to look up a stop-list balance against, so
			// nothing is changed.
			if (terminal == null)
			{
				return;
			}
			// Only live, non-empty shared modifiers get a stop-list balance; the components update
			// their own.
			Children
				.Where(m => !m.IsDeleted && !m.IsEmpty)
				.ForEach(m => m.StopListProductBalance = StopListRepository.Instance.GetStopListBalance(m.NotNullProduct, terminal));
			primaryComponent.UpdateStopListProductBalance(terminal);
			secondaryComponent?.UpdateStopListProductBalance(terminal);
		}
		public override void UpdatePredefinedPrice(Brarovo.Plugin.Delivery.DeliveryOrderEditRecord editRecord)
		{
			if (editRecord == null)
			{
				throw new System.ArgumentNullException("editRecord");
			}
			Children
				.Where(m => !m.IsDeleted && !m.IsEmpty)
				.ForEach(m => m.UpdatePredefinedPrice(editRecord));
			primaryComponent.UpdatePredefinedPrice(editRecord);
			secondaryComponent?.UpdatePredefinedPrice(editRecord);
		}
		public override void UpdateRecordHasRequiredModifiersExcluded(Brarovo.Data.DeliveryTerminal deliveryTerminal, System.DateTime deliveryDate)
		{
			primaryComponent.UpdateRecordHasRequiredModifiersExcluded(deliveryTerminal, deliveryDate);
			if (secondaryComponent != null)
			{
				secondaryComponent.UpdateRecordHasRequiredModifiersExcluded(deliveryTerminal, deliveryDate);
			}
			// The components are updated first, so the flag on the compound reflects their new
			// values.
			HasRequiredModifiersExcluded = primaryComponent.HasRequiredModifiersExcluded
				|| (secondaryComponent != null && secondaryComponent.HasRequiredModifiersExcluded);
		}
		/// <summary>
		/// Reports no property errors for the compound row.
		/// </summary>
		public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
		{
		}
		public override string ToString()
		{
			if (!IsEmpty)
			{
				// Formats as primary/secondary x amount (id); mods: list. A missing secondary
				// component prints as empty.
				return string.Format("{0}/{1} x {2} ({3}); mods: {4}",
					primaryComponent,
					secondaryComponent,
					Amount,
					Id,
					Children.Count > 0 ? string.Join(", ", Children.Select(mod => mod.ToString())) : null);
			}
			return "<empty record>";
		}
		public override System.Collections.Generic.IEnumerable<Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemRecordBase> GetAllChildren()
		{
			// Flattens the tree in this order: shared modifiers with their descendants, then the
			// primary component with its descendants, then the secondary one. The sequence is lazy
			// and is evaluated each time it is enumerated.
			System.Collections.Generic.IEnumerable<OrderItemRecordBase> allChildren = Children
				.SelectMany(c => c.GetItemWithAllChildren())
				.Concat(primaryComponent.GetItemWithAllChildren());
			if (secondaryComponent != null)
			{
				allChildren = allChildren.Concat(secondaryComponent.GetItemWithAllChildren());
			}
			return allChildren;
		}
		protected override void OnAmountChanged()
		{
			base.OnAmountChanged();
			if (secondaryComponent != null)
			{
				// Splits the total evenly: Amount 3 gives each component 1.5. Modifier sums are
				// then recalculated for the new amount.
				primaryComponent.Amount = Amount / 2;
				secondaryComponent.Amount = Amount / 2;
			}
			else
			{
				primaryComponent.Amount = Amount;
			}
			UpdateModifiersSum();
		}
		protected override void UpdateChildrenIsPrinted()
		{
			primaryComponent.IsPrinted = IsPrinted;
			if (secondaryComponent != null)
			{
				secondaryComponent.IsPrinted = IsPrinted;
			}
			// Printed state goes to both components and to every shared modifier.
			Children.ForEach(c => c.IsPrinted = IsPrinted);
		}
		protected override void UpdateSum()
		{
		}
		protected override void UpdateWaiterDependentPropertyChanged()
		{
			base.UpdateWaiterDependentPropertyChanged();
			// Any change that depends on the waiter reassigns the line, and both components, to
			// the current session user.
			Waiter = Brarovo.Data.ServerSession.CurrentSession.GetCurrentUser();
			primaryComponent.Waiter = Waiter;
			if (secondaryComponent != null)
			{
				secondaryComponent.Waiter = Waiter;
			}
		}
	}
}
