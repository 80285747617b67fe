/*
 * Represents one entry in an address completion list. It is either a street, optionally prefixed
 * by an index and tied to a houses range, or a saved full address, or a delimiter row drawn as
 * dashes. The constructor used decides which fields are set, and IsStreet, IsAddress and
 * IsDelimiter are read from those fields. Text is shown once the entry is chosen, and DropdownText
 * is shown in the list. ValidateStreet checks a selection, and the Match overloads find the entry
 * that corresponds to an existing address or street.
 */
using System;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using System.Text.RegularExpressions;
using Brarovo.Common;
using Brarovo.Common.Licensing;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
	/// <summary>
	/// Класс для адреса выбранного в CompletionListEdit
	/// </summary>
	public class DeliveryStreetAddress
	{
		private readonly String index;
		private readonly Street street;
		private readonly Address address;
		private readonly City city;
		private readonly HousesRange housesRange;
		private bool isDelimiter;
		private string text;
		private readonly string dropdownText;
		/// <summary>
		/// Read once per instance from the regional feature flag; it only chooses which street
		/// error texts ValidateStreet reports.
		/// </summary>
		private readonly bool useUaeAddressingSystem = RegionalFeatureId.UAE_ADDRESSING_SYSTEM.IsFeatureAllowed();

		public DeliveryStreetAddress(Street street, String index, HousesRange housesRange)
		{
			this.street = street;
			this.housesRange = housesRange;
			this.city = street.City; 
			// The index prefixes only the shown text: index "12345" with a street whose ToString
			// gives "Main" yields "12345 Main", while the dropdown keeps "Main".
			text = (index != null) ? index + " " + street.ToString() : street.ToString();
			dropdownText = street.ToString();
			this.index = index;
		}

		public DeliveryStreetAddress(Address address)
		{
			this.address = address;
			// City and index come from the address, and its AsString text is used both when shown
			// and in the dropdown; address.Street must be non-null here.
			this.city = address.Street.City;
			text = address.AsString();
			dropdownText = address.AsString();
			this.index = address.Index;
		}

		/// <summary>
		/// Leaves every field empty; GetDelimiter builds on it, so a delimiter is neither a street
		/// nor an address.
		/// </summary>
		public DeliveryStreetAddress()
		{
		}

		public override String ToString()
		{
			return text;
		}

		public bool IsAddress
		{
			get { return address != null; }
		}

		public bool IsStreet
		{
			get { return street != null; }
		}
		
		public bool Match(IAddress addressToMatch)
		{
			// Only address entries can match. Street and region are compared with Equals and every
			// text field ordinally, so a single differing flat number makes the match fail.
			return IsAddress && Equals(addressToMatch.Street, address.Street) && Equals(addressToMatch.Region, address.Region)
				&& String.Equals(addressToMatch.Line1, address.Line1) && String.Equals(addressToMatch.Line2, address.Line2)
					&& String.Equals(addressToMatch.House, address.House) && String.Equals(addressToMatch.Building, address.Building)
						&& String.Equals(addressToMatch.Flat, address.Flat) && String.Equals(addressToMatch.Entrance, address.Entrance)
							&& String.Equals(addressToMatch.Floor, address.Floor) && String.Equals(addressToMatch.Doorphone, address.Doorphone)
								&& String.Equals(addressToMatch.AdditionalInfo, address.AdditionalInfo) && String.Equals(addressToMatch.Index, address.Index);
		}

		public bool Match(Street streetToMatch)
		{
			// A street entry matches on the street alone; index and houses range are ignored.
			return IsStreet && street.Equals(streetToMatch);
		}
		public Address Address
		{
			get { return address; }
		}

		public Street Street
		{
			get { return street; }
		}

		public City City
		{
			get { return city; }
		}

		public HousesRange HousesRange
		{
			get { return housesRange; }
		}

		public String Index
		{
			get { return index; }
		}

		public String Text
		{
			get { return text; }
		}

		public String DropdownText
		{
			get { return dropdownText; }
		}
		
		public void ValidateStreet(ErrorInfo info)
		{
			// && binds tighter than ||, so the name is checked on whichever street is present. A
			// blank name is reported first and ends the method before the delimiter check.
			if (IsStreet && Street.Name.IsNullOrWhiteSpace() || IsAddress && address.Street.Name.IsNullOrWhiteSpace())
			{
				info.ErrorType = ErrorType.Critical;
				info.ErrorText = useUaeAddressingSystem
					? Resources.UaeStreetNameCannotBeBlank
					: Resources.StreetNameCannotBeBlank;
				return;
			}
			// Selecting the delimiter row itself is a critical error that asks for a non-empty
			// street.
			if (IsDelimiter)
			{
				var streetText = useUaeAddressingSystem
					? Resources.InputNotEmptyUaeStreet
					: Resources.InputNotEmptyStreet;

				info.ErrorText = String.Format(Resources.InputNotDelimiterFormat, streetText);
				info.ErrorType = ErrorType.Critical;
			}

			
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) return true;
		
			var deliveryStreetAddress = obj as DeliveryStreetAddress;
			if (deliveryStreetAddress == null)
				return false;

			// Two street entries are equal when both street and index match, and two address
			// entries when their addresses are equal. A street never equals an address, and two
			// delimiters are equal only if they are the same object.
			return IsStreet && deliveryStreetAddress.IsStreet && deliveryStreetAddress.Street.Equals(Street) && deliveryStreetAddress.Index == Index 
				|| IsAddress && deliveryStreetAddress.IsAddress && address.Equals(deliveryStreetAddress.Address);
		}

		public static DeliveryStreetAddress GetDelimiter()
		{
			var result = new DeliveryStreetAddress();
			result.isDelimiter = true;
			// The 45-dash line is the separator's only visible content; it has no street, address
			// or city.
			result.text = new String('-', 45);
			return result;
		}

		public bool IsDelimiter
		{
			get { return isDelimiter; }
		}
	}
}
