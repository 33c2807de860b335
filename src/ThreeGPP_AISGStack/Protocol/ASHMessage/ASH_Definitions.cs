/*
 * Defines the hub's vendor-specific protocol vocabulary: the data object types and system
 * configuration parameter IDs it handles, the command codes sent to it, and the return codes it
 * answers with. Every enum is backed by byte, so each value fits in one octet. The numbers, not
 * the names, carry the meaning, so members must keep their values.
 */
using ThreeGPP_AISGStack.Protocol.ThreeGPPType;

namespace ThreeGPP_AISGStack.Protocol.ASHMessage
{
    /// <summary>
    /// The first four members take 0 to 3 implicitly. ASH_DATA_SYSTEM_CONFIG_APPEND_ID jumps to 11,
    /// the same number as APPEND_ARRAY_ID_ANT_MODEL, and a member added after it would become 12.
    /// </summary>
    public enum ASH_DATAOBJECT_TYPE : byte
    {
        ASH_DATA_NONE,
        ASH_DATA_CONFIGURATION,
        ASH_DATA_DEVICE_INFO,
        ASH_DATA_DEVICE_DETAILS,
        ASH_DATA_SYSTEM_CONFIG_APPEND_ID = 11,
    }

    /// <summary>
    /// NONE is 0 and the other IDs are not contiguous. Casting an unlisted byte such as 5 gives an
    /// unnamed value, not an error.
    /// </summary>
    public enum ASH_SYSTEM_CONFIG_DATA_PI: byte
    {
        NONE,
        CURRENT_AISG_PROTOCOL_MODES = 4,
        UNDER_VOLTAGE_PROTECT_LIMIT = 6,
        APPEND_ARRAY_ID_ANT_MODEL = 11
    }

    /// <summary>
    /// Related commands sit on adjacent codes. For example, GET_PCB_SERIAL_NUMBER is 0xB4 and
    /// SET_PCB_SERIAL_NUMBER is 0xB5, and the count, first and next ASH data commands run from 0xE4
    /// to 0xE6.
    /// </summary>
    public enum VENDOR_COMMAND : byte
    {
        /*Command to unlock manufacturing mode to access ASH manufacturing functions */
        UNLOCK_MANUFACTURING_MODE = 0x40,

        /*Command to lock manufacturing mode*/
        LOCK_MANUFACTURING_MODE = 0x41,

        /*Command to set Baud Rate */
        SET_BAUD_RATE = 0x90,

        /*Command to program serial number*/
        SET_SERIAL_NUMBER = 0xB1,

        /*Command to get PCB serial number*/
        GET_PCB_SERIAL_NUMBER = 0xB4,

        /*Command to set PCB serial number*/
        SET_PCB_SERIAL_NUMBER = 0xB5,

        /*Command to set HW Production date from PI data.*/
        SET_HW_PRODUCTION_DATE = 0xB6,

        /*Command to get production dates (manufactured date & manufactured time & PCB serial number)*/
        GET_PRODUCTION_DATES = 0xB7,

        /*Command to program ASH Device Data object*/
        SET_ASH_DEVICE_DATA = 0xE3,

        /*Command to get number of ASH configuration data*/
        GET_NUMBEROF_ASH_DATA = 0xE4,

        /*Command to get first ASH configuration data*/
        GET_FIRST_ASH_DATA = 0xE5,

        /*Command to get next ASH configuration data*/
        GET_NEXT_ASH_DATA = 0xE6,

        /*Command to get ASH System Configuration data*/
        GET_ASHSYSTEMCONFIG_DATA = 0xE7,

        /*Command to set ASH System Configuration data*/
        SET_ASHSYSTEMCONFIG_DATA = 0xE8,
    }

    /// <summary>
    /// Members are not in numeric order. Several numbers appear in other enums too: VENDOR_FAIL
    /// (0x0B) and VENDOR_FORMAT_ERROR (0x24) equal RETCODE.Fail and RETCODE.FormatError, and 0x0F,
    /// 0x11, 0x1A, 0x1B and 0x1F equal the matching THREEGPP_ALARM_CODES.
    /// </summary>
    public enum VENDOR_RETURNCODES : byte
    {
        VENDOR_OK = 0x00,
        VENDOR_BUSY = 0x05,
        VENDOR_CHECKSUM_ERROR = 0x06,
        VENDOR_FAIL = 0x0B,
        VENDOR_NOT_CONFIGURED = 0x0F,
        VENDOR_HARDWARE_ERROR = 0x11,
        VENDOR_OUT_OF_RANGE = 0x13,
        VENDOR_UNKNOWN_PROCEDURE = 0x19,
        VENDOR_INVALID_FILE_CONTENT = 0x22,
        VENDOR_FORMAT_ERROR = 0x24,
        VENDOR_UNSUPPORTED_PROCEDURE = 0x25,
        VENDOR_MINOR_TMA_FAULT = 0x1A, // According to 0x10C v_2.9.2 table 5-2
        VENDOR_MAJOR_TMA_FAULT = 0x1B,
        VENDOR_UNSUPPORTED_VALUE = 0x1C,
        VENDOR_BYPASS_MODE = 0x1F,
        /// <summary>
        /// Codes 0x80 to 0x99 cover tilt, sensor, motor and array ID checks. The value 0x90 is
        /// VENDOR_INVALID_TILT_COUNT here but SET_BAUD_RATE in VENDOR_COMMAND, so a byte must be
        /// read with the enum that fits its context.
        /// </summary>
        VENDOR_COUNT_VAL_TOO_LARGE = 0x80,
        VENDOR_MIN_TILT_MISMATCH = 0x81,
        VENDOR_MAX_TILT_MISMATCH = 0x82,
        VENDOR_MAX_TILT_TOO_SMALL = 0x83,
        VENDOR_MAX_TILT_TOO_LARGE = 0x84,
        VENDOR_MIN_TILT_TOO_SMALL = 0x85,
        VENDOR_SENSOR_COUNTS_OUT_OF_ORDER = 0x86,
        VENDOR_TILT_VALUES_OUT_OF_ORDER = 0x87,
        VENDOR_MIN_SENSOR_COUNT_TOO_SMALL = 0x88,
        VENDOR_MAX_SENSOR_COUNT_TOO_LARGE = 0x89,
        VENDOR_INVALID_SENSOR_LENGTH = 0x8A,
        VENDOR_MAX_LT_MIN_TILT = 0x8B,
        VENDOR_TILT_TOO_SMALL = 0x8C,
        VENDOR_TILT_TOO_LARGE = 0x8D,
        VENDOR_INVALID_ID_TAG = 0x8E,
        VENDOR_INVALID_TILT_NUM = 0x8F,
        VENDOR_INVALID_TILT_COUNT = 0x90,
        VENDOR_INVALID_OVERSHOOT_AMOUNT = 0x91,
        VENDOR_INVALID_OVERSHOOT_DIR = 0x92,
        VENDOR_INVALID_CONNECTOR_NUMS = 0x93,
        VENDOR_TILT_NOT_SUPPORTED = 0x94,
        VENDOR_INVALID_DRIVE_MOTOR_POWER = 0x95,
        VENDOR_INVALID_INDEX_MOTOR_POWER = 0x96,
        VENDOR_INVALID_MOTOR_BOOST_TEMP = 0x97,
        VENDOR_INVALID_ARRAY_ID_LEN = 0x98,
        VENDOR_INVALID_ARRAY_ID = 0x99
    }        
}
