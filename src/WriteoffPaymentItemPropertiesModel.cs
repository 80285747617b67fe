using System.Collections.Generic;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.EditRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Edit model of a write-off payment: the reason and, for production documents and internal
    /// transfers, the direction of the operation.
    /// </summary>
    internal class WriteoffPaymentItemPropertiesModel : EditRecord
    {
        private string reason;

        private string typeOperation;

        public WriteoffPaymentItemPropertiesModel(string reason, bool isReasonRequired, bool isTypeOperationRequired)
        {
            // The caller trims the reason after OK, so it is never left null.
            this.reason = reason ?? string.Empty;
            IsReasonRequired = isReasonRequired;
            IsTypeOperationRequired = isTypeOperationRequired;
            TypeOperations = new List<string> { Resources.MovingFromProductionToSale, Resources.MovingFromSaleToProduction };
            typeOperation = TypeOperations[0];
        }

        public bool IsReasonRequired { get; private set; }

        public bool IsTypeOperationRequired { get; private set; }

        public List<string> TypeOperations { get; private set; }

        public string Reason
        {
            get { return reason; }
            set
            {
                if (reason != value)
                {
                    reason = value ?? string.Empty;
                    Changed();
                }
            }
        }

        public string TypeOperation
        {
            get { return typeOperation; }
            set
            {
                if (typeOperation != value)
                {
                    typeOperation = value;
                    Changed();
                }
            }
        }

        /// <summary>
        /// Only a required reason is checked: it must hold more than white space.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (nameof(Reason) == propertyName && IsReasonRequired && Reason.IsNullOrWhiteSpace())
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.WriteoffPaymentItemCommentIsRequired;
            }
        }
    }
}
