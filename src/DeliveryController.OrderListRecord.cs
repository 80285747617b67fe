/*
 * Holds one row of the delivery order list, with order, customer, address and status data plus
 * values computed from them. It also answers free-text search for the list. All instances share
 * static searchers and the last search string, so a pattern is prepared only when the search text
 * changes. Every later row is then checked against that same prepared pattern. When the text
 * starts with a country phone code, a second phone-only search is also tried, using the other form
 * of that code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brarovo.Common;
using Brarovo.Data;
using Brarovo.Delivery.Orders;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Phone;
using Brarovo.Framework.Common.Search;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.UI.Common.Controllers;
using Guid = System.Guid;

namespace Brarovo.Plugin.Delivery
{
	internal sealed class DeliveryOrderListRecord : ICachedEntityListRecord, ITextSearchSupportable, ICachedEntityWithDependentsListRecord
	{
		/// <summary>
		/// The main search over the listed fields, built once and frozen for all rows. Numbers and
		/// dates are turned into text with the invariant culture, so matching does not depend on
		/// the current culture.
		/// </summary>
		private static readonly SearchAlgorithm<DeliveryOrderListRecord> SearcherAlgorithm = new SearchAlgorithm<DeliveryOrderListRecord>()
			// any search string support
			.AddProperty(o => o.DeliveryNumberWrapper)
			.AddProperty(o => o.CustomerName)
			.AddProperty(o => o.CustomerSurName)
			.AddProperty(o => o.DeliveryDateTime.ToString(CultureInfo.InvariantCulture))
			.AddProperty(o => o.DeliveryNumber)
			.AddProperty(o => o.DeliverySum.ToString(CultureInfo.InvariantCulture), PropertySearchMode.Complete)
			.AddProperty(o => o.DiscountSum.ToString(CultureInfo.InvariantCulture), PropertySearchMode.Complete)
			.AddProperty(o => o.ActualDeliveryDateTime.ToString(CultureInfo.InvariantCulture))
			.AddProperty(o => o.OrderTypeDescription)
			.AddProperty(o => o.OrderType.OrderServiceType.ToString())
			.AddProperty(o => o.CardNumber, PropertySearchMode.Complete)
			.AddProperty(o => o.DeliveryTerminalName)
			.AddProperty(o => o.DeliveryOperator?.NameLocal)
			.AddProperty(o => o.Conception)
			.AddProperty(o => o.PhoneNumber, PropertySearchMode.Complete)
			.AddProperty(o => o.Address)
			.Freeze();

		/// <summary>
		/// The phone-only search used for the rewritten text that RowContainsText builds when the
		/// input starts with a country code.
		/// </summary>
		private static readonly SearchAlgorithm<DeliveryOrderListRecord> PhoneAdditionalSearcherAlgorithm = new SearchAlgorithm<DeliveryOrderListRecord>()
			.AddProperty(o => o.PhoneNumber, PropertySearchMode.FirstSymbolIgnorePlus)
			.Freeze();

		private static readonly Searcher<DeliveryOrderListRecord> Searcher = new Searcher<DeliveryOrderListRecord>();
		private static readonly Searcher<DeliveryOrderListRecord> AdditionalSearcher = new Searcher<DeliveryOrderListRecord>();
		/// <summary>
		/// Shared by all rows: the search text the two searchers were last prepared for, and
		/// whether the phone-only search applies to it.
		/// </summary>
		private static string previousSearchString = null;
		private static bool isUseAdditionalSearcher = false;
		
		private static readonly string NormalizedCountryPhoneCode =
			PhoneUtils.GetNormalizedCountryCode(CafeSetup.INSTANCE.CountryPhoneCode, LocalizationHelper.CultureName);

		private static readonly string NotNormalizedCountryPhoneCode =
			PhoneUtils.GetNotNormalizedCountryCode(CafeSetup.INSTANCE.CountryPhoneCode, LocalizationHelper.CultureName);

		#region ICachedEntityListRecord

		public Guid Id { get; set; }

		public int Revision { get; set; }

		#endregion

		public DateTime DeliveryDateTime { get; set; }

		/// <summary>
		/// Minutes from the reference time to the planned delivery time. Before the Delivered
		/// status, the reference is the current time from GetDateTimeProvider; after it, the actual
		/// delivery time. For example, planned 18:30 and now 18:05 gives 25; delivered at 18:40
		/// gives -10, meaning late. Math.Round's default rounds halves to even, so 2.5 minutes
		/// becomes 2.
		/// </summary>
		public int MinutesTillDelivery
		{
			get
			{
				var relevantDeliveryDateTime = DeliveryStatus.Before(DeliveryOrderDisplayStatus.Delivered)
					? DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime
					: ActualDeliveryDateTime;
				return (int)Math.Round((DeliveryDateTime - relevantDeliveryDateTime).TotalMinutes);
			}
		}

		public string Line1 { get; set; }
		public string Line2 { get; set; }

		public string DeliveryNumber { get; set; }
		public string DeliveryNumberWrapper { get; set; }
		public DeliveryOrderDisplayStatus DeliveryStatus { get; set; }
		public DateTime ActualDeliveryDateTime { get; set; }
		public string DeliveryStatusFullDescription { get; set; }
		public decimal DeliverySum { get; set; }
		public decimal DiscountSum { get; set; }
		[CanBeNull]
		public DeliveryTerminal DeliveryTerminal { get; set; }

		/// <summary>
		/// A row with no delivery terminal shows the external-terminal resource text instead of a
		/// name.
		/// </summary>
		public string DeliveryTerminalName => DeliveryTerminal == null
			? Properties.Resources.DeliveryControllerExternalDeliveryTerminal
			: DeliveryTerminal.DisplayName;

		public OrderType OrderType { get; set; }
		public string OrderTypeDescription => OrderType.NameLocal;
		public string Courier { get; set; }
		public bool IsCourierSelectedManually { get; set; }
		public User DeliveryOperator { get; set; }
		public string Address { get; set; }
		public Region Region { get; set; }
		public string Comment { get; set; }
		public string CustomerName { get; set; }
		public string CustomerSurName { get; set; }

		public bool CustomerReceivesOrderStatusNotifications { get; set; }
		public bool CustomerReceivesLoyaltySystemNotifications { get; set; }
		public bool CustomerReceivesPromotionalNotifications { get; set; }

		public string PhoneNumber { get; set; }
		public City City { get; set; }
		public Street Street { get; set; }
		public string House { get; set; }
		public string Building { get; set; }
		public string Flat { get; set; }
		public string Entrance { get; set; }
		public string Floor { get; set; }
		public string Doorphone { get; set; }
		public string AddressAdditionalInfo { get; set; }
		public string CardNumber { get; set; }
		public string Email { get; set; }
		public bool HasConflict { get; set; }
		public bool HasProblem { get; set; }
		public bool HasExchangeProblem { get; set; }
		public string ExchangeProblem { get; set; }
		public string Conception { get; set; }
		/// <summary>
		/// A conflict or an exchange problem always counts as an error. A plain problem counts only
		/// while the status is not closed.
		/// </summary>
		public bool HasError => HasConflict || (HasProblem && !DeliveryStatus.IsClosed) || HasExchangeProblem;
		public string Error { get; set; }
		public string Problem { get; set; }
		public string DeliveryCancelCause { get; set; }
		public string DeliveryCancelComment { get; set; }
		public string SourceKey { get; set; }
		public string MarketingSource { get; set; }
		public string ProductListStringView { get; set; }
		public bool HasOpinion { get; set; }
		public decimal? AvgMark { get; set; }
		public DateTime? DateLatestSurvey { get; set; }
		public bool ForceClosed { get; set; }
		public bool IsOverdue { get; set; }

		public bool RowContainsText(string searchString)
		{
			// An empty or null search matches every row.
			if (searchString.IsNullOrEmpty())
			{
				return true;
			}

			// The searchers are prepared again only when the text differs from the last one. This
			// keeps the work to once per search, not once per row.
			if (!Equals(searchString, previousSearchString))
			{
				// The flag is reset before the prefix check, so a new text that lacks the country
				// code does not reuse the phone search from an earlier text.
				isUseAdditionalSearcher = false;
				previousSearchString = searchString;

				Searcher.Prepare(SearcherAlgorithm, searchString);

				// A single-character input never triggers the phone search, even if it equals a
				// country code.
				if (NormalizedCountryPhoneCode != null &&
				    NotNormalizedCountryPhoneCode != null &&
				    searchString.Length > 1)
				{
					if (searchString.StartsWith(NormalizedCountryPhoneCode) ||
					    searchString.StartsWith(NotNormalizedCountryPhoneCode))
					{
						isUseAdditionalSearcher = true;

						// The prefix the input starts with is swapped for the other form of the
						// country code, and the rest of the text is kept. If the input starts with
						// both forms, it is treated as starting with the normalized one.
						var sartWith = searchString.StartsWith(NormalizedCountryPhoneCode)
							? NotNormalizedCountryPhoneCode
							: NormalizedCountryPhoneCode;

						var finishWith = searchString.StartsWith(NormalizedCountryPhoneCode)
							? searchString.Substring(NormalizedCountryPhoneCode.Length)
							: searchString.Substring(NotNormalizedCountryPhoneCode.Length);

						var additionalSearchString = sartWith + finishWith;

						AdditionalSearcher.Prepare(PhoneAdditionalSearcherAlgorithm, additionalSearchString);
					}
				}
			}

			// A row matches if the main search finds the text. When the phone prefix was detected,
			// the rewritten phone number may also match.
			if (!isUseAdditionalSearcher)
			{
				return Searcher.Check(this, SearcherAlgorithm);
			}

			return Searcher.Check(this, SearcherAlgorithm) ||
			       AdditionalSearcher.Check(this, PhoneAdditionalSearcherAlgorithm);
		}

		public IDictionary<Guid, int> Dependents { get; set; }
	}
}
