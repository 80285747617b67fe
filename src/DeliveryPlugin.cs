/*
 * Exposes delivery management as a navigation-menu group with a label and three permission-gated
 * tab pages. Activation does four things in order: it registers delivery entity classes,
 * optionally switches off two back-office caches, installs a telephony call-accept helper when a
 * qualifying license module is present, and starts the card service facade in the current UI
 * language. PrecompileCode builds one heavyweight edit control and disposes of it at once. A
 * static flag stops it from doing this more than once per process.
 */
using System.Collections.Generic;
using Brarovo.Data;

using Brarovo.UI;

using Brarovo.Framework.Common;
using Brarovo.Common.Licensing;
using Brarovo.BackApi.Core;
using Brarovo.BackApi.Core.Plugin;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.DeliveryStopList;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Pbx;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Repository;
using Brarovo.Framework.Plugin;
using Brarovo.UI.NomenclatureManagement;
using Brarovo.UI.Pbx;
using Brarovo.Configuration;
using DeliverySettings = Brarovo.Plugin.Delivery.DeliveryTerminals.DeliverySettings;

namespace Brarovo.Plugin.Delivery
{
  /// <summary>
  /// Представляет "внешнюю" часть плагина для управления доставкой
  /// </summary>
  public sealed class DeliveryPlugin: INavBarPlugin, IActivatablePlugin
  {
    /// <summary>
    /// Static, so it applies to every plugin instance in the process, not to each instance
    /// separately.
    /// </summary>
    private static bool precompiled;

    /// <summary>
    /// The adapter is ignored; nothing in this class keeps it.
    /// </summary>
    public void SetAdapter(IPluginAdapter adapter)
    {
    }

    /// <summary>
    /// Built once in the constructor and shared by every group that MenuGroup returns.
    /// </summary>
    private readonly BaseMenuItem[] menuItems;

    /// <summary>
    /// Member names, turned into strings with ToString, become the Id of each menu item.
    /// </summary>
    private enum DeliveryPluginMenuItems
    {
      Deliveries,
      DeliveryTerminals,
      DeliveryStopList,
    }

    public DeliveryPlugin()
    {
      // The layout is a label followed by three items. Deliveries and the stop list share the
      // call-center visibility condition. Terminals need administration access and use the
      // delivery visibility condition, the same one the whole group uses.
      menuItems = new BaseMenuItem[]
                    {
                      new MenuPermSubGroupLabel(Properties.Resources.Delivery),
                      new MenuPermItem(new DeliveryTabPage(),
                                       new List<Permission>
                                       {
                                         Permission.CAN_EDIT_DELIVERY,
                                         Permission.DELIVERY_CANCEL_DELIVERY_ORDER,
                                         Permission.DELIVERY_RATE
                                       },
                                       DeliverySettings.DeliveryMenuItemVisibleConditions.CallCenterItemsVisibleCondition.AsSequence<IMenuItemVisibleCondition>()) { Id = DeliveryPluginMenuItems.Deliveries.ToString() },
                      new MenuPermItem(new DeliveryTerminalTabPage(), Permission.CAN_ACCESS_ADMINISTRATION.AsSequence(),
                                        DeliverySettings.DeliveryMenuItemVisibleConditions.DeliveryItemsVisibleCondition.AsSequence<IMenuItemVisibleCondition>()) { Id = DeliveryPluginMenuItems.DeliveryTerminals.ToString() },
                      new MenuPermItem(new DeliveryStopListTabPage(),
                                       new List<Permission>
                                       {
                                         Permission.CAN_EDIT_DELIVERY,
                                         Permission.CAN_APPROVE_DELIVERY
                                       },
                                       DeliverySettings.DeliveryMenuItemVisibleConditions.CallCenterItemsVisibleCondition.AsSequence<IMenuItemVisibleCondition>()) { Id = DeliveryPluginMenuItems.DeliveryStopList.ToString() },
                    };
    }

    public MenuGroup MenuGroup
    {
      get
      {
        // Each read builds a new group object around the same menuItems array, keyed "Delivery".
        return new MenuPermGroup(Properties.Resources.Delivery, DeliverySettings.DeliveryMenuItemVisibleConditions.DeliveryItemsVisibleCondition, menuItems, "Delivery");
      }
    }

    public void Activate()
    {
      // Runs first, so entity classes are registered before any repository or service below is
      // touched.
      DeliveryEntitiesRegistry.RegisterClasses();

      // With this setting on, the nomenclature cache and the price-list item repository are both
      // switched off, not just one of them.
      if(DeliveryConfiguration.Instance.DisableBackCaches)
      {
        var backOfficeNomenclatureCache = BackofficeNomenclatureCache.Instance;
        var priceListItemRepository = PriceListItemRepositoryInstance.INSTANCE;
        backOfficeNomenclatureCache.Enabled = false;
        priceListItemRepository.Enabled = false;
      }

      // Either license module is enough to install the helper; without one, PbxManager keeps
      // whatever helper it already had.
      if (LicenseServiceInstance.Instance.IsModulePresent(LicenseModuleId.IIKO_QSR) || LicenseServiceInstance.Instance.IsModulePresent(LicenseModuleId.IIKO_DELIVERY))
      {
        PbxManager.Instance.SetAcceptHelper(new PbxCallAcceptDeliveryHelper());
      }

      // Passes the two-letter code of the localizer culture, for example "en" for an English
      // culture.
      BraratroCard5ServiceFacade.Init(Brarovo.Framework.Localization.Localizer.Culture.TwoLetterISOLanguageName);
    }

    internal static void PrecompileCode()
    {
      if (!precompiled) // Предварительной компиляции нужно выполнить только один раз
      {
        // The flag is set before the control is built, so a throwing constructor is not retried on
        // later calls.
        precompiled = true;
        // вызываем конструктор некоей контрольной формы,
        // где задействованы все важные части кода
        using (new DeliveryOrderEditControl(
          new DeliveryEditController(
                   DeliveryOrderRepository.Instance,
                   StopListRepository.Instance,
                   DeliveryExchangeStateRepository.Instance,
                   DeliveryTerminalRepository.Instance,
                   PriceListsRepository.Instance,
                   CitiesRepository.Instance,
                   BraratroCard5ServiceFacade.Instance,
                   BraratroCard5LicenseManager.Instance,
                   DeliveryStreetAddressRepository.Instance,
                   true),
          DeliveryOrderTabManager.Instance))
        {
        }
      }
    }
  }
}
