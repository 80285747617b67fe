/*
 * Builds the HTML page for a delivery-regions map and holds the terminal choices shown with it.
 * The constructor does all the work once: it rejects null terminal lists, fills an embedded HTML
 * template with JSON of zones and allowed terminals, the escaped address, coordinates, localized
 * captions and a maps API key, and optionally dumps the page to disk. It then stores its
 * arguments. After that only SelectedTerminal can change, and its setter reports the change
 * through the base record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Brarovo.Common;
using Brarovo.Common.Properties;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery
{
	/// <summary>
	/// Inherits from EditRecord, using its Changed method and IsChanged property to track edits of
	/// SelectedTerminal.
	/// </summary>
	internal sealed class GoogleDeliveryRegionsMapModel : EditRecord, IDeliveryRegionsMapModel
	{
		/// <summary>
		/// Имя файла с карты для отладки
		/// </summary>
		private const string DebugHtmlFileName = "DeliveryRegionsMap.html";

		#region HTML map placeholders

		/// <summary>
		/// Each token is swapped with StringBuilder.Replace, which replaces every occurrence. A
		/// token the template lacks is ignored, and a template token with no constant here stays in
		/// the page as literal text.
		/// </summary>
		private const string DeliveryZonesKey = "@@DeliveryZones@@";
		private const string DeliveryAddressKey = "@@DeliveryAddress@@";
		private const string CannotFindDeliveryTerminalByDeliveryZoneMessageKey = "@@CannotFindDeliveryTerminalByDeliveryZoneMessage@@";
		private const string ButtonAssignCaptionKey = "@@ButtonAssignCaption@@";
		private const string TerminalPriorityCaptionKey = "@@PriorityCaption@@";
		private const string TerminalOrdersCountCaptionKey = "@@OrdersCountCaption@@";
		private const string AddressCaptionKey = "@@AddressCaption@@";
		private const string DeliveryPointsCaptionKey = "@@DeliveryPointsCaption@@";
		private const string NoInternetConnectionErrorKey = "@@NoInternetConnectionError@@";
		private const string LoadMapServerErrorKey = "@@LoadMapServerError@@";
		private const string GeocodingErrorKey = "@@GeocodingError@@";
		private const string AddressNotFoundErrorKey = "@@AddressNotFoundError@@";
		private const string LoadingProgressTextKey = "@@LoadingProgressText@@";
		private const string AllowedTerminalsKey = "@@AllowedTerminals@@";
		private const string LatitudeKey = "@@Latitude@@";
		private const string LongitudeKey = "@@Longitude@@";
		private const string CanChangeDeliveryTerminalKey = "@@CanChangeTerminal@@";
		private const string WarningInStopListCaptionKey = "@@WarningInStopListCaption@@";
		private const string WarningRemainingCaptionKey = "@@WarningRemainingCaption@@";
		private const string WarningExcludedFromSaleCaptionKey = "@@WarningExcludedFromSaleCaption@@";
		private const string GoogleMapsApiKey = "@@GoogleMapsApiKey@@";
		#endregion

		private readonly bool canChangeTerminal;

		private readonly IEnumerable<DeliveryTerminal> allActiveRegisteredTerminals;

		private DeliveryTerminal selectedTerminal;

		/// <summary>
		/// Rendered once in the constructor and never rebuilt, so later changes to SelectedTerminal
		/// do not alter the page.
		/// </summary>
		private readonly string mapHtml;

		private readonly IEnumerable<DeliveryTerminal> filteredByCurrentConceptionTerminals;

		#region Properties

		public bool CanChangeTerminal
		{
			get { return canChangeTerminal; }
		}

		public IEnumerable<DeliveryTerminal> AllActiveRegisteredTerminals
		{
			get { return allActiveRegisteredTerminals; }
		}

		public DeliveryTerminal SelectedTerminal
		{
			get { return selectedTerminal; }
			set
			{
				// Changed is raised only when the value actually differs, so assigning the same
				// terminal again sends no notification.
				if (selectedTerminal != value)
				{
					selectedTerminal = value;
					Changed(nameof(SelectedTerminal));
				}
			}
		}

		public string MapHtml
		{
			get { return mapHtml; }
		}

		public IEnumerable<DeliveryTerminal> FilteredByCurrentConceptionTerminals
		{
			get { return filteredByCurrentConceptionTerminals; }
		}

		#endregion

		public GoogleDeliveryRegionsMapModel(bool canChangeTerminal,
											ICollection<DeliveryZone> deliveryRegions,
											IReadOnlyCollection<GoogleAllowedDeliveryTerminal> allowedTerminals,
											string address,
											IEnumerable<DeliveryTerminal> filteredByCurrentConceptionTerminals,
											IEnumerable<DeliveryTerminal> allActiveRegisteredTerminals,
											DeliveryTerminal selectedTerminal,
											DeliveryZonePoint coordinates)
		{
			if (filteredByCurrentConceptionTerminals == null)
			{
				throw new ArgumentNullException(@"filteredByCurrentConceptionTerminals");
			}
			if (allActiveRegisteredTerminals == null)
			{
				throw new ArgumentNullException(@"allActiveRegisteredTerminals");
			}
			// The HTML is rendered before the fields are set, but CreateMapHtml is static and
			// reads only its parameters, so the order does not matter. A null address fails inside
			// EscapeDoubleQuotes when it reads text.Length.
			mapHtml = CreateMapHtml(deliveryRegions, address, allowedTerminals, coordinates, canChangeTerminal);
			if (UserConfig.Instance.DebugHtml)
			{
				// The dump goes to HomePath, and this StreamWriter constructor overwrites any
				// previous file of the same name.
				using (var writer = new StreamWriter(Path.Combine(Settings.Default.HomePath, DebugHtmlFileName)))
				{
					writer.Write(MapHtml);
				}
			}
			this.canChangeTerminal = canChangeTerminal;
			this.allActiveRegisteredTerminals = allActiveRegisteredTerminals;
			this.selectedTerminal = selectedTerminal;
			this.filteredByCurrentConceptionTerminals = filteredByCurrentConceptionTerminals;
		}

		private static string CreateMapHtml(IEnumerable<DeliveryZone> deliveryZones, string address, IEnumerable<GoogleAllowedDeliveryTerminal> allowedTerminals, DeliveryZonePoint coordinates, bool canChangeDeliveryTerminal)
		{
			// The terminals are materialized into a list before serialization, so a lazy sequence
			// is enumerated exactly once here.
			var json = allowedTerminals.ToList().ToJsonStringWithoutSpecialSymbols();
			// Each zone is projected to just Name and a list of X/Y points, so the JSON carries no
			// other zone fields.
			var deliveryZonesJson = deliveryZones.Select(zone => new { Name = zone.Name, Points = zone.Coordinates.Select(point => new { X = point.X, Y = point.Y }) })
												 .ToList().ToJsonStringWithoutSpecialSymbols();
			var stringBuilder = new StringBuilder(Properties.Resources.GoogleDeliveryRegionsMapHtml);
			// If coordinates is null, both coordinate replacements are null, and
			// StringBuilder.Replace then removes the tokens. Numbers are formatted in the current
			// culture, so a comma separator is turned into a dot, e.g. "55,75" becomes "55.75".
			// XmlConvert emits lowercase "true" or "false".
			return stringBuilder.Replace(DeliveryZonesKey, deliveryZonesJson)
								.Replace(DeliveryAddressKey, EscapeDoubleQuotes(address))
								.Replace(CannotFindDeliveryTerminalByDeliveryZoneMessageKey, GuiCommon.Properties.Resources.CannotFindDeliveryTerminalByDeliveryZone)
								.Replace(ButtonAssignCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlButtonAssignCaption)
								.Replace(TerminalPriorityCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlTerminalPriorityLabel)
								.Replace(TerminalOrdersCountCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlTerminalOrdersCountLabel)
								.Replace(AddressCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlAddressCaption)
								.Replace(DeliveryPointsCaptionKey, Properties.Resources.DeliveryRegionsMapDeliveryPointsCaption)
								.Replace(NoInternetConnectionErrorKey, GuiCommon.Properties.Resources.DeliveryRegionsMapHtmlNoInternetConnectionError)
								.Replace(LoadMapServerErrorKey, GuiCommon.Properties.Resources.DeliveryRegionsMapHtmlLoadMapServerError)
								.Replace(GeocodingErrorKey, GuiCommon.Properties.Resources.DeliveryRegionsMapHtmlGeocodingError)
								.Replace(AddressNotFoundErrorKey, Properties.Resources.DeliveryRegionsMapHtmlAddressNotFoundError)
								.Replace(LoadingProgressTextKey, GuiCommon.Properties.Resources.DeliveryRegionsMapHtmlLoadingProgressText)
								.Replace(AllowedTerminalsKey, json)
								.Replace(LatitudeKey, coordinates?.X.ToString().Replace(',', '.'))
								.Replace(LongitudeKey, coordinates?.Y.ToString().Replace(',', '.'))
								.Replace(CanChangeDeliveryTerminalKey, XmlConvert.ToString(canChangeDeliveryTerminal))
								.Replace(WarningInStopListCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlWarningInStopListLabel)
								.Replace(WarningRemainingCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlWarningRemainingLabel)
								.Replace(WarningExcludedFromSaleCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlWarningExcludedFromSaleLabel)
								.Replace(GoogleMapsApiKey, RmsConfig.GetGoogleMapsApiKey())
								.ToString();
		}

		private static string EscapeDoubleQuotes(string text)
		{
			// The capacity is only a starting size; the builder grows when escapes lengthen the
			// output.
			var builder = new StringBuilder(text.Length);
			foreach (var c in text)
			{
				switch (c)
				{
					case '\\':
						builder.Append("\\\\");
						break;
					case '"':
						builder.Append("\\\"");
						break;
					default:
						if (c < ' ' || c == '\'' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
						{
							// "x4" yields exactly four lowercase hex digits, which suffices
							// because a C# char is at most FFFF.
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Empty, so no property of this model ever reports a validation error.
		/// </summary>
		public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
		{
		}

		/// <summary>
		/// Explicit interface implementation that simply exposes the base record's IsChanged.
		/// </summary>
		bool IDeliveryRegionsMapModel.IsChanged
		{
			get { return IsChanged; }
		}
	}
}
