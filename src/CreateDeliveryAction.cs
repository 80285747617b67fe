/*
 * Opens a new delivery-order tab from the payload, after refreshing customers and the delivery
 * exchange state. A known customer id takes priority over a search string. If neither yields
 * anything usable, an empty order is opened.
 */
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.PluginInterfaces.PluginsAction;
using Brarovo.UI.BrdCustomers;

namespace Brarovo.Plugin.Delivery
{
  internal sealed class CreateDeliveryAction: PluginAction
  {
    public override string ActionName
    {
      get { return Brarovo.Plugin.Delivery.Properties.Resources.CreateDelivery; }
    }

    public override void ExecuteAction(object data)
    {
      // The payload must be a CreateDeliveryData, or the cast throws.
      CreateDeliveryData createDeliveryData = (CreateDeliveryData) data;

      DeliveryExchangeStateRepository deliveryExchangeStateRepository = DeliveryExchangeStateRepository.Instance;
      // Refreshing customers before the lookup below lets a customer added elsewhere be found by
      // id.
      BrdCommonEntitiesManager.Instance.UpdateCustomers();
      deliveryExchangeStateRepository.Update(false);
      if (createDeliveryData.CustomerId != null)
      {
        Customer customer = BrdCommonEntitiesManager.Instance.TryLoadCustomerById(createDeliveryData.CustomerId.Value);
        if (customer != null)
        {
          DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(customer, createDeliveryData.SearchString);
        }
        else
        {
          // The id was given but matched no customer, so the search string is dropped here too.
          DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(false);
        }
      }
      else if (!createDeliveryData.SearchString.IsNullOrEmpty())
      {
        DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(createDeliveryData.SearchString);
      }
      else
      {
        DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(false);
      }
    }
  }
}
