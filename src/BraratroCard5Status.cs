namespace Brarovo.Plugin.Delivery
{
    using Brarovo.Data;

    using Brarovo.UI.BraratroCard5;

    /// <summary>
    /// Информация о подключении braratroCard 5
    /// </summary>
    internal class BraratroCard5Status
    {
        private readonly BraratroCard5LicenseManager braratroCard5LicenseManager;

        private readonly bool forceApplyBraratroCard5;

        private readonly BraratroCard51Settings braratroCard51Settings;

        public BraratroCard5Status(BraratroCard5LicenseManager braratroCard5LicenseManager, bool forceApplyBraratroCard5)
        {
            this.braratroCard5LicenseManager = braratroCard5LicenseManager;
            this.forceApplyBraratroCard5 = forceApplyBraratroCard5;
            // Settings are read once here, so Initialized reflects construction time while
            // ShouldApplyBraratroCard5 reads IsEnabled on every call.
            this.braratroCard51Settings = BraratroCard51SettingsRepository.Instance.TryGetSingleton;
        }

        /// <summary>
        /// Нужно ли применять скидки braratroCard 5
        /// </summary>
        public bool ShouldApplyBraratroCard5()
        {
            // A disabled setting wins over the force flag, and the force flag wins over the
            // licence slot.
            if (!BraratroCard51SettingsRepository.Instance.IsEnabled)
            {
                return false;
            }

            if (this.forceApplyBraratroCard5)
            {
                return true;
            }

            // Read on each call, so it follows slots acquired or released after this object was
            // built.
            return this.braratroCard5LicenseManager.IsLicenseSlotAcquired;
        }

        public bool Initialized
        {
            get
            {
                return this.braratroCard51Settings != null;
            }
        }
    }
}
