/*
 * Represents a guest, or the whole order when isRoot is set, as a node that order items hang under
 * by ParentId. The first constructor makes a new row with a fresh id and no source guest. The
 * second restores a row with a known id and the DeliveryOrderGuest it came from. The row serves as
 * its own Person, and its name is checked as a required field.
 */
namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
	internal class PersonRecord : Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemPersonRecord
	{
		private string personName;
		private readonly Brarovo.Data.DeliveryOrderGuest source;
		private readonly bool isRoot;

		public PersonRecord(string personName, System.Guid parentId, bool isRoot) : base()
		{
			this.personName = personName;
			this.isRoot = isRoot;
			Id = System.Guid.NewGuid();
			// An empty parentId is ignored by the ParentId setter, so the parent link stays
			// Guid.Empty.
			ParentId = parentId;
		}
		public PersonRecord(System.Guid id, string personName, System.Guid parentId, bool isRoot, Brarovo.Data.DeliveryOrderGuest source) : base()
		{
			Id = id;
			ParentId = parentId;
			this.personName = personName;
			this.isRoot = isRoot;
			this.source = source;
		}
		public override Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord Person
		{
			get
			{
				// A person row is its own person, so that items and persons can both be grouped by
				// Person.
				return this;
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}
		public override decimal Amount
		{
			get; set;
		}
		public override string Comment
		{
			get; set;
		}
		public override decimal Sum
		{
			get; set;
		}
		public override decimal Price
		{
			get; set;
		}
		public override decimal PriceForView
		{
			get; set;
		}
		public override Brarovo.Data.Product Product
		{
			get; set;
		}
		public override string PersonName
		{
			get
			{
				return personName;
			}
			set
			{
				// Raises the change notification only when the name actually differs.
				if (personName != value)
				{
					personName = value;
					Changed("PersonName");
				}
			}
		}
		public Brarovo.Data.DeliveryOrderGuest Source
		{
			get
			{
				return source;
			}
		}
		public override bool IsRoot
		{
			get
			{
				return isRoot;
			}
		}
		public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
		{
			// A null or empty name is reported as a critical error on the PersonName field.
			if ("PersonName" == propertyName && string.IsNullOrEmpty(personName))
			{
				info.ErrorText = Brarovo.Plugin.Delivery.Properties.Resources.InputPersonName;
				info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
			}
		}
		public override string ToString()
		{
			// The root row shows the localized order caption instead of a person name.
			if (!isRoot)
			{
				return personName;
			}
			return Brarovo.Plugin.Delivery.Properties.Resources.Order;
		}
	}
}
