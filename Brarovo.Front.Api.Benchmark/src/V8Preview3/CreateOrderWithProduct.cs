/*
 * Benchmark that builds and submits one order per run. The constructor authenticates with the
 * configured PIN and picks the named product together with a table from its menu sections. Execute
 * then creates an order on that table with one guest, adds ProductsCount items and submits the
 * session with the stored credentials.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Benchmark.V8Preview3
{
    internal sealed partial class CreateOrderWithProduct : IBenchmark
    {
        public CreateOrderWithProduct()
        {
            credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

            // First throws unless some active product with this exact name reaches at least one
            // table through its menu sections; the first such table is kept.
            var productInfo = PluginContext.Operations.GetActiveProducts()
                .Where(p => p.Name == "карбонара")
                .Select(p => new { Product = p, Table = PluginContext.Operations.GetIncludedInMenuSectionsByProduct(p).SelectMany(s => s.Tables).FirstOrDefault() })
                .Where(pair => pair.Table != null)
                .First();

            product = productInfo.Product;
            tables = new List<ITable> { productInfo.Table };
        }

        public void Execute()
        {
            // A fresh edit session per run means each call submits its own new order.
            IEditSession editSession = PluginContext.Operations.CreateEditSession();

            INewOrderStub order = editSession.CreateOrder(tables, null, null);
            INewOrderGuestItemStub guest = editSession.AddOrderGuest("John Doe", order);
            // With ProductsCount of zero, an order holding only the guest is submitted.
            for (var i = 0; i < Settings.Default.ProductsCount; i++)
            {
                editSession.AddOrderProductItem(42, product, order, guest, null, OrderItemCourse.Unspecified, null);
            }

            PluginContext.Operations.SubmitChanges(credentials, editSession);
        }
    }
}
