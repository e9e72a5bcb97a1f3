/*
 * Benchmarks creating and submitting an order with repeated product items. The constructor does
 * the one-time work: PIN login, the product lookup and the choice of a table. Execute builds each
 * order from scratch in a new edit session on that single table, adds one guest and ProductsCount
 * items, then submits.
 */
#region Using declarations
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;
using Brarovo.Front.Api.Data.Organization.Sections;
#endregion

namespace Brarovo.Front.Api.Benchmark.V8
{
    internal sealed partial class CreateOrderWithProduct : IBenchmark
    {
        public CreateOrderWithProduct()
        {
            credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

            // The lookup is lazy: menu sections are queried per product named "карбонара" only
            // until one yields a table. First throws when none does.
            var productInfo = PluginContext.Operations.GetActiveProducts()
                                           .Where(p => p.Name == "карбонара")
                                           .Select(p => new
                                           {
                                               Product = p,
                                               Table = PluginContext.Operations.GetIncludedInMenuSectionsByProduct(p)
                                                                    .SelectMany(s => s.Tables)
                                                                    .FirstOrDefault()
                                           })
                                           .Where(x => x.Table != null)
                                           .First();
            product = productInfo.Product;
            tables = new List<ITable>{productInfo.Table};
        }

        public void Execute()
        {
            // Each call gets its own edit session, so nothing from a previous Execute is carried
            // over except the constructor's fields.
            var editSession = PluginContext.Operations.CreateEditSession();
            var order = editSession.CreateOrder(tables);
            var guest = editSession.AddOrderGuest(guestName: "John Doe", order: order);
            for (var i = 0; i < Settings.Default.ProductsCount; ++i)
            {
                editSession.AddOrderProductItem(42, product, order, guest);
            }
            // Execute does no login of its own; it submits with the credentials obtained once in
            // the constructor.
            PluginContext.Operations.SubmitChanges(credentials, editSession);
        }
    }
}
