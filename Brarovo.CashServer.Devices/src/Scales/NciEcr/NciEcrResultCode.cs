/*
 * Outcome codes for the scale driver's port and connection steps.
 */
namespace Brarovo.CashServer.Devices.Scales.NciEcr
{
    public enum NciEcrResultCode
    {
        NoError,
        PortOpenError,
        NoConnection,
        PortReadWriteError
    }
}
