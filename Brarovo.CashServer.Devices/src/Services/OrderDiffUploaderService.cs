/*
 * Exposes a WCF service whose operations only log and forward to delegate fields that the hosting
 * code assigns. With InstanceContextMode.Single one object serves every call, so handlers set on
 * it apply to all clients. When a handler is unset, the check operations answer true, the
 * description is empty, GetStatus returns null and the notifying operations do nothing.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Brarovo.Framework.Common;
using ILog = log4net.ILog;

namespace Brarovo.CashServer.Devices.Services
{
    [DataContract]
    public sealed class CashRegisterFailure
    {
    }

    /// <summary>
    /// Describes one order change, passed to OrderChangedHandler, GetStatusHandler and
    /// CheckIsSuccessHandler.
    /// </summary>
    public sealed class OrderChangedEventArg: EventArgs
    {
        public OrderChangedEventType EventType;

        public int Count;

        public decimal Sum;
    }

    /// <summary>
    /// Result of GetStatus, which CheckIsSuccess receives back as its before argument.
    /// </summary>
    public sealed class TotalEventArg : EventArgs
    {
        public OrderChangedEventType EventType;

        public int Count;

        public decimal TotalSum;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class OrderDiffUploaderService : IOrderDiffUploaderService
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger<OrderDiffUploaderService>();

        /// <summary>
        /// These are public fields, not events: assigning one replaces any earlier handler, and
        /// each is read when its operation runs.
        /// </summary>
        public Action<OrderChangedEventArg> OrderChangedHandler;

        public Action<decimal> SetPrepaymentSumHandler;

        public Func<bool> CheckPrinterAvailableHandler;

        public Func<string> GetPrinterAvailableDescriptionHandler;

        public Func<bool> CheckSessionIsOpenHandler;

        public Func<OrderChangedEventArg, TotalEventArg> GetStatusHandler;

        public Func<OrderChangedEventArg, TotalEventArg, bool> CheckIsSuccessHandler;

        /// <summary>
        /// Answers without touching any handler.
        /// </summary>
        public bool Ping()
        {
            return true;
        }

        public void DoOrderChange(OrderChangedEventArg e)
        {
            Log.Info(
                $"OrderDiffUploaderService.DoOrderChange operationType={e.EventType} sum={e.Sum}, count={e.Count}");
            OrderChangedHandler?.Invoke(e);
        }

        public void SetPrepaymentSum(decimal sum)
        {
            Log.Info($"OrderDiffUploaderService.SetPrepaymentSum sum={sum}");
            SetPrepaymentSumHandler?.Invoke(sum);
        }

        public bool CheckPrinterAvailable()
        {
            Log.Info("OrderDiffUploaderService.CheckPrinterAvailable");
            // An unset handler counts as available, so the default is true.
            var res = CheckPrinterAvailableHandler == null || CheckPrinterAvailableHandler();
            Log.Info($"OrderDiffUploaderService.CheckPrinterAvailable - result: {res}");
            return res;
        }

        public string GetPrinterAvailableDescription()
        {
            Log.Info("OrderDiffUploaderService.GetPrinterAvailableDescription");
            var res = GetPrinterAvailableDescriptionHandler != null ? GetPrinterAvailableDescriptionHandler() : string.Empty;
            Log.Info("OrderDiffUploaderService.GetPrinterAvailableDescription - result: " + res);
            return res;
        }

        public bool CheckSessionIsOpen()
        {
            Log.Info("OrderDiffUploaderService.CheckSessionIsOpen");
            var res = CheckSessionIsOpenHandler == null || CheckSessionIsOpenHandler();
            Log.Info($"OrderDiffUploaderService.CheckSessionIsOpen - result: {res}");
            return res;
        }

        public TotalEventArg GetStatus(OrderChangedEventArg e)
        {
            Log.Info("OrderDiffUploaderService.GetStatus");
            // Null when no handler is set. The log line then shows an empty result, because
            // concatenating null adds nothing.
            var res = GetStatusHandler?.Invoke(e);
            Log.Info("OrderDiffUploaderService.GetStatus - result: " + res);
            return res;
        }

        public bool CheckIsSuccess(OrderChangedEventArg e, TotalEventArg before)
        {
            Log.Info("OrderDiffUploaderService.CheckIsSuccess");
            // As with the other checks, a missing handler yields true, and before is passed
            // through unchanged.
            var res = CheckIsSuccessHandler == null || CheckIsSuccessHandler(e, before);
            Log.Info($"OrderDiffUploaderService.CheckIsSuccess - result: {res}");
            return res;
        }
    }
}
