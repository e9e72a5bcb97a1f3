/*
 * Runs a benchmark iteration on the calling thread, passing indexes zero through count minus one
 * in order; a zero count runs nothing.
 */
using System;

namespace Brarovo.Front.Api.Benchmark.Helpers
{
  /// <summary>
  /// Single-threaded benchmark executor.
  /// </summary>
  internal sealed class SingleThreadedExecutor : IBenchmarkExecutor
  {
    public string Name
    {
      get { return "single thread"; }
    }

    public void Repeat(Action<int> iteration, uint iterationsCount)
    {
      for (int i = 0; i < iterationsCount; i++)
      {
        iteration(i);
      }
    }
  }
}
