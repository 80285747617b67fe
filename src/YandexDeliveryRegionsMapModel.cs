/*
 * Builds the edit model behind the delivery regions map dialog. The constructor fills an HTML
 * template from resources, replacing each @@...@@ placeholder with escaped address and URL text,
 * localized captions, the allowed terminals as JSON, the coordinates and the change flag. It also
 * keeps the terminal lists and the initial selection for data binding. After construction only
 * SelectedTerminal can change. When debug HTML is enabled in the user config, the finished page is
 * also written to a file in the home path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Common;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.EditRecords;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.GuiCommon;
using Brarovo.Common.Properties;
using Resources = Brarovo.GuiCommon.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    sealed class YandexDeliveryRegionsMapModel : EditRecord, IDeliveryRegionsMapModel
    {
        #region debug
        /// <summary>
        /// Written under Settings.Default.HomePath, replacing any earlier copy, when
        /// UserConfig.Instance.DebugHtml is set.
        /// </summary>
        private const string DebugHtmlFileName = "DeliveryRegionsMap.html";
        #endregion

        #region Mustache Keys
        /// <summary>
        /// Placeholders found in the HTML template; each one is swapped textually for its value in
        /// CreateMapHtml, and every occurrence is replaced.
        /// </summary>
        private const string DeliveryRegionsMapUrlKey = "@@DeliveryRegionsMapUrl@@";
        private const string DeliveryAddressKey = "@@DeliveryAddress@@";
        private const string CannotFindDeliveryTerminalByDeliveryZoneMessageKey = "@@CannotFindDeliveryTerminalByDeliveryZoneMessage@@";
        private const string ButtonAssignCaptionKey = "@@ButtonAssignCaption@@";
        private const string TerminalPriorityCaptionKey = "@@PriorityCaption@@";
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
        #endregion

        private readonly bool canChangeTerminal;
        /// <summary>
        /// The form binds the assign button and the terminal lookup to this, enabling them only
        /// when it is true.
        /// </summary>
        public bool CanChangeTerminal { get { return canChangeTerminal; } }

        private readonly IEnumerable<DeliveryTerminal> allActiveRegisteredTerminals;
        public IEnumerable<DeliveryTerminal> AllActiveRegisteredTerminals { get { return allActiveRegisteredTerminals; } }

        private DeliveryTerminal selectedTerminal;
        public DeliveryTerminal SelectedTerminal
        {
            get { return selectedTerminal; }
            set
            {
                // Changed runs only when a different terminal is set, so binding the same value
                // back raises no extra notification.
                if(selectedTerminal != value)
                {
                    selectedTerminal = value;
                    Changed("SelectedTerminal");
                }
            }
        }

        private readonly string mapHtml;
        public string MapHtml { get { return mapHtml; } }

        private readonly IEnumerable<DeliveryTerminal> filteredByCurrentConceptionTerminals;
        public IEnumerable<DeliveryTerminal> FilteredByCurrentConceptionTerminals { get { return filteredByCurrentConceptionTerminals; } }

        public YandexDeliveryRegionsMapModel(bool canChangeTerminal, string deliveryRegionsMapUrl, IEnumerable<YandexAllowedDeliveryTerminal> allowedTerminals, string address, IEnumerable<DeliveryTerminal> filteredByCurrentConceptionTerminals, IEnumerable<DeliveryTerminal> allActiveRegisteredTerminals, DeliveryTerminal selectedTerminal, DeliveryZonePoint coordinates)
        {
            // The map URL must be neither null nor empty. allowedTerminals is not checked here,
            // but ToList in CreateMapHtml throws on null, and a null address fails in
            // EscapeDoubleQuotes.
            if(filteredByCurrentConceptionTerminals == null) throw new ArgumentNullException("filteredByCurrentConceptionTerminals");
            if(allActiveRegisteredTerminals == null) throw new ArgumentNullException("allActiveRegisteredTerminals");
            if(deliveryRegionsMapUrl.IsNullOrEmpty()) throw new ArgumentException("CafeSetup.INSTANCE.DeliverySettings.DeliveryRegionsMapUrl shouldn't be null or empty.");

            // The HTML is built before the fields are set; the debug write below reads MapHtml,
            // which is already assigned at that point.
            mapHtml = CreateMapHtml(deliveryRegionsMapUrl, address, allowedTerminals, coordinates, canChangeTerminal);
            if (UserConfig.Instance.DebugHtml)
            {
                using (var sw = new StreamWriter(Path.Combine(Settings.Default.HomePath, DebugHtmlFileName)))
                {
                    sw.Write(MapHtml);
                }
            }
            this.canChangeTerminal = canChangeTerminal;
            this.filteredByCurrentConceptionTerminals = filteredByCurrentConceptionTerminals;
            // Assigned to the field directly, so the initial selection raises no Changed
            // notification.
            this.selectedTerminal = selectedTerminal;
            this.allActiveRegisteredTerminals = allActiveRegisteredTerminals;
        }

        private static string CreateMapHtml(string deliveryRegionsMapUrl, string address, IEnumerable<YandexAllowedDeliveryTerminal> allowedTerminals, DeliveryZonePoint coordinates, bool canChangeDeliveryTerminal)
        {
            // The allowed terminals are serialized to a JSON string and dropped into the page in
            // place of AllowedTerminalsKey.
            string allowedTerminalsJson = allowedTerminals.ToList().ToJsonStringWithoutSpecialSymbols();
            var sb = new StringBuilder(Properties.Resources.YandexDeliveryRegionsMapHtml);

            // StringBuilder.Replace swaps every occurrence of each key. With null coordinates, the
            // null replacement removes the latitude and longitude keys entirely. X becomes
            // latitude and Y becomes longitude, formatted with the invariant culture so that 55.75
            // stays 55.75 rather than 55,75. XmlConvert writes the flag as lowercase true or
            // false.
            return sb
                .Replace(DeliveryRegionsMapUrlKey, EscapeDoubleQuotes(deliveryRegionsMapUrl))
                .Replace(DeliveryAddressKey, EscapeDoubleQuotes(address))
                .Replace(CannotFindDeliveryTerminalByDeliveryZoneMessageKey, Resources.CannotFindDeliveryTerminalByDeliveryZone)
                .Replace(ButtonAssignCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlButtonAssignCaption)
                .Replace(TerminalPriorityCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlTerminalPriorityLabel)
                .Replace(AddressCaptionKey, Properties.Resources.DeliveryRegionsMapHtmlAddressCaption)
                .Replace(DeliveryPointsCaptionKey, Properties.Resources.DeliveryRegionsMapDeliveryPointsCaption)
                .Replace(NoInternetConnectionErrorKey, Resources.DeliveryRegionsMapHtmlNoInternetConnectionError)
                .Replace(LoadMapServerErrorKey, Resources.DeliveryRegionsMapHtmlLoadMapServerError)
                .Replace(GeocodingErrorKey, Resources.DeliveryRegionsMapHtmlGeocodingError)
                .Replace(AddressNotFoundErrorKey, Properties.Resources.DeliveryRegionsMapHtmlAddressNotFoundError)
                .Replace(LoadingProgressTextKey, Resources.DeliveryRegionsMapHtmlLoadingProgressText)
                .Replace(AllowedTerminalsKey, allowedTerminalsJson)
                .Replace(LatitudeKey, coordinates != null ? coordinates.X.ToString(CultureInfo.InvariantCulture) : null)
                .Replace(LongitudeKey, coordinates != null ? coordinates.Y.ToString(CultureInfo.InvariantCulture) : null)
                .Replace(CanChangeDeliveryTerminalKey, XmlConvert.ToString(canChangeDeliveryTerminal))
                .ToString();
        }
        private static string EscapeDoubleQuotes(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    // Backslashes and both quote kinds get a backslash prefix, so the text cannot
                    // close the string it sits in.
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\'':
                        sb.Append("\\'");
                        break;
                    case '<':
                    case '>':
                    case '&':
                    case '\u2028':
                    case '\u2029':
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Leaves info untouched, so no property of this model ever reports a validation error.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        /// <summary>
        /// Explicit interface member that forwards to the IsChanged inherited from EditRecord.
        /// </summary>
        bool IDeliveryRegionsMapModel.IsChanged { get { return IsChanged; } }
    }
}
