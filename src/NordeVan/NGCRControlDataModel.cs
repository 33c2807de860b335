using System;

namespace NordeVan
{
    public enum eNGCRDataID
    {
        ID_NONE = 0,     /* not a valid ID - incoming messages were missing required command ID */
        ID_ANT_MODEL = 1,
        ID_NUM_BANDS = 2,
        ID_NUM_CONNS = 3,     /* # of antenna RF connection ports (!! NOT 2*the # of bands !!) */
        ID_BOOST_TEMP = 4,     /* Default boost enable/disable */
        ID_DR_PWR_LEVEL = 5,     /* 0..100 dBm*10 */
        ID_NDX_PWR_LEVEL = 6,     /* 0..100 dBm*10 */
        ID_PROT_MODE = 7,     /* Protocol Mode Used: 0-firmware, 1-OLD AISG, NEW AISG */
        ID_SBT_PORT = 8,
        ID_SHP_OFST = 9,     /* Ship offset tilt (E5) */
        ID_RET_MAP = 10,
        ID_SBT_MAP = 11,
        ID_AILP_MAP = 12,
        ID_BM_AVAIL = 13,     /* if bottom-shaft rod is present */
        ID_ARRAY_ID = 14,     /* if 8-band dipole, is "ARR" label instead of "4P8T"     */
        ID_DRIVE_ROD = 15,
        ID_CONN_NUM = 16,
        ID_SNSR_LEN = 17,
        ID_NUM_PTS = 18,
        ID_OVRSHT_DIR = 19,
        ID_OVRSHT_AMT = 20,
        ID_MIN_TLT = 21,
        ID_MAX_TLT = 22,
        ID_LOW_FREQ = 23,
        ID_HIG_FREQ = 24,
        ID_BEAM_WIDTH = 25,
        ID_GAIN = 26,
        ID_TILT = 27,
        ID_SENSORS = 28,
        ID_TILTSENSOR_TABLE = 29,
        ID_DR_BOOST_PWR_LEVEL = 30,
        ID_NDX_BOOST_PWR_LEVEL = 31,
        ID_POS_SENSOR_AVAIL = 32,
        ID_CAL_PORT = 33,
        ID_TRAVEL_RANGE = 34,
        ID_SCREW_PITCH = 35,
        ID_ANTENNA_SHARING = 40, /* 0 = No Sharing, 1 = Ext Sharing Present */
        ID_OEM_VENDOR_CODE = 41,
        ID_OEM_PROD_NUMBER = 42,
        ID_OEM_UID_PREFIX = 43,
        ID_OEM_FACT_CODE = 44,
        ID_OEM_MFG_YEAR = 45,
        ID_OEM_MFG_WEEK = 46,
        ID_OEM_SEQ_NUM = 47,
        ID_OEM_UID_SUFFIX = 48,
        ID_OEM_AISG_PROD_NUM = 49,
        ID_OEM_CFG_MASK = 50,
        ID_CTRL_PN = 51,
        ID_CTRL_TYPE = 52,
        ID_END = 53,          /* marks the end of the list */
    };

    public enum ailpSetting
    {
        i = 1,
        io = 2,
    };

    public enum sbtSetting
    {
        ns = 1,
        ds = 2,
        ss = 3,
        np = 4,
    };

    public enum calPortSetting
    {
        PCS1 = 1,
        AWS1 = 2,
        PCS2 = 3,
        AWS2 = 4,
    };
    /// <summary>
    /// Values of the [control] section. SBTPortsPresent and BeamMasterAvail are their .bin forms
    /// (control user data, PI 165), kept in step with SbtPort and BeamMaster so that both file
    /// kinds carry the same values. BeamMasterAvail: bits 0-2 beam master of AISG connectors 1-3,
    /// bits 4-6 the number of entries when more than one.
    /// </summary>
    public class NGCRControlDataModel
    {
        public int PosSensorAvail;
        public int SbtPort;
        public string ShipOffsetTilt = string.Empty;
        public string RetMap = string.Empty;
        public string SbtMap = string.Empty;
        public string AilpMap = string.Empty;
        public string CalPort = string.Empty;
        public string BeamMaster = string.Empty;
        public string PN_Str = string.Empty;
        public string Type_Str = string.Empty;

        public byte SBTPortsPresent
        {
            get { return (byte)SbtPort; }
            set { SbtPort = value; }
        }

        public byte BeamMasterAvail
        {
            get
            {
                string[] entries = (BeamMaster ?? string.Empty).Split(';');
                int value = entries.Length > 1 ? (entries.Length & 0x07) << 4 : 0;
                for (int i = 0; i < entries.Length && i < 3; i++)
                {
                    value |= entries[i].Trim() == "1" ? (1 << i) : 0;
                }
                return (byte)value;
            }
            set
            {
                int count = Math.Max(1, (value >> 4) & 0x07);
                string[] entries = new string[count];
                for (int i = 0; i < count; i++)
                {
                    entries[i] = ((value >> i) & 1).ToString();
                }
                BeamMaster = string.Join(";", entries);
            }
        }
    }
}
