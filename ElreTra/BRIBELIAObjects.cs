/*
 * Models the devices of a bus-addressed automation installation and the event payloads decoded
 * from its bus messages. Device holds the database identity and family; ABDevice adds the bus
 * coordinates (line, branch, subbranch, address), and each concrete class fixes its family and bus
 * type in its constructor. The event-args classes copy the routing fields handed to them and
 * decode command-specific bytes out of the message data array. ThermoChronoSet packs a weekly
 * schedule into two-bit level codes, which ABThermostat.setForced reads through getNextChange to
 * decide how long a forced setpoint lasts.
 */
using System;
using System.Net;

namespace ElreTra
{
    /// <summary>
    /// Root of every device object: identity and family are exposed read-only, and only code in
    /// this assembly can assign them through the internal fields.
    /// </summary>
    public abstract class Device
    {

        /// <summary>
        /// Derived constructors fill these internal fields once at construction; nothing in this
        /// file writes them again.
        /// </summary>
        internal ABDeviceFamily _family;
        public ABDeviceFamily family
        {
            get { return _family; }
        }

        internal int _id;
        public int id
        {
            get { return _id; }
        }

        internal string _name;
        public string name
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// Per-economizer tuning used by ABEconomizer's cost properties; every cost and multiplier
    /// defaults to 1, so an unconfigured instance yields costs equal to the raw readings.
    /// </summary>
    public class ABEcoParameters
    {
        public int id;
        /// <summary>
        /// Scale limits are only stored here; nothing in this file reads them.
        /// </summary>
        public int scaleMax = 5;
        public int scaleMinWarning = 4;
        public decimal energyEuroCost = 1;
        public decimal counter1EuroCost = 1;
        public decimal counter2EuroCost = 1;
        public decimal counter3EuroCost = 1;
        public decimal counter4EuroCost = 1;
        public decimal energyMult = 1;
        public decimal powerMult = 1;
        public decimal counter1Mult = 1;
        public decimal counter2Mult = 1;
        public decimal counter3Mult = 1;
        public decimal counter4Mult =1 ;
    }

    /// <summary>
    /// Adds the bus location and the device's bus type to Device; line, branch, subbranch and
    /// address are set by the concrete constructors and are read-only afterwards.
    /// </summary>
    public abstract class ABDevice: Device
    {
        /// <summary>
        /// Public field with no setter logic, so any caller can flip it directly.
        /// </summary>
        public bool isOnline;

        internal ABDeviceType _type;
        public ABDeviceType type
        {
            get { return _type; }
        }

        internal Byte _address;
        public Byte address
        {
            get { return _address; }
        }
        
        internal Byte _line;
        public Byte line
        {
            get { return _line; }
        }

        internal Byte _branch;
        public Byte branch
        {
            get { return _branch; }
        }

        internal Byte _subbranch;
        public Byte subbranch
        {
            get { return _subbranch; }
        }


    }

    /// <summary>
    /// Event payload for an engaged message: the routing fields are copied as given, and the
    /// remote/key details are decoded from fixed positions in data.
    /// </summary>
    public class EngagedMsgEventArgs : EventArgs
    {
		public bool toggleBit
        {
            get { return _toggleBit; }
        }
        public byte remoteAddress
        {
            get { return _remoteAddress; }
        }
        public byte keyNumber
        {
            get { return _keyNumber; }
        }

        public Byte srcAddress
        {
            get { return _srcAddress; }
        }

        public ABDeviceType srcType
        {
            get { return _srcType; }
        }

        public Byte dstLine
        {
            get { return _dstLine; }
        }

        public Byte dstBranch
        {
            get { return _dstBranch; }
        }

        public Byte dstSubBranch
        {
            get { return _dstSubBranch; }
        }

        public Byte dstAddress
        {
            get { return _dstAddress; }
        }

        public ABDeviceType dstType
        {
            get { return _dstType; }
        }

        public short msgLen
        {
            get { return _msgLen; }
        }

        public byte frameType
        {
            get { return _frameType; }
        }
        public byte[] msgData
        {
            get { return _msgData; }
        }
        
        internal Byte _srcAddress;
        internal ABDeviceType _srcType;
        internal Byte _dstLine;
        internal Byte _dstBranch;
        internal Byte _dstSubBranch;
        internal Byte _dstAddress;
        internal ABDeviceType _dstType;
        internal short _msgLen;
        internal byte _frameType;
        internal byte[] _msgData;

        internal bool _toggleBit;
        internal byte _remoteAddress;
        internal byte _keyNumber;

       
        /// <summary>
        /// data must hold at least four bytes, or the decoding below throws
        /// IndexOutOfRangeException; data[0] is not read here.
        /// </summary>
        public EngagedMsgEventArgs(byte srcAdd, ABDeviceType srcTp, byte dstLn, byte dstBr, byte dstSB, byte dstAdd, ABDeviceType dstTp, short len, byte fType, byte[] data)
        {
            _srcAddress = srcAdd;
            _srcType = srcTp;
            _dstLine = dstLn;
            _dstBranch = dstBr;
            _dstSubBranch = dstSB;
            _dstAddress = dstAdd;
            _dstType = dstTp;
            _msgLen = len;
            _frameType = fType;
            _msgData = data;
            // Only the exact value 1 counts as toggled; for example a data[1] of 2 gives false.
            _toggleBit = (data[1] == 1);
            _remoteAddress = data[2];
            _keyNumber = data[3];
        }
    }

    /// <summary>
    /// Event payload that turns one stored infrared command slot into an ABIRStoredCommand,
    /// splitting data into slot, status, key, a five-byte header and any trailing payload.
    /// </summary>
    public class storedMsgEventArgs : EventArgs
    {
        public ABIRStoredCommand command
        {
            get { return _command; }
        }

        public Byte srcAddress
        {
            get { return _srcAddress; }
        }

        public ABDeviceType srcType
        {
            get { return _srcType; }
        }

        public Byte dstLine
        {
            get { return _dstLine; }
        }

        public Byte dstBranch
        {
            get { return _dstBranch; }
        }

        public Byte dstSubBranch
        {
            get { return _dstSubBranch; }
        }

        public Byte dstAddress
        {
            get { return _dstAddress; }
        }

        public ABDeviceType dstType
        {
            get { return _dstType; }
        }

        public short msgLen
        {
            get { return _msgLen; }
        }

        public byte frameType
        {
            get { return _frameType; }
        }
        public byte[] msgData
        {
            get { return _msgData; }
        }

        internal Byte _srcAddress;
        internal ABDeviceType _srcType;
        internal Byte _dstLine;
        internal Byte _dstBranch;
        internal Byte _dstSubBranch;
        internal Byte _dstAddress;
        internal ABDeviceType _dstType;
        internal short _msgLen;
        internal byte _frameType;
        internal byte[] _msgData;

        internal ABIRStoredCommand _command;


        public storedMsgEventArgs(byte srcAdd, ABDeviceType srcTp, byte dstLn, byte dstBr, byte dstSB, byte dstAdd, ABDeviceType dstTp, short len, byte fType, byte[] data)
        {
            _srcAddress = srcAdd;
            _srcType = srcTp;
            _dstLine = dstLn;
            _dstBranch = dstBr;
            _dstSubBranch = dstSB;
            _dstAddress = dstAdd;
            _dstType = dstTp;
            _msgLen = len;
            _frameType = fType;
            _msgData = data;

            // Bits 0-4 give the slot (0-31) and bits 6-7 the binding status; bit 5 is ignored.
            // Example: data[1] = 0x45 gives slot 5 and status 1.
            byte slot = (byte)(data[1] & 0x1F);
            byte commandStatus = (byte)((data[1] & 0xC0) >> 6);

            // Status 0 is stored as NO_BINDING with empty arrays and key 0, and the rest of data
            // is not read, so a two-byte data array is enough in this case.
            if (commandStatus == 0)
            {
                _command = new ABIRStoredCommand(ABIRCommandBinding.NO_BINDING, slot, 0,new byte[0],new byte[0]);
            }
            else
            {
                byte keyID = data[2];
                // Any nonzero status needs at least eight bytes: data[2] is the key and data[3..7]
                // become the header that ABIRStoredCommand decodes into an ABMessageStructure.
                byte[] headerBinder = new byte[5];
                byte[] storedDataBinder;
                for (int i = 3; i < 8; i++)
                {
                    headerBinder[i - 3] = data[i];
                }
                // Bytes from index 8 on are copied as the stored payload. With exactly eight bytes
                // the payload is an empty array rather than null.
                if (data.Length > 8)
                {
                    storedDataBinder = new byte[data.Length - 8];
                    for (int i = 8; i < data.Length; i++)
                    {
                        storedDataBinder[i - 8] = data[i];
                    }
                }
                else
                {
                    storedDataBinder = new byte[0];
                }

                _command = new ABIRStoredCommand((ABIRCommandBinding)commandStatus, slot, keyID, headerBinder, storedDataBinder);
            }

        }
    }
    
    /// <summary>
    /// Event payload listing the binding state of all 32 stored command slots, packed four per byte
    /// in data[1..8].
    /// </summary>
    public class AssignedMsgEventArgs : EventArgs
    {
        public ABIRCommandBinding[] bindings
        {
            get { return _bindings; }
        }
        
        public Byte srcAddress
        {
            get { return _srcAddress; }
        }

        public ABDeviceType srcType
        {
            get { return _srcType; }
        }

        public Byte dstLine
        {
            get { return _dstLine; }
        }

        public Byte dstBranch
        {
            get { return _dstBranch; }
        }

        public Byte dstSubBranch
        {
            get { return _dstSubBranch; }
        }

        public Byte dstAddress
        {
            get { return _dstAddress; }
        }

        public ABDeviceType dstType
        {
            get { return _dstType; }
        }

        public short msgLen
        {
            get { return _msgLen; }
        }

        public byte frameType
        {
            get { return _frameType; }
        }
        public byte[] msgData
        {
            get { return _msgData; }
        }
        
        internal Byte _srcAddress;
        internal ABDeviceType _srcType;
        internal Byte _dstLine;
        internal Byte _dstBranch;
        internal Byte _dstSubBranch;
        internal Byte _dstAddress;
        internal ABDeviceType _dstType;
        internal short _msgLen;
        internal byte _frameType;
        internal byte[] _msgData;

        /// <summary>
        /// Allocated with one entry per slot, 32 in all, to match the eight status bytes times four
        /// two-bit fields.
        /// </summary>
        internal ABIRCommandBinding[] _bindings = new ABIRCommandBinding[32];

        public AssignedMsgEventArgs(byte srcAdd, ABDeviceType srcTp, byte dstLn, byte dstBr, byte dstSB, byte dstAdd, ABDeviceType dstTp, short len, byte fType, byte[] data)
        {
            _srcAddress = srcAdd;
            _srcType = srcTp;
            _dstLine = dstLn; 
            _dstBranch = dstBr;
            _dstSubBranch = dstSB;
            _dstAddress = dstAdd;
            _dstType = dstTp;
            _msgLen = len;
            _frameType = fType;
            _msgData = data;

            // Byte i+1 fills slots 4i to 4i+3, lowest bit pair first. Example: data[1] = 0xE4
            // (binary 11 10 01 00) gives bindings[0..3] = 0, 1, 2, 3. data needs at least nine
            // bytes.
            for (short i = 0; i < 8; i++)
            {
                byte bindingStatus = data[i + 1];
                short bindingIndex = (short)(i * 4);
                for (short j = 0; (j < 8); j += 2)
                {
                    _bindings[bindingIndex + (j >> 1)] = (ABIRCommandBinding)((bindingStatus & (0x3<<j)) >> j);
                }
            }
        }
    }

    /// <summary>
    /// Event payload for a parameters reply; besides the routing fields it decodes remote code,
    /// carrier, toggle and tolerance from data[8..11].
    /// </summary>
    public class ParamsMsgEventArgs : EventArgs
    {
        public byte remoteCode
        {
            get { return _remoteCode; }
        }

        public byte remoteCarrier
        {
            get { return _remoteCarrier; }
        }

        public bool remoteToggle
        {
            get { return _remoteToggle; }
        }

        public ABIRTolerance deviceTolerance
        {
            get { return _deviceTolerance; }
        }
        
        public Byte srcAddress
        {
            get { return _srcAddress; }
        }

        public ABDeviceType srcType
        {
            get { return _srcType; }
        }

        public Byte dstLine
        {
            get { return _dstLine; }
        }

        public Byte dstBranch
        {
            get { return _dstBranch; }
        }

        public Byte dstSubBranch
        {
            get { return _dstSubBranch; }
        }

        public Byte dstAddress
        {
            get { return _dstAddress; }
        }

        public ABDeviceType dstType
        {
            get { return _dstType; }
        }

        public short msgLen
        {
            get { return _msgLen; }
        }

        public byte frameType
        {
            get { return _frameType; }
        }
        public byte[] msgData
        {
            get { return _msgData; }
        }
        
        internal Byte _srcAddress;
        internal ABDeviceType _srcType;
        internal Byte _dstLine;
        internal Byte _dstBranch;
        internal Byte _dstSubBranch;
        internal Byte _dstAddress;
        internal ABDeviceType _dstType;
        internal short _msgLen;
        internal byte _frameType;
        internal byte[] _msgData;

        internal ABIRTolerance _deviceTolerance;
        internal byte _remoteCode;
        internal byte _remoteCarrier;
        internal bool _remoteToggle;
        

        public ParamsMsgEventArgs(byte srcAdd, ABDeviceType srcTp, byte dstLn, byte dstBr, byte dstSB, byte dstAdd, ABDeviceType dstTp, short len, byte fType, byte[] data)
        {
            _srcAddress = srcAdd;
            _srcType = srcTp;
            _dstLine = dstLn;
            _dstBranch = dstBr;
            _dstSubBranch = dstSB;
            _dstAddress = dstAdd;
            _dstType = dstTp;
            _msgLen = len;
            _frameType = fType;
            _msgData = data;

            // data must be at least twelve bytes long, or these reads throw; bytes 0-7 are not
            // interpreted here.
            _remoteCode = data[8];
            _remoteCarrier = data[9];
            // Any nonzero byte counts as toggled, unlike EngagedMsgEventArgs, which needs exactly
            // 1.
            _remoteToggle = (data[10] != 0);
            _deviceTolerance = (ABIRTolerance)data[11];
        }
    }


    /// <summary>
    /// Generic message payload that only carries the routing fields and the raw data, with no
    /// decoding.
    /// </summary>
    public class MsgEventArgs : EventArgs
    {
        public Byte srcAddress
        {
            get { return _srcAddress; }
        }

        public ABDeviceType srcType
        {
            get { return _srcType; }
        }

        public Byte dstLine
        {
            get { return _dstLine; }
        }

        public Byte dstBranch
        {
            get { return _dstBranch; }
        }

        public Byte dstSubBranch
        {
            get { return _dstSubBranch; }
        }

        public Byte dstAddress
        {
            get { return _dstAddress; }
        }

        public ABDeviceType dstType
        {
            get { return _dstType; }
        }

        public short msgLen
        {
            get { return _msgLen; }
        }

        public byte frameType
        {
            get { return _frameType; }
        }
        public byte[] msgData
        {
            get { return _msgData; }
        }
        
        internal Byte _srcAddress;
        internal ABDeviceType _srcType;
        internal Byte _dstLine;
        internal Byte _dstBranch;
        internal Byte _dstSubBranch;
        internal Byte _dstAddress;
        internal ABDeviceType _dstType;
        internal short _msgLen;
        internal byte _frameType;
        internal byte[] _msgData;

        public MsgEventArgs(byte srcAdd, ABDeviceType srcTp, byte dstLn, byte dstBr, byte dstSB, byte dstAdd, ABDeviceType dstTp, short len, byte fType, byte[] data)
        {
            _srcAddress = srcAdd;
            _srcType = srcTp;
            _dstLine = dstLn;
            _dstBranch = dstBr;
            _dstSubBranch = dstSB;
            _dstAddress = dstAdd;
            _dstType = dstTp;
            _msgLen = len;
            _frameType = fType;
            // Keeps a reference to the caller's array, not a copy, so later changes to that array
            // show through msgData.
            _msgData = data;
        }
    }


    /// <summary>
    /// Binary input device in the technical-alarm family; isOn is its only state.
    /// </summary>
    public class ABTechAlarm : ABDevice
    {
        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            // Stores the value only when it differs; for now this has the same effect as a plain
            // assignment.
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                }
            }
        }

        public ABTechAlarm(int DBId, string deviceName, Byte ABAddress, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.TECH_ALARM;
            _type = ABDeviceType.BINARY_INPUT;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
        
    }


    /// <summary>
    /// Weekly schedule with 48 half-hour slots per day, each slot holding a two-bit code that
    /// getCurrentSet maps to T1, T2 or T3.
    /// </summary>
    public class ThermoChronoSet
    {
        public System.Collections.Generic.List<uint[]> setTemp; // 0 = lundi, 1 = mardi ecc..
        /// <summary>
        /// Level values returned for codes 0, 1 and 2-or-3; they stay 0 until assigned.
        /// </summary>
        public short T1;
        public short T2;
        public short T3;


        /// <summary>
        /// Creates seven all-zero triples, one per day, so until buildTodaySet runs every slot maps
        /// to T1.
        /// </summary>
        public ThermoChronoSet()
		{
            setTemp = new System.Collections.Generic.List<uint[]>();
            for (int i = 0; i < 7; i++)
			{
                uint[] tempuint = new uint[3];
                tempuint[0] = 0;
                tempuint[1] = 0;
                tempuint[2] = 0;
                setTemp.Add(tempuint);
			}
        }
        

        /// <summary>
        /// returns the DateTime of the next chronothermostat level change
        /// </summary>
        public DateTime? getNextChange(DateTime refTime)
		{
            // Starts from the level in force at refTime, then looks for the first later half-hour
            // boundary that maps to a different level.
            short currentSet = getCurrentSet(refTime);
            short nextSet = 0;
            DateTime hour;
            // Rounds up to the next :00 or :30 boundary, keeping seconds. Example: 10:12 becomes
            // 10:30 and 10:45 becomes 11:00; at exactly :30 no time is added, so the first
            // candidate equals refTime and the loop moves on from there.
            if (refTime.Minute <= 30)
            {
                hour = refTime.AddMinutes(30 - refTime.Minute);
            }
            else
            {
                hour = refTime.AddMinutes(60 - refTime.Minute);
            }
            
            nextSet = getCurrentSet(hour);
            // Steps in 30-minute increments and stops either at a level change or once the
            // candidate's date reaches refTime's date plus seven days.
            while ((nextSet == currentSet) && (hour.Date < refTime.AddDays(7).Date))
            {
                hour = hour.AddMinutes(30);
                nextSet = getCurrentSet(hour);
            }

            // Reaching the seventh day's date means no change was found in the scan, and callers
            // get null instead of a time.
            if (hour.Date == refTime.Date.AddDays(7))
            {
                //!! no change within the next 7 days
                return null;
            }

            return hour;
        }

        /// <summary>
        /// Packs 48 two-bit slot codes for one day into three words: entries 0-15 go to the first
        /// word, 16-31 to the second and 32-47 to the third. sets must hold at least 48 entries,
        /// and dayofweek uses getCurrentSet's indexing (0 for Monday, 6 for Sunday).
        /// </summary>
        public void buildTodaySet(int dayofweek, int[] sets)
        {
            uint msw = 0;
            uint lsw = 0;
            uint mobile = 0;

            // Entry i lands at bits 2i and 2i+1 of its word, so each entry is expected to be 0 to
            // 3. A larger value would also set bits of the next slot.
            for (int i = 0; i < 16; i++)
            {
               msw |= (uint) (sets[i] << (i * 2));
               lsw |= (uint)(sets[i + 16] << (i * 2));
               mobile |= (uint)(sets[i + 32] << (i * 2));
            }

            setTemp[dayofweek] = new uint[3] { msw, lsw, mobile };
        }

        /// <summary>
        /// Picks the day's triple (Sunday and any unexpected value use index 6), computes the bit
        /// offset of the half-hour slot containing refTime and maps its two-bit code to a level.
        /// </summary>
        public short getCurrentSet(DateTime refTime)
        {
            uint[] pillola;
            switch (refTime.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    pillola = setTemp[0];
                    break;
                case DayOfWeek.Tuesday:
                    pillola = setTemp[1];
                    break;
                case DayOfWeek.Wednesday:
                    pillola = setTemp[2];
                    break;
                case DayOfWeek.Thursday:
                    pillola = setTemp[3];
                    break;
                case DayOfWeek.Friday:
                    pillola = setTemp[4];
                    break;
                case DayOfWeek.Saturday:
                    pillola = setTemp[5];
                    break;
                case DayOfWeek.Sunday:
                default:
                    pillola = setTemp[6];
                    break;
            }
            // The slot index is hour*2 plus one after :30, and the offset is twice that, from 0 to
            // 94. Example: 09:45 is slot 19, offset 38, which falls in the second word at bits
            // 6-7.
            int currentshift = ((refTime.Hour* 2) + (refTime.Minute / 30))* 2;
            uint currentnibble;
            if (currentshift < 32)
            {
                currentnibble = ((pillola[0] & (uint)(3 << currentshift))  >> currentshift);
            }
            else if(currentshift < 64)
			{            
                currentshift -= 32;
                currentnibble = ((pillola[1] & (uint)(3 << currentshift)) >> currentshift);
            }
            else
            {            
                currentshift -= 64;
                currentnibble = ((pillola[2] & (uint)(3 << currentshift)) >> currentshift);
            }
            // Code 0 gives T1 and code 1 gives T2; both 2 and 3 give T3.
            if (currentnibble == 0)
            {
                return T1;
            }
            else if (currentnibble == 1)
            {
                return T2;
            }
            else
            {
                return T3;
            }
        }
    }

    /// <summary>
    /// Room thermostat state: season, temperature, setpoint, manual/forced mode and the summer and
    /// winter schedules, with setters that keep these related flags consistent.
    /// </summary>
    public class ABThermostat : ABDevice
    {
		/// <summary>
		/// Set to true by the curSeason setter whenever the season changes; no code in this class
		/// sets it back to false.
		/// </summary>
		public bool seasonChange;

        private bool _isOn;

        public ThermoTechParams parameters;
        public ThermoChronoSet chronoSetSummer;
        public ThermoChronoSet chronoSetWinter;

        /// <summary>
        /// short.MinValue in offset is treated as a marker for the local-off state; every other
        /// offset value means not off.
        /// </summary>
        public bool localOff
        {
            get 
            { 
                if (offset == short.MinValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private bool _responding;
        public bool responding
        {
            get { return _responding; }
            set
            {
                if (_responding != value)
                {
                    _responding = value;
                }
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                }
            }
        }

        private byte _curLevel;
        public byte curLevel
        {
            get { return _curLevel; }
            set
            {
                if (_curLevel != value)
                {
                    _curLevel = value;
                }
            }
        }
        
        private short _afSeason;
        public short afSeason
        {
            get { return _afSeason; }
        }

        private bool _antiFrost;
        public bool antiFrost
        {
            get { return _antiFrost; }
            // Turning anti-frost on saves the current season; turning it off restores that season
            // through the curSeason setter, which may raise seasonChange and leave forced mode.
            set
            {
                if (_antiFrost != value)
                {
                    if (value)
                    {
                        _afSeason = curSeason;
                    }
                    else
                    {
                        curSeason = _afSeason;
                    }
                    _antiFrost = value;
                }
            }
        }

        private short _offset;
        public short offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    if (value == short.MinValue)
                    {
                        _offset = value;
                        forceThermosUpdate(true);
                    }
                    else
                    {
                        _offset = value;
                        forceThermosUpdate(true);
                    }
                }
            }
        }

        private short _curSeason;
        public short curSeason
        {
            get { return _curSeason; }
            // A real change marks seasonChange and drops any forced setpoint back to automatic,
            // since the forced setpoint's end time came from the old season's schedule.
            set
            {
                if (_curSeason != value)
                {
                    _curSeason = value;
                    seasonChange = true;
                    if (isForced)
                    {
                        unForceToAuto();
                    }
                    forceThermosUpdate(false);
                }
            }
        }

        /// <summary>
        /// Starts at a fixed value far in the past until the first temperature write.
        /// </summary>
        public DateTime lastTempUpdate = new DateTime(1800, 1, 1, 0, 0, 0);
        
        private short _curTemp;
        public short curTemp
        {
            get { return _curTemp; }
            // The timestamp is refreshed on every write, even an unchanged one, while responding
            // is set only when the temperature actually changes.
            set 
            {
                lastTempUpdate = DateTime.Now;
                if (_curTemp != value)
                {
                    _curTemp = value;
                    forceThermosUpdate(true);
                    responding = true;
                }
            }
        }

        private bool _isManual;  // manual Yes, manual auto no
        public bool isManual
        {
            get { return _isManual; }
            // Any change of mode, in either direction, ends forced mode.
            set
            {
                if (_isManual != value)
                {
                    _isManual = value;
                    _isForced = false;
                }
            }
        }
        
        private short _curSet;
        public short curSet
        {
            get { return _curSet; }
            set
            {
                if (_curSet != value)
                {
                    _curSet = value;
                }
            }
        }

        private bool _isForced;
        public bool isForced
        {
            get { return _isForced; }
        }

        /// <summary>
        /// End of the current forced period as computed by setForced; only meaningful while
        /// isForced is true.
        /// </summary>
        public DateTime nextChange = new DateTime(1800, 1, 1, 0, 0, 0);

        /// <summary>
        /// Writes the backing field first so that the property assignment always sees a change, and
        /// therefore always clears _isForced.
        /// </summary>
        public void unForceToAuto()
        {
            _isManual = true;
            isManual = false;
        }

        /// <summary>
        /// _curSeason 1 selects chronoSetWinter and every other value selects chronoSetSummer; the
        /// selected set must not be null.
        /// </summary>
        public void setForced(short forceTemp)
        {
            ThermoChronoSet currentChronoSet;
            if (_curSeason == 1) //invernale
            {
                currentChronoSet = chronoSetWinter;
            }
            else
			{
                currentChronoSet = chronoSetSummer;
			}
            DateTime? nextchange = currentChronoSet.getNextChange(DateTime.Now);
            // With no level change in the next week there is no end time for a forced period, so
            // the setpoint is applied in manual mode instead.
            if (!nextchange.HasValue)
            {
                isManual = true;
                curSet = forceTemp;
                return;
            }
            // Records when the schedule next changes, then enters forced mode with the requested
            // setpoint.
            nextChange = nextchange.Value;
            _isForced = true;
            curSet = forceTemp;
        }


        private void forceThermosUpdate(bool threaded) 
        {
            if(threaded)
            {
                System.Threading.Thread thread;
                System.Threading.ThreadStart o;
                o = () =>
                {
				};
                
                thread = new System.Threading.Thread(o);
                thread.Start();
            }

        }
        
        /// <summary>
        /// Assigns the backing fields directly, so none of the setter side effects (seasonChange,
        /// leaving forced mode) run during construction.
        /// </summary>
        public ABThermostat(int DBId, string deviceName, Byte ABAddress, short currentSet, 
			ThermoChronoSet chronoSummer, ThermoChronoSet chronoWinter, bool manual, ThermoTechParams pars, short season, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.THERMOSTAT;
            _type = ABDeviceType.REGULATION_APPARATUS;
            _address = ABAddress;
            _name = deviceName;
            _curSeason = season;
            _curSet = currentSet;
            chronoSetSummer = chronoSummer;
            chronoSetWinter = chronoWinter;
            _isManual = manual;
            parameters = pars;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
    }

    /// <summary>
    /// On/off light on a binary output; isOn is its only state.
    /// </summary>
    public class ABsimpleLightingDevice : ABDevice
    {
        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                }
            }
        }

        public ABsimpleLightingDevice(int DBId, string deviceName, Byte ABAddress, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.LIGHT;
            _type = ABDeviceType.BINARY_OUTPUT;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
    }

    public class ABdimmeredLightingDevice : ABDevice
    {
        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                }
            }
        }

        /// <summary>
        /// Any nonzero level switches isOn to true, but a level of 0 leaves isOn as it was.
        /// </summary>
        private byte _curLevel;
        public byte curLevel
        {
            get { return _curLevel; }
            set
            {
                if (_curLevel != value)
                {
                    _curLevel = value;
                    if (curLevel > 0)
                    {
                        isOn = true;
                    }
                }
            }
        }

        public ABdimmeredLightingDevice(int DBId, string deviceName, Byte ABAddress, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.DIMMERED_LIGHT;
            _type = ABDeviceType.ANALOG_OUTPUT;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
    }

    /// <summary>
    /// Shutter on an analog output, tracking its current status and a low-nibble type byte given at
    /// construction.
    /// </summary>
    public class ABshutter : ABDevice
    {
        private ABShutterStatus _curStatus;
        public byte lowNibbleType
        {
            get { return _lowNibbleType; }
        }

        public ABShutterStatus curStatus
        {
            get { return _curStatus; }
            set
            {
                if (_curStatus != value)
                {
                    _curStatus = value;
                }
            }
        }

        /// <summary>
        /// The initializer value is always replaced by the only constructor's lowNibble argument.
        /// </summary>
        private Byte _lowNibbleType = 4;

        public ABshutter(int DBId, string deviceName, Byte ABAddress, byte ABLine, byte ABBranch, byte ABSubbranch, byte lowNibble)
        {
            _id = DBId;
            _family = ABDeviceFamily.SHUTTER;
            _type = ABDeviceType.ANALOG_OUTPUT;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
            _lowNibbleType = lowNibble;
        }
    }

    /// <summary>
    /// Energy meter on the peripherals bus type, holding raw 16-bit readings and deriving costs
    /// from them through parameters.
    /// </summary>
    public class ABEconomizer : ABDevice
    {

        public ABEcoParameters parameters;

        
        private UInt16 _counter1;
        private UInt16 _counter2;
        private UInt16 _counter3;
        private UInt16 _counter4;
        private UInt16 _reactivePower;
        private UInt16 _activePower;
        private UInt16 _activeEnergy;
        private UInt16 _reactiveEnergy;
        private UInt16 _apperantEnergy;
        

        /// <summary>
        /// Replaces the current culture's decimal separator with a dot; for example, under a comma
        /// culture "3,5" becomes "3.5". dotToSep does the reverse.
        /// </summary>
        public string sepToDot(string val)
        {
            string myDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return val.Replace(myDecSep, ".");
        }

        public string dotToSep(string val)
        {
            string myDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return val.Replace(".", myDecSep);
        }

        /// <summary>
        /// The counters and energy values are 16-bit unsigned, so each reading is between 0 and
        /// 65535.
        /// </summary>
        public UInt16 counter1
        {
            get { return _counter1; }
            set
            {
                if (value != _counter1)
                {
                    _counter1 = value;
                }
            }
        }

        public UInt16 counter2
        {
            get { return _counter2; }
            set
            {
                if (value != _counter2)
                {
                    _counter2 = value;
                }
            }
        }
        
        public UInt16 counter3
        {
            get { return _counter3; }
            set
            {
                if (value != _counter3)
                {
                    _counter3 = value;
                }
            }
        }

        public UInt16 counter4
        {
            get { return _counter4; }
            set
            {
                if (value != _counter4)
                {
                    _counter4 = value;
                }
            }
        }
        
        public UInt16 reactivePower
        {
            get { return _reactivePower; }
            set
            {
                if (value != _reactivePower)
                {
                    _reactivePower = value;
                }
            }
        }

        public UInt16 activePower
        {
            get { return _activePower; }
            set
            {
                if (value != _activePower)
                {
                    _activePower = value;
                }
            }
        }
        /// <summary>
        /// Cost properties require parameters to be set, or they throw NullReferenceException.
        /// powerCost multiplies by energyEuroCost and powerMult; energyCost uses energyMult, for
        /// example 200 * 0.01 * 0.2 = 0.4.
        /// </summary>
        public decimal powerCost
        {
            get { return _activePower * parameters.powerMult * parameters.energyEuroCost; }
        }
        public decimal energyCost
        {
            get { return _activeEnergy * parameters.energyMult * parameters.energyEuroCost; }
        }
        /// <summary>
        /// Counter costs apply only the per-counter price; the counterNMult values are not used
        /// here.
        /// </summary>
        public decimal counter1Cost
        {
            get { return _counter1 * parameters.counter1EuroCost; }
        }
        public decimal counter2Cost
        {
            get { return _counter2 * parameters.counter2EuroCost; }
        }
        public decimal counter3Cost
        {
            get { return _counter3 * parameters.counter3EuroCost; }
        }
        public decimal counter4Cost
        {
            get { return _counter4 * parameters.counter4EuroCost; }
        }
        public UInt16 activeEnergy
        {
            get { return _activeEnergy; }
            set
            {
                if (value != _activeEnergy)
                {
                    _activeEnergy = value;
                }
            }
        }
        
        public UInt16 reactiveEnergy
        {
            get { return _reactiveEnergy; }
            set
            {
                if (value != _reactiveEnergy)
                {
                    _reactiveEnergy = value;
                }
            }
        }
        
        public UInt16 apperantEnergy
        {
            get { return _apperantEnergy; }
            set
            {
                if (value != _apperantEnergy)
                {
                    _apperantEnergy = value;
                }
            }
        }

        /// <summary>
        /// Stores the parameters reference given, so later changes to that ABEcoParameters object
        /// affect the cost properties.
        /// </summary>
        public ABEconomizer(int DBId, string deviceName, Byte ABAddress, ABEcoParameters pars, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            parameters = pars;
            _id = DBId;
            _family = ABDeviceFamily.ECONOMIZER;
            _type = ABDeviceType.PERIPHERALS;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }


    }

    /// <summary>
    /// Switchable outlet whose offPriority is fixed at construction and cannot be changed
    /// afterwards.
    /// </summary>
    public class ABManagedPowerDevice : ABDevice
    {
        private bool _isOn;
        private short _offPriority;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                }
            }
        }

        public short offPriority
        {
            get { return _offPriority; }
        }

        public ABManagedPowerDevice(int DBId, string deviceName, Byte ABAddress, short priority, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.MANAGED_POWER_OUTLET;
            _type = ABDeviceType.BINARY_OUTPUT;
            _address = ABAddress;
            _name = deviceName;
            _offPriority = priority;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
    }

    /// <summary>
    /// Fan control on an analog output, tracking only its current status.
    /// </summary>
    public class ABFanControl : ABDevice
    {
        private ABFanControlStatus _curStatus;

        public ABFanControlStatus curStatus
        {
            get { return _curStatus; }
            set
            {
                if (_curStatus != value)
                {
                    _curStatus = value;
                }
            }
        }


        public ABFanControl(int DBId, string deviceName, Byte ABAddress, byte ABLine, byte ABBranch, byte ABSubbranch)
        {
            _id = DBId;
            _family = ABDeviceFamily.FAN_CONTROL_SYSTEM;
            _type = ABDeviceType.ANALOG_OUTPUT;
            _address = ABAddress;
            _name = deviceName;
            _line = ABLine;
            _branch = ABBranch;
            _subbranch = ABSubbranch;
        }
    }

    /// <summary>
    /// Network camera described by address, external and internal ports, credentials and two URI
    /// suffixes; it derives from Device, so it has no bus location.
    /// </summary>
    public class ABIPCamera : Device
    {
        private string _uri;
        public string uri
        {
            get { return _uri; }
        }
        private int _port;
        public int port
        {
            get { return _port; }
        }
        private int _internalPort;
        public int internalPort
        {
            get { return _internalPort; }
        }
        private string _username;
        public string username
        {
            get { return _username; }
        }
        private string _password;
        public string password
        {
            get { return _password; }
        }
        private IPAddress _ip;
        public IPAddress ip
        {
            get { return _ip; }
        }
        private string _type;
        public string type
        {
            get { return _type; }
        }
        private string _urijpeg;
        public string urijpeg
        {
            get { return _urijpeg; }
        }

        /// <summary>
        /// The family comes from the caller rather than being fixed, unlike the bus device
        /// constructors.
        /// </summary>
        public ABIPCamera(int dbId, string name, string type, IPAddress ipadd, int Extport, int Intport, string usern, string pass, ABDeviceFamily famiglia, string URISUffix, string JPEGURISuffix)
        {
            _family = famiglia;
            _id = dbId;
            _ip = ipadd;
            _name = name;
            _type = type;
            _username = usern;
            _password = pass;
            _port = Extport;
            _internalPort = Intport;
            _uri = URISUffix;
            _urijpeg = JPEGURISuffix;
        }
    }

    /// <summary>
    /// Device with no bus location or connection data, carrying only an identity, a family and the
    /// referenceInt value.
    /// </summary>
    public class NoDevice : Device
    {

        private int _referenceInt;
        public int referenceInt
        {
            get { return _referenceInt; }
        }


        public NoDevice(int dbId, int refInt, string objectName, ABDeviceFamily fam)
        {
            _name = objectName;
            _referenceInt = refInt;
            _family = fam;
            _id = dbId;
        }
    }
}
