/*
 * An editable customer phone with a main flag, converted to and from CustomerPhone. Validation
 * checks the number against the current culture and the cafe's country phone code. It reports any
 * failure as a critical error in a DevExpress ErrorInfo. Equality, the hash and ToString all use
 * only the raw PhoneNumber string.
 */
using System;
using Brarovo.Data;
using Brarovo.Common;
using Brarovo.Framework.Common.Phone;
using Brarovo.Plugin.Delivery.Properties;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Телефон покупателя в редактируемой доставке.
    /// </summary>
    public sealed class CustomerPhoneRecord : IEquatable<CustomerPhoneRecord>
    {
        public CustomerPhoneRecord()
        {
        }

        public CustomerPhoneRecord(CustomerPhone phone)
        {
            PhoneNumber = phone.PhoneNumber;
            IsMain = phone.IsMain;
        }

        public string PhoneNumber { get; set; }

        public bool IsMain { get; set; }

        /// <summary>
        /// Номер телефона, по которому ищут гостя.
        /// </summary>
        public string Value
        {
            // Returns PhoneNumber unchanged, with no normalising, so searches use exactly what was
            // typed.
            get { return PhoneNumber; }
        }

        /// <summary>
        /// Returns a fresh ErrorInfo that stays as constructed when the number passes.
        /// </summary>
        public ErrorInfo ValidateData()
        {
            var info = new ErrorInfo();
            ValidateData(info);
            return info;
        }

        /// <summary>
        /// Номер, который не проходит проверку телефона для страны заведения, — критическая ошибка.
        /// </summary>
        public void ValidateData(ErrorInfo info)
        {
            // Passes the number with the current culture name and the cafe's country phone code;
            // only a failed check touches the info.
            if (!PhoneUtils.Validate(PhoneNumber, LocalizationHelper.CultureName, null, CafeSetup.INSTANCE.CountryPhoneCode))
            {
                // Critical rather than a warning, and it overwrites whatever type and text the
                // caller's info already held.
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.PhoneIsInvalid;
            }
        }

        public CustomerPhone ToCustomerPhone()
        {
            return new CustomerPhone { PhoneNumber = PhoneNumber, IsMain = IsMain };
        }

        public bool Equals(CustomerPhoneRecord other)
        {
            // Plain string comparison, so the same number typed with and without spaces or a
            // prefix gives two different records.
            return other != null && string.Equals(PhoneNumber, other.PhoneNumber);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomerPhoneRecord);
        }

        public override int GetHashCode()
        {
            // Null gives 0, matching Equals, which treats two null numbers as equal.
            return PhoneNumber != null ? PhoneNumber.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return PhoneNumber;
        }
    }
}
