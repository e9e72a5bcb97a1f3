using System;

namespace Brarovo.Front.Api.Benchmark.Helpers
{
  /// <summary>
  /// Interface for benchmark executors.
  /// </summary>
  internal interface IBenchmarkExecutor
  {
    /// <summary>
    /// Constant label that names how the iterations are run.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Repeats specified iteration <paramref name="iterationsCount"/> times.
    /// </summary>
    /// <param name="iteration">Iteration action.</param>
    /// <param name="iterationsCount">Iterations count.</param>
    void Repeat(Action<int> iteration, uint iterationsCount);
  }
}
