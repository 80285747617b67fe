/*
 * Checks the Plastek payment of a delivery order and writes the first failure it finds into the
 * error info as a critical error, then returns. An order with no Plastek payment passes, and one
 * with more than one fails. A zero-sum payment needs a nonzero Plastek replenish sum among the
 * items. A nonzero sum must not exceed the computed maximum and must be covered by the card
 * balance plus the replenish sum. Finally, the total amount of non-deleted replenish items must be
 * integral.
 */
using System;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Common.Plastek;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery;
using Properties_Resources = Brarovo.Plugin.Delivery.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    internal sealed class PlastekPaymentsValidator
    {
        public static void Validate(DeliveryOrderEditRecord deliveryOrderEditRecord, ErrorInfo info)
        {
            if (deliveryOrderEditRecord == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrderEditRecord));
            }

            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            DeliveryPaymentItemRecord paymentItemRecord;
            try
            {
                // SingleOrDefault throws InvalidOperationException when two or more records match,
                // and the catch below turns that into the "more than one" error.
                paymentItemRecord = deliveryOrderEditRecord.PaymentItemRecords.SingleOrDefault(record => record.IsPlastekPaymentItem());
                // no plastek payment
                if (paymentItemRecord == null)
                {
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Properties_Resources.DeliveryOrderCannotContainMoreThanOnePlastekPaymentItem;
                return;
            }

            // A zero payment is allowed only when the order replenishes the card; for example, a
            // sum of 0 with replenish items costing 0 is rejected.
            if (paymentItemRecord.Sum == 0)
            {
                var plastekReplenish = deliveryOrderEditRecord.ItemRecords.GetAllItemsAndModifiers().PlastekReplenishSum();
                if (plastekReplenish == 0)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Properties_Resources.OrderShouldContainPlastekReplenishItemsWithNonZeroCostIfPlastekPaymentSumIsZeroErrorMessage;
                    return;
                }
            }
            else
            {
                var plastekPaymentMaxSum = deliveryOrderEditRecord.CalcPlastekPaymentMaxSum(paymentItemRecord);
                if (paymentItemRecord.Sum > plastekPaymentMaxSum)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = string.Format(Properties_Resources.PlastekPaymentItemSumCannotExceedValueFormat, plastekPaymentMaxSum);
                    return;
                }

                var plastekCardNumber = ((PlastekPaymentItemProperties)paymentItemRecord.Properties).CardNumber;
                // Prefers the balance cached on the properties and queries the card service only
                // when none is cached.
                var balance = ((PlastekPaymentItemProperties)paymentItemRecord.Properties).LastRequestedUserBalance ?? TryGetBalanceOrFillError(info, plastekCardNumber);
                // some error occurred in TryGetBalanceOrFillError
                if (!balance.HasValue)
                {
                    return;
                }

                var currentPlastekReplenishSum = deliveryOrderEditRecord.ItemRecords.GetAllItemsAndModifiers().PlastekReplenishSum();

                // Replenish items count toward the funds: a balance of 100 plus a replenish of 50
                // covers a payment of up to 150, while 151 fails.
                var balanceAfterPlastekReplenish = balance + currentPlastekReplenishSum;

                if (balanceAfterPlastekReplenish < paymentItemRecord.Sum)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Properties_Resources.PlastekInsufficientFundsForPaymentItemSum;
                    return;
                }
            }

            // Amounts, not costs, are summed here; for example, amounts of 1.5 and 1 total 2.5 and
            // fail.
            if (!deliveryOrderEditRecord.ItemRecords.GetAllItemsAndModifiers().NotDeletedPlastekReplenishItems().Sum(i => i.Amount).IsIntegral())
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Properties_Resources.PlastekReplenishItemsTotalAmountShouldBeIntegral;
            }
        }

        /// <summary>
        /// Returns null after filling info when the settings give no identity, the service throws,
        /// or the card is inactive; otherwise it returns the card balance as a decimal.
        /// </summary>
        private static decimal? TryGetBalanceOrFillError(ErrorInfo info, string plastekCardNumber)
        {
            var plastekIdentity = Delivery.CurrentPlastekSettings.GetPlastekIdentity();
            if (plastekIdentity == null)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Properties_Resources.PlastekIsNotConfiguredProperly;
                return null;
            }

            PlastekCustomerCardInfo cardInfo;
            try
            {
                cardInfo = PlastekService.GetCardInfo(plastekIdentity, plastekCardNumber);
            }
            catch (PlastekServiceException e)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = e.Message;
                return null;
            }

            // Even a successful lookup is rejected when the card status is not active, whatever
            // the balance.
            if (!cardInfo.CardStatus.IsActive())
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Properties_Resources.PlastekCardIsInactive;
                return null;
            }

            return (decimal)cardInfo.Balance;
        }
    }
}
