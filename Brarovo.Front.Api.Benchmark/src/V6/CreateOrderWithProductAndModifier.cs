/*
 * Times creating one order whose product lines each carry a modifier. The constructor
 * authenticates once by PIN and finds the pancakes-with-salmon product, a table for it and the
 * grenadine modifier product. Each Execute opens a new edit session, creates an order on that
 * table with one guest, adds ProductsCount product-plus-modifier pairs and submits everything with
 * the stored credentials.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Editors.Modifications;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;

namespace Brarovo.Front.Api.Benchmark.V6
{
  internal sealed partial class CreateOrderWithProductAndModifier : IBenchmark
  {
    public CreateOrderWithProductAndModifier()
    {
      credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

      // Takes the first active product with this exact name that has a table in one of its menu
      // sections; First throws when none does.
      var result = PluginContext.Operations.GetActiveProducts()
        .Where(p => p.Name == TestData.PancakesWithSalmonName)
        .Select(p => new
        {
          Product = p,
          Table = PluginContext.Operations.GetIncludedInMenuSectionsByProduct(p)
            .SelectMany(s => s.Tables)
            .FirstOrDefault()
        })
        .Where(x => x.Table != null)
        .First();

      product = result.Product;
      // Single throws unless exactly one active product has this name, so a missing or duplicated
      // modifier product stops construction.
      modifier = PluginContext.Operations.GetActiveProducts().Single(p => p.Name == TestData.GrenadineName);
      tables = new List<ITable> { result.Table };
    }

    public void Execute()
    {
      var editSession = PluginContext.Operations.CreateEditSession();
      var order = editSession.CreateOrder(tables);
      var guest = editSession.AddOrderGuest("John Doe", order);
      for (int i = 0; i < Settings.Default.ProductsCount; i++ )
      {
        // With the default ProductsCount of 20, this adds 20 product items and 20 modifier items.
        AddProductOrderItemWithModifier(editSession, order, guest);
      }
      PluginContext.Operations.SubmitChanges(credentials, editSession);
    }

    private void AddProductOrderItemWithModifier(IEditSession editSession, IOrderStub order, IOrderGuestItemStub guest)
    {
      var orderItem = editSession.AddOrderProductItem(42, product, order, guest);
      // The modifier is attached to the product item just returned, which is why the two calls
      // must run in this order.
      editSession.AddOrderModifierItem(1, modifier, null, order, orderItem);
    }
  }
}
