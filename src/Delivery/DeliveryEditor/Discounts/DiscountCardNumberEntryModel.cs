/*
 * Backs the card number dialog: each new card number is looked up at once, and the matching card,
 * if any, is exposed together with its local name. A card counts only if the search finds one and
 * the discounts service can process its type. Validation reports a blank number or a number with
 * no usable card. FoundedCardTypeDifferFromChecked lets the dialog warn when the card's type
 * differs from the one the row offered.
 */
using System;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Common.DiscountCards;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal class DiscountCardNumberEntryModel : EditRecord {
        private string cardNumber;
        private readonly DiscountCardType discountTypeToCheck;
        private DiscountCard foundCard;

        public DiscountCardNumberEntryModel(string cardNumber, DiscountCardType discountTypeToCheck) {
            this.discountTypeToCheck = discountTypeToCheck;
            // The value is assigned through the property, so a predefined number is looked up at
            // construction.
            this.CardNumber = cardNumber;
        }

        public string CardNumber {
            get {
                return cardNumber;
            }
            set {
                cardNumber = value;
                // The lookup runs on every assignment, including each edit pushed by the editor
                // bound with OnPropertyChanged.
                FoundCard = FindProcessableCard(cardNumber);
                Changed("CardNumber");
            }
        }

        private static DiscountCard FindProcessableCard(string cardNumber) {
            var discountCard = DiscountCardSearcher.SearchMaxDiscountCard(cardNumber);
            if (discountCard == null ||
                !ServiceFactory.Instance.DiscountsService.CanProcessDiscount(discountCard.Type)) {
                return null;
            }

            return discountCard;
        }

        public DiscountCard FoundCard {
            get {
                return foundCard;
            }
            private set {
                foundCard = value;
                Changed("Discount"); // property 'Discount' should be updated after 'FoundCard' updating
                Changed("FoundCard");
            }
        }

        public string Discount {
            get {
                if(FoundCard == null) {
                    return "";
                }
                return FoundCard.Type.NameLocal;
            }
        }

        public bool FoundedCardTypeDifferFromChecked() {
            // FoundCard must already be set, since its Type is read here; the static Equals also
            // copes with a null checked type.
            return !Equals(FoundCard.Type, discountTypeToCheck);
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info) {
            // Errors are reported per property: a number for which IsNullOrWhiteSpace holds under
            // CardNumber, and a missing card under FoundCard.
            if("CardNumber".Equals(propertyName) && CardNumber.IsNullOrWhiteSpace()) {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.InputCardNumber;
            }
            else if("FoundCard".Equals(propertyName) && FoundCard == null) {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.IncorrectCardNumber;
            }
        }
    }
}
