/*
 * Turns an edited payment record back into a delivery payment item for a delivery order. Create
 * picks a helper by the record's base payment type. Each helper builds a new item when the record
 * has no source item, or otherwise writes the record's values onto that source item and returns
 * the same instance. Non-cash types branch further on their payment system. The record's
 * Properties must be the properties class that matches the chosen branch, because most branches
 * cast it directly.
 */
namespace Brarovo.Plugin.Delivery {
    using Data;
    using DevExpress.XtraEditors.DXErrorProvider;
    using Framework.Common;
    using Plugin.Delivery;
    using Properties;
    using PluginInterfaces.LocalPluginCommands;
    using System;
    using System.Linq;
    using UI.Common.EditRecords;

    /// <summary>
    /// Класс, преобразующий способы оплаты в записи способов оплаты
    /// </summary>
    internal static class DeliveryPaymentItemConverter {

        /// <summary>
        /// Создать или обновить запись оплаты
        /// </summary>
        /// <param name="deliveryOrder">Заказ на доставку <see cref="PaymentItem"/></param>
        /// <param name="record">Запись об оплате</param>
        /// <returns>Созданный способа оплаты доставки</returns>
        /// <exception cref="BrarovoException">Если передан неверный тип способа оплаты</exception>
        public static DeliveryPaymentItem Create(DeliveryOrder deliveryOrder, DeliveryPaymentItemRecord record) {
            // Dispatch is on the base payment type, not the chosen one. A null PaymentType gives a
            // null base type, and line 53 then throws NullReferenceException instead of
            // BrarovoException, so callers should pass only non-empty records.
            PaymentType baseType = record.BasePaymentType;
            // The type tests run in this order and the first match wins; a base type that fits
            // none of them reaches the final throw.
            if (baseType is CashPaymentType) {
                return CreateOrUpdateCashPaymentItem(record, deliveryOrder);
            }
            var writeoffPaymentType = baseType as WriteoffPaymentType;
            if (writeoffPaymentType != null) {
                // The cast needs Properties to be the writeoff properties class; any other
                // non-null class throws InvalidCastException here, before the helper runs.
                var propertiesWriteoff = (WriteoffPaymentItemProperties)record.Properties;
                return CreateOrUpdateWriteoffPaymentItem(record, deliveryOrder, propertiesWriteoff);
            }
            var voucherPaymentType = baseType as VoucherPaymentType;
            if (voucherPaymentType != null) {
                var propertiesVoucher = (VoucherPaymentItemProperties)record.Properties;
                return CreateOrUpdateVoucherPaymentItem(record, deliveryOrder, propertiesVoucher);
            }
            var creditPaymentType = baseType as CreditPaymentType;
            if (creditPaymentType != null) {
                var propertiesCredit = (CreditPaymentItemProperties)record.Properties;
                return CreateOrUpdateCreditPaymentItem(record, deliveryOrder, propertiesCredit);
            }
            var nonCashPaymentType = baseType as NonCashPaymentType;
            if (nonCashPaymentType != null) {
                // Only the non-cash helper also gets the base type, because it needs the payment
                // system and payment group to choose the item class.
                var properties = (NonCashPaymentItemProperties)record.Properties;
                return CreateOrUpdateNonCashPaymentItem(record, nonCashPaymentType, deliveryOrder, properties);
            }
            throw new BrarovoException(string.Format("unknown payment type {0}", baseType.GetType().Name));
        }

        /// <summary>
        /// A new item takes the record's Id, but the update path copies neither Id nor
        /// IsFiscalizedExternally, so the source item keeps its own values for both.
        /// </summary>
        private static DeliveryPaymentItem CreateOrUpdateCashPaymentItem(DeliveryPaymentItemRecord record, DeliveryOrder deliveryOrder) {
            if (record.SourceItem == null) {
                return new CashDeliveryPaymentItem(
                    record.Id, deliveryOrder, record.PaymentType, record.Sum,
                    record.IsPrepay, record.IsPreliminary, record.IsExternal, record.IsProcessedExternally,
                    record.IsFiscalizedExternally);
            }

            // Updating in place keeps the same object the order already references, so the new
            // values are seen through every reference to it.
            DeliveryPaymentItem paymentItem = record.SourceItem;
            paymentItem.PaymentType = record.PaymentType;
            paymentItem.Sum = record.Sum;
            paymentItem.IsPrepay = record.IsPrepay;
            paymentItem.IsPreliminary = record.IsPreliminary;
            paymentItem.IsExternal = record.IsExternal;
            paymentItem.IsProcessedExternally = record.IsProcessedExternally;
            return paymentItem;
        }

        private static DeliveryPaymentItem CreateOrUpdateNonCashPaymentItem(
            DeliveryPaymentItemRecord record,
            NonCashPaymentType nonCashPaymentType,
            DeliveryOrder deliveryOrder,
            NonCashPaymentItemProperties properties) {
            // A null payment system marks a plain non-cash type; both the create and the update
            // path branch on it.
            var paymentSystem = nonCashPaymentType.PaymentSystem;
            if (record.SourceItem == null) {
                if (paymentSystem == null) {
                    // Example: a non-cash type with no payment system and group CARD gives a
                    // CardDeliveryPaymentItem, while the same type with any other group throws.
                    if (nonCashPaymentType.PaymentGroup == PaymentGroup.CARD) {
                        // The soft cast gives null when Properties is missing or of another class,
                        // and the null-conditional chain then passes null for card number and
                        // custom data instead of throwing.
                        var cardProperties = properties as CardPaymentItemProperties;
                        return new CardDeliveryPaymentItem(
                            record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay,
                            record.IsPreliminary, record.IsExternal, record.IsProcessedExternally,
                            record.IsFiscalizedExternally, cardNumber: cardProperties?.CardNumber.TrimSafe(),
                            customData: cardProperties?.CustomData.TrimSafe());
                    }
                    throw new BrarovoException("paymentType has unsopported payment system and payment group combination");
                }
                if (paymentSystem.IsBraratroNet) {
                    // Creating BraratroNet items is refused with a message the user sees. Existing
                    // BraratroNet records still load with null Properties (see CreateProperties).
                    throw new DisplayableException(Resources.PlaziusIsNoLongerSupported);
                }
                if (paymentSystem.IsBraratroCard5) {
                    // Unlike the plain card branch, this is a hard cast, so Properties must be the
                    // BraratroCard5 class; null passes the cast and fails when GetCustomData is
                    // called.
                    var braratroCard5Properties = (BraratroCard5.BraratroCard5PaymentItemProperties)properties;
                    return new ExternalApiDeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally,
                        customData: braratroCard5Properties.GetCustomData());
                } else if (paymentSystem.IsBraratroCard51) {
                    // Credential and search scope are both read from the properties'
                    // AuthorizationData.
                    var braratroCard51Properties = (BraratroCard5.BraratroCard51PaymentItemProperties)properties;
                    return new BraratroCard51DeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally,
                        null, braratroCard51Properties.AuthorizationData.Credential,
                        braratroCard51Properties.AuthorizationData.SearchScope);
                }  else if (paymentSystem.IsPlastek) {
                    var plastekProperties = (PlastekPaymentItemProperties)properties;
                    return new PlastekDeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally,
                        cardNumber: plastekProperties.CardNumber.TrimSafe());
                }
                // На данный момент у Сбербанка и SmartSale способов оплаты нет,
                // поэтому этот код не закрыт под #warning, как это сделано у них в braratroFront
                if (paymentSystem.IsSbrf) {
                    // Sbrf, SmartSale and Trpos items are built from the record's common fields
                    // only; their Properties are not read.
                    return new SbrfDeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally);
                }
                if (paymentSystem.IsSmartSale) {
                    return new SmartSaleDeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally);
                }
                if (paymentSystem.IsTrpos) {
                    return new TrposDeliveryPaymentItem(
                        record.Id, deliveryOrder, record.PaymentType, record.Sum, record.IsPrepay, record.IsPreliminary,
                        record.IsExternal, record.IsProcessedExternally, record.IsFiscalizedExternally);
                }
                // Any other payment system ends here, and the message carries its local name and
                // Id.
                throw new BrarovoException(
                    $"PaymentType has unsupported payment system {paymentSystem.NameLocal} ({paymentSystem.Id}).");
            } else {
                // This cast and the ones below assume the source item's class matches the current
                // payment system; a mismatch throws InvalidCastException.
                var paymentItem = (NonCashDeliveryPaymentItem)record.SourceItem;
                paymentItem.PaymentType = record.PaymentType;
                paymentItem.Sum = record.Sum;
                paymentItem.IsPrepay = record.IsPrepay;
                paymentItem.IsPreliminary = record.IsPreliminary;
                paymentItem.IsExternal = record.IsExternal;
                paymentItem.IsProcessedExternally = record.IsProcessedExternally;
                // Only system-specific fields differ between branches; for Sbrf, SmartSale, Trpos
                // or any other system just the common fields above are updated.
                if (paymentSystem != null) {
                    // By the time this throws, the common fields have already been written to the
                    // source item.
                    if (paymentSystem.IsBraratroNet) {
                        throw new DisplayableException(Resources.PlaziusIsNoLongerSupported);
                    } else if (paymentSystem.IsBraratroCard5) {
                        var braratroCard5Properties = (BraratroCard5.BraratroCard5PaymentItemProperties)properties;
                        ((ExternalApiDeliveryPaymentItem)paymentItem).CustomData = braratroCard5Properties.GetCustomData();
                    } else if (paymentSystem.IsBraratroCard51) {
                        var braratroCard51Properties = (BraratroCard5.BraratroCard51PaymentItemProperties)properties;
                        var braratroCard51Item = (BraratroCard51DeliveryPaymentItem)paymentItem;
                        braratroCard51Item.Credential = braratroCard51Properties.AuthorizationData.Credential;
                        braratroCard51Item.SearchScope = braratroCard51Properties.AuthorizationData.SearchScope;
                    } else if (paymentSystem.IsPlastek) {
                        // On update the Plastek card number is stored as given, without the
                        // TrimSafe used when the item is created.
                        var plastekProperties = (PlastekPaymentItemProperties)properties;
                        ((PlastekDeliveryPaymentItem)paymentItem).CardNumber = plastekProperties.CardNumber;
                    }
                } else {
                    // With no payment system the source item is treated as a card item whatever
                    // its group; a null Properties passes the cast and leaves the card number
                    // null.
                    var cardProperties = (CardPaymentItemProperties)properties;
                    ((CardDeliveryPaymentItem)paymentItem).CardNumber = cardProperties?.CardNumber;
                }
                // The returned object is the very instance held as the record's source item.
                return paymentItem;
            }
        }

        private static DeliveryPaymentItem CreateOrUpdateWriteoffPaymentItem(
            DeliveryPaymentItemRecord record,
            DeliveryOrder deliveryOrder,
            WriteoffPaymentItemProperties properties) {
            if (record.SourceItem == null) {
                // The writeoff, voucher and credit helpers all pass null in this position, before
                // their type-specific values.
                return new WriteoffDeliveryPaymentItem(
                    record.Id, deliveryOrder, record.PaymentType, record.Sum,
                    record.IsPrepay, record.IsPreliminary, record.IsExternal, record.IsProcessedExternally,
                    record.IsFiscalizedExternally, null, properties.Reason, properties.Ratio);
            }
            DeliveryPaymentItem paymentItem = record.SourceItem;
            paymentItem.PaymentType = record.PaymentType;
            paymentItem.Sum = record.Sum;
            paymentItem.IsPrepay = record.IsPrepay;
            paymentItem.IsPreliminary = record.IsPreliminary;
            paymentItem.IsExternal = record.IsExternal;
            paymentItem.IsProcessedExternally = record.IsProcessedExternally;
            // The cast assumes the source item is a writeoff item; one of another class throws
            // InvalidCastException after the common fields have been set.
            var writeoff = (WriteoffDeliveryPaymentItem)paymentItem;
            writeoff.Reason = properties.Reason;
            writeoff.Ratio = properties.Ratio;
            return paymentItem;
        }

        private static DeliveryPaymentItem CreateOrUpdateVoucherPaymentItem(
            DeliveryPaymentItemRecord record,
            DeliveryOrder deliveryOrder,
            VoucherPaymentItemProperties properties) {
            if (record.SourceItem == null) {
                return new VoucherDeliveryPaymentItem(
                    record.Id, deliveryOrder, record.PaymentType, record.Sum,
                    record.IsPrepay, record.IsPreliminary, record.IsExternal, record.IsProcessedExternally,
                    record.IsFiscalizedExternally, null, properties.Count);
            }
            // Same update pattern as the other helpers, after which the voucher count is
            // overwritten from the properties.
            DeliveryPaymentItem paymentItem = record.SourceItem;
            paymentItem.PaymentType = record.PaymentType;
            paymentItem.Sum = record.Sum;
            paymentItem.IsPrepay = record.IsPrepay;
            paymentItem.IsPreliminary = record.IsPreliminary;
            paymentItem.IsExternal = record.IsExternal;
            paymentItem.IsProcessedExternally = record.IsProcessedExternally;
            ((VoucherDeliveryPaymentItem)paymentItem).Count = properties.Count;
            return paymentItem;
        }

        private static DeliveryPaymentItem CreateOrUpdateCreditPaymentItem(
            DeliveryPaymentItemRecord record,
            DeliveryOrder deliveryOrder,
            CreditPaymentItemProperties properties) {
            // A new credit item takes the counteragent from the properties, and an update
            // overwrites the source item's counteragent with it.
            if (record.SourceItem == null) {
                return new CreditDeliveryPaymentItem(
                    record.Id, deliveryOrder, record.PaymentType, record.Sum,
                    record.IsPrepay, record.IsPreliminary, record.IsExternal, record.IsProcessedExternally,
                    record.IsFiscalizedExternally, null, properties.Counteragent);
            }
            DeliveryPaymentItem paymentItem = record.SourceItem;
            paymentItem.PaymentType = record.PaymentType;
            paymentItem.Sum = record.Sum;
            paymentItem.IsPrepay = record.IsPrepay;
            paymentItem.IsPreliminary = record.IsPreliminary;
            paymentItem.IsExternal = record.IsExternal;
            paymentItem.IsProcessedExternally = record.IsProcessedExternally;
            ((CreditDeliveryPaymentItem)paymentItem).Counteragent = properties.Counteragent;
            return paymentItem;
        }
    }
}
