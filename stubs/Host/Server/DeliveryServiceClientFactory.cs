// Stand-in for the back-office host's clients of the back-office server's delivery services
// (Brarovo.Framework.Common.DeliveryServiceClientFactory): each service answers from the in-memory
// BackOfficeServer. Other parts of the class stand in other files.
using System;
using System.Collections.Generic;
using Brarovo.Data;
using Brarovo.Server;

namespace Brarovo.Framework.Common
{
    public static partial class DeliveryServiceClientFactory
    {
        public static DeliveryOrdersLoadingService DeliveryOrdersLoadingService { get; } = new DeliveryOrdersLoadingService();

        public static DeliveryOrdersService DeliveryOrdersService { get; } = new DeliveryOrdersService();

        public static DeliveryOrdersDraftService DeliveryOrdersDraftService { get; } = new DeliveryOrdersDraftService();

        public static CustomerOrdersHistoryService CustomerOrdersHistoryService { get; } = new CustomerOrdersHistoryService();

        public static DeliveryOrderEventsService DeliveryOrderEventsService { get; } = new DeliveryOrderEventsService();
    }

    public sealed class DeliveryOrdersLoadingService
    {
        public IServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse> GetAllDeliveryOrdersBrdData(DeliveryOrdersBrdDataLoadingRequest request) =>
            new ServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse>(() => BackOfficeServer.Instance.GetAllDeliveryOrdersBrdData(request));
    }

    public sealed class DeliveryOrdersService
    {
        private static BackOfficeServer Server => BackOfficeServer.Instance;

        public IServiceMethodCall<DeliveryOrderSaveResult> SaveDeliveryOrder(DeliveryOrder order) =>
            new ServiceMethodCall<DeliveryOrderSaveResult>(() => Server.SaveDeliveryOrder(order));

        public IServiceMethodCall<DeliveryOrderSaveResult> CancelDeliveryOrder(DeliveryOrder order) =>
            new ServiceMethodCall<DeliveryOrderSaveResult>(() => Server.CancelDeliveryOrder(order));

        public IServiceMethodCall<DeliveryOrderSaveResult> MoveDeliveryOrderToNewTerminal(ByValue<DeliveryOrder> newOrder, ByValue<DeliveryOrder> oldOrder, Dictionary<Guid, Guid> idMappings) =>
            new ServiceMethodCall<DeliveryOrderSaveResult>(() => Server.MoveDeliveryOrderToNewTerminal(newOrder.Value, oldOrder.Value, idMappings));

        public IServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse> LoadDeliveryOrder(DeliveryOrdersBrdDataLoadingRequest request, Guid orderId) =>
            new ServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse>(() => Server.LoadDeliveryOrder(request, orderId));

        public IServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse> LoadDeliveryOrdersByPhone(DeliveryOrdersBrdDataLoadingRequest request, string phone) =>
            new ServiceMethodCall<DeliveryOrdersBrdDataLoadingResponse>(() => Server.LoadDeliveryOrdersByPhone(request, phone));

        public IServiceMethodCall<ICollection<DeliveryOrder>> LoadSplitDeliveryOrders(DeliveryOrder order) =>
            new ServiceMethodCall<ICollection<DeliveryOrder>>(() => Server.LoadSplitDeliveryOrders(order));

        public IServiceMethodCall<DeliveryOrder> AssignOperator(User user, Guid orderId) =>
            new ServiceMethodCall<DeliveryOrder>(() => Server.AssignOperator(user, orderId));

        public IServiceMethodCall<DeliveryOrderSaveResult> ForceCloseDeliveries(ICollection<DeliveryOrder> orders) =>
            new ServiceMethodCall<DeliveryOrderSaveResult>(() => Server.ForceCloseDeliveries(orders));

        public IServiceMethodCall<Dictionary<DeliveryTerminal, int>> GetActiveDeliveriesCountByTerminals(ICollection<DeliveryTerminal> terminals, DateTime from, DateTime to) =>
            new ServiceMethodCall<Dictionary<DeliveryTerminal, int>>(() => Server.GetActiveDeliveriesCountByTerminals(terminals, from, to));
    }

    public sealed class DeliveryOrdersDraftService
    {
        public IServiceMethodCall<ICollection<DeliveryOrderDraft>> LoadDeliveryOrderDraft(Guid orderId) =>
            new ServiceMethodCall<ICollection<DeliveryOrderDraft>>(() => BackOfficeServer.Instance.LoadDeliveryOrdersDraft(new[] { orderId }));

        public IServiceMethodCall<ICollection<DeliveryOrderDraft>> LoadDeliveryOrdersDraft(ICollection<Guid> orderIds) =>
            new ServiceMethodCall<ICollection<DeliveryOrderDraft>>(() => BackOfficeServer.Instance.LoadDeliveryOrdersDraft(orderIds));

        public IServiceMethodCall<ICollection<Guid>> DeleteDeliveryOrderDrafts(Guid orderId) =>
            new ServiceMethodCall<ICollection<Guid>>(() => BackOfficeServer.Instance.DeleteDeliveryOrderDrafts(orderId));
    }

    public sealed class CustomerOrdersHistoryService
    {
        public IServiceMethodCall<CustomerOrdersHistoryResult> LoadCustomerOrdersHistory(Guid customerId) =>
            new ServiceMethodCall<CustomerOrdersHistoryResult>(() => BackOfficeServer.Instance.LoadCustomerOrdersHistory(customerId));
    }

    /// <summary>The server's journal of what users did with orders.</summary>
    public sealed class DeliveryOrderEventsService
    {
        public IServiceMethodCall<bool> FireDeliveryOrderViewed(DeliveryOrder order) =>
            new ServiceMethodCall<bool>(() => BackOfficeServer.Instance.Journal("Viewed " + order.Id));

        public IServiceMethodCall<bool> FireDeliveryOrdersExcelExported() =>
            new ServiceMethodCall<bool>(() => BackOfficeServer.Instance.Journal("Orders exported to Excel"));
    }
}
