namespace Brarovo.Plugin.Delivery.DeliveryCourier
{
    using System.Collections.Generic;
    using System.Timers;
    using System.Windows.Forms;

    using Brarovo.BackApi.Core.BackgroundTask;
    using Brarovo.CefGlue;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.UI.Common;
    using Brarovo.GuiCommon.Properties;
    using Brarovo.UI.Common.Helpers;

    using ProgramResources = Properties.Resources;
    using Timer = System.Timers.Timer;

    /// <summary>
    /// TabPage, содержаший информацию о нахождении курьеров на карте.
    /// </summary>
    internal class DeliveryCourierLocationTabPage : BaseTabPage
    {
        /// <summary>
        /// Идентификатор страницы.
        /// </summary>
        private const string PAGE_ID = "DeliveryCourierLocation";

        /// <summary>
        /// Таймер обновления координат (мс)
        /// </summary>
        private const int TIMER_PAUSE = 10000;

        /// <summary>
        /// Page timer.
        /// </summary>
        private static Timer aTimer;

        /// <summary>
        /// Карта курьеров.
        /// Внешний компонент, отображающий карту.
        /// Также обеспечивает взаимодействие с картой и передачей информации с DeliveryPlus на карту.
        /// </summary>
        private DeliveryCouriersMap form;

        /// <summary>
        /// Модель карты курьеров.
        /// </summary>
        private DeliveryCourierMapModel model;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DeliveryCourierLocationTabPage" />.
        /// </summary>
        public DeliveryCourierLocationTabPage()
            : base(ProgramResources.DeliveryCourierLocation, 522)
        {
        }

        /// <summary>
        /// Создает визуальный контрол.
        /// </summary>
        /// <returns>Созданный контрол</returns>
        public override UserControl CreateControl()
        {
            // Returning null means no control is created, and LoadData is not expected to run for
            // this page.
            if (!TryGetDeliveryPlusLicence())
            {
                return null;
            }

            // Without an initialised browser the map cannot be shown at all, so the page is
            // abandoned.
            if (!ChromiumBrowserService.Instance.IsSuccessfullyInited)
            {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.ErrorWhileTryShowChromiumBrowser);
                return null;
            }

            // An unsupported OS only triggers a warning; the page still opens.
            if (!ChromiumBrowserService.Instance.IsCurrentOsSupportedChromiumBrowser)
            {
                GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, Resources.CurrentOSVersionMaybeNotSupportedMaps);
            }
            
            this.form = new DeliveryCouriersMap();
            this.model = new DeliveryCourierMapModel();
            // The model is attached before the control is returned so map updates can reach the
            // form.
            this.form.SetModel(this.model);

            return this.form;
        }

        /// <summary>
        /// Проверяет наличие валидной лицензии на DeliveryPlus.
        /// При отсутствии - показывает сообщение пользователю.
        /// Не предоставляет возможности повторной проверки.
        /// В случае повторной попытки - необходимо перезайти в карту (т.е. пересоздать контрол).
        /// </summary>
        /// <returns>
        /// True - если найдена лицензия на DeliveryPlus,
        /// Иначе - false.
        /// </returns>
        private static bool TryGetDeliveryPlusLicence()
        {
            // Returns false when no connection satisfying this check is available; the user then
            // has to reopen the page to try again.
            if (!ConnectionCheckHelper.CheckExistingConnectionOrGetNew(29006004))
            {
                return false;
            }

            return true;
        }

        /// <returns>
        /// The <see cref="string" />.
        /// </returns>
        public override string GetTabPageName()
        {
            return ProgramResources.DeliveryCourierLocation;
        }

        /// <returns>
        /// The <see cref="string" />.
        /// </returns>
        public override string GetTabPageId()
        {
            return PAGE_ID;
        }

        /// <summary>
        /// Загрузка коодинат курьеров с сервера.
        /// </summary>
        /// <param name="args">
        /// Аргументы загрузки.
        /// </param>
        /// <returns>
        /// Список курьеров с координатаами, загруженный с сервера.
        /// </returns>
        private static List<DeliveryCourierLocationsPackage> RequestCourierLocationsFromServer(Dictionary<string, bool> args)
        {
            // A null reply becomes an empty list, so the model simply shows no couriers instead of
            // failing.
            return DeliveryServiceClientFactory.DeliveryCourierLocationService.LoadAllOnlineCourierLocations(args).CallSync() ?? new List<DeliveryCourierLocationsPackage>();
        }

        /// <summary>
        /// Загрузка данных в контрол.
        /// </summary>
        /// <param name="control">Контрол</param>
        /// <returns>True, если операция прошла успешно.</returns>
        public override bool LoadData(UserControl control)
        {
            // Runs one update at once in the background so the map fills in without waiting the
            // first ten seconds.
            control.StartBackgroundTask((IBackgroundTaskContext context) => this.UpdateModel(null, null));
            // The timer field is static, so it is shared by every instance of this page.
            aTimer = new Timer(TIMER_PAUSE);
            // System.Timers raises Elapsed on a thread-pool thread; UpdateModel is therefore not
            // called on the UI thread.
            aTimer.Elapsed += this.UpdateModel;
            aTimer.Start();
            // Called after the timer has started, so the first background update may already be
            // running.
            this.form.InitDemoMode();
            return true;
        }

        /// <summary>
        /// Перезагрузка данных в контрол.
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="elapsedEventArgs">
        /// Аргументы события.
        /// </param>
        private void UpdateModel(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Refreshed before the request because the demo-enabled flags read next come from the
            // form.
            this.form.UpdateHtmlResourcesParameters();
            this.model.CouriersLocations = RequestCourierLocationsFromServer(this.form.CouriersDemoEnabledStatus);
        }

        /// <summary>
        /// Обработка события закрытия таб-пейджа.
        /// </summary>
        /// <param name="control">Контрол, содержаший таб-пейдж</param>
        /// <returns>
        /// Успешность закрытия
        /// </returns>
        public override bool Closed(UserControl control)
        {
            // Stopping and unsubscribing keeps the timer from updating a form that has been
            // closed.
            aTimer.Stop();
            aTimer.Elapsed -= this.UpdateModel;
            return true;
        }
    }
}
