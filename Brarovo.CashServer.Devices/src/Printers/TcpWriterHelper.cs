/*
 * Sends a byte array to a TCP endpoint and can read back one reply, reporting the outcome as a
 * PortWriterResult instead of throwing. A new connection is opened for each call and disposed on
 * return, so nothing is kept between calls. Any exception from connect, write or read becomes an
 * error result through PortWriterResult.HandleError.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using log4net;
using Brarovo.Framework.Common;

namespace Brarovo.CashServer.Devices.Printers
{
    public sealed class TcpWriterHelper
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(TcpWriterHelper));

        /// <summary>
        /// waitPriorSend and waitWhileSend are pauses in milliseconds and are skipped when zero or
        /// negative. timeout bounds only the reply read.
        /// </summary>
        public static PortWriterResult WriteToPort(string address, int tcpPortNumber, byte[] data, int waitPriorSend, int waitWhileSend, int responseLength, int timeout)
        {
            Log.Info($"WriteToPort: address={address}:{tcpPortNumber}");
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(address, tcpPortNumber);
                    if (waitPriorSend > 0)
                    {
                        System.Threading.Thread.Sleep(waitPriorSend);
                    }

                    using (var stream = client.GetStream())
                    {
                        const int bufferSize = 1024;
                        var sentBytes = 0;
                        while (sentBytes < data.Length)
                        {
                            // Data goes out in chunks of at most 1024 bytes, with the optional
                            // pause after each one; for example, 2500 bytes are written as 1024,
                            // 1024 and 452.
                            var toSend = Math.Min(data.Length - sentBytes, bufferSize);
                            stream.Write(data, sentBytes, toSend);
                            sentBytes += toSend;
                            if (waitWhileSend > 0)
                            {
                                System.Threading.Thread.Sleep(waitWhileSend);
                            }
                        }

                        if (responseLength <= 0)
                        {
                            return new PortWriterResult(true, "", null);
                        }

                        var response = new byte[responseLength];
                        stream.ReadTimeout = timeout;
                        // A single Read returns whatever has arrived, up to responseLength bytes,
                        // so the reply can be shorter than requested and is trimmed to the count
                        // actually read. When responseLength is zero or less, no read is made and
                        // the result carries null.
                        var length = stream.Read(response, 0, response.Length);
                        return new PortWriterResult(true, "", response.Take(length).ToArray());
                    }
                }
            }
            catch (Exception exception)
            {
                return PortWriterResult.HandleError(exception.Message);
            }
        }
    }
}
