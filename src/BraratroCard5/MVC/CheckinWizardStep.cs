/*
 * Two wizard steps, Authorization then Payment, with the values 0 and 1.
 */
namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC {
    public enum CheckinWizardStep { Authorization, Payment }
}
