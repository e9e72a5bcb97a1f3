/*
 * WCF contract through which clients report order changes and prepayments and query running
 * totals, printer state and whether a session is open; with no IsOneWay set, every operation waits
 * for a reply.
 */
using System.ServiceModel;

namespace Brarovo.CashServer.Devices.Services
{
    /// <summary>
    /// The kind of change a client reports for an order.
    /// </summary>
    public enum OrderChangedEventType
    {
        /// <summary>
        /// Pinned to 0, so an unset event type means Add.
        /// </summary>
        Add = 0,
        Remove
    }

    [ServiceContract]
    public interface IOrderDiffUploaderService
    {
        [OperationContract]
        bool Ping();

        [OperationContract]
        void DoOrderChange(OrderChangedEventArg e);

        [OperationContract]
        void SetPrepaymentSum(decimal sum);

        [OperationContract]
        bool CheckPrinterAvailable();

        [OperationContract]
        string GetPrinterAvailableDescription();

        [OperationContract]
        bool CheckSessionIsOpen();

        [OperationContract]
        TotalEventArg GetStatus(OrderChangedEventArg e);

        [OperationContract]
        bool CheckIsSuccess(OrderChangedEventArg e, TotalEventArg before);
    }
}
