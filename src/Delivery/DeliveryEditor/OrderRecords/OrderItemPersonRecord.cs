/*
 * Defines the shared base for rows in the order tree, both person rows and order item rows. It
 * declares the abstract values each row exposes and keeps the row's parent link in ParentId. A
 * Guid.Empty assignment to ParentId is ignored, and every other assignment is logged at debug
 * level before it is stored.
 */
namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords
{
	internal abstract class OrderItemPersonRecord : Brarovo.UI.Common.EditRecords.EditRecord
	{
		private System.Guid parentId;

		public abstract Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord Person
		{
			get; set;
		}
		public abstract bool IsRoot
		{
			get;
		}
		public abstract decimal Amount
		{
			get; set;
		}
		public abstract string Comment
		{
			get; set;
		}
		public abstract decimal Sum
		{
			get; set;
		}
		public abstract decimal Price
		{
			get; set;
		}
		public abstract decimal PriceForView
		{
			get; set;
		}
		public abstract Brarovo.Data.Product Product
		{
			get; set;
		}
		public abstract string PersonName
		{
			get; set;
		}
		public virtual System.Guid Id
		{
			get;
			protected set;
		}
		public System.Guid ParentId
		{
			get
			{
				return parentId;
			}
			set
			{
				// An empty Guid leaves the current parent unchanged, so a row cannot be detached
				// by assigning Guid.Empty.
				if (value == System.Guid.Empty)
				{
					return;
				}
				Brarovo.Framework.Common.LogFactory.Instance.GetLogger(GetType()).DebugFormat("Changing ParentId of order item ({0}) from ({1}) to ({2}).", Id, parentId, value);
				parentId = value;
			}
		}
		public virtual decimal SumForView
		{
			get
			{
				// Unless a subclass overrides it, the displayed sum is the plain Sum.
				return Sum;
			}
		}
		protected OrderItemPersonRecord()
		{
		}
	}
}
