/*
 * Product names the order benchmarks match exactly against active products when choosing test
 * items.
 */
namespace Brarovo.Front.Api.Benchmark
{
  internal static class TestData
  {
    public const string CarbonaraName = "карбонара";
    public const string PancakesWithSalmonName = "блины с семгой";
    public const string GrenadineName = "гренадин";
  }
}
