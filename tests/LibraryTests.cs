/*
 * Unit tests of the bus library that need no bus. They cover building frames and checking their
 * CRC, reading a five-byte header back into fields, and the isAllowed filter. They also cover the
 * frames built for lights, dimmers and shutters, the parsing of receiver replies into event
 * arguments, economizer costs and the weekly schedule of the thermostat.
 */
using System;
using System.Linq;
using ElreTra;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Complements every byte. The device command tests apply it to TXMessageManagement output
        /// before comparing with plain frame bytes and checking the CRC.
        /// </summary>
        static byte[] Plain(byte[] wire) => wire.Select(b => (byte)~b).ToArray();

        [Fact]
        public void FrameIsBuiltWithValidCrcAndReadBack()
        {
            byte[] frame = MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.SHARED_RESOURCES, new byte[] { 0x01 }, 1, 0x21, 0, 0, 0, ABMessageType.STATUS_REPORT, false);
            // Only the first six bytes are pinned here, and isCRCValid covers the rest of the
            // frame.
            Assert.Equal(new byte[] { 0x20, 0x07, 0x21, 0x01, 0xA0, 0x01 }, frame.Take(6).ToArray());
            Assert.True(MessageBuilder.isCRCValid(frame));
            // Flipping a single bit of byte 5 must make the CRC check fail.
            frame[5] ^= 0x10;
            Assert.False(MessageBuilder.isCRCValid(frame));

            // A header built with subbranch 3 must read back with the same types, addresses,
            // message type and subbranch. The frame above, built with 0, must read back as
            // subbranch 0.
            byte[] sub = MessageBuilder.buildMessage(ABDeviceType.CENTRAL_UNIT, ABDeviceType.BINARY_OUTPUT, new byte[] { 0x02 }, 1, 0x33, 0, 0, 3, ABMessageType.OPERATING_CONTROL_2, false);
            var msg = new ABMessageStructure(sub.Take(5).ToArray(), new byte[] { 0x02 });
            Assert.Equal(ABMessageType.OPERATING_CONTROL_2, msg.msgType);
            Assert.Equal(ABDeviceType.BINARY_OUTPUT, msg.dstType);
            Assert.Equal(ABDeviceType.CENTRAL_UNIT, msg.srcType);
            Assert.Equal(0x33, msg.dstAddress);
            Assert.Equal(0x01, msg.srcAddress);
            Assert.Equal(3, msg.dstSubBranch);
            Assert.Equal(0, new ABMessageStructure(frame.Take(5).ToArray(), new byte[] { 1 }).dstSubBranch);

            // the supervisor receives both types, but a light (BINARY_OUTPUT) never sends the analog control
            Assert.True(MessageBuilder.isAllowed(MessageBuilder.buildMessage(ABDeviceType.BINARY_OUTPUT, ABDeviceType.CENTRAL_UNIT, new byte[] { 0x01 }, 0x12, 1, 0, 0, 0, ABMessageType.PERMANENT_STATE, false)));
            Assert.False(MessageBuilder.isAllowed(MessageBuilder.buildMessage(ABDeviceType.BINARY_OUTPUT, ABDeviceType.CENTRAL_UNIT, new byte[] { 0x01 }, 0x12, 1, 0, 0, 0, ABMessageType.ON_OFF_ANALOG_CONTROL, false)));
        }

        /// <summary>
        /// Replies from a receiver to the central unit: the five listed types must pass isAllowed,
        /// while 0x13 must not.
        /// </summary>
        [Theory]
        [InlineData(0x03, true)]
        [InlineData(0x08, true)]
        [InlineData(0x0A, true)]
        [InlineData(0x0D, true)]
        [InlineData(0x0F, true)]
        [InlineData(0x13, false)]
        public void IsAllowed_AcceptsReceiverRepliesToCentralUnit(byte type, bool allowed)
        {
            byte[] frame = MessageBuilder.buildMessage(ABDeviceType.SHARED_RESOURCES, ABDeviceType.CENTRAL_UNIT, new byte[] { 0, 0, 0, 0 }, 0x21, 1, 0, 0, 0, (ABMessageType)type, false);
            Assert.Equal(allowed, MessageBuilder.isAllowed(frame));
        }

        [Fact]
        public void DeviceCommandFrames()
        {
            var light = new ABsimpleLightingDevice(1, "light", 0x12, 0, 0, 0);
            // Each command is checked on its opening bytes or on a slice after the header, and the
            // light command also gets a CRC check.
            byte[] on = Plain(TXMessageManagement.simpleLightCommand(light, ABLightStatusCommand.ON));
            Assert.Equal(new byte[] { 0x40, 0x07, 0x12, 0x01, 0x40, 0x01 }, on.Take(6).ToArray());
            Assert.True(MessageBuilder.isCRCValid(on));

            var dimmer = new ABdimmeredLightingDevice(2, "dimmer", 0x13, 0, 0, 2);
            byte[] toggle = Plain(TXMessageManagement.dimmerCommand(dimmer, ABLightStatusCommand.CHANGE_STATE));
            Assert.Equal(new byte[] { 0x49, 0x27, 0x13, 0x01, 0x70, 0x81 }, toggle.Take(6).ToArray());
            Assert.Equal(new byte[] { 0x61, 0xF8 }, Plain(TXMessageManagement.dimmerCommand(dimmer, ABAnalogStep.DOWN)).Skip(5).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x51, 0x50, 0x00 }, Plain(TXMessageManagement.dimmerCommand(dimmer, 10)).Skip(5).Take(3).ToArray());

            var shutter = new ABshutter(3, "shutter", 0x14, 0, 0, 0, 2);
            // The shutter test checks only byte 5, where UP and DOWN differ in the top bit, 0x42
            // against 0xC2.
            Assert.Equal(0x42, Plain(TXMessageManagement.shutterCommand(shutter, ABAnalogStep.UP, shutter.lowNibbleType))[5]);
            Assert.Equal(0xC2, Plain(TXMessageManagement.shutterCommand(shutter, ABAnalogStep.DOWN, shutter.lowNibbleType))[5]);
        }

        [Fact]
        public void EventArgsParseReceiverReplies()
        {
            // bindings is indexed by slot up to 31. The assertions fix slots 0 and 31 as
            // no-repeat, slot 1 as repeat and slot 2 as empty for this data.
            var assigned = new AssignedMsgEventArgs(0x21, ABDeviceType.SHARED_RESOURCES, 0, 0, 0, 1, ABDeviceType.CENTRAL_UNIT, 9, 0x0A,
                new byte[] { 0x01, 0x09, 0, 0, 0, 0, 0, 0, 0x40 });
            Assert.Equal(ABIRCommandBinding.BINDING_NO_REPEAT, assigned.bindings[0]);
            Assert.Equal(ABIRCommandBinding.BINDING_REPEAT, assigned.bindings[1]);
            Assert.Equal(ABIRCommandBinding.NO_BINDING, assigned.bindings[2]);
            Assert.Equal(ABIRCommandBinding.BINDING_NO_REPEAT, assigned.bindings[31]);

            var stored = new storedMsgEventArgs(0x21, ABDeviceType.SHARED_RESOURCES, 0, 0, 0, 1, ABDeviceType.CENTRAL_UNIT, 9, 0x0F,
                new byte[] { 0x1C, 0x85, 0x0C, 0x40, 0x07, 0x12, 0x01, 0x40, 0x01 });
            Assert.Equal(ABIRCommandBinding.BINDING_REPEAT, stored.command.binding);
            Assert.Equal(5, stored.command.slotIndex);
            Assert.Equal(0x0C, stored.command.keyCode);
            Assert.Equal(0x12, stored.command.ABMessage.dstAddress);
            Assert.Equal(new byte[] { 0x01 }, stored.command.ABMessage.ABMEssageData);
            // A second reply, with zeros where the first one carried a command, must read as an
            // empty slot: NO_BINDING and a null message.
            var empty = new storedMsgEventArgs(0x21, ABDeviceType.SHARED_RESOURCES, 0, 0, 0, 1, ABDeviceType.CENTRAL_UNIT, 8, 0x0F,
                new byte[] { 0x1C, 0x06, 0, 0, 0, 0, 0, 0 });
            Assert.Equal(ABIRCommandBinding.NO_BINDING, empty.command.binding);
            Assert.Null(empty.command.ABMessage);

            var pars = new ParamsMsgEventArgs(0x21, ABDeviceType.SHARED_RESOURCES, 0, 0, 0, 1, ABDeviceType.CENTRAL_UNIT, 12, 0x0D,
                new byte[] { 0x89, 0x00, 0x1D, 0x01, 0x01, 0x04, 0x21, 0x01, 0x1C, 38, 1, 3 });
            Assert.Equal(0x1C, pars.remoteCode);
            Assert.Equal(38, pars.remoteCarrier);
            Assert.True(pars.remoteToggle);
            Assert.Equal(ABIRTolerance.MAXIMUM, pars.deviceTolerance);

            // The expected costs equal 100 × 2 × 0.5 = 100 and 7 × 3 = 21.
            var eco = new ABEconomizer(1, "eco", 5, new ABEcoParameters { powerMult = 2, energyEuroCost = 0.5m, counter1EuroCost = 3 }, 0, 0, 0);
            eco.activePower = 100;
            eco.counter1 = 7;
            Assert.Equal(100m, eco.powerCost);
            Assert.Equal(21m, eco.counter1Cost);
        }

        /// <summary>
        /// Gives all seven days the same 48 half-hour slots, where slot h takes setOfHalfHour(h),
        /// so the weekday of a test time does not matter. The assertions pair index 0 with T1, 1
        /// with T2 and 2 with T3.
        /// </summary>
        static ThermoChronoSet Chrono(Func<int, int> setOfHalfHour)
        {
            var chrono = new ThermoChronoSet { T1 = 180, T2 = 200, T3 = 220 };
            for (int day = 0; day < 7; day++)
                chrono.buildTodaySet(day, Enumerable.Range(0, 48).Select(setOfHalfHour).ToArray());
            return chrono;
        }

        [Fact]
        public void ChronoSet_CurrentSetAndNextChange()
        {
            // Slots 14–17 cover 7:00–9:00 and slots 40–43 cover 20:00–22:00, so 6:00 gives T1,
            // 7:30 gives T2 and 20:15 gives T3. From 6:10 the next change is at 7:00, and a
            // schedule that never changes has no next change.
            var chrono = Chrono(h => h >= 14 && h < 18 ? 1 : (h >= 40 && h < 44 ? 2 : 0));
            var monday = new DateTime(2026, 12, 7);
            Assert.Equal(180, chrono.getCurrentSet(monday.AddHours(6)));
            Assert.Equal(200, chrono.getCurrentSet(monday.AddHours(7.5)));
            Assert.Equal(220, chrono.getCurrentSet(monday.AddHours(20.25)));
            Assert.Equal(monday.AddHours(7), chrono.getNextChange(monday.AddHours(6).AddMinutes(10)));
            Assert.Null(Chrono(h => 0).getNextChange(monday));
        }

        [Fact]
        public void Thermostat_SetForcedUntilNextChangeOrManual()
        {
            // Of the two schedules passed, the second alternates every half hour. The check
            // expects nextChange to be no more than 31 minutes ahead.
            var changing = new ABThermostat(1, "t", 0x30, 200, Chrono(h => 0), Chrono(h => h % 2), false, new ThermoTechParams(), 1, 0, 0, 0);
            changing.setForced(230);
            Assert.True(changing.isForced);
            Assert.Equal(230, changing.curSet);
            Assert.True(changing.nextChange > DateTime.Now && changing.nextChange <= DateTime.Now.AddMinutes(31));

            // This thermostat differs from the first in the argument after ThermoTechParams, 0
            // instead of 1. Here setForced leaves it manual rather than forced but still applies
            // the set point.
            var flat = new ABThermostat(2, "t", 0x31, 200, Chrono(h => 0), Chrono(h => h % 2), false, new ThermoTechParams(), 0, 0, 0, 0);
            flat.setForced(190);
            Assert.False(flat.isForced);
            Assert.True(flat.isManual);
            Assert.Equal(190, flat.curSet);
        }
    }
}
