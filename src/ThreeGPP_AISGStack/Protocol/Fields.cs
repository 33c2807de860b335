/*
 * Describes the data fields an antenna or TMA device carries, each identified by a field number
 * and held as raw bytes. Static lookups map a field number to its fixed byte length, its data
 * type, a display name, and whether it belongs to the TMA group or is read-only. CopyRawValue uses
 * the length table to cut a field's bytes out of a larger payload, so FieldNo must be set before
 * it is called. CompareFields tests two field lists for equal content regardless of order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ThreeGPP_AISGStack.Protocol
{
    /// <summary>
    /// One field instance: the field number plus the bytes read for it, marked serializable so
    /// whole instances can be persisted or copied.
    /// </summary>
    [System.Serializable]
    public class Fields
    {
        /// <summary>
        /// The numeric values are the field numbers themselves and are not contiguous; IsTMAField
        /// and IsReadOnly compare by numeric range, so the TMA values 19 to 24 must stay
        /// consecutive.
        /// </summary>
        public enum enumFieldNo
        {
	        enumAntennaModel            = 1,
	        enumAntennaSerial           = 2,
            enumAntennaFreqBands        = 3,
	        enumAntennaBeamWidth        = 4,
	        enumAntennaGain             = 5,
            enumAntennaMaxTilt          = 6,
            enumAntennaMinTilt          = 7,
            enumInstallDate             = 33,
            enumInstallerID             = 34,
            enumBaseStationID           = 35,
            enumSectorID                = 36,
	        enumAntennaBearing          = 37,
	        enumMechTilt                = 38,
	        enumTMASubunitType          = 19,
	        enumTMASubunitRXBand        = 20,
	        enumTMASubunitTXBand        = 21,
            enumTMASubunitMaxGain       = 22,
            enumTMASubunitMinGain       = 23,
            enumTMASubunitGainRes       = 24
        };
        public enum enumFieldType
        {
	        enumNoneType = 0,
	        enumStringType,
	        enumByteType,
	        enumByteArrayType,
            enumIntArrayType,
            enumIntType
        }

        private enumFieldNo _fieldNo;
        private byte[] _rawValue;

        public Fields() { }

        /// <summary>
        /// Deep-copies the source, so later changes to either RawValue array do not affect the
        /// other; the source RawValue must be non-null or the Length access throws.
        /// </summary>
        public Fields(Fields src_field)
        {
            FieldNo = src_field.FieldNo;
            RawValue = new byte[src_field.RawValue.Length];
            System.Array.Copy(src_field.RawValue, RawValue, src_field.RawValue.Length);

        }

        /// <summary>
        /// Fixed byte length of each field's value, which CopyRawValue uses to size and extract the
        /// bytes; for example, enumAntennaSerial gives 17 and enumMechTilt gives 2, and any number
        /// not listed gives 0.
        /// </summary>
        public static int getFieldLength(enumFieldNo fieldNo)
        {
	
	        switch (fieldNo) {
	        case enumFieldNo.enumAntennaModel: return 15; 
	        case enumFieldNo.enumAntennaSerial: return 17;
	        case enumFieldNo.enumAntennaFreqBands:
	        case enumFieldNo.enumAntennaMaxTilt:
            case enumFieldNo.enumAntennaMinTilt:
	        case enumFieldNo.enumAntennaBearing:
	        case enumFieldNo.enumMechTilt: return 2;
	        case enumFieldNo.enumAntennaBeamWidth: return 8;
	        case enumFieldNo.enumInstallDate: return 6;
	        case enumFieldNo.enumInstallerID: return 5;
	        case enumFieldNo.enumBaseStationID: return 32; 
	        case enumFieldNo.enumSectorID: return 32;
	        case enumFieldNo.enumTMASubunitType:
	        case enumFieldNo.enumTMASubunitMaxGain:
	        case enumFieldNo.enumTMASubunitMinGain:
	        case enumFieldNo.enumTMASubunitGainRes: return 1; 
	        case enumFieldNo.enumAntennaGain:		
	        case enumFieldNo.enumTMASubunitRXBand:
	        case enumFieldNo.enumTMASubunitTXBand: return 4; 
	        default: return 0;
	        }
        }

        /// <summary>
        /// Gives the type a field's raw bytes should be read as; the string fields still have the
        /// fixed lengths above, such as 6 bytes for enumInstallDate, and unlisted numbers give
        /// enumNoneType.
        /// </summary>
        public static enumFieldType getFieldDataType(enumFieldNo fieldNo)
        {
            switch(fieldNo)
            {
            case enumFieldNo.enumAntennaModel:
            case enumFieldNo.enumAntennaSerial:
	        case enumFieldNo.enumInstallDate:
	        case enumFieldNo.enumInstallerID:									
	        case enumFieldNo.enumBaseStationID: 
	        case enumFieldNo.enumSectorID: return enumFieldType.enumStringType;

            case enumFieldNo.enumAntennaFreqBands:
            case enumFieldNo.enumAntennaMaxTilt:
	        case enumFieldNo.enumAntennaMinTilt:
            case enumFieldNo.enumAntennaBearing:
	        case enumFieldNo.enumMechTilt: return enumFieldType.enumIntType;
                    
            case enumFieldNo.enumAntennaBeamWidth: return enumFieldType.enumIntArrayType;
	        case enumFieldNo.enumTMASubunitType:
	        case enumFieldNo.enumTMASubunitMaxGain:
	        case enumFieldNo.enumTMASubunitMinGain:
	        case enumFieldNo.enumTMASubunitGainRes: return enumFieldType.enumByteType;
	        case enumFieldNo.enumAntennaGain:		
	        case enumFieldNo.enumTMASubunitRXBand:
	        case enumFieldNo.enumTMASubunitTXBand: return enumFieldType.enumByteArrayType; 
            }

             return enumFieldType.enumNoneType; 
        }

        /// <summary>
        /// Lists match when both are non-null, have the same count, and every entry of src1 has
        /// some entry in src2 with the same field number and byte-for-byte equal RawValue, in any
        /// order; a null list on either side gives false.
        /// </summary>
        public static bool CompareFields(IList<Fields> src1, IList<Fields> src2)
        {
            if (!(src1 == null || src2 == null)) 
            {
                if (src1.Count != src2.Count)
                    return false;

                foreach (Fields field1 in src1)
                {
                    // Stays null unless a match is found; the scan continues after a hit, so only
                    // whether any match exists affects the result.
                    Fields field2 = null;
                    foreach (Fields field in src2)
                    {
                        if (field.FieldNo == field1.FieldNo &&
                            field.RawValue.SequenceEqual(field1.RawValue))
                        {
                            field2 = field;
                        }
                    }

                    if (field2 == null)
                        return false;
                }
                return true;
            }
            else
                return false;
        }

        public enumFieldNo FieldNo
        {
            get { return _fieldNo; }
            set { _fieldNo = value; }
        }
        public byte[] RawValue
        {
            get { return _rawValue; }
            set { _rawValue = value; }
        }

        /// <summary>
        /// Allocates exactly getFieldLength(FieldNo) bytes and copies them from payload starting at
        /// start_idx; for enumAntennaModel with start_idx 4, this takes payload[4] through
        /// payload[18]. If payload is too short, Array.Copy throws.
        /// </summary>
        public void CopyRawValue(byte[] payload, int start_idx)
        {
            _rawValue = new byte[Fields.getFieldLength(FieldNo)];
            System.Array.Copy(payload, start_idx, _rawValue, 0, Fields.getFieldLength(FieldNo));                     
        }

        /// <summary>
        /// True for enumAntennaGain (value 5) and for values 19 through 24, which covers the
        /// subunit type, RX band, TX band, max gain, min gain and gain resolution fields; for
        /// example, enumMechTilt (38) gives false.
        /// </summary>
        public static bool IsTMAField(enumFieldNo fieldNo)
        {
            if (fieldNo == enumFieldNo.enumAntennaGain ||
                (fieldNo >= enumFieldNo.enumTMASubunitType &&
                 fieldNo <= enumFieldNo.enumTMASubunitGainRes))
                return true;

            return false;
        }
        /// <summary>
        /// Display names; several differ from the enum names, such as "TMAMaxGain" for
        /// enumTMASubunitMaxGain, and unknown numbers return an empty string.
        /// </summary>
        public static string ConvertFieldNoToString(enumFieldNo fieldNo)
        {
            switch (fieldNo)
            {
                case enumFieldNo.enumAntennaModel:
                    return "AntennaModel";
                case enumFieldNo.enumAntennaSerial:
                    return "AntennaSerial";
                case enumFieldNo.enumAntennaFreqBands:
                    return "AntennaFreqBands";
                case enumFieldNo.enumAntennaMaxTilt:
                    return "AntennaMaxTilt";
                case enumFieldNo.enumAntennaMinTilt:
                    return "AntennaMinTilt";
                case enumFieldNo.enumAntennaBearing:
                    return "AntennaBearing";
                case enumFieldNo.enumMechTilt:
                    return "MechTilt";
                case enumFieldNo.enumAntennaBeamWidth:
                    return "AntennaBeamWidth";
                case enumFieldNo.enumInstallDate:
                    return "InstallDate";
                case enumFieldNo.enumInstallerID:
                    return "InstallerID";
                case enumFieldNo.enumBaseStationID:
                    return "BaseStationID";
                case enumFieldNo.enumSectorID:
                    return "SectorID";
                case enumFieldNo.enumTMASubunitType:
                    return "TMASubunitType";
                case enumFieldNo.enumTMASubunitMaxGain:
                    return "TMAMaxGain";
                case enumFieldNo.enumTMASubunitMinGain:
                    return "TMAMinGain";
                case enumFieldNo.enumTMASubunitGainRes:
                    return "TMAGainRes";
                case enumFieldNo.enumAntennaGain:
                    return "AntennaGain";
                case enumFieldNo.enumTMASubunitRXBand:
                    return "TMARxBand";
                case enumFieldNo.enumTMASubunitTXBand:
                    return "TMATxBand";
                default:
                    return "";                    
            }
        }
        /// <summary>
        /// Uses the same 19 to 24 range as IsTMAField but leaves out enumAntennaGain, so that field
        /// counts as TMA yet writable.
        /// </summary>
        public bool IsReadOnly()
        {
            if (this.FieldNo >= enumFieldNo.enumTMASubunitType && 
                this.FieldNo <= enumFieldNo.enumTMASubunitGainRes)
                return true;

            return false;
        }
    }

}
