using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
	/// <summary>
	/// One modifier or modifier group in the edit tree. A group's Amount and Sum are the totals of
	/// its children.
	/// </summary>
	[DebuggerDisplay("{Amount} x {productTreeEntity.Name}")]
	internal class DeliveryOrderModifierEditItemRecord : EditRecord
	{
		#region Private fields
		private ProductTreeEntity productTreeEntity;
		private decimal? amount;
		private decimal price;
		private int min;
		private int max;
		private int defaultAmount;
		private decimal sum;
		private bool hideIfDefaultAmount;
		private bool childModifiersHaveMinMaxRestrictions;

		/// <summary>
		/// Amount of the parent order item; TotalAmount multiplies by it, e.g. 2 portions with
		/// Amount 3 gives 6.
		/// </summary>
		private readonly decimal parentAmount;
		private readonly bool isParentPrinted;
		private readonly BindingList<DeliveryOrderModifierEditItemRecord> children =
			new BindingList<DeliveryOrderModifierEditItemRecord>();
		private DeliveryOrderModifierEditItemRecord parentGroup;
		#endregion

		///<summary>
		/// Конструктор для создания нового значения
		///</summary>
		public DeliveryOrderModifierEditItemRecord(decimal parentAmount, bool isParentPrinted, Guid id, ProductTreeEntity productTreeEntity, DeliveryOrderModifierEditItemRecord parentGroup, int min, int max, int amount, bool hideIfDefaultAmount, bool itemIncluted, bool childModifiersHaveMinMaxRestrictions, decimal price, bool isSplittable, int rank)
		{
			this.parentAmount = parentAmount;
			this.isParentPrinted = isParentPrinted;
			Id = id;
			this.productTreeEntity = productTreeEntity;
			this.parentGroup = parentGroup;
			this.min = min;
			this.max = max;
			this.defaultAmount = amount;
			this.hideIfDefaultAmount = hideIfDefaultAmount;
			Required = itemIncluted;
			this.childModifiersHaveMinMaxRestrictions = childModifiersHaveMinMaxRestrictions;
			this.price = price;
			IsSplittable = isSplittable;
			Rank = rank;

			// ParentId keeps its default empty Guid when there is no parent group.
			if (parentGroup != null)
				ParentId = parentGroup.Id;

			// Any change in the children list recomputes this record's amount and sum.
			children.ListChanged += ChildrenListChanged;
		}

		/// <summary>
		/// Id значения
		/// </summary>
		public Guid Id { get; }
		/// <summary>
		/// Id родительской группы
		/// </summary>
		public Guid ParentId { get; private set; }
		/// <summary>
		/// Родительская группа
		/// </summary>
		public DeliveryOrderModifierEditItemRecord ParentGroup
		{
			get { return parentGroup; }
			// A null parent group leaves ParentId at its previous value.
			set
			{
				parentGroup = value;
				if (value != null)
					ParentId = value.Id;
			}
		}

		/// <summary>
		/// Делимый ли элемент
		/// </summary>
		public bool IsSplittable { get; }
		/// <summary>
		/// Обязателен ли к выбору
		/// </summary>
		public bool Required { get; }

		/// <summary>
		/// Модификатор
		/// </summary>
		public ProductTreeEntity ProductTreeEntity
		{
			get { return productTreeEntity; }
			set
			{
				productTreeEntity = value;
				Changed("ProductTreeEntity");
			}
		}

		/// <summary>
		/// Цена
		/// </summary>
		public decimal Price
		{
			get { return price; }
			set
			{
				price = value;
				Changed("Price");
			}
		}

		/// <summary>
		/// Предопределена ли цена
		/// </summary>
		public bool PricePredefined { get; set; }

		/// <summary>
		/// Минимальное количество
		/// </summary>
		public int Min
		{
			get { return min; }
			set
			{
				min = value;
				Changed("Min");
			}
		}

		/// <summary>
		/// Максимальное количество
		/// </summary>
		public int Max
		{
			get { return max; }
			set
			{
				max = value;
				Changed("Max");
			}
		}

		/// <summary>
		/// Количество
		/// </summary>
		public decimal? Amount
		{
			get { return amount; }
			set
			{
				amount = value;

				// Without a callback, or when the amount is cleared, the sum is reset to zero;
				// otherwise the callback is expected to set it.
				if (amount != null && ActionOnAmountChanged != null)
				{
					ActionOnAmountChanged();
				}
				else
				{
					sum = 0;
				}

				Changed("Amount");
			}
		}

		/// <summary>
		/// Количество по-умолчанию
		/// </summary>
		public int DefaultAmount
		{
			get { return defaultAmount; }
			set
			{
				defaultAmount = value;
				Changed("DefaultAmount");
			}
		}

		/// <summary>
		/// Скрывать ли модификатор в чеке при дефолтном количестве
		/// </summary>
		public bool HideIfDefaultAmount
		{
			get { return hideIfDefaultAmount; }
			set
			{
				hideIfDefaultAmount = value;
				Changed("HideIfDefaultAmount");
			}
		}

		/// <summary>
		/// Имеет ли группа модификаторов модификаторы с ограничениями по минимальному и максимальному количеству
		/// </summary>
		public bool ChildModifiersHaveMinMaxRestrictions
		{
			get { return childModifiersHaveMinMaxRestrictions; }
			set
			{
				childModifiersHaveMinMaxRestrictions = value;
				Changed("ChildModifiersHaveMinMaxRestrictions");
			}
		}

		/// <summary>
		/// Независит ли амаунт модификатора от родительской номенклатуры
		/// </summary>
		public bool AmountIndependentOfParentAmount
		{
			get
			{
				var product = ProductTreeEntity as Product;
				return product != null && product.AmountIndependentOfParentAmount;
			}
		}

		/// <summary>
		/// Общее количество, учитывая количество родителя
		/// </summary>
		public decimal? TotalAmount
		{
			// Independent modifiers count only their own amount; the rest scale with the parent,
			// so an Amount of null stays null either way.
			get { return AmountIndependentOfParentAmount ? Amount : parentAmount*Amount; }
		}

		/// <summary>
		/// Есть ли у модификатора остаток в стоп-листе
		/// </summary>
		public bool InStopList
		{
			get
			{
				return StopListProductBalance.HasValue;
			}
		}

		/// <summary>
		/// Остаток товара в стоп листе
		/// </summary>
		public decimal? StopListProductBalance { get; set; }

		/// <summary>
		/// Метод, выполняемый после того как значение Amount изменилось.
		/// </summary>
		public Action ActionOnAmountChanged { get; set; }

		///<summary>
		/// Стоимость модификатора
		///</summary>
		public decimal Sum
		{
			get { return sum; }
			set
			{
				sum = value;
				Changed("Sum");
			}
		}

		/// <summary>
		/// Дочерние модификаторы
		/// </summary>
		public BindingList<DeliveryOrderModifierEditItemRecord> Children
		{
			get { return children; }
		}

		/// <summary>
		/// Является ли группа модификаторов
		/// </summary>
		public bool IsGroupModifer
		{
			// Group and simple are told apart by entity type; a Product with a parent is counted
			// as part of a group.
			get { return productTreeEntity is ProductGroup; }
		}

		/// <summary>
		/// Является ли простым
		/// </summary>
		public bool IsSimpleModifer
		{
			get { return (productTreeEntity is Product) && (!HasParent); }
		}

		/// <summary>
		/// Является ли частью группы
		/// </summary>
		public bool IsPartOfGroupModifier
		{
			get { return (productTreeEntity is Product) && HasParent; }
		}

		/// <summary>
		/// Есть ли группа
		/// </summary>
		public bool HasParent
		{
			get { return parentGroup != null; }
		}

		/// <summary>
		/// Пользователь может указать количество для модификатора 
		/// </summary>
		public bool MayHaveAmount { get { return IsSimpleModifer || HasParent; } }

		/// <summary>
		/// Ранг схемы-источника
		/// </summary>
		public int Rank { get; }

		#region Private methods
		/// <summary>
		/// Обработка события изменения дочернего модификатора
		/// </summary>
		private void ChildrenListChanged(object sender, ListChangedEventArgs e)
		{
			// Fields are set directly so no per-property notification or amount callback fires; a
			// single "Children" change is raised instead. Null amounts are skipped, so a group
			// with no selected children has amount 0.
			sum = children.Sum(c => c.Sum);
			amount = children.Where(c => c.Amount != null).Sum(c => c.Amount);

			Changed("Children");
		}
		#endregion

		#region Overrides of EditRecord
		/// <summary>
		/// Сообщает об ошибке в указанном свойстве
		/// </summary>
		public override void GetPropertyError(string propertyName, ErrorInfo info)
		{
			// Members are checked against their own Min/Max only when their group turns on child
			// restrictions. Top-level groups are checked by the total of their children, e.g.
			// children 1 and 2 against Min 4 give an error. Top-level modifiers are checked by
			// their own amount.
			if ("Amount" == propertyName)
			{
				if (IsPartOfGroupModifier && Amount != null && ParentGroup.ChildModifiersHaveMinMaxRestrictions)
					ValidateAmount(info, Amount.Value);

				else if (!HasParent)
				{
					if (IsGroupModifer)
					{
						var selectedModifiersAmounts = children.Where(c => c.Amount != null);
						var sum = selectedModifiersAmounts.Sum(c => c.Amount.Value);

						ValidateAmount(info, sum);
					}
					else
					{
						if (Amount != null)
							ValidateAmount(info, Amount.Value);
					}
				}
			}

			// The stop-list check hangs off the ProductTreeEntity property and is skipped for
			// printed items. It fires when the total amount needed exceeds the remaining stock.
			if ("ProductTreeEntity" == propertyName && MayHaveAmount && !isParentPrinted && InStopList)
			{
				if (TotalAmount > StopListProductBalance && TotalAmount != null && StopListProductBalance != null)
				{
					StopListErrorProcessor.ProcessStopListError(info, ProductTreeEntity.NameLocal, StopListProductBalance);
				}
			}
		}

		/// <summary>
		/// Min is checked first, so when Min exceeds Max a low amount reports only the minimum
		/// message. Values on either bound are accepted.
		/// </summary>
		private void ValidateAmount(ErrorInfo info, decimal validatedAmount)
		{
			if (validatedAmount < Min)
			{
				info.ErrorType = ErrorType.Critical;
				info.ErrorText = Resources.AmountShouldBeMoreThanMin;
			}
			else if (validatedAmount > Max)
			{
				info.ErrorType = ErrorType.Critical;
				info.ErrorText = Resources.AmountShouldBeLessMax;
			}
		}

		/// <summary>
		/// Copies the setup fields with the same Id under a new parent. Amount, Sum, price flag,
		/// stop-list balance, callback and children are not carried over.
		/// </summary>
		public DeliveryOrderModifierEditItemRecord Copy(DeliveryOrderModifierEditItemRecord parent = null)
		{
			var copy = new DeliveryOrderModifierEditItemRecord(parentAmount, isParentPrinted, Id, productTreeEntity, parent, min, max, defaultAmount, hideIfDefaultAmount, Required, childModifiersHaveMinMaxRestrictions, price, IsSplittable, Rank);
			if (parent != null)
				copy.ParentId = parent.Id;
			return copy;
		}
		#endregion
	}
}
