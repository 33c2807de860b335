/*
 * Defines shared protocol constants: generic return codes, the IDs of the device data objects, and
 * the two octets that delimit frames and escape data inside them.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace ThreeGPP_AISGStack.Protocol
{
    /// <summary>
    /// These numbers match VENDOR_RETURNCODES: Fail is 11 (0x0B) and FormatError is 36 (0x24), so
    /// the same status number reads the same in either enum.
    /// </summary>
    public enum RETCODE : int
    {
        OK=0,
        Fail=11,
        FormatError=36
    }

    /// <summary>
    /// Procedure codes of the layer 7 messages, under the names the messages use; the values are
    /// those of ThreeGPPDevice.EP.AISG20.
    /// </summary>
    public enum ThreeGPPMessageTypes : byte
    {
        GET_ALARM_STATUS = ThreeGPPDevice.EP.AISG20.GET_ALARM_STATUS,
        GET_INFO = ThreeGPPDevice.EP.AISG20.GET_INFO,
        CLEAR_ACTIVE_ALARMS = ThreeGPPDevice.EP.AISG20.CLEAR_ACTIVE_ALARMS,
        SELF_TEST = ThreeGPPDevice.EP.AISG20.SELF_TEST,
        SET_DEVICE_DATA = ThreeGPPDevice.EP.AISG20.SET_DEVICE_DATA,
        GET_DEVICE_DATA = ThreeGPPDevice.EP.AISG20.GET_DEVICE_DATA,
        ALARM_SUB = ThreeGPPDevice.EP.AISG20.ALARM_SUBSCRIBE,
        CALIBRATE = ThreeGPPDevice.EP.AISG20.CALIBRATE,
        SET_TILT = ThreeGPPDevice.EP.AISG20.SET_TILT,
        GET_TILT = ThreeGPPDevice.EP.AISG20.GET_TILT,
        AISG_DOWNLOAD_START = ThreeGPPDevice.EP.AISG20.DOWNLOAD_START,
        AISG_DOWNLOAD_APP = ThreeGPPDevice.EP.AISG20.DOWNLOAD_APPLICATION,
        AISG_DOWNLOAD_END = ThreeGPPDevice.EP.AISG20.DOWNLOAD_END,
        ANTENNA_GET_TILT = ThreeGPPDevice.EP.AISG20.ANTENNA_GET_TILT,
        ANTENNA_SET_DEVICE_DATA = ThreeGPPDevice.EP.AISG20.ANTENNA_SET_DEVICE_DATA,
        ANTENNA_GET_DEVICE_DATA = ThreeGPPDevice.EP.AISG20.ANTENNA_GET_DEVICE_DATA,
        ANTENNA_GET_ALARM_STATUS = ThreeGPPDevice.EP.AISG20.ANTENNA_GET_ALARM_STATUS,
        ANTENNA_GET_NO_SUBUNITS = ThreeGPPDevice.EP.AISG20.ANTENNA_GET_NUMBER_OF_ANTENNAS,
        VENDOR_SPECIFIC = ThreeGPPDevice.EP.AISG20.VENDOR_SPECIFIC
    }

    /// <summary>
    /// INVALID is 0, which is also the default value of any DEVICE_DATAID field that was never set.
    /// </summary>
    public enum DEVICE_DATAID : int
    {
        INVALID = 0,
        SRET_SITE_DATA = 1,
        MRET_SITE_DATA = 2,
        TMA_SITE_DATA = 3
    }

    /// <summary>
    /// The constants are compiled into every assembly that uses them, so changing a value needs
    /// those assemblies rebuilt.
    /// </summary>
    public static class Octet
    {
        // This command value is the single octet that, when occurring inside the 
        // information field (INF) or information check (INFCHK) fields, signifies an 
        // octet-stuffing (“escape") mechanism. As specified in ITU-T Rec. [X.25] Annex D, 
        // this command value toggles the state of the receiver between “normal” and “escaped.” 
        // More specifically, the receiver is assumed to be in “normal” state; after receiving a 
        // control-escape command value, it switches to the “escaped” state and undoes octet 
        // stuffing before passing the data to higher layers. It then returns to the “normal” state.
        public const byte OCTET_CTL_ESC = 0x7d;

        // When occurring outside a frame (apart from the closing command value of a frame), 
        // the - command value signifies an idle state or idle characters (all transmitted 
        // characters are command values), where the command value interval denoted T_flag 
        // is most typically 1 character. When occurring inside a frame after the first command 
        // value and excluding the closing command value of a frame, the command value value 
        // not only signifies the frame opening flag, but also that a complete frame is present. 
        // In multi-bit applications the flag shall be presented to UART of TTL-data bus one 
        // time at the upper most data-pin (TTL Radio Interface) or the topmost data bus pin 
        // (TTL RET Interface).
        public const byte OCTET_FLAG_SEQ = 0x7e;
    }
}
