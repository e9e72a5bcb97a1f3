/*
 * Benchmarks an order whose product items each carry a modifier. The constructor logs in by PIN
 * and looks up the product, its first menu table and the modifier product, storing them in fields.
 * Each Execute call opens a fresh edit session and adds one guest. It then adds ProductsCount
 * product items through the helper, which attaches the modifier to each, and submits with the
 * stored credentials.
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

namespace Brarovo.Front.Api.Benchmark.V7
{
    internal sealed partial class CreateOrderWithProductAndModifier : IBenchmark
    {
        public CreateOrderWithProductAndModifier()
        {
            credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

            // First stops at the first matching product that has a table, and throws if none has
            // one.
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
            // Single throws when no active product, or more than one, is named "гренадин", so a
            // duplicate name also stops construction.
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
        /// The product item must be added first because the modifier call takes the returned item.
        /// The same modifier object is attached every time, with the literal 1 and a null third
        /// argument.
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
