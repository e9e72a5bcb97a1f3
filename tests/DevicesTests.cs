using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.CashServer.Devices.Printers;
using Brarovo.CashServer.Devices.Scales;
using Brarovo.CashServer.Devices.Scales.MassaVpm;
using Brarovo.CashServer.Devices.Scales.NciEcr;
using Brarovo.CashServer.Devices.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.Tests
{
    public class DevicesTests
    {
        /// <summary>
        /// Turns each pair of hex digits into one byte. An odd last digit is dropped because the
        /// length is halved, and an empty string gives an empty array.
        /// </summary>
        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        [Fact]
        public async Task WriteToPort_SendsAllDataAndReadsTheReply()
        {
            // Port 0 makes the system choose a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The byte cast wraps, so the 2500 bytes repeat 0 to 255. The payload is large enough
            // that the server may not get it all in one Read.
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            var received = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var buffer = new byte[data.Length];
                    // Read may return fewer bytes than asked for, so the loop continues until the
                    // whole payload has arrived. Only then does the server send its reply.
                    for (var read = 0; read < buffer.Length;)
                    {
                        read += stream.Read(buffer, read, buffer.Length - read);
                    }
                    // The single reply byte is what result.Response must hold, which shows that
                    // the writer reads the answer after it sends.
                    stream.Write(new byte[] { 0x12 }, 0, 1);
                    return buffer;
                }
            });

            var result = TcpWriterHelper.WriteToPort("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, data, 0, 1, 4, 5000);
            listener.Stop();

            Assert.True(result.Success);
            Assert.Equal(data, await received);
            Assert.Equal(new byte[] { 0x12 }, result.Response);
        }

        /// <summary>
        /// Both failure kinds are expected to come back as a result with Success false and an Error
        /// text, not as an exception.
        /// </summary>
        [Fact]
        public void WriteToPort_ReturnsFailuresAsErrorResults()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;

            // Accepted but never answered: the read times out.
            var silent = TcpWriterHelper.WriteToPort("127.0.0.1", port, new byte[] { 0x10, 0x04, 0x01 }, 0, 0, 1, 300);
            // Once the listener has stopped, nothing listens on that port any more, so the second
            // call has its connection refused.
            listener.Stop();
            var refused = TcpWriterHelper.WriteToPort("127.0.0.1", port, new byte[] { 1 }, 0, 0, 0, 300);

            Assert.False(silent.Success);
            Assert.NotEmpty(silent.Error);
            Assert.False(refused.Success);
            Assert.NotEmpty(refused.Error);
        }

        [Fact]
        public void MassaVpmRequests_SerializeToFrames()
        {
            // Each serialized request is compared byte for byte with a fixed frame. Any change to
            // how a frame's header, length or check bytes are built fails here.
            Assert.Equal(Hex("F855CE0100000000"), new MassaVpmPoll().Serialize());
            Assert.Equal(Hex("F855CE050081010203041D1C"), new MassaVpmResetFiles(0x04030201).Serialize());
            Assert.Equal(Hex("F855CE0B008207020001000300616263CB33"), new MassaVpmSendFile(7, 2, 1, new byte[] { 0x61, 0x62, 0x63 }).Serialize());
            Assert.Equal(Hex("F855CE0600850700000100EDE5"), new MassaVpmReceiveFile(7, 1).Serialize());
        }

        [Fact]
        public void MassaVpmReplies_DeserializeByCommand()
        {
            // The casts check that Deserialize picks the reply class from the frame's command; a
            // wrong class would throw InvalidCastException.
            var ackPoll = (MassaVpmAckPoll)MassaVpmPacket.Deserialize(Hex("F855CE1B00013412000000000000000000000000000000000000000078563412FC2C"));
            var ackReset = (MassaVpmAckResetFiles)MassaVpmPacket.Deserialize(Hex("F855CE05004101020304EA3A"));
            var ackSend = (MassaVpmAckSendFile)MassaVpmPacket.Deserialize(Hex("F855CE06004207020001000661"));
            var ackReceive = (MassaVpmAckReceiveFile)MassaVpmPacket.Deserialize(Hex("F855CE0B00450702000100030078797A0AFA"));

            Assert.Equal(0x1234, ackPoll.WeightType);
            Assert.Equal(0x12345678u, ackPoll.MaskFile);
            Assert.Equal(0x04030201u, ackReset.MaskFile);
            Assert.Equal(new object[] { (byte)7, (ushort)2, (ushort)1 }, new object[] { ackSend.FileType, ackSend.TotalNumber, ackSend.CurrentNumber });
            Assert.Equal(new object[] { (byte)7, (ushort)2, (ushort)1 }, new object[] { ackReceive.FileType, ackReceive.TotalNumber, ackReceive.CurrentNumber });
            Assert.Equal(new byte[] { 0x78, 0x79, 0x7A }, ackReceive.FileData);
            // A frame whose command is not one of the acknowledgements still parses, as
            // MassaVpmNack here, or keeps its command as in the next line.
            Assert.IsType<MassaVpmNack>(MassaVpmPacket.Deserialize(Hex("F855CE0100F0F000")));
            Assert.Equal(MassaVpmPacket.MassaVpmCommand.CmdErrFile, MassaVpmPacket.Deserialize(Hex("F855CE0100464600")).Cmd);
        }

        [Theory]
        [InlineData("")]
        [InlineData("F855")]
        [InlineData("F855CE0100F0")]
        [InlineData("F855CE0500410102")]
        public void MassaVpmDeserialize_ReturnsNullForAnIncompleteFrame(string hex)
        {
            // Frames shorter than their header or stated length give null instead of an exception.
            Assert.Null(MassaVpmPacket.Deserialize(Hex(hex)));
        }

        [Theory]
        [InlineData("F955CE0100F0F000", MassaVpmResultCode.IncorrectRespose)] // header
        [InlineData("F855CE0000F0F000", MassaVpmResultCode.IncorrectRespose)] // length below one
        [InlineData("F855CE0100F0F00000", MassaVpmResultCode.IncorrectRespose)] // more than one frame
        [InlineData("F855CE0100F0F001", MassaVpmResultCode.WrongCrc)]
        [InlineData("F855CE0100434300", MassaVpmResultCode.IncorrectRespose)] // CmdBadFile
        [InlineData("F855CE0100000000", MassaVpmResultCode.IncorrectRespose)] // a request
        public void MassaVpmDeserialize_ThrowsForABadFrame(string hex, MassaVpmResultCode code)
        {
            // A check-byte mismatch gives WrongCrc. The other faults in these rows (header,
            // length, extra bytes, CmdBadFile, or a request frame where a reply is expected) all
            // give IncorrectRespose.
            Assert.Equal(code, Assert.Throws<MassaVpmException>(() => MassaVpmPacket.Deserialize(Hex(hex))).ResultCode);
        }

        /// <summary>
        /// A pseudo-terminal linked as COM{number} in the working directory, where Mono's SerialPort
        /// looks for it; the test run preloads the modem-line shim (README).
        /// </summary>
        private static Process StartPort(int number, string program, params string[] arguments)
        {
            // Deleting the old link first keeps the wait below from finding a link that an earlier
            // run left behind.
            File.Delete("COM" + number);
            var process = Process.Start(new ProcessStartInfo(program, string.Join(" ", arguments)) { UseShellExecute = false });
            // Waits at most 100 × 50 ms = 5 s for the link. The process is returned even if the
            // link never appears, and then Connect reports the failure.
            for (var i = 0; i < 100 && !File.Exists("COM" + number); i++)
            {
                Thread.Sleep(50);
            }
            return process;
        }

        /// <summary>
        /// Weighs once on the scale that the program links as COM{number}.
        /// </summary>
        private static ManagedWeightingResult WeighOn(int number, string program, params string[] arguments)
        {
            using (var scale = StartPort(number, program, arguments))
            using (var driver = new NciEcrDriver())
            {
                driver.Connect(number, 9600);
                var result = driver.GetWeight(2000);
                scale.Kill();

                Assert.Equal(NciEcrResultCode.NoError, driver.ResultCode);
                return result;
            }
        }

        [Fact]
        public void NciEcrDriver_WeighsOnTheStandInScale()
        {
            // The path climbs four levels from the test binaries' directory to the repository's
            // stubs folder.
            var scaleScript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/nci-scale/scale.sh");
            var result = WeighOn(61, "bash", scaleScript, "61", "1.25");
            Assert.Equal(1.25, result.Weight);
            Assert.Equal(ManagedWeightingState.Stable, result.State);
            Assert.Equal(ManagedUnitweight.Kilogramm, result.Unit);

            // A scale whose reply arrives in two parts, the second after the driver's 100 ms pause.
            File.WriteAllText("split-reply.sh", "head -c 2 >/dev/null; printf '\\n01.25'; sleep 0.5; printf '0KG\\r\\nS00\\r\\003'; sleep 2");
            // The script reads and discards the first two request bytes, then sends the reply in
            // two parts. Joined, the parts are the same reply as the first serializer row below,
            // 1.25 kg stable. The final sleep keeps the line open while the driver reads.
            result = WeighOn(64, "socat", "PTY,link=COM64,raw,echo=0", "EXEC:'sh split-reply.sh'");
            Assert.Equal(1.25, result.Weight);
            Assert.Equal(ManagedWeightingState.Stable, result.State);
        }

        [Fact]
        public void NciEcrDriver_ReportsPortFailuresInResultCode()
        {
            using (var driver = new NciEcrDriver())
            {
                // Calling GetWeight before Connect returns null and sets PortOpenError.
                Assert.Null(driver.GetWeight(100));
                Assert.Equal(NciEcrResultCode.PortOpenError, driver.ResultCode);

                // With the link removed, COM62 does not exist, so Connect fails. The description
                // starts with the port name followed by the error text.
                File.Delete("COM62");
                driver.Connect(62, 9600);
                Assert.Equal(NciEcrResultCode.PortOpenError, driver.ResultCode);
                Assert.StartsWith("Cannot open port COM62: ", driver.ResultDescription);
            }

            // A port where nothing answers.
            using (var silent = StartPort(63, "socat", "PTY,link=COM63,raw,echo=0", "EXEC:'sleep 30'"))
            using (var driver = new NciEcrDriver())
            {
                driver.Connect(63, 9600);
                Assert.Null(driver.GetWeight(300));
                silent.Kill();

                // A port that opens but never answers gives NoConnection once the 300 ms wait
                // ends.
                Assert.Equal(NciEcrResultCode.NoConnection, driver.ResultCode);
            }

            // A scale that sends part of its reply and closes the line.
            File.WriteAllText("cut-reply.sh", "head -c 2 >/dev/null; printf '\\n01.25'");
            using (StartPort(65, "socat", "PTY,link=COM65,raw,echo=0", "EXEC:'sh cut-reply.sh'"))
            using (var driver = new NciEcrDriver())
            {
                driver.Connect(65, 9600);
                // The script exits after a partial reply, so socat closes the line. The driver
                // reports this as PortReadWriteError and returns no weight.
                Assert.Null(driver.GetWeight(2000));

                Assert.Equal(NciEcrResultCode.PortReadWriteError, driver.ResultCode);
            }
        }

        [Theory]
        [InlineData("\n01.250KG\r\nS00\r\u0003", 1.25, ManagedWeightingState.Stable)]
        [InlineData("\n0001250KG\r\nS00\r\u0003", 0.0, ManagedWeightingState.Unstable)]
        [InlineData("\n01.250LB\r\nS00\r\u0003", 0.0, ManagedWeightingState.Unverfified)]
        [InlineData("\n01.2X0KG\r\nS00\r\u0003", 0.0, ManagedWeightingState.Unverfified)]
        public void NciEcrSerializer_ReadsWeightAndState(string reply, double weight, ManagedWeightingState state)
        {
            // Per the rows above, a weight without a decimal point gives 0.0 and Unstable, while
            // an LB unit or a non-digit in the weight gives 0.0 and Unverfified.
            var result = NciEcrSerializer.Deserialize(System.Text.Encoding.ASCII.GetBytes(reply));

            Assert.Equal(weight, result.Weight);
            Assert.Equal(state, result.State);
        }

        private static T CallService<T>(OrderDiffUploaderService service, Func<IOrderDiffUploaderService, T> call)
        {
            // Each call gets a fresh free port, so one test's endpoint cannot clash with
            // another's.
            var address = "http://127.0.0.1:" + FreePort() + "/OrderDiffUploaderService";
            using (var host = new ServiceHost(service))
            {
                host.AddServiceEndpoint(typeof(IOrderDiffUploaderService), new BasicHttpBinding(), address);
                host.Open();
                var factory = new ChannelFactory<IOrderDiffUploaderService>(new BasicHttpBinding(), address);
                try
                {
                    return call(factory.CreateChannel());
                }
                finally
                {
                    // Abort closes the client channel without a graceful close. The using block
                    // then disposes the host, which closes it.
                    factory.Abort();
                }
            }
        }

        /// <summary>
        /// Starts a listener on port 0 to learn a free port, then stops it so the service host can
        /// bind that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void OrderDiffUploaderService_AnswersThroughTheHandlers()
        {
            OrderChangedEventArg changed = null;
            var prepayment = 0m;
            // The GetStatus handler adds 1 to the count and doubles the sum, so the change below
            // (3, 12.5) comes back as 4 and 25. CheckIsSuccess compares before.TotalSum with the
            // change's Sum, and 12.5 equals 12.5, which gives true.
            var service = new OrderDiffUploaderService
            {
                OrderChangedHandler = e => changed = e,
                SetPrepaymentSumHandler = sum => prepayment = sum,
                CheckPrinterAvailableHandler = () => false,
                GetPrinterAvailableDescriptionHandler = () => "Out of paper",
                CheckSessionIsOpenHandler = () => false,
                GetStatusHandler = e => new TotalEventArg { EventType = e.EventType, Count = e.Count + 1, TotalSum = e.Sum * 2 },
                CheckIsSuccessHandler = (e, before) => before.TotalSum == e.Sum
            };
            var change = new OrderChangedEventArg { EventType = OrderChangedEventType.Remove, Count = 3, Sum = 12.5m };

            var answers = CallService(service, client =>
            {
                client.DoOrderChange(change);
                client.SetPrepaymentSum(40m);
                var status = client.GetStatus(change);
                return new object[]
                {
                    client.Ping(), client.CheckPrinterAvailable(), client.GetPrinterAvailableDescription(), client.CheckSessionIsOpen(),
                    status.EventType, status.Count, status.TotalSum, client.CheckIsSuccess(change, new TotalEventArg { TotalSum = 12.5m })
                };
            });

            Assert.Equal(new object[] { true, false, "Out of paper", false, OrderChangedEventType.Remove, 4, 25m, true }, answers);
            // The handler received a copy of the change that was serialized over HTTP, so its
            // fields are compared rather than the object reference.
            Assert.Equal(new object[] { OrderChangedEventType.Remove, 3, 12.5m }, new object[] { changed.EventType, changed.Count, changed.Sum });
            Assert.Equal(40m, prepayment);
        }

        [Fact]
        public void OrderDiffUploaderService_GivesDefaultsWithoutHandlers()
        {
            var change = new OrderChangedEventArg { EventType = OrderChangedEventType.Add, Count = 1, Sum = 5m };

            // With no handlers set, DoOrderChange and SetPrepaymentSum must still succeed, and the
            // queries return the defaults asserted below.
            var answers = CallService(new OrderDiffUploaderService(), client =>
            {
                client.DoOrderChange(change);
                client.SetPrepaymentSum(1m);
                return new object[]
                {
                    client.CheckPrinterAvailable(), client.GetPrinterAvailableDescription(), client.CheckSessionIsOpen(),
                    client.GetStatus(change), client.CheckIsSuccess(change, new TotalEventArg())
                };
            });

            // The defaults are: printer available, an empty description, session open, no status
            // (null) and success true.
            Assert.Equal(new object[] { true, "", true, null, true }, answers);
        }
    }
}
