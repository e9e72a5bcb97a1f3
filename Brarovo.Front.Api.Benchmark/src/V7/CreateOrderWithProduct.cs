/*
 * Benchmarks building and submitting an order through the plugin operations API. The constructor
 * logs in by PIN once and stores the credentials, the product and a one-table list in fields. Each
 * Execute call reads only those fields to build and submit an order.
 */
#region Using declarations
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
#endregion

namespace Brarovo.Front.Api.Benchmark.V7
{
    internal sealed partial class CreateOrderWithProduct : IBenchmark
    {
        public CreateOrderWithProduct()
        {
            credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

			// Select is lazy, so menu sections are fetched for matching products only until First
			// finds one with a table. If no active product named "карбонара" reaches any table,
			// First throws and construction fails.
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
            var editSession = PluginContext.Operations.CreateEditSession();
            var order = editSession.CreateOrder(tables);
            var guest = editSession.AddOrderGuest(guestName: "John Doe", order: order);
            // If ProductsCount is zero or below, the loop is skipped and the order is submitted
            // with only the guest.
            for (var i = 0; i < Settings.Default.ProductsCount; ++i)
            {
                editSession.AddOrderProductItem(42, product, order, guest);
            }
            PluginContext.Operations.SubmitChanges(credentials, editSession);
        }
    }
}
