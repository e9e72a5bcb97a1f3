namespace Brarovo.Front.Api.Benchmark.Helpers
{
  /// <summary>
  /// Interface for separate benchmark.
  /// </summary>
  internal interface IBenchmark
  {
    /// <summary>
    /// Implementations set their state in the constructor and only read it here.
    /// </summary>
    void Execute();
  }
}
