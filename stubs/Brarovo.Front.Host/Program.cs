// Stand-in for the front-end host program, which is not rebuilt here. It loads a plug-in assembly,
// sets up PluginContext over a catalogue file, creates the plug-in's IFrontPlugin class as the host
// does and disposes it once the plug-in asks to shut down. The real host checks the plug-in's
// licence module (PluginLicenseModuleId) before this point; this stand-in does not.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brarovo.Front.Api;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Host
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 after the plug-in shut down, 1 when it failed and 2 for wrong arguments.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: Brarovo.Front.Host.exe <plug-in assembly> <catalogue file>");
                return 2;
            }

            var operations = new CatalogueOperationService(args[1]);
            var log = new ConsoleLog();
            using (var shutdown = new ManualResetEventSlim())
            {
                PluginContext.Initialize(operations, log, reason =>
                {
                    log.Info("Shutdown requested: " + reason);
                    shutdown.Set();
                });
                try
                {
                    var pluginType = Assembly.LoadFrom(args[0]).GetTypes()
                        .Single(type => type.IsClass && typeof(IFrontPlugin).IsAssignableFrom(type));
                    var plugin = (IFrontPlugin)Activator.CreateInstance(pluginType);
                    shutdown.Wait();
                    plugin.Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Plug-in failed: " + e.GetBaseException().Message);
                    return 1;
                }
            }

            var orders = operations.StoredOrders;
            Console.WriteLine("Stored {0} orders, {1} product items, {2} modifiers", orders.Count,
                orders.Sum(order => order.ProductItems.Count),
                orders.Sum(order => order.ProductItems.Sum(item => item.Modifiers.Count)));
            return 0;
        }
    }
}
