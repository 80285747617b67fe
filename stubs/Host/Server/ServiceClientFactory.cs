// Stand-in for the back-office host's clients of the back-office server (Brarovo.Data.ServiceClientFactory):
// each service answers from the in-memory BackOfficeServer. Other parts of the class stand in other files.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Framework.Data;
using Brarovo.Server;

namespace Brarovo.Data
{
    public static partial class ServiceClientFactory
    {
        public static BrarovoSetupService BrarovoSetupService { get; } = new BrarovoSetupService();

        public static DeliveryTerminalService DeliveryTerminalService { get; } = new DeliveryTerminalService();

        public static DeliveryTerminalWorkloadService DeliveryTerminalWorkloadService { get; } = new DeliveryTerminalWorkloadService();

        public static TerminalDeliveryDurationService TerminalDeliveryDurationService { get; } = new TerminalDeliveryDurationService();

        public static PriceListUpdateService PriceListUpdateService { get; } = new PriceListUpdateService();

        public static DeliveryOrderGeocodeService DeliveryOrderGeocodeService { get; } = new DeliveryOrderGeocodeService();
    }

    public sealed class BrarovoSetupService
    {
        private static ServerSetup Setup => BackOfficeServer.Instance.Setup;

        public IServiceMethodCall<bool> IsEnableToSaveDeliveryWithoutTerminal() =>
            new ServiceMethodCall<bool>(() => Setup.EnableToSaveDeliveryWithoutTerminal);

        public IServiceMethodCall<bool> IsEnableToCreateDeliveryWithoutCustomer() =>
            new ServiceMethodCall<bool>(() => Setup.EnableToCreateDeliveryWithoutCustomer);

        public IServiceMethodCall<int> GetDeliveryListUpdateCooldownSec() =>
            new ServiceMethodCall<int>(() => Setup.DeliveryListUpdateCooldownSec);

        /// <summary>A server property's value; null where the server has none.</summary>
        public IServiceMethodCall<string> GetServerProperty(string name) =>
            new ServiceMethodCall<string>(() => Setup.ServerProperties.TryGetValue(name, out var value) ? value : null);
    }

    public sealed class DeliveryTerminalService
    {
        public IServiceMethodCall<ICollection<DeliveryTerminal>> GetAllDeliveryTerminals(int knownRevision) =>
            new ServiceMethodCall<ICollection<DeliveryTerminal>>(() => BackOfficeServer.Instance.GetAllDeliveryTerminals(knownRevision));
    }

    public sealed class DeliveryTerminalWorkloadService
    {
        public IServiceMethodCall<DeliveryTerminalWorkload> GetDeliveryTerminalWorkload(DeliveryTerminal terminal) =>
            new ServiceMethodCall<DeliveryTerminalWorkload>(() => BackOfficeServer.Instance.GetDeliveryTerminalWorkload(terminal));

        public IServiceMethodCall<Dictionary<Guid, DeliveryTerminalWorkload>> GetDeliveryTerminalsWorkload(ICollection<DeliveryTerminal> terminals) =>
            new ServiceMethodCall<Dictionary<Guid, DeliveryTerminalWorkload>>(() =>
                terminals.ToDictionary(t => t.Id, BackOfficeServer.Instance.GetDeliveryTerminalWorkload));
    }

    public sealed class TerminalDeliveryDurationService
    {
        private static TerminalDeliveryDuration Of(DeliveryTerminal terminal) =>
            BackOfficeServer.Instance.Reference.Durations.FirstOrDefault(d => d.TerminalId == terminal.Id)?.Duration;

        public IServiceMethodCall<long?> GetCourierDeliveryDurationInMinutes(DeliveryTerminal terminal) =>
            new ServiceMethodCall<long?>(() => Of(terminal)?.CourierDeliveryDurationInMinutes);

        public IServiceMethodCall<long?> GetSelfServiceDeliveryDurationInMinutes(DeliveryTerminal terminal) =>
            new ServiceMethodCall<long?>(() => Of(terminal)?.SelfServiceDeliveryDurationInMinutes);

        public IServiceMethodCall<Dictionary<Guid, TerminalDeliveryDuration>> GetDeliveryTerminalsDurationInMinutes(ICollection<DeliveryTerminal> terminals) =>
            new ServiceMethodCall<Dictionary<Guid, TerminalDeliveryDuration>>(() =>
                terminals.Where(t => Of(t) != null).ToDictionary(t => t.Id, Of));
    }

    public sealed class PriceListUpdateService
    {
        public IServiceMethodCall<PriceListUpdateDto> GetPriceListUpdate(int knownRevision, DateTime? knownRevisionDate, DateTime day, HashSet<DepartmentEntity> requestDepartments) =>
            new ServiceMethodCall<PriceListUpdateDto>(() => BackOfficeServer.Instance.GetPriceListUpdate(knownRevision, knownRevisionDate, day, requestDepartments));

        /// <summary>For each day the client knows, what changed after its revision.</summary>
        public IServiceMethodCall<IEnumerable<PriceListUpdateDto>> GetPriceListUpdateByKnownRevisions(Dictionary<DateTime, int> knownRevisions, HashSet<DepartmentEntity> requestDepartments) =>
            new ServiceMethodCall<IEnumerable<PriceListUpdateDto>>(() => knownRevisions
                .Select(day => BackOfficeServer.Instance.GetPriceListUpdate(day.Value, day.Key, day.Key, requestDepartments)).ToList());
    }

    public sealed class DeliveryOrderGeocodeService
    {
        /// <summary>The point of an address the geocoder knows (by its text, ignoring case); not found otherwise.</summary>
        public IServiceMethodCall<GeocodeResult> GetSinglePoint(string address) =>
            new ServiceMethodCall<GeocodeResult>(() =>
            {
                var known = BackOfficeServer.Instance.Reference.Geocoding
                    .FirstOrDefault(g => string.Equals(g.Address, address?.Trim(), StringComparison.OrdinalIgnoreCase));
                return known == null
                    ? new GeocodeResult { AddressNotFoundError = true }
                    : new GeocodeResult { Latitude = known.Latitude, Longitude = known.Longitude };
            });
    }
}
