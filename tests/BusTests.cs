/*
 * Integration tests of the bus library against the Python bus script. Each test gets a new
 * instance, so the constructor starts a fresh script and initialises Plant on its port. Dispose
 * stops Plant before it kills the script. Results are captured through the library's events and
 * waited for with BusStandIn.Wait.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ElreTra;
using Xunit;

namespace Tests
{
    public class BusTests : IDisposable
    {
        readonly BusStandIn bus = new BusStandIn();

        public BusTests()
        {
            Plant.init(bus.Port);
            Assert.True(Plant.ab.inited);
        }

        public void Dispose()
        {
            Plant.stop();
            bus.Dispose();
        }

        /// <summary>
        /// Collects parameter replies keyed by source address, so a receiver that answers twice
        /// counts once. Relaying is switched on only for the fixed 2.5 s wait, and the handler is
        /// removed afterwards so the next search starts empty.
        /// </summary>
        static ConcurrentDictionary<byte, ParamsMsgEventArgs> Search(byte subbranch)
        {
            var found = new ConcurrentDictionary<byte, ParamsMsgEventArgs>();
            paramsEventHandler handler = (s, e) => found[e.srcAddress] = e;
            Plant.ab.parametersReceived += handler;
            BRIBELIA232.setRelayFrameProgrammazione(true);
            Plant.ab.searchABIr(0, 0, subbranch);
            Thread.Sleep(2500);
            BRIBELIA232.setRelayFrameProgrammazione(false);
            Plant.ab.parametersReceived -= handler;
            return found;
        }

        [Fact]
        public void SearchFindsTheReceiversOfThatSubBranchWithTheirParameters()
        {
            // Subbranch 0 must return exactly receivers 0x21 and 0x22. Subbranch 1 must return
            // only 0x23, whose reply carries subbranch 1.
            var main = Search(0);
            Assert.Equal(new byte[] { 0x21, 0x22 }, main.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(0x1C, main[0x21].remoteCode);
            Assert.Equal(38, main[0x21].remoteCarrier);
            Assert.True(main[0x21].remoteToggle);
            Assert.Equal(ABIRTolerance.MEDIUM, main[0x21].deviceTolerance);

            var sub1 = Search(1);
            Assert.Equal(new byte[] { 0x23 }, sub1.Keys.ToArray());
            Assert.Equal(1, sub1[0x23].dstSubBranch);
        }

        [Fact]
        public void StoredCommandIsAcknowledgedAndReadBack()
        {
            MsgEventArgs ack = null;
            AssignedMsgEventArgs assigned = null;
            storedMsgEventArgs stored = null;
            Plant.ab.ackReceived += (s, e) => ack = e;
            Plant.ab.assignedReceived += (s, e) => assigned = e;
            Plant.ab.storedvalsReceived += (s, e) => stored = e;

            // The first five bytes of a built frame serve as the stored command's header, and its
            // single data byte as the data.
            byte[] light = MessageBuilder.buildMessage(ABDeviceType.SHARED_RESOURCES, ABDeviceType.BINARY_OUTPUT, new byte[] { 0x01 }, 0x12, 0x12, 0, 0, 0, ABMessageType.OPERATING_CONTROL_2, false);
            var cmd = new ABIRStoredCommand(ABIRCommandBinding.BINDING_REPEAT, 4, 0x0B, light.Take(5).ToArray(), new byte[] { 0x01 });
            // Writing slot 4 must be acknowledged by 0x22. Reading the bindings must then show
            // slot 4 as the only bound slot, and reading slot 4 must return the key, binding and
            // message that were written.
            Plant.ab.writeStoredCommand(0, 0, 0, 0x22, cmd);
            Assert.NotNull(BusStandIn.Wait(() => ack));
            Assert.Equal(0x22, ack.srcAddress);

            Plant.ab.readAssigned(0, 0, 0, 0x22);
            Assert.NotNull(BusStandIn.Wait(() => assigned));
            Assert.Equal(ABIRCommandBinding.BINDING_REPEAT, assigned.bindings[4]);
            Assert.Equal(1, assigned.bindings.Count(b => b != ABIRCommandBinding.NO_BINDING));

            Plant.ab.readStoredCommand(0, 0, 0, 0x22, 4);
            Assert.NotNull(BusStandIn.Wait(() => stored));
            Assert.Equal(0x0B, stored.command.keyCode);
            Assert.Equal(ABIRCommandBinding.BINDING_REPEAT, stored.command.binding);
            Assert.Equal(0x12, stored.command.ABMessage.dstAddress);
            Assert.Equal(new byte[] { 0x01 }, stored.command.ABMessage.ABMEssageData);

            // These are reset so that the waits below see only replies to the second round.
            ack = null;
            assigned = null;
            // A NO_BINDING command with null header and data clears the slot, after which every
            // binding reads back empty.
            Plant.ab.writeStoredCommand(0, 0, 0, 0x22, new ABIRStoredCommand(ABIRCommandBinding.NO_BINDING, 4, 0, null, null));
            Assert.NotNull(BusStandIn.Wait(() => ack));
            Plant.ab.readAssigned(0, 0, 0, 0x22);
            Assert.NotNull(BusStandIn.Wait(() => assigned));
            Assert.All(assigned.bindings, b => Assert.Equal(ABIRCommandBinding.NO_BINDING, b));
        }

        [Fact]
        public void WrittenParametersAreReadBack()
        {
            // The 300 ms pause lets the write land before the search reads the values back. The
            // carrier here is decimal 40.
            Plant.ab.writeParameters(0, 0, 0, 0x22, 40, 0x2A, 0x22, true, (byte)ABIRTolerance.MAXIMUM);
            Thread.Sleep(300);
            var found = Search(0);
            Assert.Equal(0x2A, found[0x22].remoteCode);
            Assert.Equal(40, found[0x22].remoteCarrier);
            Assert.True(found[0x22].remoteToggle);
            Assert.Equal(ABIRTolerance.MAXIMUM, found[0x22].deviceTolerance);
        }

        [Fact]
        public void KeyPressRaisesEngaged()
        {
            EngagedMsgEventArgs engaged = null;
            Plant.ab.engagedReceived += (s, e) => engaged = e;
            // The script reports that receiver 0x21 decoded key 0x0C from remote 0x1C with toggle
            // set, and the engaged event must carry exactly these values.
            bus.Key(0x21, 0x1C, 0x0C, 1);
            Assert.NotNull(BusStandIn.Wait(() => engaged));
            Assert.Equal(0x21, engaged.srcAddress);
            Assert.Equal(0x1C, engaged.remoteAddress);
            Assert.Equal(0x0C, engaged.keyNumber);
            Assert.True(engaged.toggleBit);
        }

        [Fact]
        public void FramesCutShortOnTheLineDoNotStopTheReading()
        {
            AssignedMsgEventArgs assigned = null;
            Plant.ab.assignedReceived += (s, e) => assigned = e;
            // Each round injects the cut-off frame, allows 1.5 s for reading to go on, and then
            // requires a real request to still get its reply. After three rounds the bus must
            // still count as connected.
            for (int i = 0; i < 3; i++)
            {
                bus.Line("raw 68 12 01 21 0A 89 00");   // a parameters reply that lost 12 of its 19 bytes
                Thread.Sleep(1500);
                assigned = null;
                Plant.ab.readAssigned(0, 0, 0, 0x21);
                Assert.NotNull(BusStandIn.Wait(() => assigned));
            }
            Assert.True(Plant.ab.busConnected);
        }

        [Fact]
        public void LostBusRaisesBusDisconnected()
        {
            var lost = new ManualResetEventSlim();
            Plant.ab.busDisconnected += (s, e) => lost.Set();
            // No disconnect may be reported during the first second while the script runs. Once
            // the script is killed, the event must arrive within 40 s.
            Assert.False(lost.Wait(1000));
            bus.Dispose();
            Assert.True(lost.Wait(40000));
        }
    }
}
