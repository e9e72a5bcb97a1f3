/*
 * Checks that the event providers named by the encoder's COM event interfaces forward calls from a
 * StandInEncoder to the .NET handlers attached to them. Each test gets a provider through Events,
 * which builds it around the shared encoder field. It then attaches handlers that append text to
 * the calls list, raises events with encoder.Raise on a sink interface, and compares calls with
 * the expected entries in order. The tests expect a provider to ignore events raised on another
 * sink interface, and a disposed provider to ignore all events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WMEncoderLib;
using WMEncoderLib.StandIn;
using Xunit;

namespace Brarovo.Tests
{
    public class EncoderEventsTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts with its own
        /// encoder and an empty calls list.
        /// </summary>
        private readonly StandInEncoder encoder = new StandInEncoder();
        private readonly List<string> calls = new List<string>();

        /// <summary>
        /// The runtime's part: the provider that the event interface's ComEventInterface names,
        /// created with the encoder object.
        /// </summary>
        private T Events<T>()
        {
            // The attribute is read from the event interface type T, and its EventProvider type is
            // constructed with the encoder as the argument. Each call makes a new provider, so a
            // test that calls Events twice holds two independent ones.
            var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ComEventInterfaceAttribute));
            return (T)Activator.CreateInstance(attribute.EventProvider, encoder);
        }

        private void RaiseError(int result)
        {
            // Raises only on _IWMEncoderEvents sinks, so a provider made for the basic-edit
            // interface does not see it.
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnError(result));
        }

        [Fact]
        public void EncoderEvents_ReachTheirHandlers()
        {
            var events = Events<_IWMEncoderEvents_Event>();
            events.OnStateChange += state => calls.Add("state " + state);
            events.OnError += result => calls.Add("error " + result);
            events.OnArchiveStateChange += (type, state) => calls.Add("archive " + type + " " + state);
            events.OnConfigChange += (result, info) => calls.Add("config " + result + " " + info);
            events.OnClientConnect += (protocol, info) => calls.Add("connect " + protocol + " " + info);
            events.OnClientDisconnect += (protocol, info) => calls.Add("disconnect " + protocol + " " + info);
            events.OnSourceStateChange += (state, type, index, group) => calls.Add("source " + state + " " + type + " " + index + " " + group);
            events.OnIndexerStateChange += (state, file) => calls.Add("indexer " + state + " " + file);
            events.OnAcquireCredentials += (string realm, string site, ref object user, ref object password, ref object flags) => calls.Add("credentials " + realm + " " + site);
            events.OnDeviceControlStateChange += (state, name, scheme) => calls.Add("device " + state + " " + name + " " + scheme);
            events.OnClientDNSNameResolved += (address, name) => calls.Add("dns " + address + " " + name);
            // One null local is passed by ref as user, password and flags; the handler in this
            // test assigns none of them.
            object none = null;

            encoder.Raise<_IWMEncoderEvents>(sink =>
            {
                sink.OnStateChange(WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING);
                sink.OnError(-5);
                sink.OnArchiveStateChange(WMENC_ARCHIVE_TYPE.WMENC_ARCHIVE_LOCAL, WMENC_ARCHIVE_STATE.WMENC_ARCHIVE_RUNNING);
                sink.OnConfigChange(0, "profile");
                sink.OnClientConnect(WMENC_BROADCAST_PROTOCOL.WMENC_PROTOCOL_HTTP, "client-1");
                sink.OnClientDisconnect(WMENC_BROADCAST_PROTOCOL.WMENC_PROTOCOL_HTTP, "client-2");
                sink.OnSourceStateChange(WMENC_SOURCE_STATE.WMENC_SOURCE_START, WMENC_SOURCE_TYPE.WMENC_AUDIO, 0, "group");
                sink.OnIndexerStateChange(WMENC_INDEXER_STATE.WMENC_INDEXER_RUNNING, "a.wmv");
                sink.OnAcquireCredentials("realm", "site", ref none, ref none, ref none);
                sink.OnDeviceControlStateChange(WMENC_DEVICECONTROL_STATE.WMENC_DEVICECONTROL_PLAYING, "deck", "scheme");
                sink.OnClientDNSNameResolved("client-3", "host.example");
            });

            // Each of the eleven sinks gets every event and passes on only its own.
            Assert.Equal(new[]
            {
                "state WMENC_ENCODER_RUNNING", "error -5", "archive WMENC_ARCHIVE_LOCAL WMENC_ARCHIVE_RUNNING", "config 0 profile",
                "connect WMENC_PROTOCOL_HTTP client-1", "disconnect WMENC_PROTOCOL_HTTP client-2",
                "source WMENC_SOURCE_START WMENC_AUDIO 0 group", "indexer WMENC_INDEXER_RUNNING a.wmv", "credentials realm site",
                "device WMENC_DEVICECONTROL_PLAYING deck scheme", "dns client-3 host.example"
            }, calls);
        }

        [Fact]
        public void BasicEditEvents_ReachTheirHandlers()
        {
            var events = Events<_IWMEncBasicEditEvents_Event>();
            events.OnStateChange += state => calls.Add("state " + state);
            events.OnError += result => calls.Add("error " + result);

            encoder.Raise<_IWMEncBasicEditEvents>(sink => sink.OnStateChange(WMENC_BASICEDIT_STATE.WMENC_BASICEDIT_STOPPED));
            encoder.Raise<_IWMEncBasicEditEvents>(sink => sink.OnError(7));
            // RaiseError goes to _IWMEncoderEvents, for which this test made no provider, so error
            // 8 never reaches calls and only the first two raises are recorded.
            RaiseError(8);

            Assert.Equal(new[] { "state WMENC_BASICEDIT_STOPPED", "error 7" }, calls);
        }

        [Fact]
        public void AHandlerAddedTwice_IsCalledTwiceAndRemovedOnceAtATime()
        {
            var events = Events<_IWMEncoderEvents_Event>();
            _IWMEncoderEvents_OnErrorEventHandler handler = result => calls.Add("error " + result);
            events.OnError += handler;
            events.OnError += handler;
            // This state handler is never triggered here, because only errors are raised.
            events.OnStateChange += state => calls.Add("state " + state);

            // With the same handler attached twice, error 1 is recorded twice.
            RaiseError(1);
            // Removing one copy leaves the other attached, so error 2 appears once.
            events.OnError -= handler;
            RaiseError(2);
            // A new lambda is a different delegate from handler, so removing it changes nothing
            // and error 3 still appears once.
            events.OnError -= result => calls.Add("never added");
            RaiseError(3);

            Assert.Equal(new[] { "error 1", "error 1", "error 2", "error 3" }, calls);
        }

        [Fact]
        public void Dispose_UnadvisesEverySinkLeft()
        {
            var events = Events<_IWMEncoderEvents_Event>();
            events.OnError += result => calls.Add("error " + result);
            events.OnStateChange += state => calls.Add("state " + state);
            var editEvents = Events<_IWMEncBasicEditEvents_Event>();
            editEvents.OnError += result => calls.Add("edit error " + result);

            ((IDisposable)events).Dispose();
            ((IDisposable)editEvents).Dispose();
            // After both providers are disposed, events raised on either sink interface reach none
            // of the handlers attached earlier.
            RaiseError(1);
            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnStateChange(WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED));
            encoder.Raise<_IWMEncBasicEditEvents>(sink => sink.OnError(2));

            Assert.Empty(calls);
        }

        [Fact]
        public void OnAcquireCredentials_HandsBackWhatTheHandlerSets()
        {
            var events = Events<_IWMEncoderEvents_Event>();
            events.OnAcquireCredentials += (string realm, string site, ref object user, ref object password, ref object flags) =>
            {
                // Assignments to the ref parameters travel back through the provider to the
                // raiser's locals. userName, passwordText and flagsValue therefore end as
                // operator, secret and 1, and flagsValue starts as a boxed 0 so that its overwrite
                // is visible.
                user = "operator";
                password = "secret";
                flags = 1;
            };
            events.OnError += result => calls.Add("error " + result);
            object userName = null, passwordText = null, flagsValue = 0;

            encoder.Raise<_IWMEncoderEvents>(sink => sink.OnAcquireCredentials("realm", "site", ref userName, ref passwordText, ref flagsValue));

            Assert.Equal(new object[] { "operator", "secret", 1 }, new[] { userName, passwordText, flagsValue });
        }
    }
}
