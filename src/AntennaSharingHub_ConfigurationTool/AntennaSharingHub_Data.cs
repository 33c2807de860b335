/*
 * The data objects read from the Antenna Sharing Hub (ASH data types 1-3) or from the local files:
 * the sharing configuration of one antenna model, and the info and details of one antenna device
 * attached to the hub.
 *
 * Device info and device details objects use the configuration object's scheme: the key octet 0xFB,
 * then tag / length / value records (length = one octet, the value's octet count). Tags:
 *   Device info (type 2):    0x01 model name (ASCII), 0x02 device ID = unique ID (ASCII),
 *                            0x03 product number (ASCII), 0x04 protocol mode (1 octet: 0x01 SRET,
 *                            0x11 MRET), 0x05 subunit count (1 octet), 0x06 array ID weight
 *                            (1 octet), 0x07 hub AISG port (1 octet, 0..5 = ports A..F)
 *   Device details (type 3): 0x02 device ID (ASCII), 0x08 HW version (ASCII), 0x09 SW version
 *                            (ASCII), 0x01 model name (ASCII, optional)
 * Unknown tags are stepped over by their length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AntennaSharingHub_ConfigurationTool
{
    public class AntennaSharingHub_DataBase
    {
        public static readonly byte ASH_DATA_KEY_ID = 0xFB;

        public string AntennaModelName { get; set; } = string.Empty;

        public static List<AntennaSharingHub_DeviceInfoData> GetDeviceInfoListForAntennaModel(List<AntennaSharingHub_DeviceInfoData> listDevInfo, string modelName)
        {
            if (listDevInfo == null)
                return new List<AntennaSharingHub_DeviceInfoData>();

            return listDevInfo.FindAll(x => x != null && x.AntennaModelName == modelName);
        }

        public static AntennaSharingHub_DeviceInfoData GetDeviceInfoForAntennaModel(List<AntennaSharingHub_DeviceInfoData> listDevInfo, string modelName)
        {
            return (listDevInfo == null) ? null : listDevInfo.Find(x => x != null && x.AntennaModelName == modelName);
        }

        public static AntennaSharingHub_DeviceDetailsData GetDeviceDetailForDeviceID(List<AntennaSharingHub_DeviceDetailsData> listDevDetails, string deviceID)
        {
            if (listDevDetails == null || string.IsNullOrEmpty(deviceID))
                return null;

            return listDevDetails.Find(x => x != null && x.AntennaDeviceID == deviceID);
        }

        /// <summary>
        /// Walks the tag/length/value records that follow the 0xFB key. Returns false when the
        /// buffer does not start with the key; a record whose length runs past the end stops the walk.
        /// </summary>
        protected static bool ReadDataRecords(byte[] buffer, Action<byte, byte[]> onRecord)
        {
            if (buffer == null || buffer.Length == 0 || buffer[0] != ASH_DATA_KEY_ID)
                return false;

            int nIndex = 1;
            while (nIndex + 2 <= buffer.Length)
            {
                byte tag = buffer[nIndex++];
                int dataLen = buffer[nIndex++];
                if (nIndex + dataLen > buffer.Length)
                    break;

                byte[] value = new byte[dataLen];
                Array.Copy(buffer, nIndex, value, 0, dataLen);
                nIndex += dataLen;

                onRecord(tag, value);
            }
            return true;
        }

        protected static string GetASCIIString(byte[] value)
        {
            return Encoding.ASCII.GetString(value);
        }
    }

    /// <summary>
    /// One antenna model's sharing configuration: read from the hub, from a .dat file, or an empty
    /// entry for each antenna configuration file of the Files view.
    /// </summary>
    public class AntennaSharingHub_ConfigData : AntennaSharingHub_DataBase
    {
        /// <summary>The antenna configuration file of the model (file name only); the hub does not send it.</summary>
        public string AntennaModelFileName { get; set; } = string.Empty;

        public bool IsDataChanged { get; set; }

        public List<AntennaShareMapData> ListAntennaShareMapData { get; set; } = new List<AntennaShareMapData>();

        /// <summary>Protocol mode per AISG port A..F: true = SRET, false = MRET.</summary>
        public bool[] arrayAISGProtoModeData { get; set; }

        /// <summary>Hub AISG ports (0..5 = A..F) where devices of this model were found.</summary>
        public List<int> AttachedHubPorts { get; set; } = new List<int>();

        public AntennaSharingHub_ConfigData()
        {
            arrayAISGProtoModeData = Enumerable.Repeat(true, ASHConfigTool_Helper.AISG_PORTS_MAX).ToArray();
        }

        /// <summary>
        /// Takes the share map and the protocol modes of a configuration loaded from a .dat file.
        /// The model's file name, attached ports and change flag stay as they are.
        /// </summary>
        public void UpdateData(AntennaSharingHub_ConfigData loadedConfigData)
        {
            if (loadedConfigData == null)
                return;

            ListAntennaShareMapData.Clear();
            ListAntennaShareMapData.AddRange(loadedConfigData.ListAntennaShareMapData.Select(x => new AntennaShareMapData(x.UIRow, x.UICol)
            {
                AISGPortNum = x.AISGPortNum,
                RETBandNum = x.RETBandNum,
                MapAccessValue = x.MapAccessValue
            }));
            Array.Copy(loadedConfigData.arrayAISGProtoModeData, arrayAISGProtoModeData, ASHConfigTool_Helper.AISG_PORTS_MAX);
        }

        /// <summary>
        /// Fills AttachedHubPorts of each configuration with the hub ports where the devices of the
        /// same model sit.
        /// </summary>
        public static void UpdateAntConfigDataListWithDevInfoList(List<AntennaSharingHub_ConfigData> listConfigData, List<AntennaSharingHub_DeviceInfoData> listDevInfo)
        {
            if (listConfigData == null)
                return;

            foreach (AntennaSharingHub_ConfigData configData in listConfigData)
            {
                configData.AttachedHubPorts = GetDeviceInfoListForAntennaModel(listDevInfo, configData.AntennaModelName)
                    .Select(x => x.AntennaHubPort)
                    .Where(x => x >= 0 && x < ASHConfigTool_Helper.AISG_PORTS_MAX)
                    .Distinct().OrderBy(x => x).ToList();
            }
        }
    }

    /// <summary>
    /// One antenna device seen on the hub bus (ASH data type 2).
    /// </summary>
    public class AntennaSharingHub_DeviceInfoData : AntennaSharingHub_DataBase
    {
        public string AntennaDeviceID { get; set; } = string.Empty;
        public string AntennaProductNumber { get; set; } = string.Empty;
        /// <summary>0x01 SRET, 0x11 MRET.</summary>
        public byte AntennaProtocolMode { get; set; }
        public byte AntennaSubUnitsCount { get; set; }
        public byte AntennaArrayIDWeight { get; set; }
        /// <summary>Hub AISG port 0..5 (A..F) the device sits on; -1 when the hub did not tell.</summary>
        public int AntennaHubPort { get; set; } = -1;

        public static AntennaSharingHub_DeviceInfoData GetDeviceInfoDataFromBuffer(byte[] buffer)
        {
            var devInfo = new AntennaSharingHub_DeviceInfoData();
            bool isValid = ReadDataRecords(buffer, (tag, value) =>
            {
                switch (tag)
                {
                    case 0x01: devInfo.AntennaModelName = GetASCIIString(value); break;
                    case 0x02: devInfo.AntennaDeviceID = GetASCIIString(value); break;
                    case 0x03: devInfo.AntennaProductNumber = GetASCIIString(value); break;
                    case 0x04: if (value.Length > 0) devInfo.AntennaProtocolMode = value[0]; break;
                    case 0x05: if (value.Length > 0) devInfo.AntennaSubUnitsCount = value[0]; break;
                    case 0x06: if (value.Length > 0) devInfo.AntennaArrayIDWeight = value[0]; break;
                    case 0x07: if (value.Length > 0) devInfo.AntennaHubPort = value[0]; break;
                }
            });
            return isValid ? devInfo : null;
        }
    }

    /// <summary>
    /// The versions of one antenna device attached to the hub (ASH data type 3).
    /// </summary>
    public class AntennaSharingHub_DeviceDetailsData : AntennaSharingHub_DataBase
    {
        public string AntennaDeviceID { get; set; } = string.Empty;
        public string AntennaHWVersion { get; set; } = string.Empty;
        public string AntennaSWVersion { get; set; } = string.Empty;

        public static AntennaSharingHub_DeviceDetailsData GetDeviceDetailDataFromBuffer(byte[] buffer)
        {
            var devDetails = new AntennaSharingHub_DeviceDetailsData();
            bool isValid = ReadDataRecords(buffer, (tag, value) =>
            {
                switch (tag)
                {
                    case 0x01: devDetails.AntennaModelName = GetASCIIString(value); break;
                    case 0x02: devDetails.AntennaDeviceID = GetASCIIString(value); break;
                    case 0x08: devDetails.AntennaHWVersion = GetASCIIString(value); break;
                    case 0x09: devDetails.AntennaSWVersion = GetASCIIString(value); break;
                }
            });
            return isValid ? devDetails : null;
        }
    }
}
