// Stand-in for the marketing server (braratroNet IBraratroNetService) and the host's WCF caller of it (Brarovo.Framework.Src.WcfCommon.ServiceCaller): an in-process server answering guests, discounts, free products and payment limits from section "Marketing" of HostData.json, keeping the orders it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using braratroCard5.Pos.Contracts.Data;
using braratroNet.Service.Contracts.Front;
using braratroNet.Service.Contracts.Front.Data;
using braratroNet.Service.Contracts.Front.Data.Guests;
using braratroNet.Service.Contracts.Front.Data.PromoActions;
using iikoNet.Service.Contracts.Front.Data.DiscountMarketingCampaign;
using iikoNet.Service.Contracts.Front.Exceptions;
using Newtonsoft.Json;

namespace Brarovo.Server
{
    public sealed class MarketingServer : IBraratroNetService
    {
        private static readonly Lazy<MarketingServer> instance = new Lazy<MarketingServer>(() => new MarketingServer());

        private readonly object sync = new object();
        private readonly MarketingData data = BackOfficeServer.ReadSection<MarketingData>("Marketing");
        private readonly Dictionary<string, BraratroNetOrderInfo> orders = new Dictionary<string, BraratroNetOrderInfo>();
        private readonly Dictionary<string, HashSet<string>> activatedKeywords = new Dictionary<string, HashSet<string>>();

        public static MarketingServer Instance => instance.Value;

        /// <summary>The address the server listens at.</summary>
        public string Address => data.Address;

        /// <summary>Lets in an organization's account; any other is refused as the service's security does.</summary>
        internal void CheckAccount(string organizationId, string password)
        {
            if (!data.Organizations.Any(o => o.Id == organizationId && o.Password == password))
                throw new SecurityAccessDeniedException("Access is denied.");
        }

        public DeliverySettings GetDeliverySettings(string organizationId) =>
            new DeliverySettings { AuthorizationByClientEnabled = OrganizationOf(organizationId).AuthorizationByClientEnabled };

        public BraratroNetMaxPaymentResult AssertMaximumPaymentSumForUser(BraratroNetMaxPaymentRequest request)
        {
            OrganizationOf(request.BraratroNetOrganizationId);
            var guest = FindGuest(request.UserId, request.UserIdType == MaxPaymentRequestUserIdType.PhoneNumberDigits ? GuestKey.Phone
                : request.UserIdType == MaxPaymentRequestUserIdType.CardTrack ? GuestKey.CardTrack
                : request.UserIdType == MaxPaymentRequestUserIdType.MagnetCardNumber ? GuestKey.CardNumber : GuestKey.CustomerId);
            return new BraratroNetMaxPaymentResult { MaxPaymentSum = MaxPayment(guest, request.OrderFullSum) };
        }

        public CreateUserResult GetOrCreateUser(string organizationId, CreateUserRequest request)
        {
            OrganizationOf(organizationId);
            lock (sync)
            {
                var guest = data.Guests.FirstOrDefault(g => Digits(g.Phone) == Digits(request.Phone) && Digits(g.Phone).Length > 0);
                if (guest == null)
                {
                    guest = new Guest { CustomerId = Guid.NewGuid().ToString(), Name = request.Name, Phone = request.Phone };
                    data.Guests.Add(guest);
                }
                return new CreateUserResult { CustomerId = guest.CustomerId };
            }
        }

        public BraratroNetCardInfo AuthorizeUser(string userId, UserSearchScope searchScope, string organizationId)
        {
            OrganizationOf(organizationId);
            var guest = FindGuest(userId, searchScope == UserSearchScope.PhoneNumber ? GuestKey.Phone
                : searchScope == UserSearchScope.CardTrackData ? GuestKey.CardTrack
                : searchScope == UserSearchScope.MagnetCardNumber ? GuestKey.CardNumber : GuestKey.CustomerId);
            return new BraratroNetCardInfo { CurrentBalance = guest.Balance, MaxPaymentSum = guest.Balance, MaxPaymentPercent = guest.MaxPaymentPercent };
        }

        /// <summary>Keeps the order and answers what the campaigns give on it.</summary>
        public BraratroNetCardInfo UpdateOrder(BraratroNetOrderInfo orderInfo)
        {
            OrganizationOf(orderInfo.OrganizationExternalId);
            return Campaigns(Keep(orderInfo), new BraratroNetCardInfo());
        }

        public KeywordActivationResult TryActivateKeyword(string externalId, BraratroNetExternalIdType externalIdType, BraratroNetOrderInfo orderInfo, string keyword)
        {
            OrganizationOf(orderInfo.OrganizationExternalId);
            FindGuest(externalId, Key(externalIdType));
            var order = Keep(orderInfo);
            var campaign = data.Campaigns.FirstOrDefault(c => c.Keyword != null && string.Equals(c.Keyword, keyword?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (campaign == null)
                return new KeywordActivationResult();
            lock (sync)
            {
                if (!activatedKeywords.TryGetValue(order.OrderId, out var keywords))
                    activatedKeywords[order.OrderId] = keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                keywords.Add(campaign.Keyword);
            }
            return new KeywordActivationResult { Activated = true, CampaignName = campaign.Name };
        }

        /// <summary>Keeps the order and answers the guest's card with what the campaigns give on it.</summary>
        public BraratroNetCardInfo GetDiscount(BraratroNetRequestInfo requestInfo)
        {
            OrganizationOf(requestInfo.OrganizationExternalId);
            var guest = FindGuest(requestInfo.CardExternalId, Key(requestInfo.CardExternalIdType));
            var order = Keep(requestInfo);
            var info = Campaigns(order, new BraratroNetCardInfo { CurrentBalance = guest.Balance, MaxPaymentPercent = guest.MaxPaymentPercent });
            info.MaxPaymentSum = MaxPayment(guest, PayableSum(order) - info.DiscountMarketingCampaigns.Sum(c => c.TotalDiscount));
            return info;
        }

        private Organization OrganizationOf(string organizationId) =>
            data.Organizations.FirstOrDefault(o => o.Id == organizationId)
            ?? throw Fault(IikoNetFaultReason.IikoNetNotActivated, "Organization " + organizationId + " is not registered.");

        private BraratroNetOrderInfo Keep(BraratroNetOrderInfo orderInfo)
        {
            var kept = JsonConvert.DeserializeObject<BraratroNetOrderInfo>(JsonConvert.SerializeObject(orderInfo));
            lock (sync)
                orders[kept.OrderId] = kept;
            return kept;
        }

        /// <summary>The campaigns the order qualifies for (by its sum, and by keyword where the campaign has one): their discounts and free products.</summary>
        private BraratroNetCardInfo Campaigns(BraratroNetOrderInfo order, BraratroNetCardInfo info)
        {
            HashSet<string> keywords;
            lock (sync)
                activatedKeywords.TryGetValue(order.OrderId, out keywords);
            var payable = PayableSum(order);
            foreach (var campaign in data.Campaigns.Where(c => order.Sum >= c.MinOrderSum && (c.Keyword == null || keywords?.Contains(c.Keyword) == true)))
            {
                if (campaign.DiscountPercent > 0)
                    info.DiscountMarketingCampaigns.Add(new DiscountMarketingCampaign
                    {
                        Name = campaign.Name,
                        TotalDiscount = Math.Round(payable * campaign.DiscountPercent / 100m, 2),
                        BillComment = campaign.BillComment,
                    });
                info.FreeProductCodes.AddRange(campaign.FreeProductCodes.Except(info.FreeProductCodes));
            }
            return info;
        }

        /// <summary>What of the order may be paid through the server: its items that may, after the order's discounts.</summary>
        private static decimal PayableSum(BraratroNetOrderInfo order) =>
            (order.Items ?? new List<BraratroNetOrderItem>()).Where(i => i.CanBePayedWithBraratroNet != false).Sum(i => i.SumAfterDiscount);

        /// <summary>The guest's share of the sum, no more than the balance.</summary>
        private static decimal MaxPayment(Guest guest, decimal sum) =>
            Math.Max(0m, Math.Min(guest.Balance, Math.Round(sum * guest.MaxPaymentPercent / 100m, 2)));

        private static GuestKey Key(BraratroNetExternalIdType type) =>
            type == BraratroNetExternalIdType.PhoneNumber || type == BraratroNetExternalIdType.Phone ? GuestKey.Phone
            : type == BraratroNetExternalIdType.CardTrack ? GuestKey.CardTrack
            : type == BraratroNetExternalIdType.None ? GuestKey.CustomerId : GuestKey.CardNumber;

        private Guest FindGuest(string id, GuestKey key)
        {
            lock (sync)
            {
                var guest = data.Guests.FirstOrDefault(g =>
                    key == GuestKey.Phone ? Digits(g.Phone).Length > 0 && Digits(g.Phone) == Digits(id)
                    : key == GuestKey.CardTrack ? g.CardTrack != null && g.CardTrack == id
                    : key == GuestKey.CardNumber ? g.CardNumber != null && g.CardNumber == id
                    : g.CustomerId == id);
                return guest ?? throw (key == GuestKey.Phone
                    ? Fault(IikoNetFaultReason.UserNotFoundByPhone, "No guest with phone " + id + ".")
                    : Fault(IikoNetFaultReason.CardNotFound, "No guest with card " + id + "."));
            }
        }

        private static FaultException<IikoNetServiceFault> Fault(IikoNetFaultReason reason, string message) =>
            new FaultException<IikoNetServiceFault>(new IikoNetServiceFault { FaultReason = reason, Message = message }, new FaultReason(reason.ToString()));

        private static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

        private enum GuestKey
        {
            CustomerId,
            Phone,
            CardTrack,
            CardNumber,
        }

        private sealed class MarketingData
        {
            public string Address { get; set; }

            public List<Organization> Organizations { get; set; } = new List<Organization>();

            public List<Guest> Guests { get; set; } = new List<Guest>();

            public List<Campaign> Campaigns { get; set; } = new List<Campaign>();
        }

        private sealed class Organization
        {
            public string Id { get; set; }

            public string Password { get; set; }

            public bool AuthorizationByClientEnabled { get; set; }
        }

        private sealed class Guest
        {
            public string CustomerId { get; set; }

            public string Name { get; set; }

            public string Phone { get; set; }

            public string CardTrack { get; set; }

            public string CardNumber { get; set; }

            public decimal Balance { get; set; }

            /// <summary>How much of an order (per cent) the guest may pay through the server.</summary>
            public decimal MaxPaymentPercent { get; set; }
        }

        private sealed class Campaign
        {
            public string Name { get; set; }

            public decimal MinOrderSum { get; set; }

            public decimal DiscountPercent { get; set; }

            public string BillComment { get; set; }

            /// <summary>Where set, the campaign works only on an order the keyword was activated for.</summary>
            public string Keyword { get; set; }

            public List<string> FreeProductCodes { get; set; } = new List<string>();
        }
    }
}

namespace Brarovo.Framework.Src.WcfCommon
{
    using braratroNet.Service.Contracts.Front.Data;
    using Brarovo.Server;

    /// <summary>Calls the marketing server at the address under an organization's account.</summary>
    public static class ServiceCaller
    {
        public static TResult Call<TResult>(Func<IBraratroNetService, TResult> serviceCall, string address, string userName, string login, string password)
        {
            var server = MarketingServer.Instance;
            // Nothing is sent over a network. The address only has to match the server's own,
            // after trimming and ignoring case. A WCF client would instead try to reach the
            // endpoint.
            if (!string.Equals(address?.Trim(), server.Address, StringComparison.OrdinalIgnoreCase))
                throw new EndpointNotFoundException("There was no endpoint listening at " + address + ".");
            server.CheckAccount(login, password);
            // serviceCall gets the in-process server object itself. Unlike a WCF proxy call,
            // arguments and results are not serialized, so the server works on the caller's own
            // objects (except where it copies them itself). The results also come back without
            // being copied.
            return serviceCall(server);
        }
    }
}
