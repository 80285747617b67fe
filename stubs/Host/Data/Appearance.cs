// Stand-in for the back-office host's settings entities of the order list's look (Brarovo.Data): the colours per delivery status.
using System.Collections.Generic;
using System.Drawing;

namespace Brarovo.Data
{
    /// <summary>The colours the order list shows each status in (see <see cref="DeliverySettings.AppearanceSettings"/>).</summary>
    public class DeliveryAppearanceSettings
    {
        /// <summary>Whether the list uses these colours instead of its own.</summary>
        public bool EnableSettings { get; set; }

        /// <summary>The colours of a status; a status without an entry keeps the list's default look.</summary>
        public Dictionary<DeliveryAppearanceStatus, DeliveryAppearanceStatusSettings> AppearanceSettings { get; set; } =
            new Dictionary<DeliveryAppearanceStatus, DeliveryAppearanceStatusSettings>();
    }

    /// <summary>The statuses the order list colours.</summary>
    public enum DeliveryAppearanceStatus
    {
        Unprocessed,
        Unconfirmed,
        WaitCooking,
        ReadyForCooking,
        CookingStarted,
        CookingCompleted,
        Waiting,
        OnWay,
        Delivered,
        Cancelled,
        Closed,
    }

    /// <summary>The text and background colours of one status; a null colour means the default.</summary>
    public class DeliveryAppearanceStatusSettings
    {
        public SettingsColor FontColorStatus { get; set; }

        public SettingsColor BackColorStatus { get; set; }
    }

    /// <summary>A colour as the settings keep it: alpha, red, green, blue (0-255).</summary>
    public class SettingsColor
    {
        public int A { get; set; } = 255;

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }
    }

    public static class SettingsColorExtensions
    {
        /// <summary>The colour for a control; Color.Empty (the control's default) for null.</summary>
        public static Color ToWindowsColor(this SettingsColor color) =>
            color == null ? Color.Empty : Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
