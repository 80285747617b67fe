/*
 * Handles an accepted PBX call for delivery. It opens the existing delivery order with the
 * earliest delivery date for the caller's phone. With no such order, it starts a new order,
 * prefilled with the customer when exactly one customer matches the number, or shows customer
 * selection when several do. It also refreshes delivery repositories ahead of the base refresh and
 * lets delivery tabs pass the tab pre-check.
 */
using System.Linq;
using Brarovo.Configuration.DeliverySettings.DeliveryConfirmation;
using Brarovo.Data;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.Common.Repository.Extentions;
using Brarovo.UI.NomenclatureManagement.AutoAdditionSettings;
using Brarovo.UI.Pbx;

namespace Brarovo.Plugin.Delivery.Pbx
{
  /// <summary>
  /// This is the PBX Helper for Delivery.
  /// </summary>
  internal sealed class PbxCallAcceptDeliveryHelper : PbxCallAcceptHelper
  {
    private readonly CitiesRepository citiesRepository = CitiesRepository.Instance;
    private readonly DeliveryTerminalRepository deliveryTerminalRepository = DeliveryTerminalRepository.Instance;
    private readonly DeliveryExchangeStateRepository exchangeStateRepository = DeliveryExchangeStateRepository.Instance;
    private readonly AutoAdditionSettingsRepository autoAdditionSettingsRepository = AutoAdditionSettingsRepository.Instance;
    private readonly DeliveryConfirmationSettingsRepository deliveryConfirmationSettingsRepository =
      DeliveryConfirmationSettingsRepository.Instance;

    private readonly StopListRepository stopListRepository = StopListRepository.Instance;

    /// <summary>
    /// Constructor for <see cref="PbxCallAcceptDeliveryHelper"/>.
    /// </summary>
    public PbxCallAcceptDeliveryHelper()
    {
    }

    /// <see cref="PbxCallAcceptHelper.UpdateRepositories"/>
    protected override void UpdateRepositories()
    {
      // Exchange state and confirmation settings are refreshed first, and the base repositories
      // refresh only when UpdateSequence returns true.
      var repositories = new IUpdatableRepository[] { exchangeStateRepository, deliveryConfirmationSettingsRepository };

      if (repositories.UpdateSequence(false))
      {
        base.UpdateRepositories();
      }
    }

    /// <see cref="PbxCallAcceptHelper.PreCheckCurrentTabPage"/>
    protected override bool PreCheckCurrentTabPage(BrarovoTabPage currentTabPage)
    {
      // Delivery order grid and editor tabs pass without consulting the base check, because the ||
      // short-circuits; the base check is only asked about other tabs.
      return currentTabPage.UserControl is DeliveryOrderGridControl
             || currentTabPage.UserControl is DeliveryOrderEditControl
             || base.PreCheckCurrentTabPage(currentTabPage);
    }

    /// <see cref="PbxCallAcceptHelper"/>
    protected override void OnCallAcceptedInternal(string phoneNumber)
    {
      // Orders are sorted ascending by delivery date, so First below picks the earliest-dated
      // order.
      var matchingOrders = DeliveryOrderRepository.Instance.LoadDeliveryOrdersByPhone(phoneNumber)
        .OrderBy(order => order.DeliveryDate)
        .ToList();

      if (matchingOrders.Count > 0)
      {
        DeliveryOrder order = matchingOrders.First();
        DeliveryOrderTabManager.Instance.EditDeliveryOrder(order.Id);
        // Returning here keeps an existing order from also spawning a new one.
        return;
      }

      var customers = BrdCommonEntitiesManager.Instance.GetCustomersByPhone(phoneNumber).ToList();
      // Zero matches start a blank order carrying just the phone, one match prefills that
      // customer, and two or more leave the choice to the user.
      if (customers.Count == 0)
      {
        DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(phoneNumber);
      }
      else if (customers.Count == 1)
      {
        var customer = customers.Single();
        DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(customer, phoneNumber);
      }
      else
      {
        SelectCustomersTabPage(phoneNumber);
      }
    }
  }
}
