/*
 * Runs a benchmark iteration on thread-pool threads through Parallel.For, passing each index from
 * zero up to the count, in no guaranteed order.
 */
using System;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.Benchmark.Helpers
{
  /// <summary>
  /// Parallel benchmark executor.
  /// </summary>
  internal sealed class ParallelExecutor: IBenchmarkExecutor
  {
    public string Name
    {
      get { return "multiple threads"; }
    }

    public void Repeat(Action<int> iteration, uint iterationsCount)
    {
      Parallel.For(0, (int)iterationsCount, iteration);
    }
  }
}
