// Stand-in for the back-office program's start: it opens the host's main window, which loads the
// delivery plug-in (Brarovo.Plugin.Delivery.dll beside this program) the way the host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarovo.BackApi.Core.Plugin;
using Brarovo.Framework.Plugin;
using Brarovo.PluginInterfaces.BrdCustomers;
using Brarovo.PluginInterfaces.PluginsAction;

namespace BackOffice
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Mono's X input method can end the process when a key handler sends keys (the order editor's
            // item cells send Escape on Return and Tab), so the back office starts without it.
            Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Console.Error.WriteLine(e.ExceptionObject);
            // The back office loads its server's data before its plug-ins.
            Brarovo.Server.BackOfficeServer.Start();
            Application.Run(new MainWindow());
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Console.Error.WriteLine(e.Exception);
            MessageBox.Show(Form.ActiveForm, e.Exception.ToString(), "Back office", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>The adapter the host hands each plug-in.</summary>
    internal sealed class PluginAdapter : IPluginAdapter
    {
    }

    /// <summary>The plug-in objects the host made, and what went wrong on the way.</summary>
    internal sealed class LoadedPlugins
    {
        public const string PluginFileName = "Brarovo.Plugin.Delivery.dll";

        private static readonly Type[] PluginInterfaces =
        {
            typeof(INavBarPlugin), typeof(IActivatablePlugin), typeof(IPlugin), typeof(IBrdCustomersDeliveryExtender),
        };

        public List<object> Plugins { get; } = new List<object>();

        /// <summary>Problems loading the file (expected ones such as a missing file included).</summary>
        public List<string> LoadProblems { get; } = new List<string>();

        /// <summary>Exceptions thrown by the plug-in's own code.</summary>
        public List<string> PluginErrors { get; } = new List<string>();

        public IEnumerable<INavBarPlugin> NavBarPlugins => Plugins.OfType<INavBarPlugin>();

        public IEnumerable<IBrdCustomersDeliveryExtender> DeliveryExtenders => Plugins.OfType<IBrdCustomersDeliveryExtender>();

        /// <summary>
        /// Loads the plug-in file from the program's folder, creates each public non-abstract class
        /// implementing a plug-in interface once, gives it the adapter and activates it. A class whose
        /// creation, SetAdapter or Activate throws is left out.
        /// </summary>
        public static LoadedPlugins Load()
        {
            var result = new LoadedPlugins();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginFileName);
            if (!File.Exists(path))
            {
                result.LoadProblems.Add(PluginFileName + " not found in " + AppDomain.CurrentDomain.BaseDirectory);
                return result;
            }

            Type[] types;
            try
            {
                types = Assembly.LoadFrom(path).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
                result.LoadProblems.AddRange(e.LoaderExceptions.Select(loaderException => loaderException.Message).Distinct());
            }
            catch (Exception e)
            {
                result.LoadProblems.Add(PluginFileName + " could not be loaded: " + e.Message);
                return result;
            }

            var pluginTypes = types
                .Where(type => type.IsClass && type.IsVisible && !type.IsAbstract && !type.ContainsGenericParameters)
                .Where(type => PluginInterfaces.Any(pluginInterface => pluginInterface.IsAssignableFrom(type)))
                .OrderBy(type => type.FullName, StringComparer.Ordinal);

            var adapter = new PluginAdapter();
            foreach (var type in pluginTypes)
            {
                string step = "creating";
                try
                {
                    var plugin = Activator.CreateInstance(type);
                    step = "SetAdapter";
                    (plugin as IPlugin)?.SetAdapter(adapter);
                    step = "Activate";
                    (plugin as IActivatablePlugin)?.Activate();
                    result.Plugins.Add(plugin);
                }
                catch (Exception e)
                {
                    var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    result.PluginErrors.Add(type.FullName + " (" + step + "): " + error);
                }
            }

            return result;
        }
    }
}
