/*
 * Command-line runner that chooses an operation by its first argument and exits 0 on success, 1
 * when the operation fails and 2 for a missing or unknown command. print sends a file's bytes to a
 * host and port, weigh reads a scale, massa prints serialized request frames and can parse a
 * reply, and serve hosts the order service in this process and calls it through a client. A
 * missing argument makes args[n] throw instead of printing usage.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Brarovo.CashServer.Devices.Printers;
using Brarovo.CashServer.Devices.Scales.MassaVpm;
using Brarovo.CashServer.Devices.Scales.NciEcr;
using Brarovo.CashServer.Devices.Services;
using Brarovo.Framework.Common;

namespace Brarovo.CashServer.Devices.Example
{
    /// <summary>
    /// Runs each operation of the device library once with the inputs from the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The library's log lines go to the console.
            log4net.Config.BasicConfigurator.Configure();
            // FirstOrDefault yields null when there are no arguments, which falls to the usage
            // branch.
            switch (args.FirstOrDefault())
            {
                case "print":
                    // The optional fifth argument is the reply length named in the usage text, 0
                    // when absent.
                    var written = TcpWriterHelper.WriteToPort(args[1], int.Parse(args[2]), File.ReadAllBytes(args[3]),
                        0, 0, args.Length > 4 ? int.Parse(args[4]) : 0, 3000);
                    // BitConverter.ToString throws on null, and Response can be null, so an empty
                    // array is passed instead and the reply prints empty.
                    Console.WriteLine(written.Success
                        ? "Written, reply: " + HexStringHelper.ToHexString(written.Response ?? new byte[0])
                        : "Failed: " + written.Error);
                    return written.Success ? 0 : 1;
                case "weigh":
                    using (var driver = new NciEcrDriver())
                    {
                        driver.Connect(int.Parse(args[1]), 9600);
                        // GetWeight runs only after a connect that leaves ResultCode at NoError;
                        // otherwise the code and its description are printed.
                        var weight = driver.ResultCode == NciEcrResultCode.NoError ? driver.GetWeight(1000) : null;
                        Console.WriteLine(weight != null ? "Weight: " + weight : driver.ResultCode + ": " + driver.ResultDescription);
                        return weight != null ? 0 : 1;
                    }
                case "massa":
                    return Massa(byte.Parse(args[1]), Encoding.ASCII.GetBytes(args[2]), args.Length > 3 ? args[3] : null);
                case "serve":
                    return Serve(int.Parse(args[1]));
                default:
                    Console.WriteLine("Usage: print <host> <port> <file> [<reply length>] | weigh <port number> | "
                                      + "massa <file type> <file text> [<reply hex>] | serve <port>");
                    return 2;
            }
        }

        private static int Massa(byte fileType, byte[] fileData, string replyHex)
        {
            // 1u << fileType sets one bit, e.g. type 3 gives 8; C# uses only the low five bits of
            // a uint shift count, so type 33 gives 2, like type 1.
            MassaVpmPacket[] requests =
            {
                new MassaVpmPoll(), new MassaVpmResetFiles(1u << fileType),
                new MassaVpmSendFile(fileType, 1, 1, fileData), new MassaVpmReceiveFile(fileType, 1)
            };
            foreach (var request in requests)
            {
                Console.WriteLine("{0}: {1}", request.GetType().Name, HexStringHelper.ToHexString(request.Serialize()));
            }

            if (replyHex == null)
            {
                return 0;
            }

            // Reads digit pairs without separators, e.g. "0A1B" gives 0x0A 0x1B; an odd last digit
            // is dropped, and a FormatException from a non-hex pair is not caught.
            var reply = Enumerable.Range(0, replyHex.Length / 2).Select(i => Convert.ToByte(replyHex.Substring(i * 2, 2), 16)).ToArray();
            try
            {
                var packet = MassaVpmPacket.Deserialize(reply);
                // A null from Deserialize means an incomplete reply and still exits 0.
                Console.WriteLine(packet == null ? "Reply incomplete" : "Reply: " + packet.GetType().Name + ", " + packet.Cmd);
                return 0;
            }
            catch (MassaVpmException e)
            {
                Console.WriteLine("Bad reply: {0} ({1})", e.ResultCode, e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Hosts the service with handlers that keep the reported totals in memory, then calls each
        /// operation once through a WCF client.
        /// </summary>
        private static int Serve(int port)
        {
            // The handlers share these locals with this method, which reads them directly because
            // the service runs in the same process.
            var total = new TotalEventArg();
            var prepayment = 0m;
            var service = new OrderDiffUploaderService
            {
                OrderChangedHandler = e =>
                {
                    // Add raises the totals and any other type lowers them, e.g. an Add of 2 items
                    // for 150.5 from zero gives 2 and 150.5; CheckIsSuccess then compares 150.5 -
                    // 0 with 150.5.
                    total.Count += e.EventType == OrderChangedEventType.Add ? e.Count : -e.Count;
                    total.TotalSum += e.EventType == OrderChangedEventType.Add ? e.Sum : -e.Sum;
                },
                SetPrepaymentSumHandler = sum => prepayment = sum,
                GetStatusHandler = e => new TotalEventArg { EventType = e.EventType, Count = total.Count, TotalSum = total.TotalSum },
                CheckIsSuccessHandler = (e, before) => total.TotalSum - before.TotalSum == (e.EventType == OrderChangedEventType.Add ? e.Sum : -e.Sum),
                CheckPrinterAvailableHandler = () => true,
                GetPrinterAvailableDescriptionHandler = () => "Printer ready",
                CheckSessionIsOpenHandler = () => true
            };
            var address = string.Format("http://127.0.0.1:{0}/OrderDiffUploaderService", port);
            using (var host = new ServiceHost(service))
            {
                host.AddServiceEndpoint(typeof(IOrderDiffUploaderService), new BasicHttpBinding(), address);
                // Opened before the client is created so the first call finds a listening
                // endpoint.
                host.Open();
                Console.WriteLine("Hosted at " + address);
                var client = new ChannelFactory<IOrderDiffUploaderService>(new BasicHttpBinding(), address).CreateChannel();
                var change = new OrderChangedEventArg { EventType = OrderChangedEventType.Add, Count = 2, Sum = 150.5m };
                Console.WriteLine("Ping: " + client.Ping());
                // Taken before DoOrderChange so before holds the totals without this change, the
                // baseline CheckIsSuccess measures against.
                var before = client.GetStatus(change);
                Console.WriteLine("GetStatus: count {0}, sum {1}", before.Count, before.TotalSum);
                client.DoOrderChange(change);
                Console.WriteLine("DoOrderChange: added {0} for {1}, totals now {2} for {3}", change.Count, change.Sum, total.Count, total.TotalSum);
                client.SetPrepaymentSum(100m);
                Console.WriteLine("SetPrepaymentSum: " + prepayment);
                Console.WriteLine("CheckPrinterAvailable: " + client.CheckPrinterAvailable());
                Console.WriteLine("GetPrinterAvailableDescription: " + client.GetPrinterAvailableDescription());
                Console.WriteLine("CheckSessionIsOpen: " + client.CheckSessionIsOpen());
                Console.WriteLine("CheckIsSuccess: " + client.CheckIsSuccess(change, before));
                ((IClientChannel)client).Close();
            }

            return 0;
        }
    }
}
