/*
 * Builds command frames addressed to single devices. Each method packs a one- to three-byte
 * payload and passes it to MessageBuilder.buildMessage. The sender is always CENTRAL_UNIT at
 * address 1, and the target is the device's address, line, branch and subbranch. Every result
 * therefore carries the checksum and, through the default negate, has all bytes inverted.
 */
namespace ElreTra
{
    public static class TXMessageManagement
    {
        public static byte[] simpleLightCommand(ABDevice dev, ABLightStatusCommand status)
        {
            // The enum value itself is the payload sent to a BINARY_OUTPUT destination; for
            // example, OFF sends 0x03.
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.BINARY_OUTPUT, new byte[ 1 ] { ( byte ) status }, 1, dev.address, dev.line, dev.branch,
                dev.subbranch, ABMessageType.OPERATING_CONTROL_2 );
        }

        public static byte[] shutterCommand(ABshutter dev, ABAnalogStep dir, byte lowNibble)
        {
            byte[] s = new byte[ 1 ];
            // The top three bits pick the direction and lowNibble fills the rest: UP with 0x01
            // gives 0x41, DOWN gives 0xC1.
            if(dir == ABAnalogStep.UP)  // 010. 000
                s[ 0 ] = ( byte ) ( 0x40 | lowNibble ); 
            else // 110 .000
                s[ 0 ] = ( byte ) ( 0xC0 | lowNibble );

            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, s, 1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }
        public static byte[] dimmerCommand(ABdimmeredLightingDevice dev, ABLightStatusCommand func)
        {
            byte[] data = new byte[ 1 ];
            // NO_CHANGE matches no branch, so the payload stays 0x00.
            if ( func == ABLightStatusCommand.CHANGE_STATE )
                data[ 0 ] = 0x81; //100.0001
            else if ( func == ABLightStatusCommand.OFF )
                data[ 0 ] = 0xC1; // 110.0001
            else if ( func == ABLightStatusCommand.ON )
                data[ 0 ] = 0x41; // 010.0001
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, data, 1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }
        /* fan */
        public static byte[] FanBoost(ABFanControl dev)
        {
            byte[] data = new byte[ 1 ];
            // Uses the same 010/110 prefix scheme as shutterCommand, here with low bits 00101;
            // FanStop sends the 110 form.
            data[ 0 ] = 0x45; //010.0101
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, data,1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }
        public static byte[] FanStop( ABFanControl dev )
        {
            byte[] data = new byte[ 1 ];
            data[ 0 ] = 0xC5; //110.0101
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, data, 1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }


        public static byte[] dimmerCommand(ABdimmeredLightingDevice dev, ABAnalogStep func)
        {
            byte[] data = new byte[ 2 ];
            data[ 0 ] = 0x61; // 011.0001
            // The second byte equals the ABAnalogStep value itself: 0xF8 for DOWN, 0x08 otherwise.
            if ( func == ABAnalogStep.DOWN )
                data[ 1 ] = 0xF8;// 1111 1000
            else
                data[ 1 ] = 0x08; // 0000 1000
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, data, 1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }
        private static byte convToDimmerState(int state)
        {
            // Only the low five bits of the level survive the shift and mask: 12 gives 0x60, 31
            // gives 0xF8, and 33 gives 0x08, the same as 1.
            return ( byte ) ( state << 3 & 0xF8 );
        }
        public static byte[] dimmerCommand(ABdimmeredLightingDevice dev, int newLevel)
        {  
            byte[] data = new byte[ 3 ] { 0x51, convToDimmerState(newLevel), 0x00 }; // evita aggiunta rampa 0000
            return MessageBuilder.buildMessage( ABDeviceType.CENTRAL_UNIT, ABDeviceType.ANALOG_OUTPUT, data, 1, dev.address, dev.line, dev.branch, dev.subbranch, ABMessageType.ON_OFF_ANALOG_CONTROL );
        }

    }
}
