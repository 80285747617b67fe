/*
 * Hosts an embedded browser that shows a map page of couriers and delivery orders, and passes data
 * both ways between this control and the page's JavaScript. SetModel loads the page with a server
 * setting put into its HTML, stores the model and subscribes to it, so each couriers change sends
 * the model's own update script to the page. Localized labels with the default city, and the
 * demo-mode couriers fetched from the server, are sent as scripts on request. The page calls back
 * by name into OnDeliveryOpen to open an order tab and OnCourierDemoToggle to record a per-courier
 * flag, and every outgoing script goes through ExecJsCode.
 */
using System;
using System.Text;
using DevExpress.XtraEditors;
using log4net;
using Brarovo.CefGlue;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;
using BrarovoCefWebBrowser = Brarovo.CefGlue.BrarovoCefWebBrowser;

namespace Brarovo.Plugin.Delivery.DeliveryCourier
{
    /// <summary>
    /// Контрол карты всех заказов: где курьер, где клиент, в каком состоянии заказ.
    /// </summary>
    public class DeliveryCouriersMap : XtraUserControl
    {
        /// <summary>
        /// Server property key read in SetModel. Its value replaces the placeholder in the page
        /// HTML, and that placeholder is spelled like this constant's name, not like its value.
        /// </summary>
        private const string YandexGeocodeApiFormatSettingsName = "yandex-geocode-api-format";

        private static readonly ILog Log = LogFactory.Instance.GetLogger<DeliveryCouriersMap>();

        /// <summary>
        /// Last model given to SetModel. OnModelChanged builds its scripts from it.
        /// </summary>
        private DeliveryCourierMapModel model;

        private BrarovoCefWebBrowser webBrowser;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel panelWebBrowser;

        /// <summary>
        /// Filled only by OnCourierDemoToggle and keyed by the courier id text sent by the page. A
        /// later toggle for the same id overwrites the earlier value.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, bool> couriersDemoEnabledStatus = new System.Collections.Generic.Dictionary<string, bool>();

        /// <summary>
        /// Статусы отключения для курьеров
        /// kvp.key - Id курьера
        /// kvp.value - статус отключения для курьера
        /// </summary>
        public System.Collections.Generic.Dictionary<string, bool> CouriersDemoEnabledStatus
        {
            get { return couriersDemoEnabledStatus; }
        }

        // Контент для браузера карты
        private readonly string html = Properties.Resources.DeliveryCouriersAllOnlineMap;

        /// <summary>
        /// Script built once in the constructor and resent unchanged by each
        /// UpdateHtmlResourcesParameters call.
        /// </summary>
        private string HtmlResourcesParameters;

        /// <summary>
        /// Контрол карты курьеров.
        /// </summary>
        public DeliveryCouriersMap()
        {
            InitializeComponent();
            // The browser starts with no document. A page is set only when SetModel assigns
            // DocumentText.
            webBrowser = new BrarovoCefWebBrowser
            {
                DisablePopups = true,
                DocumentText = null,
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            panelWebBrowser.Controls.Add(webBrowser);
            webBrowser.LogErrors(Log);
            // These names must match the functions the page calls, and each callback receives the
            // page's argument as one string.
            webBrowser.SubscribeOnJavsScriptFunctionExecuted("OnDeliveryOpen", OnDeliveryOpen);
            webBrowser.SubscribeOnJavsScriptFunctionExecuted("OnCourierDemoToggle", OnCourierDemoToggle);

            HtmlResourcesParameters = InitHtmlResourcesParameters();
        }

        /// <summary>
        /// Заменить модель на другую
        /// </summary>
        /// <param name="newModel"> новая модель </param>
        public void SetModel(DeliveryCourierMapModel newModel)
        {
            try
            {
                // Subscribes only after the page is loaded and the model is stored; if the server
                // call throws, the error is only shown to the user.
                var geocodeApiFormatProperty = ServiceClientFactory.BrarovoSetupService.GetServerProperty(YandexGeocodeApiFormatSettingsName).CallSync();
                // If the server returns X, every {YandexGeocodeApiFormatSettingsName} in the HTML
                // resource becomes X before the page is assigned. A null value removes the
                // placeholder, since string.Replace with null deletes each match.
                webBrowser.DocumentText = html.Replace("{YandexGeocodeApiFormatSettingsName}", geocodeApiFormatProperty);
                model = newModel;
                newModel.OnCouriersChanged += OnModelChanged;
            }
            catch (Exception e)
            {
                GuiUtil.ShowErrorMessage(this, e.Message);
            }
        }

        /// <summary>
        /// Обновляет html ресурс информацией об отображаемых языках.
        /// </summary>
        public void UpdateHtmlResourcesParameters()
        {
            // Sends the script cached by the constructor; it is not rebuilt here.
            ExecJsCode(HtmlResourcesParameters);
        }

        /// <summary>
        /// Builds one script from statements joined back to back, starting "var globParams = new
        /// Object();globParams.res = new Object();globParams.res.Courier = '…';". It fills
        /// globParams.res with localized labels and globParams.DefaultCity, then passes globParams
        /// to the page's setParameters.
        /// </summary>
        private string InitHtmlResourcesParameters()
        {
            StringBuilder result = new StringBuilder();
            result.Append("var globParams = new Object();");
            result.Append("globParams.res = new Object();");
            result.Append($"globParams.res.Courier = '{Properties.Resources.CourierLocation_Courier}';");
            result.Append($"globParams.res.Delivery = '{Properties.Resources.CourierLocation_Order}';");
            result.Append($"globParams.res.Dash = '{Properties.Resources.CourierLocation_Number}';");
            result.Append($"globParams.res.Status = '{Properties.Resources.CourierLocation_Status}';");
            result.Append($"globParams.res.OnWay = '{Properties.Resources.CourierLocation_OnWay}';");
            result.Append($"globParams.res.Phone = '{Properties.Resources.CourierLocation_Phone}';");
            result.Append($"globParams.res.Yes = '{Properties.Resources.CourierLocation_Yes}';");
            result.Append($"globParams.res.No = '{Properties.Resources.CourierLocation_No}';");
            result.Append($"globParams.res.OpenDelivery = '{Properties.Resources.CourierLocation_OpenDelivery}';");
            result.Append($"globParams.res.OrderSum = '{Properties.Resources.CourierLocation_OrderSum}';");
            result.Append($"globParams.res.CurrencyPrefix = '{Properties.Resources.CourierLocation_CurrencyPrefix}';");
            result.Append($"globParams.res.CurrencyPostfix = '{Properties.Resources.CourierLocation_CurrencyPostfix}';");
            result.Append($"globParams.res.IsLate = '{Properties.Resources.CourierLocation_IsLate}';");
            result.Append($"globParams.res.Refreshed = '{Properties.Resources.CourierLocation_Refreshed}';");
            result.Append($"globParams.res.Accuracy = '{Properties.Resources.CourierLocation_Accuracy}';");
            result.Append($"globParams.res.Customer = '{Properties.Resources.CourierLocation_Customer}';");
            result.Append($"globParams.res.All = '{Properties.Resources.CourierLocation_All}';");
            result.Append($"globParams.res.Restaurant = '{Properties.Resources.CourierLocation_Restaurant}';");
            result.Append($"globParams.res.AllFree = '{Properties.Resources.CourierLocation_AllFree}';");
            result.Append($"globParams.res.OnWayBack = '{Properties.Resources.CourierLocation_OnWayBack}';");
            result.Append($"globParams.res.CourierFree = '{Properties.Resources.CourierLocation_CourierFree}';");
            result.Append($"globParams.res.Latency = '{Properties.Resources.CourierLocation_Latency}';");
            result.Append($"globParams.res.NMinutes = '{Properties.Resources.CourierLocation_NMinutes}';");
            result.Append($"globParams.res.DeliveryDelivered = '{Properties.Resources.CourierLocation_DeliveryDelivered}';");
            result.Append($"globParams.res.DeliveryOnWay = '{Properties.Resources.CourierLocation_DeliveryOnWay}';");
            result.Append($"globParams.res.Problem = '{Properties.Resources.CourierLocation_Problem}';");
            result.Append($"globParams.res.ProblemText = '{Properties.Resources.CourierLocation_ProblemText}';");

            var defaultCityId = CafeSetup.INSTANCE.DeliverySettings.DefaultCity;
            // If no city is found for the id, an empty city name is passed below.
            var defaultCity = EntityManager.INSTANCE.Get<City>(defaultCityId.GetValueOrFakeDefault());
            // EscapeJsString returns null for a null name, and interpolation writes null as
            // nothing, which gives DefaultCity = ''.
            result.Append($"globParams.DefaultCity = '{EscapeJsString(defaultCity?.Name)}';");

            // setParameters has to be defined by the page that is loaded for this call to take
            // effect.
            result.Append("setParameters(globParams);");

            return result.ToString();
        }

        /// <summary>
        /// Экранирует строку для вставки в строковый литерал js в одинарных кавычках
        /// </summary>
        private static string EscapeJsString(string value)
        {
            // Backslashes are doubled first so that the backslashes added by the later
            // replacements are not doubled again. For example, a\b' becomes a\\b\'. Null input
            // returns null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Инициализация демо режима для карты курьеров
        /// </summary>
        public void InitDemoMode()
        {
            StringBuilder jsSrc = new StringBuilder();

            // Null means the main form was disposed, the call failed or no value came back. Each
            // of these turns demo mode off on the page.
            var demoInfo = RequestCourierDemoInfoFromServer();

            if (demoInfo == null || !demoInfo.DemoModeIsEnabled.GetValueOrDefault())
            {
                jsSrc.Append("demoModeCouriers = false;");
            }
            else
            {
                jsSrc.Append("demoModeCouriers = {};");
                foreach (User courier in demoInfo.Couriers)
                {
                    // Couriers with ids A and B give "demoModeCouriers = {};demoModeCouriers['A']
                    // = true;demoModeCouriers['B'] = true;".
                    jsSrc.Append($"demoModeCouriers['{courier.Id}'] = true;");
                }
            }

            ExecJsCode(jsSrc.ToString());
        }

        private static DeliveryCourierDemoInfo RequestCourierDemoInfoFromServer()
        {
            // The whole request runs through InvokeIfNeeded on the main form, with that form as
            // the AsyncCallHelper owner. The lambda's return value becomes the method's result.
            return MainFormInstance.MainForm.InvokeIfNeeded(() =>
            {
                var serverCall = DeliveryServiceClientFactory.DeliveryCourierLocationService.GetCouriersDemoInfo();

                var result = new Brarovo.UI.Common.AsyncCallHelper<DeliveryCourierDemoInfo>(Brarovo.Framework.Common.MainFormInstance.MainForm);

                // IsDisposed is checked first, so Call is not made once the main form is disposed.
                // A false result from Call also ends in null.
                if (!MainFormInstance.MainForm.IsDisposed && result.Call(serverCall))
                {
                    if (result.Value != null)
                        return result.Value;
                }

                return null;
            });
        }

        /// <summary>
        /// Обрабатывает включение/выключение демо режима для курьера на странице яндекс-карты
        /// </summary>
        /// <param name="args">
        /// параметры с параметрами
        /// args[0] - Id курьера
        /// args[1] - статус выключения демо-режима
        /// </param>
        private void OnCourierDemoToggle(string args)
        {
            // For example, "42:True" splits into 42 and True and stores true under 42. Text that
            // bool.TryParse can't read, such as "yes", stores false.
            string[] splittedArgs = args.Split(':');
            bool isDisabled;
            Boolean.TryParse(splittedArgs[1], out isDisabled);
            couriersDemoEnabledStatus[splittedArgs[0]] = isDisabled;
        }

        /// <summary>
        /// Открыть вкладку с выбранным заказом
        /// </summary>
        /// <param name="args"> Id заказа </param>
        private void OnDeliveryOpen(string args)
        {
            // Guid.Parse throws FormatException on text that is not a GUID, so a tab is opened
            // only for a well-formed id.
            var id = Guid.Parse(args);
            DeliveryOrderTabManager.Instance.EditDeliveryOrder(id);
        }

        /// <summary>
        /// Обрабатываем js на html стороне
        /// </summary>
        /// <param name="js"> выполняемый код </param>
        private void ExecJsCode(string js)
        {
            // Every script in this class reaches the browser by this one path, wrapped in this
            // control's InvokeIfNeeded.
            this.InvokeIfNeeded(() =>
            {
                webBrowser.ExecuteJavaScript(js);
            });
        }

        /// <summary>
        /// Говорит html стороне обновить координаты курьера для такого-то заказа
        /// </summary>
        private void OnModelChanged()
        {
            // Subscribed only once SetModel has stored the model.
            ExecJsCode(model.UpdateCouriersJs());
        }

        #region Overrides

        protected override void OnGotFocus(EventArgs eventArgs)
        {
            // Чтобы перерисовать карту принудительно, чтобы избавиться от эффекта вечной загрузки
            ExecJsCode("OnGotFocus()");
            // The page's OnGotFocus() is called before the base handler raises the GotFocus event.
            base.OnGotFocus(eventArgs);
        }

        protected override void Dispose(bool disposing)
        {
            // The browser is not in components. It is a child of panelWebBrowser, so the base
            // Dispose of the control tree disposes it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        /// <summary>
        /// Creates only the panel; the constructor adds the browser to it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryCouriersMap));
            panelWebBrowser = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // panelWebBrowser
            // 
            resources.ApplyResources(panelWebBrowser, "panelWebBrowser");
            panelWebBrowser.BackColor = System.Drawing.SystemColors.Control;
            panelWebBrowser.Name = "panelWebBrowser";
            // 
            // DeliveryCouriersMap
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panelWebBrowser);
            Name = "DeliveryCouriersMap";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
