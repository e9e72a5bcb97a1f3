using System;

namespace Brarovo.CashServer.Devices.Scales.MassaVpm
{
    public enum MassaVpmResultCode
    {
        IncorrectRespose,
        WrongCrc
    }

    /// <summary>
    /// A reply frame that cannot be accepted, with the reason in ResultCode.
    /// </summary>
    public sealed class MassaVpmException : Exception
    {
        public MassaVpmException(MassaVpmResultCode resultCode, string message)
            : base(message)
        {
            ResultCode = resultCode;
        }

        public MassaVpmResultCode ResultCode { get; private set; }
    }
}
