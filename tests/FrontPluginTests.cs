/*
 * Runs the benchmark plug-in's assembly through the host program's Main as an in-process
 * end-to-end check. RunHost sets the plug-in's settings, writes the given XML into a temporary
 * catalogue file and captures console output. It returns Main's exit code together with that
 * output. The tests then look for the benchmark lines and stored totals, or for the failure
 * message when the PIN or catalogue does not match.
 */
using System;
using System.Configuration;
using System.IO;
using Brarovo.Front.Api.Benchmark;
using Xunit;

namespace Brarovo.Tests
{
    public class FrontPluginTests
    {
        /// <summary>
        /// The catalogue parts: one user with PIN 1234, three products, and a Hall section with
        /// table 1 that includes two of those products.
        /// </summary>
        private const string Users = "<user pin='1234' />";
        private const string Menu = "<section name='Hall'><table number='1' /><includes product='карбонара' /><includes product='блины с семгой' /></section>";
        private const string Products = "<product name='карбонара' /><product name='блины с семгой' /><product name='гренадин' />";

        /// <summary>
        /// Runs the plug-in in the stand-in host, as the host's program does, with the plug-in's
        /// user settings set in memory, and returns the exit code and what the host printed.
        /// </summary>
        private static Tuple<int, string> RunHost(string catalogue, string pin = "1234")
        {
            // Settings is reached through reflection on the plug-in's assembly. Its Default
            // instance is static and shared, so each run sets all three values again instead of
            // relying on an earlier test.
            var settings = (ApplicationSettingsBase)typeof(Plugin).Assembly.GetType("Brarovo.Front.Api.Benchmark.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings["UserPin"] = pin;
            settings["IterationsCount"] = 2u;
            settings["ProductsCount"] = 3u;
            var cataloguePath = Path.GetTempFileName();
            // The fragments are wrapped in a single catalogue root element.
            File.WriteAllText(cataloguePath, "<catalogue>" + catalogue + "</catalogue>");
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            // Console output is swapped before Main runs. The finally block restores it and
            // deletes the temporary file, even when Main throws.
            try
            {
                // The host gets two arguments: the plug-in assembly's path and the catalogue path.
                var exitCode = Brarovo.Front.Host.Program.Main(new[] { typeof(Plugin).Assembly.Location, cataloguePath });
                return Tuple.Create(exitCode, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(cataloguePath);
            }
        }

        [Fact]
        public void Plugin_RunsEveryBenchmarkInTheHost()
        {
            // An extra 'гренадин' product marked active='false' is added and the run still
            // succeeds. In the third failing case, the same product listed without that attribute
            // reports more than one matching element.
            var result = RunHost(Users + Products + "<product name='гренадин' active='false' />" + Menu);

            Assert.Equal(0, result.Item1);
            // Six versions times two benchmark names give twelve benchmarks, and each must report
            // both a single-thread and a multiple-thread run.
            foreach (var version in new[] { "V6", "V7", "V7Preview7", "V8", "V8Preview3", "V8Preview4" })
            {
                foreach (var benchmark in new[] { ".CreateOrderWithProduct using ", ".CreateOrderWithProductAndModifier using " })
                {
                    Assert.Contains("Executed " + version + benchmark + "single thread:", result.Item2);
                    Assert.Contains("Executed " + version + benchmark + "multiple threads:", result.Item2);
                }
            }
            Assert.Contains("Shutdown requested: Benchmark completed.", result.Item2);
            // Twelve benchmarks, each run once untimed and twice IterationsCount times; three
            // product items an order and a modifier on each item in the six modifier benchmarks.
            Assert.EndsWith("Stored 60 orders, 180 product items, 90 modifiers" + Environment.NewLine, result.Item2);
        }

        /// <summary>
        /// Each case breaks one lookup: a PIN that matches no user, a section with no table
        /// element, or a product listed twice without being marked inactive.
        /// </summary>
        [Theory]
        [InlineData("4321", Products + Menu, "No user has the PIN given")]
        [InlineData("1234", Products + "<section name='Bar'><includes product='карбонара' /></section>", "Sequence contains no elements")]
        [InlineData("1234", Products + "<product name='гренадин' />" + Menu, "Sequence contains more than one matching element")]
        public void Plugin_FailsTheHostWhenItsDataIsMissing(string pin, string catalogue, string message)
        {
            var result = RunHost(Users + catalogue, pin);

            // A failure must end with exit code 1 and the plug-in's message after the host's
            // 'Plug-in failed: ' prefix, with no Stored summary line.
            Assert.Equal(1, result.Item1);
            Assert.Contains("Plug-in failed: " + message, result.Item2);
            Assert.DoesNotContain("Stored", result.Item2);
        }
    }
}
