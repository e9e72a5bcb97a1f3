/*
 * Benchmarks an order of product items, each with a modifier attached. The constructor
 * authenticates by PIN and resolves the product, the first table from its menu sections and the
 * modifier product into fields. Execute then creates an order in a new edit session, adds a guest
 * and ProductsCount modified items via the helper, and submits the session with the stored
 * credentials.
 */
#region Using declarations
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
#endregion

namespace Brarovo.Front.Api.Benchmark.V8
{
    internal sealed partial class CreateOrderWithProductAndModifier : IBenchmark
    {
        public CreateOrderWithProductAndModifier()
        {
            credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

            // Because Select is lazy, First stops querying menu sections at the first product that
            // has a table. First throws if no product named "блины с семгой" has one.
            var productInfo = PluginContext.Operations.GetActiveProducts()
                                           .Where(p => p.Name == "блины с семгой")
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
            // Single requires exactly one active product named "гренадин": zero or several matches
            // throw during construction.
            modifier = PluginContext.Operations.GetActiveProducts().Single(p => p.Name == "гренадин");
            tables = new List<ITable>{productInfo.Table};
        }

        public void Execute()
        {
            var editSession = PluginContext.Operations.CreateEditSession();
            var order = editSession.CreateOrder(tables);
            var guest = editSession.AddOrderGuest(guestName: "John Doe", order: order);
            for (var i = 0; i < Settings.Default.ProductsCount; ++i)
            {
                AddProductOrderItemWithModifier(editSession, order, guest);
            }
            PluginContext.Operations.SubmitChanges(credentials, editSession);
        }

        /// <summary>
        /// The product item's return value is passed to the modifier call, so the two calls must
        /// stay in this order. The modifier is added with the literal 1 and a null third argument
        /// each time.
        /// </summary>
        private void AddProductOrderItemWithModifier(IEditSession editSession,
                                                     IOrderStub order,
                                                     IOrderGuestItemStub guest)
        {
            var productItem = editSession.AddOrderProductItem(42, product, order, guest);
            editSession.AddOrderModifierItem(1, modifier, null, order, productItem);
        }
    }
}
