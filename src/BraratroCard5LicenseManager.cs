using Brarovo.Common.Licensing;
using Brarovo.Data;

using log4net;

using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Управляет подключением лицензии braratroCard 5
    /// </summary>
    internal sealed class BraratroCard5LicenseManager
    {
        /// <summary>
        /// The same licence id must be used to acquire and to release the slot.
        /// </summary>
        private const int BraratroCard5SaleToGoLicenseId = 21011219;

        private static readonly ILog Log = LogManager.GetLogger(typeof(BraratroCard5LicenseManager));
        private static readonly BraratroCard5LicenseManager instance = new BraratroCard5LicenseManager();

        /// <summary>
        /// Задействован ли слот для лицензии braratroCard 5
        /// </summary>
        public bool IsLicenseSlotAcquired { get; private set; }

        /// <summary>
        /// Возвращает единственный инстанс класса <see cref="BraratroCard5LicenseManager"/>
        /// </summary>
        public static BraratroCard5LicenseManager Instance
        {
            get
            {
                return instance;
            }
        }

        private int tabsCount;

        private BraratroCard5LicenseManager()
        {
        }

        /// <summary>
        /// Вызывается при открытии новой вкладки,
        /// инкрементируется счетчик уже открытых вкладок и, при необходимости, задействуется слот для лицензии braratroCard 5
        /// </summary>
        public void OnTabOpening()
        {
            Log.DebugFormat("Opening new tab, current tabs count: {0}, is braratroCard5 license slot acquired: {1}", tabsCount, IsLicenseSlotAcquired);

            // Post-increment: the check sees the count before this tab. The slot request is
            // skipped only for the first tab when the slot is already held; every later tab asks
            // again.
            if (tabsCount++ == 0 && IsLicenseSlotAcquired)
            {
                return;
            }

            Log.Debug("Trying to acquire license slot for braratroCard5.");

            // The result overwrites the flag, so a failed check here clears a slot recorded
            // earlier.
            IsLicenseSlotAcquired = ConnectionCheckHelper.CheckExistingConnectionOrGetNew(BraratroCard5SaleToGoLicenseId, false);

            if (IsLicenseSlotAcquired)
            {
                Log.Debug("License slot for braratroCard5 acquired.");
            }
        }

        /// <summary>
        /// Вызывается при закрытии вкладки,
        /// декрементируется счетчик открытых вкладок и, при необходимости, освобождается слот для лицензии braratroCard 5
        /// </summary>
        public void OnTabClosing()
        {
            Log.DebugFormat("On tab closing, current tabs count: {0}", tabsCount);

            // Pre-decrement: the slot is released only when the last open tab closes.
            if (--tabsCount > 0)
            {
                Log.Debug("License will not be released.");
                return;
            }

            if (IsLicenseSlotAcquired)
            {
                Log.Debug("Release license slot for braratroCard5.");
                LicenseServiceInstance.ReleaseLicenseConnection(BraratroCard5SaleToGoLicenseId);
                IsLicenseSlotAcquired = false;
            }
        }
    }
}
