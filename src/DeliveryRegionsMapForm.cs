/*
 * Dialog that shows delivery regions in an embedded web browser and lets the user pick a delivery
 * terminal, either from a lookup bound to the model or by clicking the map. The model supplies the
 * page HTML and the terminal lists. The controller is initialized with the form and decides
 * whether a map click is accepted and whether cancelling may go ahead. A click in the page calls
 * back through the JavaScript function assigningTerminal, and the dialog closes with OK when the
 * controller accepts the choice.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.CefGlue;
using Brarovo.Common;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.UI.Common;
using Brarovo.GuiCommon;
using Brarovo.UI.Common;
using Brarovo.Plugin.Delivery.ExternalMapper.UI;
using log4net;
using Resources = Brarovo.GuiCommon.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    sealed partial class DeliveryRegionsMapForm : XtraForm
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger<DeliveryRegionsMapForm>();
        private readonly IDeliveryRegionsMapModel deliveryRegionsMapModel;
        private readonly DeliveryRegionsMapController controller;
        private BrarovoCefWebBrowser webBrowser;

        public DeliveryRegionsMapForm(IDeliveryRegionsMapModel deliveryRegionsMapModel, DeliveryRegionsMapController controller)
        {
            if(deliveryRegionsMapModel == null) throw new ArgumentNullException("deliveryRegionsMapModel");
            if(controller == null) throw new ArgumentNullException("controller");

            this.deliveryRegionsMapModel = deliveryRegionsMapModel;
            this.controller = controller;

            InitializeComponent();

            // In the designer only the generated layout is built, so webBrowser stays null and the
            // controller is never initialized.
            if(VsHelper.IsDesigntime)
            {
                return;
            }

            webBrowser = new BrarovoCefWebBrowser
                         {
                             DisablePopups = true,
                             DocumentText = null,
                             Dock = DockStyle.Fill,
                             AutoSize = true,
                         };
            pnlBody.Controls.Add(webBrowser);

            // The controller gets the form before the model is bound, and before the page is
            // loaded and its callback subscribed.
            controller.Init(this);
            bindingSource.DataSource = deliveryRegionsMapModel;
            // Mono's BindingSource drops a DataMember given while it initializes.
            bindingSourceFilteredByConceptionTerminals.DataMember = "FilteredByCurrentConceptionTerminals";
            // The warning shows only when no API key is configured and the map type is GoogleMaps;
            // in every other case the label is hidden.
            if (RmsConfig.GetGoogleMapsApiKey().IsNullOrEmpty() && DeliveryRestrictions.Instance.MapType == MapProvider.GoogleMaps)
            {
                lblGoogleMapsApiKeyNotSet.Text = Resources.GoogleMapsApiKeyNotSet;
            }
            else
            {
                lblGoogleMapsApiKeyNotSet.Visible = false;
            }

            webBrowser.DocumentText = deliveryRegionsMapModel.MapHtml;
            webBrowser.LogErrors(Log);
            webBrowser.SubscribeOnJavsScriptFunctionExecuted("assigningTerminal", AssigningTerminal);
        }

        /// <summary>
        /// Called from the page with the terminal id as text; Guid.Parse throws FormatException if
        /// the text is not a valid GUID.
        /// </summary>
        private void AssigningTerminal(string stringTerminalId)
        {
            var terminalId = Guid.Parse(stringTerminalId);
            // When the controller rejects the click, DialogResult is left unchanged and the dialog
            // stays open.
            if(controller.OnDeliveryTerminalSelectedByClickOnMap(terminalId))
            {
                DialogResult = DialogResult.OK;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Only a Cancel result can be vetoed, and only when controller.OnCancel returns false;
            // this assignment replaces any value that handlers set during base.OnClosing.
            e.Cancel = (DialogResult == DialogResult.Cancel) && !controller.OnCancel();
        }
    }
}
