/*
 * Defines the vendor-specific manual-modify requests: factory-mode unlock and lock, ASH data
 * count, read and write, and system configuration get and set. Each class sets VendorCommand in
 * every constructor and may append optional octets in Serialize after the base frame. Deserialize
 * runs the base check first, then reads the reply payload that follows the first three octets. A
 * failure turns into a FailureData in retDataObj, which GetThreeGPPData returns. Successful
 * replies either fill the caller-supplied data object or leave retDataObj unchanged. ASH_Data or
 * ASH_SystemConfigData must be set before Serialize or Deserialize reads them.
 */
using System;

using static ThreeGPP_AISGStack.Protocol.ProtocolMessage;
namespace ThreeGPP_AISGStack.Protocol.ASHMessage
{
    /// <summary>
    /// Unlock request. It sends the base frame unchanged and treats a nonzero first payload octet
    /// as failure.
    /// </summary>
    public class UnlockFactoryMode : VendorSpecificMessage
    {
        private object retDataObj;

        public UnlockFactoryMode()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_UNLOCK_FACTORY_MODE;
        }

        public UnlockFactoryMode(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_UNLOCK_FACTORY_MODE;
        }

        public UnlockFactoryMode(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_UNLOCK_FACTORY_MODE;
        }

        public override byte[] Serialize()
        {
            return base.Serialize();
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            // The payload is read only after the base Deserialize accepts the frame. A frame of
            // three octets or fewer cannot be indexed and throws.
            bool isValid = base.Deserialize(buff, size);
            if (isValid)
            {
                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));

                // A nonzero status octet gives a plain FailureData without details. On success
                // nothing is stored, so GetThreeGPPData returns whatever retDataObj already held,
                // which is null on a fresh instance.
                if (data[0] != 0)
                {
                    ThreeGPPData.FailureData failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                    retDataObj = failureData;
                    return isValid;
                }
            }
            else
            {
                ThreeGPPData.FailureData failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }

    /// <summary>
    /// Lock request. Unlike unlock, it appends one constant octet, and on failure it passes the
    /// reply payload to FailureData.
    /// </summary>
    public class LockFactoryMode : VendorSpecificMessage
    {
        private object retDataObj;

        public LockFactoryMode()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_LOCK_FACTORY_MODE;
        }

        public LockFactoryMode(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_LOCK_FACTORY_MODE;
        }

        public LockFactoryMode(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_LOCK_FACTORY_MODE;
        }

        public override byte[] Serialize()
        {
            byte[] buff = base.Serialize();

            // The constant 0x41 always follows the base frame for this command.
            ThreeGPP_AISGStack.Utility.Utils.appendToArray(new byte[] { 0x41 }, ref buff);

            return buff;
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            bool isValid = base.Deserialize(buff, size);

            if (isValid)
            {
                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));

                if (data[0] != 0)
                {
                    ThreeGPPData.FailureData failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                    // Passes the payload, starting with its status octet, to FailureData with a
                    // size argument of 2.
                    failureData.Deserialize(data, 2);
                    retDataObj = failureData;
                    return isValid;
                }
            }
            else
            {
                ThreeGPPData.FailureData failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }

    }

    /// <summary>
    /// Asks how many data objects of one type the device holds. ASH_Data supplies the type, and
    /// Deserialize writes the count back into the same object.
    /// </summary>
    public class GetCountOfASHDataMessage : VendorSpecificMessage
    {
        private object retDataObj;
        public ThreeGPPData.ASHDataObjectCount ASH_Data { get; set; }

        public GetCountOfASHDataMessage()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_DATA_COUNT;
            // The timeout is set to 180000 ms, three minutes, in every constructor, because it is
            // not inherited from a shared one.
            Timeout_msec = 180000; //180sec;
        }

        public GetCountOfASHDataMessage(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_DATA_COUNT;
            Timeout_msec = 180000; //180sec;
        }

        public GetCountOfASHDataMessage(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_DATA_COUNT;
            Timeout_msec = 180000; //180sec;
        }

        public override byte[] Serialize()
        {
            // A type of 0 sends the base frame with no type octet. Any other type adds that one
            // octet, for example type 3 appends 0x03.
            if (ASH_Data.ASHDataObjectType != 0)
            {
                byte[] buff = base.Serialize();

                //append input Optional Data for Antenna response
                ThreeGPP_AISGStack.Utility.Utils.appendToArray(new byte[] { (byte)ASH_Data.ASHDataObjectType }, ref buff);

                return buff;
            }
            return (base.Serialize());
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            ThreeGPPData.FailureData failureData = null;
            bool isValid = base.Deserialize(buff, size);
            if (isValid)
            {

                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));

                // The reply must echo the requested type in octet 0. A mismatch counts as failure
                // even when the frame itself is valid.
                if (data[0] == (byte)ASH_Data.ASHDataObjectType)
                {
                    // Octet 1 is the status. Zero means octet 2 holds the count.
                    if (data[1] != 0)
                    {
                        failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                        failureData.Deserialize(data, 2);
                    }
                    else
                    {
                        // The count is a single octet, so it ranges from 0 to 255; a payload of
                        // [type, 0, 5] stores 5 and returns ASH_Data as the result.
                        ASH_Data.ASHDataCount = data[2];
                        retDataObj = ASH_Data;
                    }
                }
                else
                {
                    failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                }
            }
            else
            {
                failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
            }

            // All three failure paths are merged here, so retDataObj is replaced only on failure
            // or by the success branch above.
            if (failureData != null)
            {
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }

    /// <summary>
    /// Reads one data object of the given type. The constructor flag picks the first-object or
    /// next-object command, so callers walk the objects by sending one first request followed by
    /// next requests.
    /// </summary>
    public class GetASHDataMessage : VendorSpecificMessage
    {
        private object retDataObj;
        public ThreeGPPData.ASHDataClass ASH_Data { get; set; }

        private bool isGetFirstData { get; set; }

        public GetASHDataMessage(bool _isGetFirst)
        {
            if (_isGetFirst)
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_FIRST_ASH_DATA;
            else
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_NEXT_ASH_DATA;

            Timeout_msec = 180000; //180sec;
        }

        public GetASHDataMessage(bool _isGetFirst, InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            if (_isGetFirst)
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_FIRST_ASH_DATA;
            else
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_NEXT_ASH_DATA;

            Timeout_msec = 180000; //180sec;
        }

        public GetASHDataMessage(bool _isGetFirst, string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            if (_isGetFirst)
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_FIRST_ASH_DATA;
            else
                VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_NEXT_ASH_DATA;

            Timeout_msec = 180000; //180sec;
        }

        public override byte[] Serialize()
        {
            if (ASH_Data.ASHDataObjectType != 0)
            {
                byte[] buff = base.Serialize();

                //append input Optional Data for Antenna response
                ThreeGPP_AISGStack.Utility.Utils.appendToArray(new byte[] { (byte)ASH_Data.ASHDataObjectType }, ref buff);

                return buff;
            }
            return (base.Serialize());
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            bool isValid = base.Deserialize(buff, size);

            ThreeGPPData.FailureData failureData = null;
            if (isValid)
            {

                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));
                // Same echo and status layout as the count reply: octet 0 is the type and octet 1
                // is the status.
                if (data[0] == (byte)ASH_Data.ASHDataObjectType)
                {
                    if (data[1] != 0)
                    {
                        failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                        failureData.Deserialize(data, 2);
                    }
                    else
                    {
                        // Everything after the two header octets becomes the object data. For
                        // example, payload [type, 0, 0xA, 0xB, 0xC] gives a three-octet
                        // ASHDataBuffer.
                        ASH_Data.ASHDataBuffer = new Byte[data.Length - 2];
                        Array.Copy(data, 2, ASH_Data.ASHDataBuffer, 0, data.Length - 2);
                        retDataObj = ASH_Data;
                    }
                }
                else
                {
                    failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                } 

            }
            else
            {
                failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
            }

            if (failureData != null)
            {
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }

    /// <summary>
    /// Writes one data object. The outgoing payload is the type octet followed by
    /// ASH_Data.ASHDataBuffer.
    /// </summary>
    public class SetASHDataMessage : VendorSpecificMessage
    {
        private object retDataObj;
        public ThreeGPPData.ASHDataClass ASH_Data { get; set; }

        public SetASHDataMessage()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_DATA;
        }

        public SetASHDataMessage(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_DATA;
        }

        public SetASHDataMessage(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_DATA;
        }

        public override byte[] Serialize()
        {
            if (ASH_Data.ASHDataObjectType != 0)
            {
                byte[] buff = base.Serialize();

                // Builds type plus data in one array, so a 4-octet buffer adds 5 octets to the
                // frame. ASHDataBuffer must not be null when the type is nonzero.
                byte[] tempBuff = new byte[ASH_Data.ASHDataBuffer.Length + 1];
                tempBuff[0] = (byte)ASH_Data.ASHDataObjectType;
                Array.Copy(ASH_Data.ASHDataBuffer, 0, tempBuff, 1, ASH_Data.ASHDataBuffer.Length);
                //append input Optional Data for Antenna response
                ThreeGPP_AISGStack.Utility.Utils.appendToArray(tempBuff, ref buff);

                return buff;
            }
            return (base.Serialize());
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            ThreeGPPData.FailureData failureData = null;
            bool isValid = base.Deserialize(buff, size);

            if (isValid)
            {
                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));
                // A matching type with status 0 stores no result object. Only mismatches and
                // nonzero statuses set retDataObj.
                if (data[0] == (byte)ASH_Data.ASHDataObjectType)
                {

                    if (data[1] != 0)
                    {
                        failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                        failureData.Deserialize(data, 2);
                    }
                }
                else
                {
                    failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                }


            }
            else
            {
                failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
            }

            if (failureData != null)
            {
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }

    /// <summary>
    /// Reads one system configuration value selected by GetDataPICode. The decoded value goes to
    /// ASHSystemData, while retDataObj only ever receives FailureData.
    /// </summary>
    public class GetASHSystemConfigData : VendorSpecificMessage
    {
        private object retDataObj;
        public ASH_SYSTEM_CONFIG_DATA_PI GetDataPICode;
        public Object ASHSystemData { get; set; }

        public GetASHSystemConfigData()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_SYSTEM_CONFIG_DATA;
        }

        public GetASHSystemConfigData(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_SYSTEM_CONFIG_DATA;
        }

        public GetASHSystemConfigData(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_GET_ASH_SYSTEM_CONFIG_DATA;
        }

        public override byte[] Serialize()
        {
            // Only these three parameter codes are appended to the request. Any other value,
            // including the field's default, sends the base frame alone.
            if (GetDataPICode == ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES || GetDataPICode == ASH_SYSTEM_CONFIG_DATA_PI.UNDER_VOLTAGE_PROTECT_LIMIT
                || GetDataPICode == ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL)
            {
                byte[] buff = base.Serialize();

                ThreeGPP_AISGStack.Utility.Utils.appendToArray(new byte[] { (byte)GetDataPICode }, ref buff);

                return buff;
            }
            return (base.Serialize());
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            ThreeGPPData.FailureData failureData = null;
            bool isValid = base.Deserialize(buff, size);

            if (isValid)
            {
                // Cleared on each accepted frame, so a stale value from an earlier reply never
                // survives a new one.
                ASHSystemData = null;
                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));
                // On success the reply layout is status, parameter code, value length, value. A
                // nonzero status goes to the failure branch below.
                if (data[0] == 0)
                {
                    switch ((ASH_SYSTEM_CONFIG_DATA_PI)data[1])
                    {
                        case ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES:
                            // A length of 1 stores the value as a single boxed byte. Any other
                            // length leaves ASHSystemData null without reporting failure.
                            if (data[2] == 1)
                            {
                                ASHSystemData = data[3];
                            }
                            else
                            {
                                ASHSystemData = null;
                            }
                            break;
                        case ASH_SYSTEM_CONFIG_DATA_PI.UNDER_VOLTAGE_PROTECT_LIMIT:
                            // This parameter carries two octets. For example, [0, code, 2, x, y]
                            // stores a new byte array {x, y}; other lengths give null.
                            if (data[2] == 2)
                            {
                                byte[] tmp = new byte[2];
                                Array.Copy(data, 3, tmp, 0, 2);
                                ASHSystemData = tmp;
                            }
                            else
                            {
                                ASHSystemData = null;
                            }
                            break;
                        case ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL:
                            if (data[2] == 1)
                            {
                                ASHSystemData = data[3];
                            }
                            else
                            {
                                ASHSystemData = null;
                            }
                            break;
                        // An unknown parameter code is a failure without details, and
                        // ASHSystemData stays null.
                        default:
                            failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                            break;
                    }
                }
                else
                {
                    failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                    failureData.Deserialize(data, 2);
                }


            }
            else
            {
                failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
            }

            if (failureData != null)
            {
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }

    /// <summary>
    /// Writes a system configuration value. Only the parameter handled in Serialize adds data; for
    /// any other SystemDataType the base frame is sent alone.
    /// </summary>
    public class SetASHSystemConfigMessage : VendorSpecificMessage
    {
        private object retDataObj;
        public ThreeGPPData.ASHSystemConfigDataClass ASH_SystemConfigData { get; set; }
        public Object ASHSystemData { get; set; }

        public SetASHSystemConfigMessage()
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_SYSTEM_CONFIG_DATA;
        }

        public SetASHSystemConfigMessage(InvokeEventDelegate newDelegate)
            : base(newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_SYSTEM_CONFIG_DATA;
        }

        public SetASHSystemConfigMessage(string deviceID, InvokeEventDelegate newDelegate)
            : base(deviceID, newDelegate)
        {
            VendorCommand = (int)ThreeGPPType.VENDOR_SPECIFIC_MANUAL_MODIFY_COMMAND.AISG_SET_ASH_SYSTEM_CONFIG_DATA;
        }

        public override byte[] Serialize()
        {
            // ASH_SystemConfigData is dereferenced here before the inner null checks, so it must
            // be set.
            if (ASH_SystemConfigData.SystemDataType == (int)ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL)
            {
                byte[] buff = base.Serialize();

                // Appends three octets: the parameter code, the length 1, and the first octet of
                // SystemDataBuffer, or 0 when that buffer is null.
                ThreeGPP_AISGStack.Utility.Utils.appendToArray(new byte[] {(int)ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL,1,ASH_SystemConfigData!=null&&ASH_SystemConfigData.SystemDataBuffer!=null?ASH_SystemConfigData.SystemDataBuffer[0]:(Byte)0}, ref buff);

                return buff;
            }
            return (base.Serialize());
        }

        /// <summary>
        /// RCU -> ASH
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            ThreeGPPData.FailureData failureData = null;
            bool isValid = base.Deserialize(buff, size);
            if (isValid)
            {
                ASHSystemData = null;

                byte[] data = new byte[size - 3];
                Array.Copy(buff, 3, data, 0, (size - 3));
                // Only a status octet is checked. Success leaves both retDataObj and ASHSystemData
                // unset, because ASHSystemData was just cleared to null.
                if (data[0] != 0)
                {
                    failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
                    failureData.Deserialize(data, 2);
                }
            }
            else
            {
                failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
            }

            if (failureData != null)
            {
                retDataObj = failureData;
            }

            return isValid;
        }

        public override object GetThreeGPPData()
        {
            return (retDataObj);
        }
    }
}
