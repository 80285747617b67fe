/*
 * Base class for the extra, type-specific data of a payment line, producing the short text shown
 * for it; the record's Properties setter stores this text in PropertiesText.
 */
namespace Brarovo.Plugin.Delivery {
    using System;
    using Data;
    using DevExpress.XtraEditors.DXErrorProvider;
    using Properties;

    /// <summary>
    /// Базовый скласс дополнительных свойств способов оплат
    /// </summary>
    internal class DeliveryPaymentItemProperties {
        /// <summary>
        /// <code>true</code> если является предоплатой
        /// </summary>
        private readonly bool isPrepay;

        /// <summary>
        /// <code>true</code> если является внешним и обработан во внешней системе
        /// </summary>
        private readonly bool isExternalAndProcessed;


        /// <summary>
        /// Leaves both flags false, so the base description is empty.
        /// </summary>
        protected DeliveryPaymentItemProperties() {
        }

        /// <summary>
        /// The external-processing flag comes first and prepay second, so arguments must follow
        /// this order.
        /// </summary>
        protected DeliveryPaymentItemProperties(bool isExternalAndProcessed, bool isPrepay) {
            this.isPrepay = isPrepay;
            this.isExternalAndProcessed = isExternalAndProcessed;
        }

        public virtual string GetPropertiesDescription() {
            // Each part is empty when its flag is false and Trim drops the spare space: with only
            // isPrepay set the result is just the prepay text, with neither it is an empty string.
            return string.Format("{0} {1}", PrepayDescription(), ExternalAndProcessedDescription()).Trim();
        }

        private string PrepayDescription() {
            if (!isPrepay) {
                return string.Empty;    
            }
            return Resources.PaymentItemIsPrepay;
        }

        private string ExternalAndProcessedDescription() {
            if (!isExternalAndProcessed) {
                return string.Empty;
            }
            return Resources.PaymentItemIsProcessed;
        }
    }
}
