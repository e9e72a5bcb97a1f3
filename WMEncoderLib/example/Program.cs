/*
 * Attaches handlers to the encoder's and the basic edit object's events through providers built
 * from each interface's ComEventInterface attribute. It then raises the same events three times:
 * with every handler attached, after the encoder's OnError handler is removed, and after both
 * providers are disposed. Raise parses the arguments again for each round.
 */
using System;
using System.Runtime.InteropServices;
using WMEncoderLib.StandIn;

namespace WMEncoderLib.Example
{
    /// <summary>
    /// Subscribes to encoder and basic edit events as a caller of the interop assembly does, and
    /// has the stand-in encoder raise them with the values from the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: <encoder state 1-5> <error code> <client address>");
                return 2;
            }

            var encoder = new StandInEncoder();
            var encoderEvents = CreateEventProvider<_IWMEncoderEvents_Event>(encoder);
            var editEvents = CreateEventProvider<_IWMEncBasicEditEvents_Event>(encoder);
            // Kept in a variable so that the same delegate added here can be removed later; a
            // second lambda with the same body would be a different delegate.
            _IWMEncoderEvents_OnErrorEventHandler onError = result => Console.WriteLine("OnError: {0}", result);
            encoderEvents.OnStateChange += state => Console.WriteLine("OnStateChange: {0}", state);
            encoderEvents.OnError += onError;
            encoderEvents.OnClientConnect += (protocol, info) => Console.WriteLine("OnClientConnect: {0} {1}", protocol, info);
            // The handler sets userName through its ref parameter, and Raise prints that value
            // afterwards, which shows whether the value travels back to the caller.
            encoderEvents.OnAcquireCredentials += (string realm, string site, ref object userName, ref object password, ref object flags) =>
            {
                Console.WriteLine("OnAcquireCredentials: {0} at {1}", realm, site);
                userName = "operator";
            };
            editEvents.OnStateChange += state => Console.WriteLine("Basic edit OnStateChange: {0}", state);
            editEvents.OnError += result => Console.WriteLine("Basic edit OnError: {0}", result);

            Raise(encoder, args);
            Console.WriteLine("-- OnError handler removed, OnStateChange stays");
            encoderEvents.OnError -= onError;
            Raise(encoder, args);
            ((IDisposable)encoderEvents).Dispose();
            ((IDisposable)editEvents).Dispose();
            Console.WriteLine("-- Providers disposed");
            Raise(encoder, args);
            return 0;
        }

        /// <summary>
        /// The runtime's part: reads ComEventInterface from the event interface and creates the
        /// provider it names with the encoder object.
        /// </summary>
        private static T CreateEventProvider<T>(object encoder)
        {
            // T must carry ComEventInterface; for any other type, attribute is null and the next
            // line throws.
            var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ComEventInterfaceAttribute));
            // The provider is built with the encoder as its only argument; the basic edit provider
            // casts that argument to IConnectionPointContainer.
            return (T)Activator.CreateInstance(attribute.EventProvider, encoder);
        }

        private static void Raise(StandInEncoder encoder, string[] args)
        {
            var error = int.Parse(args[1]);
            object userName = null, password = null, flags = 0;
            // Any integer passes here; one outside 1 to 5, for example 9, reaches the handler as
            // an unnamed enum value and prints as 9.
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnStateChange((WMENC_ENCODER_STATE)int.Parse(args[0])));
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnError(error));
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnClientConnect(WMENC_BROADCAST_PROTOCOL.WMENC_PROTOCOL_HTTP, args[2]));
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnAcquireCredentials("encoder", args[2], ref userName, ref password, ref flags));
            Console.WriteLine("User name handed back: {0}", userName ?? "(none)");
            encoder.Raise<_IWMEncBasicEditEvents>(sink => sink.OnStateChange(WMENC_BASICEDIT_STATE.WMENC_BASICEDIT_RUNNING));
            encoder.Raise<_IWMEncBasicEditEvents>(sink => sink.OnError(error));
        }
    }
}
