/*
 * Supplies the customer-delivery action, precompiling the delivery plugin code on every request
 * before returning a new action instance.
 */
using System.Windows.Forms;
using Brarovo.BackApi.Core.Plugin;
using Brarovo.PluginInterfaces.BrdCustomers;
using Brarovo.PluginInterfaces.PluginsAction;

namespace Brarovo.Plugin.Delivery
{
    public class BrdCustomersDeliveryPlugin : IBrdCustomersDeliveryExtender, IPlugin
    {
        public void SetAdapter(IPluginAdapter adapter)
        {
        }
        
        public PluginAction GetDeliveryAction()
        {
            // Runs on every call, before the action is created, so the code is ready when the
            // action runs.
            DeliveryPlugin.PrecompileCode();
            return new CreateDeliveryAction();
        }
    }
}
