// Stand-in for the loyalty-card POS server (an outside server): in memory, reached in process at its
// address on this machine. It keeps guests with phones, cards and wallet balances, campaigns with a
// discount rule, a gift, upsales and combos, the orders it is sent and the guests' referrers. Its data is
// the "LoyaltyPos" section of HostData.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Quarimex.Pos.Contracts;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Guests;

namespace Brarovo.Server
{
    public sealed class LoyaltyPosServer : IQuarimexService, IQuarimexPosConfigurationService
    {
        private static readonly Lazy<LoyaltyPosServer> instance =
            new Lazy<LoyaltyPosServer>(() => new LoyaltyPosServer(BackOfficeServer.ReadSection<LoyaltyPosData>("LoyaltyPos")));

        private readonly LoyaltyPosData data;
        private readonly object sync = new object();
        private readonly Dictionary<Guid, UpdateOrderRequest> orders = new Dictionary<Guid, UpdateOrderRequest>();
        private readonly Dictionary<Guid, Guid> guestByOrder = new Dictionary<Guid, Guid>();

        public LoyaltyPosServer(LoyaltyPosData data)
        {
            this.data = data;
        }

        public static LoyaltyPosServer Instance => instance.Value;

        /// <summary>
        /// The server as a channel of T when the address names its host and port, or when no address is
        /// given (the client endpoint configuration names this machine); otherwise null.
        /// </summary>
        public static T Connect<T>(string address) where T : class
        {
            if (string.IsNullOrEmpty(address))
                return Instance as T;
            return Uri.TryCreate(address, UriKind.Absolute, out var uri) && uri.Authority == new Uri(Instance.data.Address).Authority
                ? Instance as T
                : null;
        }

        public void Ping()
        {
        }

        public CheckinResult Authorize(AuthorizeRequest request)
        {
            lock (sync)
            {
                var guest = FindGuest(request.AuthData) ?? throw GuestNotFound();
                guestByOrder[request.OrderId] = guest.Id;
                return new CheckinResult
                {
                    UserData = ToGuestInfo(guest),
                    ApplicableMarketingCampaignInfos = data.Campaigns.Where(c => c.WalletId != Guid.Empty)
                        .Select(c => ToCampaignInfo(c, guest, null)).ToArray(),
                };
            }
        }

        public void RegisterGuest(RegisterGuestRequest request)
        {
            lock (sync)
            {
                if (data.Guests.Any(g => SamePhone(g.Phone, request.PhoneNumber)))
                    return;
                data.Guests.Add(new LoyaltyGuest
                {
                    Id = Guid.NewGuid(), Name = request.Name, Surname = request.Surname, Phone = request.PhoneNumber, ReferrerId = request.ReferrerId,
                });
            }
        }

        public CheckinResult UpdateOrder(UpdateOrderRequest request)
        {
            lock (sync)
            {
                var unknownCoupon = (request.Coupons ?? new string[0]).FirstOrDefault(code => data.Campaigns.All(c => c.Coupon != code));
                if (unknownCoupon != null)
                    throw new FaultException(new FaultReason($"Coupon {unknownCoupon} not found"), new FaultCode("CouponNotFound"));

                orders[request.Order.Id] = request;
                var guest = GuestOfOrder(request.Order.Id);
                return new CheckinResult
                {
                    UserData = guest == null ? null : ToGuestInfo(guest),
                    LoyaltyResult = new LoyaltyResult { ProgramResults = data.Campaigns.Select(c => Calculate(c, request)).ToArray() },
                };
            }
        }

        public CheckinResult GetPayments(GetPaymentsRequest request)
        {
            lock (sync)
            {
                if (!orders.TryGetValue(request.OrderId, out var order))
                    throw new FaultException(new FaultReason("The order is unknown to the server"), new FaultCode("OrderNotFound"));
                var guest = GuestOfOrder(request.OrderId)
                    ?? throw new FaultException(new FaultReason("No guest is authorized for the order"), new FaultCode("GuestNotAuthorized"));
                // The order's sum after the other discounts and the server's own.
                var orderSum = order.Order.Items.Sum(i => i.SumAfterDiscount) - data.Campaigns.Sum(c => Calculate(c, order).Operations.Sum(o => o.DiscountSum));
                return new CheckinResult
                {
                    UserData = ToGuestInfo(guest),
                    ApplicableMarketingCampaignInfos = data.Campaigns
                        .Where(c => c.WalletId != Guid.Empty && request.ApplicableProgramIds.Contains(c.Id))
                        .Select(c => ToCampaignInfo(c, guest, orderSum)).ToArray(),
                };
            }
        }

        public decimal GetComboProductPrice(GetComboProductPriceRequest request)
        {
            var group = FindCombo(request.ComboSourceActionId).Groups.FirstOrDefault(g => g.Id == request.ComboGroup.ComboGroupId)
                ?? throw new FaultException(new FaultReason("The combo has no such group"), new FaultCode("ComboGroupNotFound"));
            var product = FindComboProduct(group, request.ComboGroup)
                ?? throw new FaultException(new FaultReason("The product is not in the combo group"), new FaultCode("ProductNotInComboGroup"));
            return product.PriceModificationAmount;
        }

        public CalculateComboPriceResult GetComboPrice(GetComboPriceRequest request)
        {
            var combo = FindCombo(request.ComboSourceActionId);
            var chosen = combo.Groups.Select(g => new
            {
                Group = g,
                Product = FindComboProduct(g, request.ComboGroups.FirstOrDefault(info => info.ComboGroupId == g.Id)),
            }).ToList();
            return new CalculateComboPriceResult
            {
                Price = combo.PriceModification + chosen.Where(c => c.Product != null).Sum(c => c.Product.PriceModificationAmount),
                IncorrectlyFilledGroups = chosen.Where(c => c.Product == null).Select(c => c.Group.Id).ToArray(),
            };
        }

        public ReferrerInfo GetReferrerInfo(AuthData guestAuthData)
        {
            lock (sync)
            {
                var guest = FindGuest(guestAuthData) ?? throw GuestNotFound();
                return ToReferrerInfo(data.Guests.FirstOrDefault(g => g.Id == guest.ReferrerId));
            }
        }

        public ReferrerInfo SetReferrer(SetReferrerRequest request)
        {
            lock (sync)
            {
                var guest = FindGuest(request.GuestAuthData) ?? throw GuestNotFound();
                if (request.ReferrerAuthData == null)
                {
                    guest.ReferrerId = null;
                    return null;
                }

                var referrer = request.ReferrerAuthData.Select(FindGuest).FirstOrDefault(g => g != null && g.Id != guest.Id)
                    ?? throw new FaultException(new FaultReason("Referrer not found"), new FaultCode("ReferrerNotFound"));
                guest.ReferrerId = referrer.Id;
                return ToReferrerInfo(referrer);
            }
        }

        private ProgramResult Calculate(LoyaltyCampaign campaign, UpdateOrderRequest request)
        {
            var items = request.Order.Items;
            var products = items.Where(i => i.ItemType == OrderItem.OrderItemType.Product).ToList();
            var orderSum = items.Sum(i => i.SumAfterDiscount);
            bool InOrder(string code) => products.Any(p => p.ProductCode == code);

            // The discount needs the order sum, the campaign's coupon and one of its manual conditions where it has them.
            var discountApplies = campaign.DiscountPercent > 0 && orderSum >= campaign.MinOrderSum
                && (campaign.Coupon == null || (request.Coupons ?? new string[0]).Contains(campaign.Coupon))
                && (campaign.ManualConditions.Count == 0 || campaign.ManualConditions.Any(mc => request.AppliedManualConditions.Contains(mc.Id)));
            return new ProgramResult
            {
                ProgramId = campaign.ProgramId,
                MarketingCampaignId = campaign.Id,
                Name = campaign.Name,
                Operations = (!discountApplies ? new LoyaltyOperation[0] : products
                    .Where(p => campaign.DiscountProductCodes.Count == 0 || campaign.DiscountProductCodes.Contains(p.ProductCode))
                    .Select(p => new LoyaltyOperation { OrderItemId = p.Id, DiscountSum = Math.Round(p.SumAfterDiscount * campaign.DiscountPercent / 100m, 2) }))
                    .Concat(campaign.Combos.SelectMany(c => ComboDiscounts(c, products)))
                    .Where(o => o.DiscountSum > 0).ToArray(),
                Upsales = campaign.Upsales.Where(u => !u.ProductCodes.Any(InOrder)).ToArray(),
                FreeProducts = campaign.Gift == null || orderSum < campaign.GiftMinOrderSum || InOrder(campaign.Gift.Code)
                    ? new FreeProductsGroup[0]
                    : new[] { new FreeProductsGroup { ProductCodes = new[] { campaign.Gift.Code }, Products = new[] { campaign.Gift } } },
                Combos = campaign.Combos.ToArray(),
                AvailableCombos = campaign.Combos.Select(c => FitCombo(c, products)).Where(c => c.OrderItemIds.Values.Any(id => id.HasValue)).ToArray(),
                ManualConditions = campaign.ManualConditions.ToArray(),
            };
        }

        /// <summary>
        /// For each of the combo's lines in the order, what its products cost beyond the combo's price times the
        /// line's amount, taken off the products in turn (each at most its own sum).
        /// </summary>
        private static IEnumerable<LoyaltyOperation> ComboDiscounts(ComboSpecification combo, List<OrderItem> products)
        {
            foreach (var line in products.Where(p => p.ComboInformation?.ComboSourceId == combo.SourceActionId).GroupBy(p => p.ComboInformation.ComboId))
            {
                var price = combo.PriceModification + combo.Groups.Sum(g => FindComboProduct(g, new ComboGroupInfo
                {
                    ComboGroupId = g.Id, OrderItemWithModifiers = line.Where(p => p.ComboInformation.ComboGroupId == g.Id).ToArray(),
                })?.PriceModificationAmount ?? 0m);
                var left = line.Sum(p => p.SumAfterDiscount) - price * line.Max(p => p.Amount);
                foreach (var product in line)
                {
                    var discount = Math.Min(left, product.SumAfterDiscount);
                    left -= discount;
                    yield return new LoyaltyOperation { OrderItemId = product.Id, DiscountSum = discount };
                }
            }
        }

        /// <summary>Proposes for each group of the combo an order product (not yet in a combo) the group offers.</summary>
        private static AvailableCombo FitCombo(ComboSpecification combo, List<OrderItem> products)
        {
            var free = products.Where(p => p.ComboInformation == null).ToList();
            var result = new AvailableCombo { SpecificationId = combo.SourceActionId };
            foreach (var group in combo.Groups)
            {
                var item = free.FirstOrDefault(p => group.Products.Any(cp => cp.Code == p.ProductCode));
                free.Remove(item);
                result.OrderItemIds[group.Id] = item?.Id;
            }
            return result;
        }

        private ComboSpecification FindCombo(Guid sourceActionId)
        {
            return data.Campaigns.SelectMany(c => c.Combos).FirstOrDefault(c => c.SourceActionId == sourceActionId)
                ?? throw new FaultException(new FaultReason("Combo not found"), new FaultCode("ComboNotFound"));
        }

        /// <summary>The group's offer of the product chosen for it (any size where the offer names none); null if none.</summary>
        private static ComboSpecification.ComboProduct FindComboProduct(ComboSpecification.ComboGroup group, ComboGroupInfo chosen)
        {
            var item = chosen?.OrderItemWithModifiers.FirstOrDefault(i => i.ItemType != OrderItem.OrderItemType.Modifier);
            return item == null
                ? null
                : group.Products.FirstOrDefault(p => p.Code == item.ProductCode && (string.IsNullOrEmpty(p.Size) || p.Size == item.Size));
        }

        private LoyaltyGuest GuestOfOrder(Guid orderId)
        {
            return guestByOrder.TryGetValue(orderId, out var guestId) ? data.Guests.First(g => g.Id == guestId) : null;
        }

        private LoyaltyGuest FindGuest(AuthData authData)
        {
            switch (authData?.SearchScope)
            {
                case UserSearchScope.Phone:
                    return data.Guests.FirstOrDefault(g => SamePhone(g.Phone, authData.Credential));
                case UserSearchScope.CardNumber:
                case UserSearchScope.CardTrack:
                    return data.Guests.FirstOrDefault(g => g.Cards.Contains(authData.Credential));
                default:
                    return null;
            }
        }

        private static bool SamePhone(string a, string b)
        {
            string Digits(string s) => new string((s ?? string.Empty).Where(char.IsDigit).ToArray());
            return Digits(a).Length > 0 && Digits(a) == Digits(b);
        }

        private static FaultException GuestNotFound()
        {
            return new FaultException(new FaultReason("Guest not found"), new FaultCode("CardNotFound"));
        }

        private static GuestInfo ToGuestInfo(LoyaltyGuest guest)
        {
            return new GuestInfo { Id = guest.Id, Name = guest.Name, Surname = guest.Surname, PhoneNumber = guest.Phone };
        }

        private static ReferrerInfo ToReferrerInfo(LoyaltyGuest referrer)
        {
            return referrer == null
                ? null
                : new ReferrerInfo { Phone = referrer.Phone, Email = referrer.Email, FullName = $"{referrer.Name} {referrer.Surname}".Trim() };
        }

        /// <summary>The campaign's wallet for the guest: the balance, at most the order sum where one is given.</summary>
        private static ApplicableMarketingCampaignInfo ToCampaignInfo(LoyaltyCampaign campaign, LoyaltyGuest guest, decimal? orderSum)
        {
            guest.Balances.TryGetValue(campaign.WalletId, out var balance);
            var limit = new PaymentLimit { MaxSum = Math.Max(0m, Math.Min(balance, orderSum ?? balance)) };
            return new ApplicableMarketingCampaignInfo
            {
                MarketingCampaignId = campaign.Id,
                WalletId = campaign.WalletId,
                ProgramType = campaign.ProgramType,
                PaymentLimit = limit,
                WalletInfos = new[]
                {
                    new WalletInfo { WalletId = campaign.WalletId, ProgramType = campaign.ProgramType, PaymentLimit = limit, ExchangeRate = campaign.ExchangeRate },
                },
            };
        }
    }

    /// <summary>The loyalty server's data (section "LoyaltyPos" of HostData.json).</summary>
    public sealed class LoyaltyPosData
    {
        /// <summary>Where the server answers: its host and port.</summary>
        public string Address { get; set; } = "http://127.0.0.1:9042/";

        public List<LoyaltyGuest> Guests { get; set; } = new List<LoyaltyGuest>();

        public List<LoyaltyCampaign> Campaigns { get; set; } = new List<LoyaltyCampaign>();
    }

    public sealed class LoyaltyGuest
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public List<string> Cards { get; set; } = new List<string>();

        public Guid? ReferrerId { get; set; }

        /// <summary>Wallet id → balance.</summary>
        public Dictionary<Guid, decimal> Balances { get; set; } = new Dictionary<Guid, decimal>();
    }

    /// <summary>A marketing campaign: its program, the wallet it pays from, its discount rule, gift, upsales and combos.</summary>
    public sealed class LoyaltyCampaign
    {
        public Guid Id { get; set; }

        public Guid ProgramId { get; set; }

        public string Name { get; set; }

        public ProgramType ProgramType { get; set; }

        /// <summary>Empty when the campaign pays nothing.</summary>
        public Guid WalletId { get; set; }

        public int? ExchangeRate { get; set; }

        /// <summary>Percent off each product (of DiscountProductCodes, or every product when that is empty) once the order reaches MinOrderSum.</summary>
        public decimal DiscountPercent { get; set; }

        public decimal MinOrderSum { get; set; }

        public List<string> DiscountProductCodes { get; set; } = new List<string>();

        /// <summary>Where set, the discount needs this coupon.</summary>
        public string Coupon { get; set; }

        /// <summary>Where any, the discount needs one of them switched on.</summary>
        public List<ManualCondition> ManualConditions { get; set; } = new List<ManualCondition>();

        /// <summary>Offered once the order reaches GiftMinOrderSum and does not hold it yet.</summary>
        public FreeProduct Gift { get; set; }

        public decimal GiftMinOrderSum { get; set; }

        /// <summary>Offered while the order holds none of their products.</summary>
        public List<Upsale> Upsales { get; set; } = new List<Upsale>();

        public List<ComboSpecification> Combos { get; set; } = new List<ComboSpecification>();
    }
}
