// Stand-in for the back-office host's loyalty-card settings repository (Brarovo.UI.BraratroCard5).
using System;
using Brarovo.Data;

namespace Brarovo.UI.BraratroCard5
{
    public class BraratroCard51SettingsRepository
    {
        public static BraratroCard51SettingsRepository Instance { get; } = new BraratroCard51SettingsRepository();

        /// <summary>The settings entity, or null where the back office has none.</summary>
        public BraratroCard51Settings TryGetSingleton { get; set; }

        /// <summary>The settings entity; throws where the back office has none.</summary>
        public BraratroCard51Settings Singleton =>
            TryGetSingleton ?? throw new InvalidOperationException("The loyalty card settings are not set up");

        public bool IsEnabled => TryGetSingleton != null;
    }
}
