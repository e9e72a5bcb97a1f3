namespace Brarovo.CashServer.Devices.Printers
{
    /// <summary>
    /// Outcome of a write to a printer port: success, the error text of a failure and the reply.
    /// </summary>
    public sealed class PortWriterResult
    {
        public PortWriterResult(bool success, string error, byte[] response)
        {
            Success = success;
            Error = error;
            Response = response;
        }

        public bool Success { get; private set; }

        public string Error { get; private set; }

        /// <summary>
        /// The reply bytes; null when no reply was asked for or the write failed.
        /// </summary>
        public byte[] Response { get; private set; }

        public static PortWriterResult HandleError(string error)
        {
            return new PortWriterResult(false, error, null);
        }
    }
}
