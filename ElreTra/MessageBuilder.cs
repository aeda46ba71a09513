/*
 * Builds and checks frames made of a five-byte header, a payload and a two-byte checksum.
 * buildMessage gets the header from buildHeader, appends the payload and has calculateCRC append
 * the checksum; by default it then inverts every byte. isCRCValid recomputes the checksum over all
 * but the last two bytes and compares. isAllowed reads the message type and the packed sender and
 * destination device types from the header. It looks them up in per-device-type lists of the types
 * each may receive and send. Both checks read bytes in the non-inverted layout, so a frame
 * inverted by buildMessage has to be complemented back before either is used on it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ElreTra
{
    /// <summary>
    /// All members are static and keep no state. Each call allocates new arrays or lists, so no
    /// returned array or list aliases an argument.
    /// </summary>
    public static class MessageBuilder
    {
        /// <summary>
        /// Returns true when the last two bytes equal, high byte first, the checksum calculateCRC
        /// computes over every byte before them. The checksum in buildMessage is computed before
        /// inversion, so a frame built with negate set must be complemented back first.
        /// </summary>
        public static bool isCRCValid( byte[] data )
        {
            // Shorter input cannot hold a checksum. A two-byte input has an empty body whose
            // checksum is 0xFFFF, so it passes only as 0xFF 0xFF.
            if ( data.Length < 2 ) return false;
            // temp holds everything except the trailing checksum pair; for a 9-byte frame that is
            // bytes 0..6.
            byte[] temp = new byte[ data.Length - 2 ];
            for ( int i = 0; i < temp.Length; ++i )
            {
                temp[ i ] = data[ i ];
            }
            // With crcOnly set, calculateCRC returns just the two checksum bytes, high then low,
            // the same order it appends them in.
            byte[] calculator = calculateCRC( temp, true );
            if ( data[ data.Length - 2 ] == calculator[ 0 ] && data[ data.Length - 1 ] == calculator[ 1 ] ) return true;
            return false;
        }
        /// <summary>
        /// Returns true only when the destination type accepts the frame's message type and the
        /// sender type may send it. Index 4 is read, so an array shorter than five bytes throws
        /// IndexOutOfRangeException. The bits are read as buildHeader lays them out, not as the
        /// inverted bytes buildMessage returns by default.
        /// </summary>
        public static bool isAllowed( byte[] data )
        {
            // The low nibble of byte 4 is the sender type, because buildHeader adds
            // senderDeviceType there. For 0x70 that gives 0, CENTRAL_UNIT.
            List<ABMessageType> msgTX = getAllowedTXMsgList( ( ABDeviceType ) ( data[ 4 ] & 0xF ) );
            // The high nibble is the destination type; for 0x70 that is 7, ANALOG_OUTPUT. Nibble
            // values 9 and 11 have no enum member and, like any type without a case, produce an
            // empty list.
            List<ABMessageType> msgRX = getAllowedRXMsgList( ( ABDeviceType ) ( ( data[ 4 ] & 0xF0 ) >> 4 ) );
            // The top five bits of byte 0 are the message type written by buildHeader, and the low
            // three subbranch bits are dropped. For example, 0x4A masks to 0x48, and shifting
            // right by 3 gives 9.
            byte operationControl = ( byte ) ( ( data[ 0 ] & 0xF8 ) >> 3 );
            bool found = false;
            // This is a linear scan, so repeated entries in the lists change only how long it
            // runs, not the answer.
            foreach ( ABMessageType msg in msgRX )
            {
                if ( ( byte ) msg == operationControl )
                {
                    found = true;
                    break;
                }
            }
            // An empty receive list, as for a BROADCAST, PHONE_TRASMITTER or SHARED_RESOURCES
            // destination, rejects every frame here. The receive check runs before the sender
            // check.
            if ( !found ) return false;
            found = ( msgTX.Count == 0 ); //mittente senza lista di trasmissione (es. SHARED_RESOURCES, i ricevitori IR): non si controlla
            foreach ( ABMessageType msg in msgTX )
            {
                if ( ( byte ) msg == operationControl )
                {
                    found = true;
                    break;
                }
            }
            if ( !found ) return false;
            return true;
        }
        /// <summary>
        /// Writes the five header bytes. Byte 0 holds the type and subbranch, byte 1 the length and
        /// subbranch flag, bytes 2 and 3 the destination and sender addresses, and byte 4 both
        /// device types. data is read only for its length.
        /// </summary>
        public static byte[] buildHeader( ABDeviceType senderDeviceType, ABDeviceType destinationDeviceType, byte[] data, //data obbligatorio per problemi di calcoli
                                        byte senderAdd, byte destinationAdd, byte line, byte branch, byte subbranch, ABMessageType type )
        {
            byte[] tx = new byte[ 5 ];
            // Subbranch 0 means none: the low three bits of byte 0 stay zero and bit 0x20 of byte
            // 1 stays clear.
            if ( subbranch == 0 )
            {
                tx[ 0 ] = ( byte ) ( ( ( byte ) type << 3 ) & 0xF8 ); //operation control 11111SSS
                // The control byte is the payload length plus 6, kept to seven bits, so a one-byte
                // payload gives 0x07. Convert.ToByte throws OverflowException once the payload
                // exceeds 249 bytes, because the sum then passes 255.
                tx[ 1 ] = ( byte ) ( Convert.ToByte( 7 + data.Length - 1 ) & 0x7F ); //control byte
            }
            else
            {
                // Subbranch 1..8 is stored as 0..7 in the low three bits. For example, type 9 with
                // subbranch 3 gives (9<<3)|2 = 0x4A, and isAllowed later recovers 9 from it.
                tx[ 0 ] = ( byte ) ( ( ( byte ) type << 3 ) & 0xF8 | ( subbranch - 1 ) ); //operation control 11111SSS
                tx[ 1 ] = ( byte ) ( Convert.ToByte( 7 + data.Length - 1 ) & 0x7F ); //control byte
                // Bit 0x20 marks that byte 0 carries a subbranch; with a one-byte payload the
                // control byte becomes 0x27.
                tx[ 1 ] |= 0x20;
            }
            // The destination address comes before the sender address.
            tx[ 2 ] = destinationAdd;
            tx[ 3 ] = senderAdd;
            // The destination type goes in the high nibble and the sender type in the low nibble,
            // the split isAllowed reads back. CENTRAL_UNIT sending to ANALOG_OUTPUT gives 0x70.
            tx[ 4 ] = ( byte ) ( ( ( byte ) destinationDeviceType << 4 ) + ( byte ) senderDeviceType );
            return tx;
        }
        /// <summary>
        /// Returns a new array of payload length + 7 bytes: header, payload, then checksum. By
        /// default every byte is then complemented. The checksum always covers the header and
        /// payload as they were before inversion.
        /// </summary>
        public static byte[] buildMessage( ABDeviceType senderDeviceType, ABDeviceType destinationDeviceType, byte[] data,
                                        byte senderAdd, byte destinationAdd, byte line, byte branch, byte subbranch, ABMessageType type,bool negate = true )
        {
            byte[] tx = new byte[ 5 + data.Length ];
            byte[] header = buildHeader( senderDeviceType, destinationDeviceType, data, senderAdd, destinationAdd, line, branch, subbranch, type );
            header.CopyTo( tx, 0 );
            data.CopyTo( tx, 5 );
            // calculateCRC returns a new array two bytes longer, so tx is replaced rather than
            // extended. For a one-byte payload the frame grows from 6 to 8 bytes.
            tx = calculateCRC( tx, false ); //aggiunge CRC

            // Inversion runs after the checksum, so the checksum bytes are inverted too.
            // isCRCValid and isAllowed only read such a frame correctly once every byte has been
            // complemented back. With negate false, the frame stays in the layout both read.
            if(negate)
            {
                for ( int i = 0; i < tx.Length; ++i )
                {
                    tx[ i ] = ( byte ) ~tx[ i ];
                }
            }
            return tx;
        }
        /// <summary>
        /// Lists the message types a device of the given type accepts as destination; isAllowed
        /// matches them against the frame's type field. Types without a case, such as
        /// TEST_EQUIPMENT or BROADCAST, get an empty list and therefore accept nothing.
        /// </summary>
        private static List<ABMessageType> getAllowedRXMsgList( ABDeviceType type ) //tipo dispositivo esterno, non indirizzo nebus
        {
            List<ABMessageType> rx = new List<ABMessageType>() ;
            switch ( type )
            {
                // The central unit accepts the widest set, including BIT_CONTROL_MESSAGE, which no
                // other destination in this switch accepts.
                case ABDeviceType.CENTRAL_UNIT:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.DATA_PUT );
                    rx.Add( ABMessageType.EXECUTE_MACROCOMMANDS );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    rx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.EXECUTE_LOGICS_FUNCTION );
                    rx.Add( ABMessageType.FILE_TRANSFER );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.BIT_CONTROL_MESSAGE );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                break;
                // ANALOG_OUTPUT accepts ON_OFF_ANALOG_CONTROL, the type TXMessageManagement uses
                // for the shutter, dimmer and fan frames it addresses to this device type.
                case ABDeviceType.ANALOG_OUTPUT:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.SMS_REQUEST );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                break;
                // Unlike ANALOG_OUTPUT, ANALOG_INPUT has no ON_OFF_ANALOG_CONTROL, so analog
                // control frames addressed to this type are rejected.
                case ABDeviceType.ANALOG_INPUT:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.SMS_REQUEST );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // BINARY_INPUT accepts OPERATING_CONTROL_1 but not OPERATING_CONTROL_2.
                case ABDeviceType.BINARY_INPUT:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.SMS_REQUEST );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                break;
                // BINARY_OUTPUT accepts OPERATING_CONTROL_2, which simpleLightCommand sends. It is
                // the only destination here that accepts FAN_CONTROL_MESSAGE.
                case ABDeviceType.BINARY_OUTPUT:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.FAN_CONTROL_MESSAGE );
                    rx.Add( ABMessageType.SMS_REQUEST );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                break;
                // Apart from the central unit, PERIPHERALS is the only destination that accepts
                // DATA_PUT and FILE_TRANSFER.
                case ABDeviceType.PERIPHERALS:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    rx.Add( ABMessageType.DATA_PUT );
                    rx.Add( ABMessageType.EXECUTE_MACROCOMMANDS );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    rx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.EXECUTE_LOGICS_FUNCTION );
                    rx.Add( ABMessageType.FILE_TRANSFER );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                break;
                // REGULATION_APPARATUS accepts EXECUTE_LOGICS_FUNCTION, as do the central unit and
                // PERIPHERALS.
                case ABDeviceType.REGULATION_APPARATUS:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    rx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.EXECUTE_LOGICS_FUNCTION );
                    rx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // REGULATION_ACTUATORS accept only a short list, and PERMANENT_STATE is not in it.
                case ABDeviceType.REGULATION_ACTUATORS:
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add(ABMessageType.SYNCHRONIZE );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                break;
                // MANUAL_COMMANDS accept no OPERATING_CONTROL message, but they do accept
                // EXECUTE_MACROCOMMANDS and ON_OFF_ANALOG_CONTROL.
                case ABDeviceType.MANUAL_COMMANDS:
                    rx.Add( ABMessageType.PERMANENT_STATE );
                    rx.Add( ABMessageType.INFO_REQUEST );
                    rx.Add( ABMessageType.WINTER_MODE );
                    rx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    rx.Add( ABMessageType.EXECUTE_MACROCOMMANDS );
                    rx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    rx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    rx.Add( ABMessageType.OPTIONAL_CONFIGURATION );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    rx.Add( ABMessageType.RESET );
                    rx.Add( ABMessageType.SYNCHRONIZE );
                    break;
            }
            return rx;
        }
        /// <summary>
        /// Lists the message types a device of the given type may send, looked up through the
        /// sender nibble. A type without a case gets an empty list, which isAllowed treats as no
        /// restriction on the sender.
        /// </summary>
        private static List<ABMessageType> getAllowedTXMsgList( ABDeviceType type ) //tipo dispositivo esterno, non indirizzo nebus
        {
            List<ABMessageType> tx = new List<ABMessageType>();
            switch ( type )
            {
                // Includes OPERATING_CONTROL_2 and ON_OFF_ANALOG_CONTROL. Every frame
                // TXMessageManagement builds names CENTRAL_UNIT as sender, so each passes this
                // sender check. FAN_CONTROL_MESSAGE appears in no other sending list.
                case ABDeviceType.CENTRAL_UNIT:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_1 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.DATE_ANNOUNCEMENT );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    tx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    tx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    tx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    tx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.DATA_PUT );
                    tx.Add( ABMessageType.EXECUTE_MACROCOMMANDS );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    tx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.EXECUTE_LOGICS_FUNCTION );
                    tx.Add( ABMessageType.FILE_TRANSFER );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.FAN_CONTROL_MESSAGE );
                    tx.Add( ABMessageType.SMS_REQUEST );
                    tx.Add( ABMessageType.FAN_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    tx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // ANALOG_OUTPUT may send OPERATING_CONTROL_2, but not ON_OFF_ANALOG_CONTROL or
                // TIME_ANNOUNCEMENT.
                case ABDeviceType.ANALOG_OUTPUT:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // Besides the central unit, ANALOG_INPUT is the only sender allowed
                // EXECUTE_LOGICS_FUNCTION.
                case ABDeviceType.ANALOG_INPUT:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    tx.Add( ABMessageType.ECONOMIZER_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.EXECUTE_LOGICS_FUNCTION );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // BINARY_INPUT and BINARY_OUTPUT hold the same entries in the same order. Both may
                // send BIT_CONTROL_MESSAGE, which only a CENTRAL_UNIT destination accepts.
                case ABDeviceType.BINARY_INPUT:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.BIT_CONTROL_MESSAGE );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // Same list as BINARY_INPUT, with no OPERATING_CONTROL type allowed from this
                // sender.
                case ABDeviceType.BINARY_OUTPUT:
                     tx.Add(ABMessageType.PERMANENT_STATE);
                     tx.Add(ABMessageType.INFO_REQUEST);
                     tx.Add(ABMessageType.PROGRAMMING_REQUEST);
                     tx.Add(ABMessageType.WINTER_MODE);
                     tx.Add(ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE);
                     tx.Add(ABMessageType.VERIFICATION_RESPONSE);
                     tx.Add(ABMessageType.CONFIGURATION_MESSAGE);
                     tx.Add(ABMessageType.BUV_SPECIAL_FUNCTION);
                     tx.Add(ABMessageType.BIT_CONTROL_MESSAGE);
                     tx.Add(ABMessageType.RESET);
                     tx.Add(ABMessageType.SYNCHRONIZE);
                    break;
                // Besides the central unit, PERIPHERALS is the only sender allowed
                // TIME_ANNOUNCEMENT, DATA_PUT, FILE_TRANSFER and EXECUTE_MACROCOMMANDS.
                case ABDeviceType.PERIPHERALS:
                     tx.Add( ABMessageType.PERMANENT_STATE );
                     tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                     tx.Add( ABMessageType.INFO_REQUEST );
                     tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                     tx.Add( ABMessageType.WINTER_MODE );
                     tx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                     tx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                     tx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                     tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                     tx.Add( ABMessageType.DATA_PUT );
                     tx.Add( ABMessageType.EXECUTE_MACROCOMMANDS );
                     tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                     tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                     tx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                     tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                     tx.Add( ABMessageType.FILE_TRANSFER );
                     tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                     tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                     tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                     tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                     tx.Add( ABMessageType.SMS_REQUEST );
                     tx.Add( ABMessageType.BIT_CONTROL_MESSAGE );
                     tx.Add( ABMessageType.TIME_ANNOUNCEMENT );
                     tx.Add( ABMessageType.RESET );
                     tx.Add( ABMessageType.RESET );
                     tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                case ABDeviceType.REGULATION_APPARATUS:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.OPERATING_CONTROL_2 );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.CONFIGURATION_MESSAGE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE_WITH_LEVEL );
                    tx.Add( ABMessageType.BUV_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.P3_CENTRAL_SPECIAL_FUNCTION );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
                // REGULATION_ACTUATORS may send only PROGRAMMING_REQUEST, INFO_REQUEST and
                // ONEWAY_UNIDIRECTIONAL_MESSAGE.
                case ABDeviceType.REGULATION_ACTUATORS:
                    tx.Add( ABMessageType.PROGRAMMING_REQUEST );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                break;
                // MANUAL_COMMANDS may send ON_OFF_ANALOG_CONTROL and ONOFF_WITH_LEVEL_MESSAGE, but
                // no OPERATING_CONTROL type.
                case ABDeviceType.MANUAL_COMMANDS:
                    tx.Add( ABMessageType.PERMANENT_STATE );
                    tx.Add( ABMessageType.INFO_REQUEST );
                    tx.Add( ABMessageType.WINTER_MODE );
                    tx.Add( ABMessageType.ONOFF_WITH_LEVEL_MESSAGE );
                    tx.Add( ABMessageType.ON_OFF_ANALOG_CONTROL );
                    tx.Add( ABMessageType.ACTIVATE_DEACTIVATE );
                    tx.Add( ABMessageType.ONEWAY_UNIDIRECTIONAL_MESSAGE );
                    tx.Add( ABMessageType.VERIFICATION_RESPONSE );
                    tx.Add( ABMessageType.BIT_CONTROL_MESSAGE );
                    tx.Add( ABMessageType.RESET );
                    tx.Add( ABMessageType.SYNCHRONIZE );
                    break;
            }
            return tx;
        }
        /// <summary>
        /// The checksum is 0xFFFF minus the 16-bit sum of the complemented bytes. For {0x00, 0x01}:
        /// 0xFF + 0xFE = 0x1FD, and ~0x1FD cut to 16 bits is 0xFE02, giving 0xFE 0x02. With crcOnly
        /// the two bytes come back alone; otherwise they come back appended in a new array, leaving
        /// data unchanged.
        /// </summary>
        public static byte[] calculateCRC(byte[] data, bool crcOnly) //finale aggiunto
        {
            int CRC = 0;
            foreach(byte b in data)
            {
                // Each byte is complemented as a byte, so it adds 0..255.
                byte temp = ( byte ) ~b;
                // The int sum cannot overflow for any array shorter than millions of bytes, and
                // only its low 16 bits matter after the cast below.
                CRC += temp;
            }
            // The cast to ushort keeps the low 16 bits of the complement, so CRC lands in 0..65535
            // and stays non-negative when stored back in the int.
            CRC =   (ushort)~CRC; 
            // GetBytes on the int yields four bytes in machine byte order. On little-endian hosts
            // index 1 is the high byte and index 0 the low byte, so the checksum comes out high
            // byte first.
            byte[] crcBytes = BitConverter.GetBytes( CRC );
            if ( crcOnly ) return new byte[ 2 ] { crcBytes[ 1 ], crcBytes[ 0 ] };
            byte[] completeMessage = new byte[ data.Length + 2 ];
            data.CopyTo( completeMessage, 0 );
            // The checksum goes after the data, high byte then low, the order isCRCValid compares.
            completeMessage[ completeMessage.Length - 2 ] = crcBytes[ 1 ];
            completeMessage[ completeMessage.Length - 1] = crcBytes[ 0];
            return completeMessage;
        }
    }
}
