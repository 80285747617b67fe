// Stand-in for the back-office host's client of the Plastek card-processing service
// (Brarovo.Common.Plastek): an in-memory service that knows the cards of the "Plastek" section of
// HostData.json and answers their status and balance; the virtual Plastek driver holds the service's
// connection settings from the same section.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Server;

namespace Brarovo.Common.Plastek
{
    /// <summary>Where and as whom the Plastek service is called.</summary>
    public sealed class PlastekServiceIdentity
    {
        public PlastekServiceIdentity(string merchantId, string locationId, string terminalId, string login, string password, Uri uri)
        {
            MerchantId = merchantId;
            LocationId = locationId;
            TerminalId = terminalId;
            Login = login;
            Password = password;
            Uri = uri;
        }

        public string MerchantId { get; }

        public string LocationId { get; }

        public string TerminalId { get; }

        public string Login { get; }

        public string Password { get; }

        public Uri Uri { get; }
    }

    public enum PlastekCardStatus
    {
        Active,
        Inactive,
    }

    public static class PlastekCardStatusExtensions
    {
        public static bool IsActive(this PlastekCardStatus status) => status == PlastekCardStatus.Active;
    }

    /// <summary>What the service knows of a card.</summary>
    public sealed class PlastekCustomerCardInfo
    {
        public PlastekCardStatus CardStatus { get; set; }

        public decimal Balance { get; set; }
    }

    public class PlastekServiceException : Exception
    {
        public PlastekServiceException(string message) : base(message) { }
    }

    public static class PlastekService
    {
        private static readonly Lazy<PlastekData> data = new Lazy<PlastekData>(() => BackOfficeServer.ReadSection<PlastekData>("Plastek"));

        /// <summary>The cards the service knows, by number.</summary>
        private static readonly Lazy<Dictionary<string, PlastekCustomerCardInfo>> cards = new Lazy<Dictionary<string, PlastekCustomerCardInfo>>(() =>
            data.Value.Cards.ToDictionary(c => c.Number, c => new PlastekCustomerCardInfo { CardStatus = c.CardStatus, Balance = c.Balance }));

        /// <summary>A driver of the virtual Plastek device set up to reach this service (the server stand-in registers the device).</summary>
        internal static VirtualPlastekDriver CreateDriver() => new VirtualPlastekDriver { Settings = data.Value.Service };

        /// <summary>The card's status and balance; throws PlastekServiceException for an unknown card or a missing identity.</summary>
        public static PlastekCustomerCardInfo GetCardInfo(PlastekServiceIdentity identity, string cardNumber)
        {
            if (identity == null)
                throw new PlastekServiceException("The Plastek service is not configured");
            if (cardNumber == null || !cards.Value.TryGetValue(cardNumber, out var info))
                throw new PlastekServiceException($"Card {cardNumber} is not known to the Plastek service");
            return info;
        }
    }

    /// <summary>The "Plastek" section of HostData.json: the service's connection settings and its cards.</summary>
    internal sealed class PlastekData
    {
        public VirtualPlastekDriverSettings Service { get; set; } = new VirtualPlastekDriverSettings();

        public List<PlastekCard> Cards { get; set; } = new List<PlastekCard>();
    }

    internal sealed class PlastekCard
    {
        public string Number { get; set; }

        public PlastekCardStatus CardStatus { get; set; }

        public decimal Balance { get; set; }
    }

    /// <summary>The settings of a virtual Plastek device: how to reach the Plastek service.</summary>
    public sealed class VirtualPlastekDriverSettings
    {
        public string Uri { get; set; }

        public string MerchantId { get; set; }

        public string LocationId { get; set; }

        public string PlastekTerminalId { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }

    /// <summary>The driver of a virtual card-processing device that works through the Plastek service.</summary>
    public sealed class VirtualPlastekDriver
    {
        public VirtualPlastekDriverSettings Settings { get; set; } = new VirtualPlastekDriverSettings();
    }
}
