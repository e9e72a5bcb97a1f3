// Stand-in for the media encoder, a Windows COM server that cannot run here (there is no COM on
// this platform). It is the plain managed object that an event provider is handed: a connection
// point container with a connection point for each event interface, which raises the events it is
// told to raise on every sink advised there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace WMEncoderLib.StandIn
{
    public sealed class StandInEncoder : IConnectionPointContainer
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        private const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        private readonly Dictionary<Guid, ConnectionPoint> connectionPoints;

        public StandInEncoder()
        {
            connectionPoints = new[] { typeof(_IWMEncoderEvents), typeof(_IWMEncBasicEditEvents) }
                .ToDictionary(type => type.GUID, type => new ConnectionPoint(this, type));
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ConnectionPoint connectionPoint;
            if (!connectionPoints.TryGetValue(riid, out connectionPoint))
            {
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            }
            ppCP = connectionPoint;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Raises an event of the interface T on every sink advised for it, in the order they were
        /// advised, for example Raise&lt;_IWMEncoderEvents&gt;(sink => sink.OnError(5)).
        /// </summary>
        public void Raise<T>(Action<T> raise)
        {
            foreach (var sink in connectionPoints[typeof(T).GUID].Sinks())
            {
                raise((T)sink);
            }
        }

        private sealed class ConnectionPoint : IConnectionPoint
        {
            private readonly IConnectionPointContainer container;
            private readonly Type eventInterface;
            private readonly SortedDictionary<int, object> sinks = new SortedDictionary<int, object>();
            private int lastCookie;

            public ConnectionPoint(IConnectionPointContainer container, Type eventInterface)
            {
                this.container = container;
                this.eventInterface = eventInterface;
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                pIID = eventInterface.GUID;
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                ppCPC = container;
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                if (!eventInterface.IsInstanceOfType(pUnkSink))
                {
                    throw new COMException("The sink does not implement " + eventInterface.Name, CONNECT_E_CANNOTCONNECT);
                }
                lock (sinks)
                {
                    pdwCookie = ++lastCookie;
                    sinks.Add(pdwCookie, pUnkSink);
                }
            }

            public void Unadvise(int dwCookie)
            {
                lock (sinks)
                {
                    if (!sinks.Remove(dwCookie))
                    {
                        throw new COMException("No sink advised with cookie " + dwCookie, CONNECT_E_NOCONNECTION);
                    }
                }
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotImplementedException();
            }

            public List<object> Sinks()
            {
                lock (sinks)
                {
                    return sinks.Values.ToList();
                }
            }
        }
    }
}
