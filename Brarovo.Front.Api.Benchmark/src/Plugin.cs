/*
 * Runs every benchmark class in its own assembly while the plugin is being constructed, then shuts
 * the plugin context down. Each benchmark runs once untimed, then is timed through a
 * single-threaded executor and a parallel executor. Each timed pass logs per-iteration min,
 * average and max, the total time and the throughput.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Benchmark.Helpers;
using Brarovo.Front.Api.Benchmark.Properties;

namespace Brarovo.Front.Api.Benchmark
{
    [PluginLicenseModuleId(21005108)]
    public sealed class Plugin : IFrontPlugin, IDisposable
    {
        public Plugin()
        {
            // Any class assignable to IBenchmark is created through its public parameterless
            // constructor, so each benchmark's setup runs here, outside all timings.
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => type.IsClass && typeof(IBenchmark).IsAssignableFrom(type))
                .ToList())
            {
                Measure((IBenchmark) Activator.CreateInstance(type));
            }

            PluginContext.Shutdown("Benchmark completed.");
        }

        public void Dispose()
        {
        }

        private static void Measure(IBenchmark benchmark)
        {
            // This untimed run keeps first-call costs out of both executors' figures.
            benchmark.Execute();
            Measure(benchmark, new SingleThreadedExecutor());
            Measure(benchmark, new ParallelExecutor());
        }

        private static void Measure(IBenchmark benchmark, IBenchmarkExecutor executor)
        {
            Stopwatch commonStopwatch = Stopwatch.StartNew();
            uint n = Settings.Default.IterationsCount;
            // Each iteration writes only its own slot i. With an iteration count of zero, Min
            // below throws on the empty array.
            var iterationTimes = new TimeSpan[n];
            executor.Repeat(i =>
            {
                Stopwatch iterationStopwatch = Stopwatch.StartNew();
                benchmark.Execute();
                iterationTimes[i] = iterationStopwatch.Elapsed;
            }, n);
            commonStopwatch.Stop();
            string benchmarkName = benchmark.GetType().FullName.Replace("Brarovo.Front.Api.Benchmark.", string.Empty);
            // Throughput comes from total wall time, not per-iteration times: 100 iterations in
            // 2.5 s gives 40.
            var iterationsPerSecond = (int) (n/commonStopwatch.Elapsed.TotalSeconds);
            string min = FormatTime(iterationTimes.Min());
            string max = FormatTime(iterationTimes.Max());
            // Ticks are averaged as a double and truncated back to whole ticks.
            string avg = FormatTime(TimeSpan.FromTicks((long) iterationTimes.Average(time => time.Ticks)));
            var builder = new StringBuilder();
            builder.AppendFormat("Executed {0} using {1}:", benchmarkName, executor.Name);
            builder.AppendLine();
            builder.AppendFormat("Min {0}, Avg {1}, Max {2}", min, avg, max);
            builder.AppendLine();
            builder.AppendFormat("Total time: {0} ({1} iterations per second)",
                FormatTime(commonStopwatch.Elapsed),
                iterationsPerSecond);
            builder.AppendLine();
            PluginContext.Log.Info(builder.ToString());
        }

        private static string FormatTime(TimeSpan time)
        {
            // The custom format keeps one decimal and the literal suffix, so 12.345 ms prints as
            // "12.3 ms".
            return time.TotalMilliseconds.ToString("0.0 ms");
        }
    }
}
