/*
 * Tests the extension methods that convert loyalty-card authorization data to the server contract,
 * build masked card descriptions, sum campaign payment limits and read referrer data back from a
 * server answer. Each test builds small objects inline, calls the extension and asserts on the
 * result. The tests also cover the null, combined-flag and unsupported-scope inputs.
 */
using System;
using System.ComponentModel;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Quarimex.Pos.Contracts.Data;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    public class CardDataTests
    {
        [Fact]
        public void AuthorizationDataConvertsToTheServerContract()
        {
            var api = new AuthorizationData { Credential = "1234567890", SearchScope = SearchScope.CardTrack }.ToApi();

            Assert.Equal("1234567890", api.Credential);
            Assert.Equal(UserSearchScope.CardTrack, api.SearchScope);
            // A null authorization converts to null instead of throwing.
            Assert.Null(((BraratroCard51AuthorizationData)null).ToApi());
            // The version-specific Code scope maps to the server's ExternalCode scope.
            Assert.Equal(UserSearchScope.ExternalCode,
                new BraratroCard51AuthorizationData { Credential = "x", SearchScope = BraratroCard51SearchScope.Code }.ToApi().SearchScope);
            // Email has no server scope in this conversion, so the conversion throws
            // InvalidEnumArgumentException.
            Assert.Throws<InvalidEnumArgumentException>(() => BraratroCard51SearchScope.Email.ToApi());
            // A combined flag value is not one scope, so it is rejected with
            // ArgumentOutOfRangeException instead of mapping to either flag.
            Assert.Throws<ArgumentOutOfRangeException>(() => (SearchScope.Phone | SearchScope.CardNumber).ToApi());
        }

        [Fact]
        public void DescriptionMasksAllButTheLastFourCardSymbols()
        {
            // Ten symbols keep the last four: "1234567890" gives six asterisks then "7890".
            Assert.Equal("******7890", "1234567890".GetMaskedCard());
            // With only four symbols nothing is masked.
            Assert.Equal("7890", "7890".GetMaskedCard());
            // Null masks to an empty string, not null.
            Assert.Equal(string.Empty, ((string)null).GetMaskedCard());
            // Contains, because the description may wrap the masked number in other text.
            Assert.Contains("******7890", new AuthorizationData { Credential = "1234567890", SearchScope = SearchScope.CardNumber }.GetDescription());
            // Payment-token credentials are described as they are, unmasked.
            Assert.Equal("token", new AuthorizationData { Credential = "token", SearchScope = SearchScope.PaymentToken }.GetDescription());
            Assert.Equal("code", new BraratroCard51AuthorizationData { Credential = "code", SearchScope = BraratroCard51SearchScope.Code }.GetDescription());
            // Reserved has no description, so GetDescription throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new AuthorizationData { SearchScope = SearchScope.Reserved }.GetDescription());
        }

        [Fact]
        public void MaxPaymentSumAddsTheLimitsOfIdentifiedCampaigns()
        {
            var campaigns = new[]
            {
                new ApplicableMarketingCampaignInfo
                {
                    MarketingCampaignId = Guid.NewGuid(),
                    WalletInfos = new[]
                    {
                        new WalletInfo { PaymentLimit = new PaymentLimit { MaxSum = 100 } },
                        new WalletInfo { PaymentLimit = null },
                    },
                },
                new ApplicableMarketingCampaignInfo
                {
                    MarketingCampaignId = Guid.NewGuid(),
                    WalletInfos = new[] { new WalletInfo { PaymentLimit = new PaymentLimit { MaxSum = 50 } } },
                },
                new ApplicableMarketingCampaignInfo
                {
                    MarketingCampaignId = Guid.Empty,
                    WalletInfos = new[] { new WalletInfo { PaymentLimit = new PaymentLimit { MaxSum = 1000 } } },
                },
            };

            // 100 + 50 = 150: the wallet with a null limit adds nothing, and the campaign with
            // Guid.Empty as its id is left out, so its 1000 is not added.
            Assert.Equal(150m, campaigns.GetMaxPaymentSum());
            // A null campaign array sums to zero.
            Assert.Equal(0m, ((ApplicableMarketingCampaignInfo[])null).GetMaxPaymentSum());
        }

        [Fact]
        public void ReferrerInfoIsTakenFromTheServerAnswer()
        {
            // FromApi copies the phone and full name from the server object.
            var info = new Quarimex.Pos.Contracts.Data.Guests.ReferrerInfo { Phone = "+100", Email = "a@b.c", FullName = "Ann Lee" }.FromApi();

            Assert.Equal("+100", info.Phone);
            Assert.Equal("Ann Lee", info.FullName);
            // A null server object converts to null.
            Assert.Null(((Quarimex.Pos.Contracts.Data.Guests.ReferrerInfo)null).FromApi());
        }
    }
}
