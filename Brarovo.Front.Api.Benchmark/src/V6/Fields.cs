/*
 * Fields for two benchmark partial classes; readonly, so only constructors assign them and each
 * Execute call reuses the same sign-in, product and table.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;

namespace Brarovo.Front.Api.Benchmark.V6
{
  // The state that the constructors set and Execute reads.
  internal sealed partial class CreateOrderWithProduct
  {
    private readonly ICredentials credentials;
    private readonly IProduct product;
    private readonly List<ITable> tables;
  }

  internal sealed partial class CreateOrderWithProductAndModifier
  {
    private readonly ICredentials credentials;
    private readonly IProduct product;
    private readonly IProduct modifier;
    /// <summary>
    /// A one-item list holding the first table found for the product.
    /// </summary>
    private readonly List<ITable> tables;
  }
}
