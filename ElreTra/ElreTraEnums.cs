/*
 * Defines the numeric codes used to build and check frames and to describe devices, commands and
 * logic rules. Most enums are byte-backed so a value can go into a frame as it is. ABDeviceType
 * values are packed as nibbles into header byte 4. ABLightStatusCommand values are sent raw as a
 * payload byte. ABAnalogStep values match the step byte of the dimmer command.
 */
namespace ElreTra
{
    /// <summary>
    /// All values fit in four bits (0..15), which the nibble packing in the header needs. 9 and 11
    /// are not defined, so a nibble holding either value matches no case in MessageBuilder's lists.
    /// </summary>
    public enum ABDeviceType : byte
    {
        CENTRAL_UNIT=0,
        PHONE_TRASMITTER=1,
        TEST_EQUIPMENT=2,
        COMPLEX_APPLICATIONS=3,
        BINARY_OUTPUT=4,
        BINARY_INPUT=5,
        ANALOG_INPUT=6,
        ANALOG_OUTPUT=7,
        PERIPHERALS=8,
        SHARED_RESOURCES=10,
        REGULATION_APPARATUS=12,
        REGULATION_ACTUATORS=13,
        MANUAL_COMMANDS=14,
        BROADCAST=15,        
    }
    public enum ABDeviceFamily : byte
    {
        LIGHT = 1, //ex
        DIMMERED_LIGHT = 2, //ex
        SHUTTER = 3, //ex
        THERMOSTAT=4,
        ECONOMIZER=5,
        SCENARIO=6,
        TECH_ALARM=7, //ex
        IP_CAMERA=8,
        MANAGED_POWER_OUTLET=9,
        MAP_LINK=10, //ex
        P3000_CENTRAL=11,
        P3000_AREA=12,
        P3000_SENSOR=13,
        AUDIO_AREA=14, //ex
        FAN_CONTROL_SYSTEM=15,
        SOLAR_SHUTTER=16,
        DOORS_WINDOWS=17  
    }
    /// <summary>
    /// Int-backed and numbered 0..33 in declaration order, with no gaps.
    /// </summary>
    public enum ABCommandType
    {
        NONE=0,
        DIMMER=1,
        DIMMER_CHANGESTATE=2,
        DIMMER_ON=3,
        DIMMER_OFF=4,
        DIMMER_LIGHTUP=5,    //luce più chiara (0.01, 0.02,...)
        DIMMER_LIGHTDOWN=6,  //luce più scura (0.01, 0.02,...)
        SHUTTER=7,
        SHUTTER_MOVEUP=8,
        SHUTTER_MOVEDOWN=9,
        SIMPLE_CHANGESTATE=10,
        SIMPLE_ON=11,
        SIMPLE_OFF=12,
        ALARM_KEYBOARD=13,
        THERMOSTAT=14,
        MAP_LINK=15,
        MANAGED_POWER_OUTLET=16,
        SCENARIO=17,
        IP_CAMERA=18, //ex
        SIMPLE_ON_OFF=19,
        AUDIO_AREA_MANAGEMENT=20,
        SOLAR_MOVEUP = 21,
        SOLAR_MOVEDOWN=22,
        DOORS_MOVEUP=23,
        DOORS_MOVEDOWN=24,
        DIM_100=25,
        SET_TEMP=26,
        VENT_OFF=27,
        VENT_MIN=28,
        VENT_MED=29,
        VENT_MAX=30,
        VENT_AUTO=31,
        LEVEL_RAISE=32,
        LEVEL_LOWER=33,
    }

    /// <summary>
    /// 0xF8 and 0x08 are the two's-complement bytes for -8 and +8. TXMessageManagement writes the
    /// same two bytes as the dimmer step.
    /// </summary>
    public enum ABAnalogStep : byte
    {
        DOWN=0xF8,
        UP=0x08,
    }

    public enum ABAudioZoneCommand : byte
    {
        VOL_UP=0x00,
        VOL_DOWN=0x01,
        BASS_UP=0x02,
        BASS_DOWN=0x03,
        TREBLE_UP=0x04,
        TREBLE_DOWN=0x05,
        BAL_RIGHT=0x06,
        BAL_LEFT=0x07,
        SRC_UP=0x08, //SRC 1 --> 2
        SRC_DOWN=0x09, //SRC 2 --> 1
        MUTE_ON=0x0A,
        MUTE_OFF=0x0B,
        SET_VOL=0x0C,
        SET_BASS=0x0D,
        SET_TREBLE=0x0E,
        SET_BAL=0x0F,
        SET_SRC=0x10,
        ZONE_ON=0x11,
        ZONE_OFF=0x12,
    }
    /// <summary>
    /// Values are not in numeric order: CHANGE_STATE is 2 and OFF is 3. simpleLightCommand sends
    /// the value itself, while dimmerCommand maps each one to its own byte.
    /// </summary>
    public enum ABLightStatusCommand:byte
    {
        NO_CHANGE=0,
        ON=1,
        OFF=3,
        CHANGE_STATE=2,
    }
    public enum ABFanControlStatus:byte
    {
        OFF=0,
        S1=1,
        S2=2,
        S3=3,
        S4=4
    }
    public enum ABIRCommandBinding:byte
    {
        NO_BINDING=0,
        BINDING_NO_REPEAT=1,
        BINDING_REPEAT=2
    }
    /// <summary>
    /// Not byte-backed, unlike most enums here, and it starts at 1.
    /// </summary>
    public enum ABIRTolerance
    {
        MINIMUM=1,
        MEDIUM=2,
        MAXIMUM=3,
    }
    public enum ABLogicalOperators : byte
    {
        AND=0,
        OR=1
    }
    public enum ABLogicsConditionalType : byte
    {
        ON= 0,
        LEVEL_EQUAL= 1,
        LEVEL_GREATER = 2,
        LEVEL_LESSER= 3,
        POSITION_UP= 4,
        POSITION_DOWN= 5,
        POSITION_HALFWAY= 6,
        MOVING_UP= 7,
        MOVING_DOWN= 8,
        SEASON= 9,
        MODE= 10,
        SCENARIO_EXECUTING= 11,
        IN_TIME_SLOT= 12,
        ENGAGED= 13,
        TEMPERATURE_EQUAL= 14,
        TEMPERATURE_GREATER= 15,
        TEMPERATURE_LESSER= 16,
        FREE= 17,
        FAN_SPEED_EQUAL= 18,
    }
    /// <summary>
    /// Explicitly int-backed; NO_CHANGE sits at 255, apart from the 0..3 run of the other members.
    /// </summary>
    public enum ABEcoResetMode : int
    {
        ZERO_AFTER_OVERFLOW=0,
        ZERO_AFTER_TRANSMISSION=1,
        SEND_DATA_AND_RESET=2,
        RESET_NOW=3,
        NO_CHANGE=255
    }
    public enum ABLogicsDeviceType : byte
    {
        LIGHT = 0,
        DIMMER = 1,
        SHUTTER = 2,
        THERMOSTAT = 3,
        SCENARIO = 4,
        POWER_OUTLET = 5,
        BURGLAR_UNIT = 6,
        BURGLAR_AREA = 7,
        BURGLAR_SENSOR =8,
        TECH_ALARM =9,
        AUDIO_AREA = 10,
        TIMESLOT = 11
    }
    /// <summary>
    /// Has no explicit values, so members number from 0 (ON) through 10 (ENGAGE) in declaration
    /// order.
    /// </summary>
    public enum ABLogicsActionType : byte
    {
        ON,
        OFF,
        SET_LEVEL,
        MOVE_UP,
        MOVE_DOWN,
        STOP_MOVING,
        SET_SEASON,
        SET_MODE,
        EXECUTE,
        ABORT,
        ENGAGE
    }
}
