/*
 * Declares release numbers, device type codes, alarm codes and a bit set for alarm status.
 */
using System;

namespace ThreeGPP_AISGStack.Protocol.ThreeGPPType
{
    public enum enum3GPPRelease : int
    {
        RELEASE_6=6,
        RELEASE_7=7,
        RELEASE_8=8,
        RELEASE_9=9,
        RELEASE_10=10
    }

    public enum THREEGPPDEVICE_TYPE : int
    {
        INVALID = 0x00,
        SRET=0x01,
        TMA=0x02,
        MRET = 0x11,
        ASH = 0xCA
    }

    public enum THREEGPP_ALARM_CODES : int
    {
        MOTOR_JAM = 0x02,
        NOT_CALIBRATED = 0x0E,
        NOT_CONFIGURED = 0x0F,
        HARDWARE_ERROR = 0x11,
        ACTUATOR_INTERFERENCE = 0x27,
        MINOR_TMA_FAULT = 0x1A, // According to 0x10C v_2.9.2 table 5-2
        MAJOR_TMA_FAULT = 0x1B,
        TMA_BYPASS_MODE = 0x1F
    }

    /// <summary>
    /// The hub's vendor commands under the names the manual-modify messages use; the values are
    /// those of ASHMessage.VENDOR_COMMAND.
    /// </summary>
    public enum VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND : byte
    {
        AISG_UNLOCK_FACTORY_MODE = ASHMessage.VENDOR_COMMAND.UNLOCK_MANUFACTURING_MODE,
        AISG_LOCK_FACTORY_MODE = ASHMessage.VENDOR_COMMAND.LOCK_MANUFACTURING_MODE,
        AISG_SET_ASH_DATA = ASHMessage.VENDOR_COMMAND.SET_ASH_DEVICE_DATA,
        AISG_GET_ASH_DATA_COUNT = ASHMessage.VENDOR_COMMAND.GET_NUMBEROF_ASH_DATA,
        AISG_GET_FIRST_ASH_DATA = ASHMessage.VENDOR_COMMAND.GET_FIRST_ASH_DATA,
        AISG_GET_NEXT_ASH_DATA = ASHMessage.VENDOR_COMMAND.GET_NEXT_ASH_DATA,
        AISG_GET_ASH_SYSTEM_CONFIG_DATA = ASHMessage.VENDOR_COMMAND.GET_ASHSYSTEMCONFIG_DATA,
        AISG_SET_ASH_SYSTEM_CONFIG_DATA = ASHMessage.VENDOR_COMMAND.SET_ASHSYSTEMCONFIG_DATA
    }

    /// <summary>
    /// Each alarm has its own bit, so alarms combine, as in MOTOR_JAM | HARDWARE_ERROR = 0x09, and
    /// NONE is 0. These bits are not the THREEGPP_ALARM_CODES numbers: HARDWARE_ERROR is 0x11 there
    /// and 0x08 here.
    /// </summary>
    [Flags]
    public enum ALARM_STATUS_FLAGS
    {
        NONE = 0x00,
        MOTOR_JAM = 0x01,
        NOT_CALIBRATED = 0x02,
        NOT_CONFIGURED = 0x04,
        HARDWARE_ERROR = 0x08,
        ACTUATOR_INTERFERENCE = 0x10,
        MINOR_TMA_FAULT = 0x20,
        MAJOR_TMA_FAULT = 0x40,
        TMA_BYPASS_MODE = 0x80,
         
    }

}
