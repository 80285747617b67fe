using System;
using System.Linq;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Helpers
{
    /// <summary>
    /// Вспомогательный класс для работы с BraratroCard5.
    /// </summary>
    public static class BraratroCard5Helper
    {
        /// <summary>
        /// Получить максимально возможное кол-во для оплаты на протяжении нескольких рекламных кампаний.
        /// </summary>
        /// <param name="applicableMarketingCampaignInfos">Список рекламных кампаний.</param>
        /// <returns>Максимально возможное кол-во для оплаты (в сумме), 0 - если ограничения на кол-во денег отсутствуют.</returns>
        public static decimal GetMaxPaymentSum(this Quarimex.Pos.Contracts.Data.ApplicableMarketingCampaignInfo[] applicableMarketingCampaignInfos)
        {
            // Null and empty input both give zero, which the contract reads as "no limit", not
            // "nothing may be paid".
            if (applicableMarketingCampaignInfos == null)
            {
                return decimal.Zero;
            }
            
            if (!applicableMarketingCampaignInfos.IsEmpty())
            {
                // Campaigns with an empty id and wallets without a payment limit are skipped. The
                // remaining limits are summed across all campaigns, for example limits 100 and 50
                // give 150.
                return applicableMarketingCampaignInfos.Where(info => info.MarketingCampaignId != Guid.Empty)
                                                       .SelectMany(info => info.WalletInfos)
                                                       .Where(wallet => wallet.PaymentLimit != null)
                                                       .Sum(wallet => wallet.PaymentLimit.MaxSum);
            }

            return decimal.Zero;
        }
    }
}
