/*
 * Holds the customer data edited beside the order. Each setter stores its value and then raises
 * Changed from EditRecord with the property name, so bound editors follow updates. One constructor
 * copies gender, birthdate, the consent and processing date ranges and the three notification
 * flags from a Customer. The other starts empty with a blank consent record. The e-mail list is
 * one fixed instance that callers fill in place.
 */
using System;
using System.ComponentModel;
using Brarovo.Data;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// The customer's data edited beside the order besides name and phones: e-mails, gender,
    /// birthdate and the personal-data consent.
    /// </summary>
    internal sealed class CustomerAdditionalInfoModel : EditRecord
    {
        /// <summary>
        /// Readonly, so bindings taken to Emails stay attached for the model's whole life; contents
        /// change, never the list.
        /// </summary>
        private readonly BindingList<CustomerEmailRecord> emails = new BindingList<CustomerEmailRecord>();
        private CustomerEmailRecord selectedEmail;
        private Gender gender;
        private DateTime? birthdate;

        /// <summary>
        /// No customer: gender keeps the enum's default value, birthdate stays null and every
        /// consent field is empty or false.
        /// </summary>
        public CustomerAdditionalInfoModel(bool canEdit)
        {
            CanEdit = canEdit;
            PdpInfo = new CustomerPdpInfo();
        }

        /// <summary>
        /// The customer is dereferenced at once, so null throws here.
        /// </summary>
        public CustomerAdditionalInfoModel(Customer customer, bool canEdit)
        {
            CanEdit = canEdit;
            gender = customer.Gender;
            birthdate = customer.Birthdate;
            PdpInfo = new CustomerPdpInfo
            {
                ConsentDateFrom = customer.DateConsentFrom,
                ConsentDateTo = customer.DateConsentTo,
                ProcessingDateFrom = customer.DateProcessingFrom,
                ProcessingDateTo = customer.DateProcessingTo,
                ReceivesOrderStatusNotifications = customer.ReceivesOrderStatusNotifications,
                ReceivesLoyaltySytemNotifications = customer.ReceivesLoyaltySystemNotifications,
                ReceivesPromotionalNotifications = customer.ReceivesPromotionalNotifications,
            };
        }

        /// <summary>
        /// Fixed at construction; the info control reads it to make its editors read-only.
        /// </summary>
        public bool CanEdit { get; private set; }

        /// <summary>Filled by the order builder from the customer's e-mails.</summary>
        public BindingList<CustomerEmailRecord> Emails
        {
            get { return emails; }
        }

        public CustomerEmailRecord SelectedEmail
        {
            get { return selectedEmail; }
            set
            {
                selectedEmail = value;
                // Raised on every set, even when the new value equals the old one.
                Changed("SelectedEmail");
            }
        }

        public Gender Gender
        {
            get { return gender; }
            set
            {
                gender = value;
                Changed("Gender");
            }
        }

        public DateTime? Birthdate
        {
            get { return birthdate; }
            set
            {
                birthdate = value;
                Changed("Birthdate");
            }
        }

        /// <summary>
        /// Never null after either constructor, but its members are plain auto-properties that
        /// raise no change notification.
        /// </summary>
        public CustomerPdpInfo PdpInfo { get; private set; }
    }

    /// <summary>The customer's consent to keep and process personal data, and to receive notifications.</summary>
    internal sealed class CustomerPdpInfo
    {
        public DateTime? ConsentDateFrom { get; set; }

        public DateTime? ConsentDateTo { get; set; }

        public DateTime? ProcessingDateFrom { get; set; }

        public DateTime? ProcessingDateTo { get; set; }

        public bool ReceivesOrderStatusNotifications { get; set; }

        public bool ReceivesLoyaltySytemNotifications { get; set; }

        public bool ReceivesPromotionalNotifications { get; set; }
    }
}
