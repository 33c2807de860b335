/*
 * Device table entry that adds minimum, maximum and mechanical tilt keys, each seeded with a zero
 * double, on top of the base records.
 */
namespace ThreeGPP_AISGStack
{
    public class SRETDeviceTableEntry : DeviceTableEntryBase
    {
        #region constructor

        public SRETDeviceTableEntry()
        {
            entryDict.Add(RECORD_ID.MIN_TILT, (double)0);
            entryDict.Add(RECORD_ID.MAX_TILT, (double)0);
            entryDict.Add(RECORD_ID.MECH_TILT, (double)0);            
        }
        #endregion
    }
}
