// Stand-in for the loyalty-card POS server's data contracts (Quarimex.Pos.Contracts.Data): guest authorization, wallets and campaigns.
using System;
using System.Runtime.Serialization;

namespace Quarimex.Pos.Contracts.Data
{
    /// <summary>How a guest is looked up by <see cref="AuthData.Credential"/>.</summary>
    [DataContract]
    public enum UserSearchScope
    {
        [EnumMember] Reserved = 0,
        [EnumMember] Phone = 1,
        [EnumMember] CardNumber = 2,
        [EnumMember] CardTrack = 4,
        [EnumMember] ExternalCode = 8,
        [EnumMember] PaymentToken = 16,
    }

    /// <summary>
    /// Kind of a loyalty program (and of its wallets). Value 1 is the bonus program: the plug-in
    /// counts the bonus part of a payment limit from campaigns and wallets of type (ProgramType)1.
    /// </summary>
    [DataContract]
    public enum ProgramType
    {
        [EnumMember] Deposit = 0,
        [EnumMember] Bonus = 1,
        [EnumMember] Discount = 2,
    }

    /// <summary>Guest credential sent with authorization and referrer calls.</summary>
    [DataContract]
    public class AuthData
    {
        public AuthData() { }

        public AuthData(string credential, UserSearchScope searchScope)
        {
            Credential = credential;
            SearchScope = searchScope;
        }

        [DataMember]
        public string Credential { get; set; }

        [DataMember]
        public UserSearchScope SearchScope { get; set; }
    }

    /// <summary>How much may be paid from a wallet or campaign.</summary>
    [DataContract]
    public class PaymentLimit
    {
        [DataMember]
        public decimal MaxSum { get; set; }
    }

    [DataContract]
    public class WalletInfo
    {
        [DataMember]
        public Guid WalletId { get; set; }

        [DataMember]
        public ProgramType ProgramType { get; set; }

        [DataMember]
        public PaymentLimit PaymentLimit { get; set; }

        /// <summary>Units of money per bonus point; missing or not above 1 counts as 1.</summary>
        [DataMember]
        public int? ExchangeRate { get; set; }
    }

    /// <summary>A marketing campaign the guest may pay through, with its wallets.</summary>
    [DataContract]
    public class ApplicableMarketingCampaignInfo
    {
        [DataMember]
        public Guid MarketingCampaignId { get; set; }

        [DataMember]
        public Guid WalletId { get; set; }

        [DataMember]
        public ProgramType ProgramType { get; set; }

        [DataMember]
        public PaymentLimit PaymentLimit { get; set; }

        [DataMember]
        public WalletInfo[] WalletInfos { get; set; } = new WalletInfo[0];
    }

    /// <summary>Authorizes a guest for an order.</summary>
    [DataContract]
    public class AuthorizeRequest
    {
        public AuthorizeRequest(AuthData authData, Guid orderId)
        {
            AuthData = authData;
            OrderId = orderId;
        }

        [DataMember]
        public AuthData AuthData { get; private set; }

        [DataMember]
        public Guid OrderId { get; private set; }
    }
}
