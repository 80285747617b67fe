// Stand-in for the back-office host's menu caches (Brarovo.UI.NomenclatureManagement.BackofficeNomenclatureCache,
// Brarovo.UI.Common.Repository.PriceListItemRepositoryInstance), which the host can switch off.

namespace Brarovo.UI.NomenclatureManagement
{
    /// <summary>The back office's cache of the menu (products and groups).</summary>
    public sealed class BackofficeNomenclatureCache
    {
        public static BackofficeNomenclatureCache Instance { get; } = new BackofficeNomenclatureCache();

        /// <summary>Whether the cache is used; when off, the menu is read from the server each time.</summary>
        public bool Enabled { get; set; } = true;
    }
}

namespace Brarovo.UI.Common.Repository
{
    /// <summary>The back office's cache of price-list items.</summary>
    public sealed class PriceListItemRepositoryInstance
    {
        public static PriceListItemRepositoryInstance INSTANCE { get; } = new PriceListItemRepositoryInstance();

        /// <summary>Whether the cache is used; when off, prices are read from the server each time.</summary>
        public bool Enabled { get; set; } = true;
    }
}
