/*
 * Holds the user's choice for deleting printed order items: a required removal type picked from a
 * list loaded once at construction, and an optional comment. Both setters raise Changed() only
 * when the value really differs, and GetPropertyError marks the removal type critical while it is
 * unset.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Data;
using Brarovo.UI.Common.EditRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.DeliveryEditor.PrintedOrderItemDeletion
{
    /// <summary>
    /// How printed items are deleted: one of the host's removal types and a comment.
    /// </summary>
    internal sealed class DeletionMethodModel : EditRecord
    {
        private RemovalType selectedRemovalType;
        private string comment;

        public DeletionMethodModel(string productName, bool haveModifiers, DeliveryTerminal deliveryTerminal)
        {
            ProductName = productName;
            // The list is read once here, so removal types added later appear only in a new model.
            RemovalTypes = EntityManager.INSTANCE.GetAllNotDeleted<RemovalType>();
        }

        public string ProductName { get; private set; }

        public IList<RemovalType> RemovalTypes { get; private set; }

        public RemovalType SelectedRemovalType
        {
            get { return selectedRemovalType; }
            set
            {
                // Static Equals also handles null on either side, so clearing the selection counts
                // as a change.
                if (!Equals(selectedRemovalType, value))
                {
                    selectedRemovalType = value;
                    Changed();
                }
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                // Plain string comparison: null and an empty string differ, so switching between
                // them still calls Changed().
                if (comment != value)
                {
                    comment = value;
                    Changed();
                }
            }
        }

        /// <summary>
        /// A removal type must be chosen; the comment is free.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            // Only this property can fail; for any other name, or once a type is chosen, info
            // stays untouched.
            if (nameof(SelectedRemovalType) == propertyName && SelectedRemovalType == null)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.RemovalTypeIsNotSelected;
            }
        }
    }
}
