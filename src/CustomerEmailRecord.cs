/*
 * An editable customer e-mail with a main flag, converted to and from CustomerEmail. Equality and
 * the hash use only the Email string, so two records that differ only in IsMain count as the same
 * address.
 */
using System;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Адрес электронной почты покупателя в редактируемой доставке.
    /// </summary>
    public sealed class CustomerEmailRecord : IEquatable<CustomerEmailRecord>
    {
        public CustomerEmailRecord()
        {
        }

        public CustomerEmailRecord(CustomerEmail email)
        {
            Email = email.Email;
            IsMain = email.IsMain;
        }

        public string Email { get; set; }

        public bool IsMain { get; set; }

        public CustomerEmail ToCustomerEmail()
        {
            return new CustomerEmail { Email = Email, IsMain = IsMain };
        }

        public bool Equals(CustomerEmailRecord other)
        {
            // Ordinal, case-sensitive comparison: "a@x" and "A@x" are different records, while two
            // records with null Email are equal.
            return other != null && string.Equals(Email, other.Email);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomerEmailRecord);
        }

        public override int GetHashCode()
        {
            // Null gives 0, matching Equals, which treats two null addresses as equal.
            return Email != null ? Email.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Email;
        }
    }
}
