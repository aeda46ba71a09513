/*
 * Decodes a raw bus message header into routing fields and wraps one stored infrared command slot;
 * it also holds default thermostat tuning values.
 */
namespace ElreTra
{
    public class ABMessageStructure
    {
        public ABDeviceType srcType;

        public ABDeviceType dstType;

        public ABMessageType msgType;

        public byte srcAddress;

        public byte dstLine;

        public byte dstBranch;

        public byte dstSubBranch;

        public byte dstAddress;

        public byte[] ABMEssageHeader;

        public byte[] ABMEssageData;

        /// <summary>
        /// header needs at least five bytes: byte 0 carries the message type in its top five bits,
        /// byte 2 the destination address, byte 3 the source address, and byte 4 the source type
        /// (low nibble) and destination type (high nibble).
        /// </summary>
        public ABMessageStructure(byte[] header, byte[] data)
		{
            ABMEssageHeader = header;
            ABMEssageData = data;
            srcAddress = ABMEssageHeader[3];
            dstLine = getLineFromHeader(ABMEssageHeader);
            dstBranch = getBranchFromHeader(ABMEssageHeader);
            dstSubBranch = getSubBranchFromHeader(ABMEssageHeader);
            dstAddress = ABMEssageHeader[2];
            msgType = (ABMessageType)((ABMEssageHeader[0] & 0xF8) >> 3);
            srcType = (ABDeviceType)(ABMEssageHeader[4] & 0x0F);
            dstType = (ABDeviceType)((ABMEssageHeader[4] & 0xF0) >> 4);
        }

        private byte getLineFromHeader(byte[] data)
		{
            return 0;
        }

        private byte getBranchFromHeader(byte[] data)
		{
            return 0;
        }

        private byte getSubBranchFromHeader(byte[] data)
		{
            // Bit 5 of header[1] enables a subbranch, numbered as the low three bits of header[0]
            // plus one, giving 1 to 8. Example: 0x2B gives subbranch 4; with the bit clear the
            // result is 0.
            if (((data[1] & 0x20) >> 5) == 1)
            {
                return (byte)((data[0] & 0x07) + 1);
            }
            else
            {
                return 0;
            }
        }
    }

    public class ABIRStoredCommand
	{
        public ABIRCommandBinding binding;
        public byte slotIndex;
        public byte keyCode;
        public ABMessageStructure ABMessage;

        public ABIRStoredCommand(ABIRCommandBinding status, byte index, byte code, byte[] header ,byte[] data)
		{
            binding = status;
            slotIndex = index;
            keyCode = code;
            // Unbound slots get a null ABMessage, so callers must check binding before using it.
            if (binding != ABIRCommandBinding.NO_BINDING)
            {
                ABMessage = new ABMessageStructure(header, data);
            }
            else
            {
                ABMessage = null;
            }
        }

    }


    public class ThermoTechParams	
	{
        public short hysteresis = 5;
        public short delta = 2;
        public short antifrost = 50;
    }
}
