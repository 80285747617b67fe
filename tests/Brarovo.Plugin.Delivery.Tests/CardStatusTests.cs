/*
 * Checks when the loyalty card's discounts apply, through a status object built over the licence
 * manager. With no licence slot held, the status reports false while the settings repository holds
 * no settings. Once settings are present, the result follows the constructor's boolean. The
 * licence tab is closed and the settings reset to null in finally, so the shared singletons are
 * left as they were found.
 */
using Brarovo.Data;
using Brarovo.UI.BraratroCard5;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    public class CardStatusTests
    {
        [Fact]
        public void CardDiscountsNeedEnabledSettingsAndAForceOrALicenceSlot()
        {
            var settings = BraratroCard51SettingsRepository.Instance;
            var licenceManager = BraratroCard5LicenseManager.Instance;
            licenceManager.OnTabOpening();
            try
            {
                // Precondition: no slot is held, so the later true result can come only from the
                // constructor's boolean argument.
                Assert.False(licenceManager.IsLicenseSlotAcquired);

                settings.TryGetSingleton = null;
                Assert.False(new BraratroCard5Status(licenceManager, true).ShouldApplyBraratroCard5());
                Assert.False(new BraratroCard5Status(licenceManager, true).Initialized);

                settings.TryGetSingleton = new BraratroCard51Settings();
                Assert.True(new BraratroCard5Status(licenceManager, true).ShouldApplyBraratroCard5());
                Assert.False(new BraratroCard5Status(licenceManager, false).ShouldApplyBraratroCard5());
            }
            finally
            {
                settings.TryGetSingleton = null;
                licenceManager.OnTabClosing();
            }
        }
    }
}
