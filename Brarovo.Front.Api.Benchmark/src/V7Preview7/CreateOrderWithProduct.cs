/*
 * Times creating one order. The constructor authenticates once with the configured PIN and finds
 * the carbonara product and a table for it. Each Execute then opens a new edit session, creates an
 * order on that table with one guest, adds ProductsCount product items and submits them with the
 * stored credentials.
 */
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

namespace Brarovo.Front.Api.Benchmark.V7Preview7
{
  internal sealed partial class CreateOrderWithProduct : IBenchmark
  {
    public CreateOrderWithProduct()
    {
      credentials = PluginContext.Operations.AuthenticateByPin(Settings.Default.UserPin);

      // Keeps the first active product with this exact name whose menu sections offer any table;
      // First throws if no product qualifies, so construction fails.
      var result = PluginContext.Operations.GetActiveProducts()
        .Where(p => p.Name == TestData.CarbonaraName)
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
      tables = new List<ITable> { result.Table };
    }

    public void Execute()
    {
      var editSession = PluginContext.Operations.CreateEditSession();
      var order = editSession.CreateOrder(tables);
      var guest = editSession.AddOrderGuest("John Doe", order);
      for (int i = 0; i < Settings.Default.ProductsCount; i++ )
      {
        // Every item gets the same value 42, so with the default ProductsCount of 20 the order
        // holds 20 identical lines.
        editSession.AddOrderProductItem(42m, product, order, guest);
      }
      PluginContext.Operations.SubmitChanges(credentials, editSession);
    }
  }
}
