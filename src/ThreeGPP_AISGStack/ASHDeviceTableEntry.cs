/*
 * Device table entry that keeps the base record set, with a constructor that resets serial number,
 * hardware and software version to empty strings.
 */
namespace ThreeGPP_AISGStack
{
    public class ASHDeviceTableEntry : DeviceTableEntryBase
    {
        public ASHDeviceTableEntry() : base()
        {
            entryDict[RECORD_ID.SERIAL_NUMBER] = string.Empty;
            entryDict[RECORD_ID.HW_VERSION] = string.Empty;
            entryDict[RECORD_ID.SW_VERSION] = string.Empty;
        }
    }
}
