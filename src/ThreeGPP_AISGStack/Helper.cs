using System.Collections.Generic;

namespace ThreeGPP_AISGStack
{
    public static class Helper
    {
        /// <summary>
        /// The device table entry stored under deviceID, or null when there is none.
        /// </summary>
        public static DeviceTableEntryBase GetDeviceDictEntryForASHDevice(Dictionary<string, DeviceTableEntryBase> dict, string deviceID)
        {
            DeviceTableEntryBase entry = null;
            if (dict != null && deviceID != null)
                dict.TryGetValue(deviceID, out entry);
            return entry;
        }
    }
}
