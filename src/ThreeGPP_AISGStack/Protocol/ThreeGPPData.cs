/*
 * Holds the typed payloads carried by the protocol's messages: failure codes, product info, tilt,
 * alarm status, GETFIELD/SETFIELD field values, ASH data groups, file download progress and
 * production date. Incoming raw bytes are turned into typed values by the Deserialize methods of
 * FailureData, AlarmStatusData and FieldBaseType. FieldBaseType.Serialize builds the outgoing
 * field payload, which is one field-id byte followed by the encoded value. Each FieldBaseType
 * subclass fixes the field id and seeds FieldVar with a string or a double, and that type picks
 * the encoding branch in both directions. DownloadData keeps transfer counters that last across
 * download steps until ResetData zeroes them.
 */
using System;
using ThreeGPP_AISGStack.Utility;
using ThreeGPP_AISGStack.Protocol;
using System.Windows.Forms;

namespace ThreeGPP_AISGStack.Protocol
{
    /// <summary>
    /// Only a container for the nested payload types; an instance carries no state.
    /// </summary>
    public class ThreeGPPData
    {
        public ThreeGPPData()
        {

        }

        /// <summary>
        /// Data specific to the command Failure message
        /// </summary>
        public class FailureData
        {
            /// <summary>
            /// Deserialize casts single payload bytes straight to this enum, so each member's value
            /// must equal its code on the wire. The values are not contiguous, and a byte matching
            /// no member still casts, giving an unnamed enum value.
            /// </summary>
            public enum FAILURE_CODE
            {
                MOTOR_JAMMED = 2,
                //CHECKSUM_ERROR data field contains the sequence number (=2 octets) of the message for error reporting
                CHECKSUM_ERROR = 6,
                FAIL = 11,
                NOT_CALIBRATED = 14,
                NOT_CONFIGURED = 15,
                //HARDWARE_ERROR data field shall contain a list of unsigned bytes of which each unsigned byte contains an ALARM_CODE_CAUTION alarm code as defined in table
                HARDWARE_ERROR = 17,
                OUT_OF_RANGE = 19,
                UNKNOWN_PROCEDURE = 25,
                READ_ONLY = 29,
                UNKNOWN_PARAMETER = 30,
                WORKING_SOFTWARE_MISSING = 33,
                INVALID_FILE_CONTENT = 34,
                FORMAT_ERROR = 36,
                //UNSUPPORTED_PROCEDURE shall contain the sequence number (=2 octets) of the message for error reporting
                UNSUPPORTED_PROCEDURE = 37,
                INVALID_PROCEDURE_SEQUENCE = 38,
                NOT_RESPONDING = 39,
                DISCONNECTED = 40
            }

            /// <summary>
            /// FailCodes is filled only by Deserialize and FailureCode only by the constructor;
            /// neither method touches the other property.
            /// </summary>
            public ThreeGPPData.FailureData.FAILURE_CODE[] FailCodes { get; protected set; }
            public ThreeGPPData.FailureData.FAILURE_CODE FailureCode { get; protected set; }

            public FailureData(FAILURE_CODE failure_code)
            {
                FailureCode = failure_code;
            }

            /// <summary>
            /// Each of the first size bytes becomes one code, e.g. bytes {0x02, 0x13} with size 2
            /// give {MOTOR_JAMMED, OUT_OF_RANGE}. A size of 0 yields an empty array, rawData
            /// shorter than size throws IndexOutOfRangeException, and the method always returns
            /// true.
            /// </summary>
            public bool Deserialize(byte[] rawData, int size)
            {
                FailCodes = new ThreeGPPData.FailureData.FAILURE_CODE[size];
                for (int i = 0; i < size; i++)
                {
                    FailCodes[i] = (FAILURE_CODE)rawData[i];
                }
              return true;
            }
        }

        /// <summary>
        /// Data for INFO message
        /// </summary>
        public class InfoData
        {
            /// <summary>
            /// Plain holders; nothing here parses or checks these strings.
            /// </summary>
            public String ProdNr;
            public String SerialNr;
            public String HwVer;
            public String SwVer;

            public InfoData()
            {

            }
        }

        /// <summary>
        /// Data for TILT message
        /// </summary>
        public class TiltData
        {
            /// <summary>
            /// Stored as given; no scaling or range check happens in this class.
            /// </summary>
            public double TiltValue;

            public TiltData()
            {

            }
        }

        /// <summary>
        /// Data for ALARMSTATUS message
        /// </summary>
        public class AlarmStatusData
        {
            /// <summary>
            /// Bit-flag set built by OR-ing one flag per recognised alarm code; NONE means no
            /// recognised alarm was seen.
            /// </summary>
            public ThreeGPPType.ALARM_STATUS_FLAGS AlarmStatus;

            /// <summary>
            /// Each byte is one alarm code. AlarmStatus is reset first, so flags from an earlier
            /// call never carry over. Recognised codes OR in their flag, unknown codes are skipped,
            /// and a repeated code changes nothing because OR is idempotent. Always returns true.
            /// </summary>
            public bool Deserialize(byte[] rawData, int size)
            {
                AlarmStatus = ThreeGPPType.ALARM_STATUS_FLAGS.NONE;
                for (int i = 0; i < size; i++)
                {
                    ThreeGPPType.THREEGPP_ALARM_CODES alarm_code = (ThreeGPPType.THREEGPP_ALARM_CODES)rawData[i];
                    switch (alarm_code)
                    {
                        case ThreeGPPType.THREEGPP_ALARM_CODES.MOTOR_JAM:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MOTOR_JAM;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.NOT_CALIBRATED:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.NOT_CALIBRATED;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.NOT_CONFIGURED:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.NOT_CONFIGURED;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.HARDWARE_ERROR:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.HARDWARE_ERROR;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.ACTUATOR_INTERFERENCE:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.ACTUATOR_INTERFERENCE;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.MINOR_TMA_FAULT:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MINOR_TMA_FAULT;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.MAJOR_TMA_FAULT:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MAJOR_TMA_FAULT;
                            break;
                        case ThreeGPPType.THREEGPP_ALARM_CODES.TMA_BYPASS_MODE:
                            AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.TMA_BYPASS_MODE;
                            break;
                    }
                }
                return true;
            }

            /// <summary>
            /// Reads the payload as pairs of code byte and state byte and steps two bytes at a
            /// time; an odd trailing byte is ignored by the i + 1 &lt; size test. For example, the
            /// pairs (MOTOR_JAM code, 0x01) and (NOT_CALIBRATED code, 0x00) leave only the
            /// MOTOR_JAM flag set.
            /// </summary>
            public bool DeserializeAutonomousAlarm(byte[] rawData, int size)
            {
                AlarmStatus = ThreeGPPType.ALARM_STATUS_FLAGS.NONE;
                for (int i = 0; i + 1 < size; i += 2)
                {
                    // A zero state byte adds no flag, but it also does not clear a flag that an
                    // earlier pair in the same payload already set.
                    if (rawData[i + 1] != 0x00)
                    {
                        ThreeGPPType.THREEGPP_ALARM_CODES alarm_code = (ThreeGPPType.THREEGPP_ALARM_CODES)rawData[i];
                        switch (alarm_code)
                        {
                            case ThreeGPPType.THREEGPP_ALARM_CODES.MOTOR_JAM:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MOTOR_JAM;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.NOT_CALIBRATED:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.NOT_CALIBRATED;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.NOT_CONFIGURED:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.NOT_CONFIGURED;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.HARDWARE_ERROR:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.HARDWARE_ERROR;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.ACTUATOR_INTERFERENCE:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.ACTUATOR_INTERFERENCE;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.MINOR_TMA_FAULT:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MINOR_TMA_FAULT;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.MAJOR_TMA_FAULT:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.MAJOR_TMA_FAULT;
                                break;
                            case ThreeGPPType.THREEGPP_ALARM_CODES.TMA_BYPASS_MODE:
                                AlarmStatus |= ThreeGPPType.ALARM_STATUS_FLAGS.TMA_BYPASS_MODE;
                                break;
                        }
                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Data specific to GETFIELD and SETFIELD message
        /// </summary>
        public class FieldData
        {
            /// <summary>
            /// Serialize casts the id to one byte, so only the numeric values matter, not the order
            /// in which members are listed.
            /// </summary>
            public enum FIELD_ID
            {
                ANTENNA_MODEL = 1,
                ANTENNA_SERIAL = 2,
                ANTENNA_FREQ_BAND = 3,
                ANTENNA_BEAMWIDTH = 4,
                ANTENNA_GAIN = 5,
                ANTENNA_MAX_TILT = 6,
                ANTENNA_MIN_TILT = 7,
                INSTALL_DATE = 33,
                INSTALLER_ID = 34,
                BASESTATION_ID = 35,
                SECTOR_ID = 36,
                ANTENNA_BEARING = 37,
                MECHANICAL_TILT = 38,
                TMA_SUBUNIT_TYPE = 19,
                TMA_SUBUNIT_RXBAND = 20,
                TMA_SUBUNIT_TXBAND = 21,
                TMA_SUBUNIT_MAXGAIN = 22,
                TMA_SUBUNIT_MINGAIN = 23,
                TMA_SUBUNIT_GAINRES = 24
            }

            public FieldData()
            {

            }

            /// <summary>
            /// Base class for all the fields to be set or retrieved using GETFIELD and SETFIELD.
            /// </summary>
            public class FieldBaseType
            {
                /// <summary>
                /// The runtime type of Value (string or double) chooses the branch in Serialize and
                /// Deserialize. Deserialize replaces this object, so FieldVar must already be set,
                /// as the subclass constructors do.
                /// </summary>
                public Variable FieldVar {get; set;}
                public int Release_ID { get; set; }
                /// <summary>
                /// Settable only by subclasses, which fix it in their constructors.
                /// </summary>
                public ThreeGPPData.FieldData.FIELD_ID Field_ID { get; protected set; }

                /// <summary>
                /// Gives the fixed wire length of the string fields: ANTENNA_MODEL 15,
                /// ANTENNA_SERIAL 17, INSTALL_DATE 6, INSTALLER_ID 5, BASESTATION_ID and SECTOR_ID
                /// 32. Every other id gets 0.
                /// </summary>
                private int GetFieldLength(FIELD_ID fieldID)
                {
                    int len = 0;
                    switch (fieldID)
                    {
                        case FieldData.FIELD_ID.ANTENNA_MODEL:
                            len = 15;
                            break;
                        case FieldData.FIELD_ID.ANTENNA_SERIAL:
                            len = 17;
                            break;
                        case FieldData.FIELD_ID.INSTALL_DATE:
                            len = 6;
                            break;
                        case FieldData.FIELD_ID.INSTALLER_ID:
                            len = 5;
                            break;
                        case FieldData.FIELD_ID.BASESTATION_ID:
                            len = 32;
                            break;
                        case FieldData.FIELD_ID.SECTOR_ID:
                            len = 32;
                            break;
                        default:
                            break;
                    }
                    return len;
                }

                /// <summary>
                /// Starts with the field id as the first byte and adds the encoded value through
                /// Utils.appendToArray. If neither branch produces value bytes, data stays empty
                /// and only the id byte is returned.
                /// </summary>
                public byte[] Serialize()
                {
                    byte[] fieldData = new byte[1];
                    fieldData[0] = (byte)Field_ID;
                    byte[] data = new byte[0];
                    
                    /// Implementation as per Spec:
                    /// If the string is less than the maximum data field length, the data should be padded
                    /// to the maximum data field length, with 0x0000 NULL characters to the right.
                    /// In addition, the maximum length may not be exceeded.
                    
                    if (FieldVar.Type == typeof(string))
                    {
                        // The string is read from the current FieldVar, and its target length
                        // comes from the fixed table in GetFieldLength.
                        string fieldDataString = (string)FieldVar.Value;
                        int fieldLen = this.GetFieldLength(Field_ID);

                        // Only a non-empty string is cut and padded; an empty string is passed to
                        // stringToBytes without padding. Because an id missing from GetFieldLength
                        // has length 0, a non-empty string for such an id is cut to zero
                        // characters.
                        if (fieldDataString.Length > 0)
                        {
                            if (fieldDataString.Length > fieldLen)
                            {
                                // Example: INSTALLER_ID "ABCDEFG" (7 chars, limit 5) becomes
                                // "ABCDE" with no padding.
                                fieldDataString = fieldDataString.Substring(0, fieldLen);
                            }
                            // After the cut this difference is never negative; the guard keeps it
                            // at least 0. Example: ANTENNA_MODEL "ABC" gets 15 - 3 = 12 NUL
                            // characters.
                            int numNullPadding = fieldLen - fieldDataString.Length > 0 ? fieldLen - fieldDataString.Length : 0;
                            data = Utils.stringToBytes(fieldDataString, numNullPadding, (char)0x0000);
                        }
                        else
                        {
                            data = Utils.stringToBytes(fieldDataString);
                        }
                    }
                    else if (FieldVar.Type == typeof(double))
                    {
                        // Only the three tilt ids are encoded. Any other double field adds no
                        // value bytes.
                        int n;
                        switch (Field_ID)
                        {
                            case FieldData.FIELD_ID.ANTENNA_MAX_TILT:
                            case FieldData.FIELD_ID.ANTENNA_MIN_TILT:
                            case FieldData.FIELD_ID.MECHANICAL_TILT:
                                // Tilt is sent in tenths of a degree, and the int cast truncates
                                // toward zero.
                                n = (int)((double)FieldVar.Value * 10);
                                data = new byte[2];
                                // Written as a 16-bit little-endian two's-complement value.
                                // Example: 2.5 gives 25, i.e. {0x19, 0x00}; -1.5 gives -15, i.e.
                                // {0xF1, 0xFF}.
                                data[0] = (byte)(n & 0xFF);
                                data[1] = (byte)((n >> 8) & 0xFF);
                                break;
                        };
                    }
                    Utils.appendToArray(data, ref fieldData);

                    return fieldData;
                }

                /// <summary>
                /// Branches on the type of the current FieldVar, then replaces FieldVar with a new
                /// Variable holding the decoded value. Always returns true.
                /// </summary>
                public bool Deserialize(byte[] rawData, int size)
                {
                    if (FieldVar.Type == typeof(string))
                    {
                        // The whole rawData array is passed to Utils.bytesToString.
                        FieldVar = new Variable(Utils.bytesToString(rawData));
                    }
                    else if (FieldVar.Type == typeof(double))
                    {
                        switch (Field_ID)
                        {
                            case FieldData.FIELD_ID.ANTENNA_MAX_TILT:
                            case FieldData.FIELD_ID.ANTENNA_MIN_TILT:
                            case FieldData.FIELD_ID.MECHANICAL_TILT:
                                // Reverses the tenths scaling used by Serialize for the same three
                                // tilt ids; any other double id leaves FieldVar unchanged.
                                FieldVar = new Variable(Utils.bytesToInt16(rawData) / 10);
                                break;
                        };
                    }
                    
                    return true;
                }
            }

            /// <summary>
            ///  ANTENNA_MODEL
            /// </summary>
            public class FieldAntennaModelType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 15 characters.
                /// </summary>
                public FieldAntennaModelType(string value)
                {
                    this.Field_ID = FIELD_ID.ANTENNA_MODEL;
                    this.FieldVar = new Variable(value);
                }
            }

            /// <summary>
            /// BASESTATON_ID
            /// </summary>
            public class FieldBaseStationIDType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 32 characters.
                /// </summary>
                public FieldBaseStationIDType(string value)
                {
                    this.Field_ID = FIELD_ID.BASESTATION_ID;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// INSTALLER_ID
            /// </summary>
            public class FieldInstallerIDType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 5 characters.
                /// </summary>
                public FieldInstallerIDType(string value)
                {
                    this.Field_ID = FIELD_ID.INSTALLER_ID;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// INSTALL_DATE
            /// </summary>
            public class FieldInstallDateType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 6 characters.
                /// </summary>
                public FieldInstallDateType(string value)
                {
                    this.Field_ID = FIELD_ID.INSTALL_DATE;
                    this.FieldVar = new Variable(value);
                }
            }

            /// <summary>
            /// ANTENNA_SERIAL
            /// </summary>
            public class FieldAntennaSerialType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 17 characters.
                /// </summary>
                public FieldAntennaSerialType(string value)
                {
                    this.Field_ID = FIELD_ID.ANTENNA_SERIAL;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// SECTOR_ID
            /// </summary>
            public class FieldSectorIDType : FieldBaseType
            {
                /// <summary>
                /// Seeds a string value; Serialize cuts or pads it to 32 characters.
                /// </summary>
                public FieldSectorIDType(string value)
                {
                    this.Field_ID = FIELD_ID.SECTOR_ID;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// ANTENNA_MAX_TILT
            /// </summary>
            public class FieldMaxTiltType : FieldBaseType
            {
                /// <summary>
                /// Seeds a double value, which Serialize sends as tenths in two little-endian
                /// bytes.
                /// </summary>
                public FieldMaxTiltType (double value)
                {
                    this.Field_ID = FIELD_ID.ANTENNA_MAX_TILT;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// ANTENNA_MIN_TILT
            /// </summary>
            public class FieldMinTiltType : FieldBaseType
            {
                /// <summary>
                /// Seeds a double value, which Serialize sends as tenths in two little-endian
                /// bytes.
                /// </summary>
                public FieldMinTiltType(double value)
                {
                    this.Field_ID = FIELD_ID.ANTENNA_MIN_TILT;
                    this.FieldVar = new Variable(value);
                }
            }
            /// <summary>
            /// MECHANICAL_TILT
            /// </summary>
            public class FieldMechTiltType : FieldBaseType
            {
                /// <summary>
                /// Seeds a double value, which Serialize sends as tenths in two little-endian
                /// bytes.
                /// </summary>
                public FieldMechTiltType(double value)
                {
                    this.Field_ID = FIELD_ID.MECHANICAL_TILT;
                    this.FieldVar = new Variable(value);
                }
            }
        }
        

        public class SubUnitNoData
        {
            /// <summary>
            /// Plain holder; no range check is made on the number.
            /// </summary>
            public int SubUnitNo;
            public SubUnitNoData()
            {

            }
        }

        /// <summary>
        /// Data used in ASH message.
        /// All the specfic ASH DataGroup classes will inherit from this base class
        /// </summary>
        public class ASHDataGroupBase
        {
            /// <summary>
            /// Starts empty and is never set inside this class.
            /// </summary>
            public string errorString_Message = string.Empty;

            // Added for failure data to be retrieved for each DataGroup, by inheritance
            protected FailureData failureData_Object;
            /// <summary>
            /// Null until SetFailureData is called, so readers must check it for null.
            /// </summary>
            public FailureData FailureData_Object { get { return failureData_Object; } }
            
            // If any failure and corresponding failure data is to be created by the
            // ASHDataGroup to be sent, use this function
            public void SetFailureData(FailureData.FAILURE_CODE failCode)
            {
                // Each call replaces any earlier failure object instead of adding to it.
                failureData_Object = new FailureData(failCode);
            }
        }
        
        public class ASHDataObjectCount : ASHDataGroupBase
        {
            /// <summary>
            /// Plain fields with no checks; the type and count are set by whoever builds the group.
            /// </summary>
            public ASHMessage.ASH_DATAOBJECT_TYPE ASHDataObjectType;
            public int ASHDataCount;
        }

        /// <summary>
        /// Class used to request or submit data using ASH Communication ( excluding Configuration Data which is handled by ASHSystemConfigDataClass)
        /// </summary>
        public class ASHDataClass : ASHDataGroupBase
        {
            /// <summary>
            /// The type, record number and buffer are plain public fields; this class neither
            /// validates nor copies the buffer.
            /// </summary>
            public ASHMessage.ASH_DATAOBJECT_TYPE ASHDataObjectType;
            public int ASHDataRecordNum;
            public byte[] ASHDataBuffer;
        }

        /// <summary>
        /// Class used to request or submit configuration data using ASH Communication for System Configuration (This is mainly the RCP, Devie & RET Configuration data)
        /// </summary>
        public class ASHSystemConfigDataClass : ASHDataGroupBase
        {
            /// <summary>
            /// SystemDataType is a single raw byte, and SystemDataBuffer is held by reference
            /// without copying.
            /// </summary>
            public ASHMessage.ASH_DATAOBJECT_TYPE ASHDataObjectType;
            public byte SystemDataType;
            public byte[] SystemDataBuffer;
        }

        /// <summary>
        /// Data specific to file download
        /// </summary>
        public class DownloadData
        {
            //file to be downloaded from the RET
            public byte[] downloadFileData { get; set; }
            //number of bytes of the file transferred to the RET
            public int bytesTransferred { get ; set; }
            //total number of bytes of the file to be transferred to the RET
            public int totalBytes { get; set; }
            //filename
            public string downloadFileName { get; set; }
            //file to be downloaded along with full path, used as identifier
            public string SelectedFile { get; set; }
            /// <summary>
            /// These counters start at 0 in the constructor and return to 0 in ResetData; nothing
            /// in this class advances them.
            /// </summary>
            public int idx { get; set; }
            public int SegNum { get; set; }
            public int BlockNum { get; set; }
            public int BlockLen { get; set; }
            public int BlockBytesTransferred { get; set; }
            public int SegmentLength { get; set; }

            /// <summary>
            /// The constructor does not set this, and ResetData does not clear it, so it stays null
            /// until assigned and keeps its value across resets.
            /// </summary>
            public ThreeGPPData.FailureData FailureData {get; set;}

            /// <summary>
            /// Sets the same starting state that ResetData later restores.
            /// </summary>
            public DownloadData()
            {
                downloadFileData = null;
                bytesTransferred = 0;
                totalBytes = 0;
                BlockBytesTransferred = SegmentLength = BlockLen = BlockNum = SegNum = idx = 0;
                downloadFileName = SelectedFile = string.Empty;
            }

            /// <summary>
            /// check if the download is in porgress
            /// </summary>
            /// <returns></returns>
            public bool IsDownloadInProgress()
            {
                // True only when file bytes are present and fewer than totalBytes have been sent.
                // Example: a 1000-byte file with 400 bytes sent gives true, and sent equal to
                // total gives false. A null or empty buffer gives false whatever the counters say.
                bool isDownloadProgress = false;
                if (this.downloadFileData != null && this.downloadFileData.Length != 0)
                {
                    if (this.bytesTransferred < this.totalBytes)
                    {
                        isDownloadProgress = true;
                    }
                }
                return isDownloadProgress;
            }

            /// <summary>
            /// reset the download data
            /// </summary>
            public void ResetData()
            {
                // Restores the constructor's state, except FailureData, which is kept.
                downloadFileData = null;
                bytesTransferred = 0;
                totalBytes = 0;
                downloadFileName = SelectedFile = string.Empty;
                BlockBytesTransferred = SegmentLength = BlockLen = BlockNum = SegNum = idx = 0;
            }
        }

        public class GetProductDateData
        {
            /// <summary>
            /// Holds the message state alongside the production date string; neither value is
            /// checked here.
            /// </summary>
            public ProtocolMessage.STATE_GETPRODUCT_DATE MessageState;
            public String ProductionDateStr;
            public GetProductDateData()
            {

            }

        }
    }
}
