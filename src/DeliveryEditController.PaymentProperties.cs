/*
 * Fills in the properties of a delivery order's payment item after its payment type is chosen.
 * SetCorrectPaymentProperties resolves the base payment type and sends the item to a handler for
 * that type. Each handler returns true when the item was updated, and false when the user
 * cancelled or a check failed, usually after showing a message. Dialog-based handlers reuse an
 * item's existing properties only if the item already has the same payment type; after OK they
 * clear the item data and then assign new properties. The Plastek path reads the card balance and
 * may add replenish products to the order; the BraratroCard51 path validates the customer,
 * registers the guest and runs a check-in wizard.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;
using BrarovoData = Brarovo.Data;
using Resources = Brarovo.Plugin.Delivery.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
    {
        /// <summary>
        /// Returns true when paymentItem now holds properties that fit newPaymentType, and false
        /// when the user cancelled or a check failed. Throws ArgumentException for a combination
        /// that no branch handles.
        /// </summary>
        public bool SetCorrectPaymentProperties(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem, PaymentType newPaymentType) {
            // The branch is chosen from the base type, but newPaymentType itself is passed on as
            // the real type, so the handlers can compare it with the item's current type.
            PaymentType realPaymentType = newPaymentType.GetBaseType();
            if (realPaymentType is CashPaymentType) return SetCashPaymentProperties(paymentItem);
            if (realPaymentType is CreditPaymentType) return SetCreditPaymentProperties(paymentItem, realPaymentType as CreditPaymentType, newPaymentType, editRecord.Customer);
            if (realPaymentType is WriteoffPaymentType) return SetWriteoffPaymentProperties(paymentItem, realPaymentType as WriteoffPaymentType, newPaymentType);
            if (realPaymentType is VoucherPaymentType) return SetVoucherPaymentProperties(editRecord, paymentItem, realPaymentType as VoucherPaymentType, newPaymentType);
            if (realPaymentType is NonCashPaymentType) {
                var nonCashPaymentType = realPaymentType as NonCashPaymentType;
                var paymentSystem = nonCashPaymentType.PaymentSystem;
                // A non-cash type with no payment system is accepted only in the CARD group; any
                // other group throws here.
                if (paymentSystem == null) {
                    if (nonCashPaymentType.PaymentGroup == PaymentGroup.CARD) return SetCardPaymentProperties(paymentItem);
                    throw new ArgumentException("Unexpected payment type", "paymentItem");
                } else {
                    // These two payment systems are rejected with a message, and the item is left
                    // unchanged.
                    if (paymentSystem.IsBraratroNet) {
                        GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.PlaziusIsNoLongerSupported);
                        return false;
                    }
                    if (paymentSystem.IsBraratroCard5) {
                        GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Resources.IikoCard5PaymentsCanNotBeCreated, "braratroCard (old)"));
                        return false;
                    }
                    // The checks run in a fixed order: customer data, then service availability,
                    // then terminal protocol, then guest registration. Only after all of them pass
                    // does the wizard open.
                    if (paymentSystem.IsBraratroCard51) {
                        if (!ValidateCanAddBraratroCard5Payment(editRecord))
                            return false;
                        if (!BraratroCard5Status.ShouldApplyBraratroCard5()) {
                            // Which message is shown depends on whether the BraratroCard5 status
                            // is already initialized.
                            string message = BraratroCard5Status.Initialized
                                ? string.Format(Licensing.Core.Properties.Resources.RestrictionCannotGetConnection, Licensing.Core.ModuleId.GetName(21011219))
                                : string.Format(Resources.IikoCard51PaymentNotAvailableBeforeReplication, "braratroCard");
                            GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, message);
                            return false;
                        }
                        // With no delivery terminal set, the protocol check is skipped.
                        if (editRecord.DeliveryTerminal != null && !editRecord.DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.BRARATRO_CARD_51)) {
                            GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, string.Format(Resources.DeliveryTerminalOldForIikoCard5Payments, "braratroCard"));
                            return false;
                        }

                        // The cast expects every non-cash type whose system is IsBraratroCard51 to
                        // be a BraratroCard51PaymentType; any other type throws
                        // InvalidCastException.
                        var newBraratroCard51PaymentType = (BraratroCard51PaymentType) nonCashPaymentType;
                        // Guest registration must succeed before the wizard is opened; a false
                        // result ends the method.
                        if (!RegisterGuestInBraratroCard5(editRecord, newBraratroCard51PaymentType))
                            return false;
                        // Passing true makes the wizard path show its messages to the user.
                        return SetBraratroCard51Properties(editRecord, paymentItem, newBraratroCard51PaymentType, newPaymentType, true);
                    }
                    if (paymentSystem.IsPlastek)
                        return SetPlastekPaymentItemProperties(editRecord, paymentItem, nonCashPaymentType, newPaymentType);
                    // These payment systems need no extra data, so the item's data is just
                    // cleared.
                    if (paymentSystem.IsSbrf || paymentSystem.IsSmartSale || paymentSystem.IsTrpos)
                        return SetEmptyNonCashPaymentPropertries(paymentItem);
                }
            }

            // Reached by every type that matched no branch above, including a non-cash type whose
            // payment system is none of those listed.
            throw new ArgumentException(string.Format("Unexpected payment type id ({0}), type {1}", realPaymentType.Id, realPaymentType.GetType()), "paymentItem");
        }

        private bool SetPlastekPaymentItemProperties(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem, NonCashPaymentType basePaymentType, PaymentType realPaymentType) {
            // Earlier properties are reused only when the item already has this exact payment
            // type; in that case the cast expects PlastekPaymentItemProperties.
            var currentProperties = Equals(paymentItem.PaymentType, realPaymentType) ? (PlastekPaymentItemProperties) paymentItem.Properties : null;

            // The exact sum and the maximum sum are both computed by the edit record for this
            // payment item, and the sum to pay starts from the item's current sum.
            var model = new PlastekCashPaymentTypePropertiesModel(basePaymentType, realPaymentType, editRecord.CalcPlastekPaymentExactSum(paymentItem), editRecord.CalcPlastekPaymentMaxSum(paymentItem)) {
                SumToPay = paymentItem.Sum,
            };
            model.CardNumber = currentProperties != null ? currentProperties.CardNumber : null;

            // The callback checks and applies the entered data. This method's result depends only
            // on whether the dialog closes with OK.
            using (var propertiesForm = new PlastekPaymentTypeForm(model, m => OnPlastekPaymentItemPropertiesSelected(paymentItem, m, editRecord)))
                return propertiesForm.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK;
        }

        /// <summary>
        /// Called after user pressed 'OK' on edit plastek payment item properties form.
        /// </summary>
        private bool OnPlastekPaymentItemPropertiesSelected([NotNull] DeliveryPaymentItemRecord editingItem, [NotNull] PlastekCashPaymentTypePropertiesModel editModel, [NotNull] DeliveryOrderEditRecord editRecord) {
            if (editingItem == null)
                throw new ArgumentNullException("editingItem");
            if (editModel == null)
                throw new ArgumentNullException("editModel");
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");

            // A model validation error stops the callback before any call to the Plastek service.
            var validateResult = editModel.ValidateData();
            if (validateResult.HasError()) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, validateResult.ErrorText);
                return false;
            }

            // A null balance means an error message has already been shown.
            decimal? cardBalance = GetBalanceFromPlastekServiceIfCardIsActiveOrShowError(editModel.CardNumber);
            if (!cardBalance.HasValue)
                return false;
            decimal balanceValue = cardBalance.Value;

            // The two checks are independent. With a sum of 0 and a balance of 0 or more, only the
            // zero-payment check runs, because 0 > balance is false.
            if (editModel.SumToPay == 0 && !ProcessPlastekZeroPayment(editRecord, balanceValue))
                return false;
            if (editModel.SumToPay > balanceValue && !ProcessPlastekPaymentWithInsufficientFunds(editRecord, editModel.SumToPay, balanceValue))
                return false;

            // Old item data is cleared before the new properties and sum are stored, so nothing
            // from the previous payment type is left on the item.
            editingItem.ClearPaymentItemData();
            // The balance stored here is the card balance read from the service. It does not
            // include any replenish items in the order.
            editingItem.Properties = new PlastekPaymentItemProperties(editModel.CardNumber, balanceValue, editingItem.IsExternal && editingItem.IsProcessedExternally, editingItem.IsPrepay);
            editingItem.Sum = editModel.SumToPay;

            return true;
        }

        /// <summary>
        /// Retrieves balance from the Plastek service. If card is not active or service is not configured properly, shows an error.
        /// </summary>
        /// <returns>Balance - if service is properly configured and card is active; <c>null</c> - otherwise.</returns>
        private static decimal? GetBalanceFromPlastekServiceIfCardIsActiveOrShowError(string cardNumber) {
            // A blank card number throws instead of showing a message, so callers must validate it
            // first.
            if (cardNumber.IsNullOrWhiteSpace())
                throw new ArgumentException("CardNumber cannot be null or empty or whitespace.");

            // Without a Plastek identity the service cannot be queried, so an error is shown and
            // null is returned.
            var plastekServiceIdentity = Delivery.CurrentPlastekSettings.GetPlastekIdentity();
            if (plastekServiceIdentity == null) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.PlastekIsNotConfiguredProperly);
                return null;
            }

            PlastekCustomerCardInfo cardInfo;
            try {
                // Only PlastekServiceException is turned into a message; any other exception
                // propagates to the caller.
                cardInfo = PlastekService.GetCardInfo(plastekServiceIdentity, cardNumber);
            } catch (PlastekServiceException ex) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, ex.Message);
                return null;
            }
            // An inactive card gives null even if it has a balance.
            if (!cardInfo.CardStatus.IsActive()) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.PlastekCardIsInactive);
                return null;
            }

            return cardInfo.Balance;
        }
        /// <summary>
        /// Returns true when the order contains, or now gets, a replenish item for a zero-sum
        /// Plastek payment. Returns false when no replenish product is configured or the user
        /// cancels.
        /// </summary>
        private bool ProcessPlastekZeroPayment([NotNull] DeliveryOrderEditRecord editRecord, decimal currentBalance) {
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");

            var replenishProduct = Delivery.CurrentPlastekSettings.ReplenishProduct;
            if (replenishProduct == null) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
                    Resources.CannotAddFundsOnPlastekZeroPaymentBecauseThereIsNoReplenishProduct);
                return false;
            }
            // If a replenish item that is not deleted is already in the order, the method succeeds
            // without asking and adds nothing.
            if (editRecord.ItemRecords.GetAllItemsAndModifiers().NotDeletedPlastekReplenishItems().Any())
                return true;

            // The price is taken for the product's default size and is used only in the
            // confirmation text.
            decimal replenishProductPrice = priceListsRepository.GetPrice(replenishProduct, editRecord, replenishProduct.DefaultSize, false);
            var answer = GuiUtil.ShowYesCancelMessageBox(MainFormInstance.MainForm, string.Format(Resources.AddFundsOnPlastekZeroPaymentFormat, currentBalance, replenishProductPrice));
            if (answer != DialogResult.Yes)
                return false;

            // Exactly one unit of the replenish product is added after the user confirms.
            AddOrUpdatePlastekReplenishOrderItem(editRecord, 1m);

            return true;
        }

        /// <summary>
        /// Returns true when the balance plus replenish items can cover sumToPay, adding replenish
        /// items after confirmation if needed. Returns false when no replenish product exists or
        /// the user cancels.
        /// </summary>
        private bool ProcessPlastekPaymentWithInsufficientFunds([NotNull] DeliveryOrderEditRecord editRecord, decimal sumToPay, decimal balance) {
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");

            Product replenishProduct = Delivery.CurrentPlastekSettings.ReplenishProduct;
            if (replenishProduct == null) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
                    string.Format(Resources.PlastekInsufficientFundsAndCannotAddBecauseThereIsNoReplenishProductFormat, balance, sumToPay));
                return false;
            }

            decimal replenishSumInOrder = editRecord.ItemRecords.GetAllItemsAndModifiers().PlastekReplenishSum();
            // Example: balance 30, replenish items in the order worth 20, sum to pay 50. Since 50
            // >= 50, nothing is added.
            if (balance + replenishSumInOrder >= sumToPay)
                return true;

            decimal replenishProductPrice = priceListsRepository.GetPrice(replenishProduct, editRecord, replenishProduct.DefaultSize, false);

            /* Calculate min amount of replenish product items required so there are enough funds to pay for the order. */
            decimal requiredTotalAmount = Math.Ceiling((sumToPay - balance) / replenishProductPrice);

            /* Calculate amount of replenish product items to be added to the order. If some replenish items are already added, amount of these items is decreased.
             * For example if we need to replenish 2 items in total, but there is one replenish item added to the order, we need to add one more item to the order. */
            decimal existingItemsAmount = editRecord.ItemRecords.GetAllItemsAndModifiers().NotDeletedPlastekReplenishItems().Sum(i => i.Amount);
            // Example: sumToPay 250, balance 40, price 100. Then Ceiling(2.1) = 3 units are
            // needed; with 1 unit already in the order, 2 more are added.
            decimal itemsAmountToAdd = requiredTotalAmount - existingItemsAmount;

            // These sums are used only for the confirmation message. The new items are priced at
            // itemsAmountToAdd × price, and the existing items at their amount × price.
            decimal newReplenishItemsSum = itemsAmountToAdd * replenishProductPrice;
            decimal currentReplenishItemsSum = existingItemsAmount * replenishProductPrice;

            // When replenish items already exist, the message shows the balance plus the value of
            // those items as the funds available.
            string confirmationPhrase = existingItemsAmount == 0
                ? string.Format(Resources.PlastekInsufficientFundsAddReplenishItemsConfirmationMessageFormat, balance, sumToPay, newReplenishItemsSum)
                : string.Format(Resources.PlastekInsufficientFundsAddReplenishItemsWithExistingItemsInOrderConfirmationMessageFormat, balance + currentReplenishItemsSum, sumToPay, newReplenishItemsSum);

            var answer = GuiUtil.ShowYesCancelMessageBox(MainFormInstance.MainForm, confirmationPhrase);
            if (answer != DialogResult.Yes)
                return false;

            // The computed amount is added to an unprinted replenish item or placed in a new
            // record by the helper below.
            AddOrUpdatePlastekReplenishOrderItem(editRecord, itemsAmountToAdd);

            return true;
        }

        /// <summary>
        /// Adds amountToAdd of the replenish product to the order, then refreshes stop-list
        /// balances for all parent product records.
        /// </summary>
        private void AddOrUpdatePlastekReplenishOrderItem([NotNull] DeliveryOrderEditRecord deliveryEditRecord, decimal amountToAdd) {
            if (deliveryEditRecord == null)
                throw new ArgumentNullException("deliveryEditRecord");

            /* Consider editing of existing not deleted and not printed record a top priority.
             * Maybe not the best approach. */
            OrderItemParentProductRecord replenishItem;
            // Single throws InvalidOperationException when there is no matching unprinted
            // replenish record, or more than one. In both cases the catch block creates a new
            // record instead.
            try {
                replenishItem = deliveryEditRecord.ItemRecords.GetAllItemsAndModifiers()
                    .NotDeletedPlastekReplenishItems()
                    .OfType<OrderItemParentProductRecord>()
                    .Single(r => !r.IsPrinted);
                replenishItem.Amount += amountToAdd;
            } catch (InvalidOperationException) {
                // The new item goes into the list's current empty record, which is then filled
                // with the replenish product and the amount.
                replenishItem = deliveryEditRecord.ItemRecords.GetCurrentEmptyRecord();
                replenishItem.Product = Delivery.CurrentPlastekSettings.ReplenishProduct;
                replenishItem.Amount = amountToAdd;
                // Modifiers are set before prices are recalculated, so the new item's price
                // includes them.
                SetItemModifers(deliveryEditRecord, replenishItem, false);

                // Update prices of existing order items so that there won't be mismatch between the order sum and total sum of order items.
                deliveryEditRecord.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach(i => UpdateRecordPriceWithChildren(deliveryEditRecord, i));

                /* Add new empty item record if there's no empty record for the current person. */
                deliveryEditRecord.ItemRecords.AddEmptyIfNotExists(replenishItem.Person, deliveryEditRecord.SplitBetweenPersons);
            }

            // Runs on both the update path and the new-record path, so the stop list reflects the
            // changed replenish amount.
            deliveryEditRecord.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach(i => i.UpdateStopListProductBalance(deliveryEditRecord.DeliveryTerminal)); // for update stop-list for plastek replenish product
        }

        /// <summary>
        /// Cash needs no properties; only the earlier item data is cleared.
        /// </summary>
        private static bool SetCashPaymentProperties(DeliveryPaymentItemRecord paymentItem) {
            paymentItem.ClearPaymentItemData();
            return true;
        }

        /// <summary>
        /// Used for payment systems that store no extra data on the item.
        /// </summary>
        private static bool SetEmptyNonCashPaymentPropertries(DeliveryPaymentItemRecord paymentItem) {
            paymentItem.ClearPaymentItemData();
            return true;
        }

        /// <summary>
        /// Card payments with no payment system store no properties; the earlier data is just
        /// cleared.
        /// </summary>
        private static bool SetCardPaymentProperties(DeliveryPaymentItemRecord paymentItem) {
            paymentItem.ClearPaymentItemData();
            return true;
        }

        /// <summary>
        /// Shows a dialog when a reason is needed or the document type needs an operation
        /// direction; otherwise stores properties with no reason and a factor of 1.
        /// </summary>
        private static bool SetWriteoffPaymentProperties(DeliveryPaymentItemRecord paymentItem, WriteoffPaymentType basePaymentType, PaymentType realPaymentType) {
            var currentProperties = Equals(paymentItem.PaymentType, realPaymentType) ? (WriteoffPaymentItemProperties) paymentItem.Properties : null;
            // && binds tighter than ||, so the dialog is shown when an existing non-empty reason
            // is present or when the type requires a reason. A null IsReasonRequired counts as
            // false.
            bool showDialog = currentProperties != null && !currentProperties.Reason.IsNullOrEmpty() || (basePaymentType.IsReasonRequired ?? false);
            bool isInternalTransferOrProductionDocument = basePaymentType.DocumentType == DocumentType.PRODUCTION_DOCUMENT || basePaymentType.DocumentType == DocumentType.INTERNAL_TRANSFER;
            int factor;

            // The dialog also opens for internal transfer and production documents when no reason
            // is needed, so the user can pick the operation direction.
            if (showDialog || isInternalTransferOrProductionDocument) {
                var model = new WriteoffPaymentItemPropertiesModel(currentProperties != null ? currentProperties.Reason : null, showDialog, isInternalTransferOrProductionDocument);
                var controller = new WriteoffPaymentItemPropertiesEditController(model);
                using (var propertiesForm = new WriteoffPaymentItemPropertiesEditForm(model, controller)) {
                    if (propertiesForm.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK) {
                        if (isInternalTransferOrProductionDocument) {
                            string movingFromSale = Resources.MovingFromSaleToProduction;
                            // The factor is -1 only when the chosen operation text equals the
                            // moving-from-sale-to-production resource string; any other choice
                            // gives 1.
                            factor = model.TypeOperation == movingFromSale ? -1 : 1;
                        } else {
                            factor = 1;
                        }

                        paymentItem.ClearPaymentItemData();
                        paymentItem.Properties = new WriteoffPaymentItemProperties(model.Reason.Trim(), factor, paymentItem.IsExternal && paymentItem.IsProcessedExternally);
                        return true;
                    }
                    return false;
                }
            }
            // Reached only when neither the reason dialog nor the direction choice applies.
            factor = 1;
            paymentItem.ClearPaymentItemData();
            paymentItem.Properties = new WriteoffPaymentItemProperties(null, factor, paymentItem.IsExternal && paymentItem.IsProcessedExternally);
            return true;
        }

        /// <summary>
        /// Opens the voucher dialog and, after OK, stores the count and the sum the user chose.
        /// </summary>
        private bool SetVoucherPaymentProperties(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem, VoucherPaymentType basePaymentType, PaymentType realPaymentType) {
            var currentProperties = Equals(paymentItem.PaymentType, realPaymentType) ? (VoucherPaymentItemProperties) paymentItem.Properties : null;

            // Only non-empty records that are not deleted, including modifiers, are passed to the
            // model.
            var notDeletedItems = editRecord.ItemRecords.GetAllItemsAndModifiers().Where(r => !r.IsEmpty && !r.IsDeleted).ToList();
            // A new voucher item starts with the sum shown, a count of 1 and a sum of 0. An
            // existing item keeps its count and sum, and the sum field is hidden.
            bool showSum = currentProperties == null;
            int count = currentProperties == null ? 1 : currentProperties.Count;
            decimal sum = showSum ? 0 : paymentItem.Sum;

            var model = new VoucherPaymentItemPropertiesModel(showSum, basePaymentType, realPaymentType, count, sum, notDeletedItems, editRecord.DeliveryTerminal, editRecord.GetDeliveryDateTime(), priceListsRepository, editRecord.OrderSum);
            var controller = new VoucherPaymentItemPropertiesEditController(model);
            using (var propertiesForm = new VoucherPaymentItemPropertiesEditForm(model, controller)) {
                if (propertiesForm.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK) {
                    paymentItem.ClearPaymentItemData();
                    // The count goes into the properties, while the sum is written to the item
                    // itself.
                    paymentItem.Properties = new VoucherPaymentItemProperties(model.Count, paymentItem.IsExternal && paymentItem.IsProcessedExternally);
                    paymentItem.Sum = model.Sum;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Assigns a counteragent to a credit payment, either directly from the customer or through
        /// a dialog.
        /// </summary>
        private bool SetCreditPaymentProperties(DeliveryPaymentItemRecord paymentItem, CreditPaymentType basePaymentType, PaymentType realPaymentType, Customer customer) {
            var currentProperties = Equals(paymentItem.PaymentType, realPaymentType) ? (CreditPaymentItemProperties) paymentItem.Properties : null;

            // When the type is used for counteragents in delivery and a customer is set, the
            // customer's linked counteragent is used without a dialog.
            if (basePaymentType.UseInDeliveryForCounteragents && customer != null) {
                paymentItem.ClearPaymentItemData();
                paymentItem.Properties = new CreditPaymentItemProperties(customer.LinkedCounteragent);
                return true;
            }

            // The dialog starts with the counteragent saved on an item of the same type, or null
            // otherwise.
            var model = new CreditPaymentItemPropertiesModel(basePaymentType) {
                Counteragent = currentProperties?.Counteragent,
            };
            var controller = new CreditPaymentItemPropertiesEditController(model);
            using (var propertiesForm = new CreditPaymentItemPropertiesEditForm(model, controller)) {
                if (propertiesForm.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK) {
                    paymentItem.ClearPaymentItemData();
                    paymentItem.Properties = new CreditPaymentItemProperties(model.Counteragent);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs the BraratroCard5 check-in wizard for the payment item. With interactive false, the
        /// no-campaigns message is not shown.
        /// </summary>
        private bool SetBraratroCard51Properties([NotNull] DeliveryOrderEditRecord editRecord, [NotNull] DeliveryPaymentItemRecord paymentItem, [NotNull] BraratroCard51PaymentType basePaymentType, [NotNull] PaymentType realPaymentType, bool interactive) {
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");
            if (paymentItem == null)
                throw new ArgumentNullException("paymentItem");
            if (basePaymentType == null)
                throw new ArgumentNullException("basePaymentType");
            if (realPaymentType == null)
                throw new ArgumentNullException("realPaymentType");

            var wizardModel = CreateBraratroCard5CheckinWizardModel(editRecord, paymentItem, basePaymentType, realPaymentType);
            var controller = new CheckinWizardController(wizardModel, braratroCard5ServiceFacade, interactive);
            // A failed Init means the wizard cannot run; the message names the payment type and is
            // shown only in interactive mode.
            if (!controller.Init()) {
                if (interactive)
                    GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Resources.CheckinWizardNoCampaignsAreActiveFormat, realPaymentType.Name));
                return false;
            }

            using (var wizard = new CheckinWizardControl(wizardModel, controller)) {
                if (wizard.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK) {
                    ApplyPaymentChangesFromBraratroCard5CheckinWizard(paymentItem, wizardModel);
                    // A wizard that ends with a zero sum counts as no payment: the item is cleared
                    // and false is returned even after OK.
                    if (paymentItem.Sum == 0) {
                        paymentItem.ClearPaymentItemData();
                        return false;
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks that the order's customer data is good enough for a BraratroCard5 payment,
        /// reporting only the first problem found.
        /// </summary>
        private bool ValidateCanAddBraratroCard5Payment([NotNull] DeliveryOrderEditRecord editRecord) {
            if (editRecord == null)
                throw new ArgumentNullException("editRecord");

            // An anonymous guest is refused without any message.
            if (editRecord.IsAnonymousGuest)
                return false;

            // errorText stays empty when every check passes; the name is checked first, then
            // whether a phone is present, then whether the phone is valid.
            string errorText = string.Empty;

            if (editRecord.CustomerName.IsNullOrWhiteSpace())
                errorText = Resources.InputCustomerName;
            else if (editRecord.CustomerPhone == null)
                errorText = Resources.InputPhone;
            else {
                var phoneErrorInfo = editRecord.CustomerPhone.ValidateData();
                // Only critical phone errors block the payment; warnings are ignored.
                if (phoneErrorInfo.ErrorType == ErrorType.Critical)
                    errorText = phoneErrorInfo.ErrorText;
            }

            if (errorText == string.Empty)
                return true;

            GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, errorText);
            return false;
        }

        /// <summary>
        /// Builds the wizard model for a new item, or from the properties saved on an item that
        /// already has this payment type.
        /// </summary>
        private CheckinWizardModel CreateBraratroCard5CheckinWizardModel(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord paymentItem, BraratroCard51PaymentType basePaymentType, PaymentType realPaymentType) {
            var paymentItemProperties = Equals(paymentItem.PaymentType, realPaymentType) ? (BraratroCard51PaymentItemProperties) paymentItem.Properties : null;
            if (paymentItemProperties == null)
                return CheckinWizardModel.CreateModelForNewPaymentItem(editRecord, paymentItem, basePaymentType, realPaymentType);

            // The order's payment item with the base type supplies the current sum, or 0 if there
            // is none. SingleOrDefault throws if more than one item has that type.
            var basePaymentItem = editRecord.PaymentItemRecords.SingleOrDefault(pi => Equals(pi.PaymentType, basePaymentType));
            decimal currentSumInPaymentItemRecord = basePaymentItem != null ? basePaymentItem.Sum : 0;

            return CheckinWizardModel.CreateModelForExistingPaymentItem(editRecord, basePaymentItem, basePaymentType, realPaymentType, currentSumInPaymentItemRecord, paymentItemProperties);
        }

        /// <summary>
        /// Copies the wizard result to the item. With no initialized payment, the item's sum is set
        /// to 0 and its data is cleared.
        /// </summary>
        private static void ApplyPaymentChangesFromBraratroCard5CheckinWizard([NotNull] DeliveryPaymentItemRecord paymentItem, [NotNull] CheckinWizardModel wizardModel) {
            if (paymentItem == null)
                throw new ArgumentNullException("paymentItem");
            if (wizardModel == null)
                throw new ArgumentNullException("wizardModel");

            var initializedPayment = wizardModel.InitializedPayment;
            // A non-null initialized payment provides both the sum and the authorization data
            // stored in the new properties.
            if (initializedPayment != null) {
                paymentItem.Sum = initializedPayment.Sum;
                paymentItem.Properties = new BraratroCard51PaymentItemProperties(initializedPayment.AuthorizationData);
            } else {
                // A zero sum here leads SetBraratroCard51Properties to return false.
                paymentItem.Sum = 0;
                paymentItem.ClearPaymentItemData();
            }
        }
    }
}
