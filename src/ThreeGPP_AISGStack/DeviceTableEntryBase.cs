/*
 * Stores one device's attributes as boxed values in a dictionary keyed by RECORD_ID, where
 * CheckValidValueTypeForKey fixes the runtime type each key may hold. The base constructor seeds
 * the common keys with defaults, and subclasses add further keys in their own constructors.
 * SetEntry only updates keys that are already present, and it keeps ID derived from DEVICE_ID,
 * plus the subunit number when the device type is MRET or TMA. The typed getters fall back to a
 * default (empty string, 0, false, INVALID or IDLE) when a key is missing or holds the wrong type.
 * ToDataRow and GetKey render the stored values as text.
 */
using System;
using System.Collections.Generic;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPPType = ThreeGPP_AISGStack.Protocol.ThreeGPPType;

namespace ThreeGPP_AISGStack
{
    public class DeviceTableEntryBase
    {
        #region constants
        /// <summary>
        /// INVALID and MAX_RECORDID have no case in CheckValidValueTypeForKey, so the typed getters
        /// always return their defaults for those two keys.
        /// </summary>
        public enum RECORD_ID
        {
            INVALID,            
            ID,
            DEVICE_ID,
            ADDRESS,
            BUS,
            STATUS,
            DEVICE_TYPE,
            SUBUNIT_NO,
            ANTENNA_MODEL,
            SECTOR,
            MIN_TILT,
            CUR_TILT,
            MAX_TILT,
            MECH_TILT,
            MFG_MODE,
            PRODUCT_NUMBER,
            SERIAL_NUMBER,
            HW_VERSION,
            SW_VERSION,
            STATUS_TYPE,
            PRODUCT_DATE,
            MAX_RECORDID
           
        };
        #endregion
        #region members
        /// <summary>
        /// Whether a key is present here decides whether SetEntry accepts it. Values are boxed, so
        /// each key's type is checked only when it is read back.
        /// </summary>
        protected Dictionary<RECORD_ID, Object> entryDict;
        #endregion

        #region constructor

        public DeviceTableEntryBase()
        {
            entryDict = new Dictionary<RECORD_ID, Object>();

            // Dictionary.Add throws on a duplicate key, so a subclass that uses Add must pick keys
            // not seeded here. Assigning through the indexer, as the ASH entry does, overwrites
            // instead.
            entryDict.Add(RECORD_ID.ID, string.Empty);
            entryDict.Add(RECORD_ID.DEVICE_ID, string.Empty);
            // ADDRESS, BUS and SUBUNIT_NO start as boxed int, one of the two types the validator
            // accepts for them.
            entryDict.Add(RECORD_ID.ADDRESS, 0);
            entryDict.Add(RECORD_ID.BUS, 0);
            entryDict.Add(RECORD_ID.STATUS, string.Empty);
            // DEVICE_TYPE starts as INVALID, so ID gets no subunit suffix until the type is set to
            // MRET or TMA.
            entryDict.Add(RECORD_ID.DEVICE_TYPE, ThreeGPPType.THREEGPPDEVICE_TYPE.INVALID);            
            entryDict.Add(RECORD_ID.SUBUNIT_NO, 0);
            entryDict.Add(RECORD_ID.ANTENNA_MODEL, string.Empty);
            entryDict.Add(RECORD_ID.SECTOR, string.Empty);
            entryDict.Add(RECORD_ID.MFG_MODE, false);            
            entryDict.Add(RECORD_ID.PRODUCT_NUMBER, string.Empty);
            entryDict.Add(RECORD_ID.SERIAL_NUMBER, string.Empty);
            entryDict.Add(RECORD_ID.HW_VERSION, string.Empty);
            entryDict.Add(RECORD_ID.SW_VERSION, string.Empty);
            entryDict.Add(RECORD_ID.STATUS_TYPE, HDLCLink.Status_t.IDLE);
            entryDict.Add(RECORD_ID.PRODUCT_DATE, string.Empty);
        }

        /// <summary>
        /// Compares exact runtime types with GetType() ==, so a value that is merely convertible is
        /// rejected. For example, a boxed long for ADDRESS or a float for MIN_TILT returns false. A
        /// null value throws, which is why every caller checks for null first. Keys without a case
        /// return false.
        /// </summary>
        protected bool CheckValidValueTypeForKey(RECORD_ID key, Object value)
        {
            bool valid = false;
            switch (key)
            {
                case RECORD_ID.ID:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.DEVICE_ID:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.ADDRESS:
                    valid = (value.GetType() == typeof(int) || value.GetType() == typeof(byte));
                    break;
                case RECORD_ID.BUS:
                    valid = (value.GetType() == typeof(int) || value.GetType() == typeof(byte));
                    break;
                case RECORD_ID.STATUS:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.DEVICE_TYPE:
                    valid = (value.GetType() == typeof(ThreeGPPType.THREEGPPDEVICE_TYPE));
                    break;                
                case RECORD_ID.SUBUNIT_NO:
                    valid = (value.GetType() == typeof(int) || value.GetType() == typeof(byte));
                    break;
                case RECORD_ID.ANTENNA_MODEL:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.SECTOR:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.MIN_TILT:
                    valid = (value.GetType() == typeof(double));
                    break;
                case RECORD_ID.CUR_TILT:
                    valid = (value.GetType() == typeof(double));
                    break;
                case RECORD_ID.MAX_TILT:
                    valid = (value.GetType() == typeof(double));
                    break;
                case RECORD_ID.MECH_TILT:
                    valid = (value.GetType() == typeof(double));
                    break;
                case RECORD_ID.MFG_MODE:
                    valid = (value.GetType() == typeof(bool));
                    break;
                case RECORD_ID.PRODUCT_NUMBER:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.SERIAL_NUMBER:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.HW_VERSION:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.SW_VERSION:
                    valid = (value.GetType() == typeof(string));
                    break;
                case RECORD_ID.STATUS_TYPE:
                    valid = (value.GetType() == typeof(HDLCLink.Status_t));
                    break;
                case RECORD_ID.PRODUCT_DATE:
                    valid = (value.GetType() == typeof(string));
                    break;
            }
            return valid;
        }

        #endregion

        /// <summary>
        /// Returns false and changes nothing when the key is absent. Otherwise the value is stored
        /// with no type check, and true is returned.
        /// </summary>
        public bool SetEntry(RECORD_ID id, Object value)
        {
            bool valid = false;
            if (entryDict.ContainsKey(id))
            {
                // A value of the wrong type is still stored; the typed getters then return their
                // defaults for it, while ToDataRow shows it as is.
                entryDict[id] = value;
                switch (id)
                {
                    case RECORD_ID.DEVICE_ID:
                    case RECORD_ID.DEVICE_TYPE:
                    case RECORD_ID.SUBUNIT_NO:
                        // ID is rebuilt from DEVICE_ID on each change, so repeated calls never
                        // stack suffixes. Example: DEVICE_ID "ABC", SUBUNIT_NO 2 and type MRET
                        // give ID "ABC.2"; changing the type to anything other than MRET or TMA
                        // gives back "ABC".
                        entryDict[RECORD_ID.ID] = entryDict[RECORD_ID.DEVICE_ID];
                        // DEVICE_TYPE is read through the typed getter, so a stored value of the
                        // wrong type counts as INVALID and adds no suffix.
                        if (GetThreeGPPDeviceTypeValueForKey(RECORD_ID.DEVICE_TYPE) == ThreeGPPType.THREEGPPDEVICE_TYPE.MRET
                            || GetThreeGPPDeviceTypeValueForKey(RECORD_ID.DEVICE_TYPE) == ThreeGPPType.THREEGPPDEVICE_TYPE.TMA)
                        {
                            // The left side is typed object, so + turns into string concatenation:
                            // "ABC" + "." + 2 becomes "ABC.2".
                            entryDict[RECORD_ID.ID] += "." + entryDict[RECORD_ID.SUBUNIT_NO];
                        }
                        break;
                    default:
                        break;
                }
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Returns one string per requested key, in list order. Keys the dictionary lacks become
        /// empty strings, and a null or empty list gives a zero-length array. Values are formatted
        /// with ToString, so enums appear by name and bools as "True" or "False".
        /// </summary>
        public string[] ToDataRow(List<RECORD_ID> list)
        {
            string[] dataRow = new string[0];
            if ((list != null) && (list.Count > 0))
            {
                dataRow = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    dataRow[i] = string.Empty;
                    if (entryDict.ContainsKey(list[i]))
                    {
                        dataRow[i] = entryDict[list[i]].ToString();
                    }
                }
            }
            return dataRow;
        }

        /// <summary>
        /// Joins device ID, subunit and bus with colons, for example "ABC:2:1". All three keys are
        /// seeded by the base constructor, so the indexer finds them, and ?. turns a null value
        /// into an empty segment.
        /// </summary>
        public virtual string GetKey()
        {
            return entryDict[RECORD_ID.DEVICE_ID]?.ToString() + ":" + entryDict[RECORD_ID.SUBUNIT_NO]?.ToString() + ":" + entryDict[RECORD_ID.BUS]?.ToString();
        }

        /// <summary>
        /// Returns null for an absent key, so the typed getters treat a missing key the same as a
        /// null value.
        /// </summary>
        protected Object GetValueForKey(RECORD_ID key)
        {
            Object keyValue = null;
            if (entryDict.ContainsKey(key))
            {
                keyValue = entryDict[key];
            }
            return keyValue;
        }

        public string GetStringValueForKey(RECORD_ID key)
        {
            string value = string.Empty;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                value = keyValue.ToString();
            }
            return value;
        }

        /// <summary>
        /// Both int and byte pass the check. Convert.ToInt16 throws OverflowException for an int
        /// outside -32768..32767.
        /// </summary>
        public int GetIntValueForKey(RECORD_ID key)
        {
            int value = 0;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                value = Convert.ToInt16(keyValue);
            }
            return value;
        }

        public double GetDoubleValueForKey(RECORD_ID key)
        {
            double value = 0;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                // Only a double passes the check for the tilt keys, so this conversion never
                // changes the value.
                value = Convert.ToDouble(keyValue);
            }
            return value;
        }

        public bool GetBoolValueForKey(RECORD_ID key)
        {
            bool value = false;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                value = (bool)keyValue;
            }
            return value;
        }

        public ThreeGPPType.THREEGPPDEVICE_TYPE GetThreeGPPDeviceTypeValueForKey(RECORD_ID key)
        {
            ThreeGPPType.THREEGPPDEVICE_TYPE value = ThreeGPPType.THREEGPPDEVICE_TYPE.INVALID;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                value = (ThreeGPPType.THREEGPPDEVICE_TYPE)keyValue;
            }
            return value;
        }

        /// <summary>
        /// Falls back to IDLE, the same value the constructor seeds for STATUS_TYPE.
        /// </summary>
        public HDLCLink.Status_t GetThreeGPPDeviceStatusTypeForKey(RECORD_ID key)
        {
            HDLCLink.Status_t value = HDLCLink.Status_t.IDLE;
            Object keyValue = GetValueForKey(key);
            if ((keyValue != null) && (CheckValidValueTypeForKey(key, keyValue)))
            {
                value = (HDLCLink.Status_t)keyValue;
            }
            return value;
        }
    }
}
