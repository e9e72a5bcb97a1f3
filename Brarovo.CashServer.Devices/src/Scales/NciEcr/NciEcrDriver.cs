/*
 * Reads the weight from a serial scale. Connect opens a COM port; GetWeight sends a weight
 * request, collects a fixed-length reply and hands it to NciEcrSerializer; Disconnect or Dispose
 * releases the port. Serial I/O errors are not thrown but recorded in ResultCode and
 * ResultDescription, and GetWeight then returns null, while other exception types propagate. The
 * port field is the only state the calls share, so Connect must succeed before GetWeight can read.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.Devices.Scales.NciEcr
{
    /// <summary>
    /// Драйвер для ESCR-H1494 и ECR-H1413.
    /// </summary>
    public sealed class NciEcrDriver : IDisposable
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(NciEcrDriver));

        public NciEcrResultCode ResultCode { get; private set; }

        public string ResultDescription { get; private set; }

        private SerialPort port;

        public void Connect(int portNumber, int baudRate)
        {
            // portNumber becomes the port name; for example, 3 gives COM3.
            var serialPortName = string.Format("COM{0}", portNumber);
            Log.InfoFormat(
                "Connecting: port={0}, baudRate={1}",
                serialPortName,
                baudRate);

            try
            {
                port = new SerialPort(serialPortName, baudRate);
                port.Open();
                // An earlier error is cleared only by a successful open. GetWeight changes the
                // result only when it fails.
                ClearResult();
                Log.Info("Connected");
            }
            catch(Exception ex)
            {
                if (!IsSerialIoException(ex))
                {
                    throw;
                }

                Log.ErrorFormat("Failed to open port: {0}", ex.Message);
                HandleError(
                    NciEcrResultCode.PortOpenError,
                    string.Format(
                        DevicesLocalResources.PortOpenError,
                        serialPortName,
                        ex.Message));
            }
        }

        /// <summary>
        /// The port is disposed but the field keeps it, so a later GetWeight finds it closed and
        /// reports PortOpenError.
        /// </summary>
        public void Disconnect()
        {
            if (port == null)
            {
                return;
            }

            port.Dispose();
        }

        /// <summary>
        /// Returns null on a handled port error, with the reason in ResultCode, and otherwise the
        /// parsed reply. timeStableInMs bounds each wait for a part of the reply, not the 100 ms pause
        /// before it.
        /// </summary>
        public ManagedWeightingResult GetWeight(int timeStableInMs)
        {
            Log.InfoFormat("GetWeight() timeStableInMs={0}", timeStableInMs);
            // The buffer is fixed at 16 bytes, and the read loop below ends only when all of them
            // arrive, a read times out or the line closes.
            var data = new byte[NciEcrSerializer.GetWeightResponseLength];

            if (port == null || !port.IsOpen)
            {
                HandleError(NciEcrResultCode.PortOpenError, DevicesLocalResources.NeedToOpenPortError);
                return null;
            }

            // Tells a failed write apart from a failed read in the handler below.
            var asked = false;
            try
            {
                // Drops bytes already waiting so that the reply read next belongs to this request.
                port.DiscardInBuffer();
                port.Write(NciEcrSerializer.GetWeightCmd, 0, NciEcrSerializer.GetWeightCmd.Length);
                Log.InfoFormat(
                    "Sent: {0} ({1})",
                    HexStringHelper.ToHexString(NciEcrSerializer.GetWeightCmd),
                    StringToUserFriendly(Encoding.ASCII.GetString(NciEcrSerializer.GetWeightCmd)));
                asked = true;

                // Даем времени отреагировать устройству
                Thread.Sleep(100);
                // Время, за которое должна прийти каждая часть данных
                port.ReadTimeout = timeStableInMs;
                // The reply may come in parts; no bytes at all means the other end closed the line.
                for (int read = 0, count; read < data.Length; read += count)
                {
                    count = port.Read(data, read, data.Length - read);
                    if (count == 0)
                    {
                        throw new System.IO.EndOfStreamException();
                    }
                }
            }
            catch (Exception ex)
            {
                if (!IsSerialIoException(ex))
                {
                    throw;
                }

                // A timeout is reported as the device being offline, whether it came from the
                // write or the read. EndOfStreamException is an IOException, so it reaches the
                // read-error branch.
                if (ex is TimeoutException)
                {
                    HandleError(NciEcrResultCode.NoConnection, DevicesLocalResources.DeviceOfflineError);
                }
                else if (!asked)
                {
                    HandleError(
                        NciEcrResultCode.PortReadWriteError,
                        string.Format(DevicesLocalResources.PortWriteError, ex.Message));
                }
                else
                {
                    HandleError(
                        NciEcrResultCode.PortReadWriteError,
                        string.Format(DevicesLocalResources.PortReadError, ex.Message));
                }

                return null;
            }

            Log.InfoFormat(
                    "Received: {0} ({1})",
                    HexStringHelper.ToHexString(data),
                    StringToUserFriendly(Encoding.ASCII.GetString(data)));

            var res = NciEcrSerializer.Deserialize(data);
            Log.InfoFormat("Weighting Result: {0}", res);
            return res;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void ClearResult()
        {
            ResultCode = NciEcrResultCode.NoError;
            ResultDescription = string.Empty;
        }

        private void HandleError(NciEcrResultCode resultCode, string resultDescription)
        {
            ResultCode = resultCode;
            ResultDescription = resultDescription;
        }

        /// <summary>
        /// Groups the exception types that serial open, write and read failures raise; callers turn
        /// these into result codes and rethrow all others.
        /// </summary>
        private static bool IsSerialIoException(Exception e)
        {
            return e is InvalidOperationException || e is ArgumentException || e is System.IO.IOException
                   || e is UnauthorizedAccessException || e is TimeoutException;
        }

        /// <summary>
        /// Replaces control characters with readable tags, for the log only.
        /// </summary>
        private static string StringToUserFriendly(string input)
        {
            return input.Replace("\u0001", "[SH]").Replace("\x03", "[EX]").Replace("\n", "[LF]").Replace("\r", "[CR]");
        }
    }
}
