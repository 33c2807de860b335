/*
 * Reads and writes the metadata header of a binary antenna configuration file. The header holds a
 * fixed ASCII block (signature, identifier, version, timestamp, database version), a variable
 * user-data area made of tag-length-value records, and a trailing block with a CRC-32, the total
 * file size and a block count. SerializeData writes the header from the fields. DeSerializeData
 * fills the fields back from a file's bytes and keeps what follows as the payload, and
 * Validate_ACF_Header then checks identifier, size and CRC against that same file. All of these
 * share userdata_bytes, so user data must be final before UpdateFileSize and SerializeData run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NordeVan
{
    public class LCAC_BinayFileHeader
    {
        #region CTURE Header variables
        /// <summary>
        /// Default is 11 characters, which SerializeData writes whole; after DeSerializeData this
        /// holds the full 23-byte leading field, with signature and padding, which is why
        /// SerializeData then takes Substring(5, 11).
        /// </summary>
        private string identifier = "CPCOMMRET2S";
        /// <summary>
        /// Eleven characters, matching the 11-byte field that DeSerializeData reads back.
        /// </summary>
        private string version = "001.000.000";
        /// <summary>
        /// Set only by DeSerializeData (12 characters); SerializeData stamps the current time
        /// instead of writing this value.
        /// </summary>
        private string strDateTime = string.Empty;
        /// <summary>
        /// Written as one byte by Convert.ToByte, so '8' is stored as 56 and read back by
        /// Convert.ToChar.
        /// </summary>
        private char db_Version = '8';
        #endregion

        #region TLV Header variables
        /// <summary>
        /// Written straight after the user data; DeSerializeData skips this byte without checking
        /// it.
        /// </summary>
        byte headerID = 0xfe;
        /// <summary>
        /// Set by UpdateCRCForBytes or DeSerializeData and written as four little-endian bytes.
        /// </summary>
        private uint crcValue = 0;
        /// <summary>
        /// Total file length, header plus payload; Validate_ACF_Header requires it to equal the
        /// length of the bytes it is given.
        /// </summary>
        private uint fileSize = 0;
        /// <summary>
        /// Written and read as two little-endian bytes.
        /// </summary>
        public short numberBlocks = 0;
        #endregion

        /// <summary>
        /// Fixed header bytes: 47 leading (23 identifier, 11 version, 12 timestamp, 1 database
        /// version) plus 11 trailing (1 header ID, 4 CRC, 4 size, 2 blocks) = 58. Every length
        /// calculation adds 2 for the user-data length field, so a header is 60 bytes plus the user
        /// data.
        /// </summary>
        public static int DATA_HDR_SIZE = 58;

        #region user Data
        /// <summary>
        /// User data as records of one tag byte, a two-byte little-endian length and that many
        /// value bytes. The 160 record from the UserData_Bytes setter is expected first, with 161
        /// and 165 records appended after it. Starts empty, so a header without user data
        /// serializes a zero length.
        /// </summary>
        byte[] userdata_bytes = new byte[0];
        private const byte userdata_LowHighFreq_PI = 160;
        private const byte userdata_NumSBTPorts_PI = 161;
        private const byte userdata_ControlData_PI = 165;
        /// <summary>
        /// Sub-tags inside the 165 record; each is followed by a single length byte, not two.
        /// </summary>
        private const byte ControlData_PI_ShipOffset = 1;
        private const byte ControlData_PI_Retmap = 2;
        private const byte ControlData_PI_Sbtmap = 3;
        private const byte ControlData_PI_Ailpmap = 4;
        private const byte ControlData_PI_pn = 5;
        private const byte ControlData_PI_type = 6;
        #endregion

        #region properties
        public string Identifier
        {
            get { return identifier; }
        }

        public string Version
        {
            get { return version; }
        }

        public string DateTimeStr
        {
            get { return strDateTime; }
        }

        public char DB_Version
        {
            get { return db_Version; }
        }

        public uint CRCValue
        {
            get { return crcValue; }
        }

        public uint FileSize
        {
            get { return fileSize; }
        }

        public short NumberBlocks
        {
            get { return numberBlocks; }
        }

        public byte[] UserData_Bytes
        {
            // Returns a copy of everything after the first three bytes: the value of the leading
            // 160 record plus any records appended after it. Returns null when fewer than three
            // bytes are held.
            get
            {
                if (userdata_bytes != null && userdata_bytes.Length >= 3)
                {
                    byte[] userDataBytes = new byte[userdata_bytes.Length - 3];
                    Buffer.BlockCopy(userdata_bytes, 3, userDataBytes, 0, userDataBytes.Length);
                    return userDataBytes;
                }
                else
                {
                    return null;
                }
            }
            // Replaces the whole array with one 160 record, so it must run before
            // SetUserData_NumSBTPorts and SetUserData_FromControlData or their records are lost.
            // An empty value leaves the array unchanged; 8 bytes give [160, 8, 0, then the 8
            // bytes], 11 in all.
            set
            {
                int length = value.Length;
                if (length > 0)
                {
                    userdata_bytes = new byte[length + 3];
                    int index = 0;
                    userdata_bytes[index++] = userdata_LowHighFreq_PI;
                    userdata_bytes[index++] = (byte)(length & 0xff);
                    userdata_bytes[index++] = (byte)((length >> 8) & 0xff);
                    Buffer.BlockCopy(value, 0, userdata_bytes, index, length);
                }
            }
        }

        /// <summary>
        /// Appends the 4-byte record 161, 1, 0, numPorts; each call appends another, and
        /// GetUserData_NumSBTPorts returns the first.
        /// </summary>
        public void SetUserData_NumSBTPorts(byte numPorts)
        {
            int index = userdata_bytes.Length;
            Array.Resize(ref userdata_bytes, index + 4);
            userdata_bytes[index++] = userdata_NumSBTPorts_PI;
            userdata_bytes[index++] = 1;
            userdata_bytes[index++] = 0;
            userdata_bytes[index++] = numPorts;
        }

        public byte GetUserData_NumSBTPorts()
        {
            byte numPorts = 0;
            int length = userdata_bytes.Length;
            // Checks every byte position rather than stepping record by record: the first 161 byte
            // followed by length bytes 1 and 0 and a value byte decides. Returns 0 when none is
            // found.
            for (int index = 0; index < length; index++)
            {
                if (userdata_bytes[index] == userdata_NumSBTPorts_PI && index + 3 < length)
                {
                    if (((short)(userdata_bytes[index + 1] & 0xff) | (short)((userdata_bytes[index + 2] & 0xff) << 8)) == 1)
                    {
                        numPorts = userdata_bytes[index + 3];
                        break;
                    }
                }
            }
            return numPorts;
        }

        #region NGCRControlDataModel User Data handlers
        /// <summary>
        /// Appends one 165 record built from the model. Nothing is added when the model is null or
        /// any of the four maps is null or empty; the PN and Type strings may be empty.
        /// </summary>
        public void SetUserData_FromControlData(NGCRControlDataModel ngcrControlData)
        {
            if (ngcrControlData == null)
            {
                return;
            }

            if (ngcrControlData.ShipOffsetTilt != null && ngcrControlData.ShipOffsetTilt.Length > 0
                && ngcrControlData.RetMap != null && ngcrControlData.RetMap.Length > 0
                && ngcrControlData.SbtMap != null && ngcrControlData.SbtMap.Length > 0
                && ngcrControlData.AilpMap != null && ngcrControlData.AilpMap.Length > 0)
            {
            }
            else
            {
                return;
            }

            // 15 = 3 flag bytes + 6 sub-records × (tag + length byte). For example, maps of 1, 2,
            // 1 and 1 characters with empty PN and Type give 20 bytes, and 23 once wrapped in the
            // 165 header.
            byte[] data = new byte[ 15 + (ngcrControlData.ShipOffsetTilt != null ? ngcrControlData.ShipOffsetTilt.Length : 0)
                                        + (ngcrControlData.RetMap != null ? ngcrControlData.RetMap.Length : 0)
                                        + (ngcrControlData.SbtMap != null ? ngcrControlData.SbtMap.Length : 0)
                                        + (ngcrControlData.AilpMap != null ? ngcrControlData.AilpMap.Length : 0)
                                        + (ngcrControlData.PN_Str != null ? ngcrControlData.PN_Str.Length : 0)
                                        + (ngcrControlData.Type_Str != null ? ngcrControlData.Type_Str.Length : 0)
                                   ];
            int startIndx = 0;
            data[startIndx++] = (byte)ngcrControlData.SBTPortsPresent;
            data[startIndx++] = (byte)ngcrControlData.PosSensorAvail;
            // BeamMasterAvail packs the BeamMaster string: "1;0;1" has 3 entries, giving (3 << 4)
            // | bit 0 | bit 2 = 0x35.
            data[startIndx++] = (byte)ngcrControlData.BeamMasterAvail;
            data[startIndx++] = ControlData_PI_ShipOffset;
            // The length byte keeps only the low 8 bits of the string length. ASCII encoding
            // yields one byte per character, so the count matches the bytes copied; characters
            // outside ASCII become '?'.
            data[startIndx++] = (byte)(ngcrControlData.ShipOffsetTilt != null ? ngcrControlData.ShipOffsetTilt.Length : 0);
            if (ngcrControlData.ShipOffsetTilt != null && ngcrControlData.ShipOffsetTilt.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.ShipOffsetTilt), 0, data, startIndx, ngcrControlData.ShipOffsetTilt.Length);
                startIndx += ngcrControlData.ShipOffsetTilt.Length;
            }

            data[startIndx++] = ControlData_PI_Retmap;
            data[startIndx++] = (byte)(ngcrControlData.RetMap != null ? ngcrControlData.RetMap.Length : 0);
            if (ngcrControlData.RetMap != null && ngcrControlData.RetMap.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.RetMap), 0, data, startIndx, ngcrControlData.RetMap.Length);
                startIndx += ngcrControlData.RetMap.Length;
            }

            data[startIndx++] = ControlData_PI_Sbtmap;
            data[startIndx++] = (byte)(ngcrControlData.SbtMap != null ? ngcrControlData.SbtMap.Length : 0);
            if (ngcrControlData.SbtMap != null && ngcrControlData.SbtMap.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.SbtMap), 0, data, startIndx, ngcrControlData.SbtMap.Length);
                startIndx += ngcrControlData.SbtMap.Length;
            }

            data[startIndx++] = ControlData_PI_Ailpmap;
            data[startIndx++] = (byte)(ngcrControlData.AilpMap != null ? ngcrControlData.AilpMap.Length : 0);
            if (ngcrControlData.AilpMap != null && ngcrControlData.AilpMap.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.AilpMap), 0, data, startIndx, ngcrControlData.AilpMap.Length);
                startIndx += ngcrControlData.AilpMap.Length;
            }

            // PN and Type are always written, as tag plus zero length when empty.
            data[startIndx++] = ControlData_PI_pn;
            data[startIndx++] = (byte)(ngcrControlData.PN_Str != null ? ngcrControlData.PN_Str.Length : 0);
            if (ngcrControlData.PN_Str != null && ngcrControlData.PN_Str.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.PN_Str), 0, data, startIndx, ngcrControlData.PN_Str.Length);
                startIndx += ngcrControlData.PN_Str.Length;
            }

            data[startIndx++] = ControlData_PI_type;
            data[startIndx++] = (byte)(ngcrControlData.Type_Str != null ? ngcrControlData.Type_Str.Length : 0);
            if (ngcrControlData.Type_Str != null && ngcrControlData.Type_Str.Length > 0)
            {
                Buffer.BlockCopy(UTF8Encoding.ASCII.GetBytes(ngcrControlData.Type_Str), 0, data, startIndx, ngcrControlData.Type_Str.Length);
                startIndx += ngcrControlData.Type_Str.Length;
            }

            // Wraps the data in a 165 record header and appends it after existing records.
            // Repeated calls append more records, and UpdateControlData_FromUserData reads only
            // the first.
            int startTLVIndx = userdata_bytes.Length;
            int len = data.Length;
            Array.Resize(ref userdata_bytes, startTLVIndx + 3 + len);
            userdata_bytes[startTLVIndx++] = userdata_ControlData_PI;
            userdata_bytes[startTLVIndx++] = (byte)(len & 0xff);
            userdata_bytes[startTLVIndx++] = (byte)((len >> 8) & 0xff); ;
            Buffer.BlockCopy(data, 0, userdata_bytes, startTLVIndx, len);
        }

        /// <summary>
        /// Finds the first 165 record and fills the model from it in write order. Fields absent
        /// from the record, or with zero length, keep their current values.
        /// </summary>
        public void UpdateControlData_FromUserData(ref NGCRControlDataModel ngcrControlData)
        {
            int userDataLen = userdata_bytes.Length;
            int startIndx = -1;
            // Steps by 3 plus each record's length; the condition index + 2 < length ensures both
            // length bytes exist before they are read.
            for (int index = 0; index + 2 < userDataLen; index += 3 + ((userdata_bytes[index + 1] & 0xff) | ((userdata_bytes[index + 2] & 0xff) << 8)))
            {
                if (userdata_bytes[index] == userdata_ControlData_PI)
                {
                    startIndx = index + 1;
                    break;
                }
            }
            // No 165 record leaves the model untouched.
            if (startIndx == -1 || startIndx + 2 > userDataLen)
            {
                return;
            }

            short length = (short)(userdata_bytes[startIndx++] & 0xff);
            length |= (short)((userdata_bytes[startIndx++] & 0xff) << 8);

            // Clamps the end so a stated length running past the array stops parsing at the array
            // end.
            int endIndx = startIndx + length;
            if (endIndx > userDataLen)
            {
                endIndx = userDataLen;
            }

            // The three flag bytes come first, each read only while bytes remain.
            if (startIndx < endIndx)
            {
                ngcrControlData.SBTPortsPresent = userdata_bytes[startIndx++];
            }
            if (startIndx < endIndx)
            {
                ngcrControlData.PosSensorAvail = userdata_bytes[startIndx++];
            }
            if (startIndx < endIndx)
            {
                ngcrControlData.BeamMasterAvail = userdata_bytes[startIndx++];
            }

            while (startIndx < endIndx)
            {
                byte param_id = userdata_bytes[startIndx++];
                byte[] byteData = null;
                byte byteLen = 0;
                if (param_id == ControlData_PI_ShipOffset ||
                    param_id == ControlData_PI_Retmap ||
                    param_id == ControlData_PI_Sbtmap ||
                    param_id == ControlData_PI_Ailpmap ||
                    param_id == ControlData_PI_pn ||
                    param_id == ControlData_PI_type)
                {
                    // A length byte is read only when at least one byte follows it, so it can be
                    // followed by a value. Otherwise, and for unknown tags, byteLen stays 0 and
                    // the loop moves on one byte, treating the next byte as a tag.
                    if (startIndx + 1 < endIndx)
                    {
                        byteLen = userdata_bytes[startIndx++];
                    }
                }

                // A length longer than the remaining bytes stops parsing; fields already assigned
                // keep their new values.
                if (byteLen > endIndx - startIndx)
                {
                    break;
                }

                if (byteLen > 0)
                {
                    byteData = new byte[byteLen];
                    Buffer.BlockCopy(userdata_bytes, startIndx, byteData, 0, byteLen);
                    startIndx += byteLen;
                    if (param_id == ControlData_PI_ShipOffset)
                    {
                        // Decoded with Encoding.Default, while SetUserData_FromControlData encodes
                        // with ASCII.
                        ngcrControlData.ShipOffsetTilt = Encoding.Default.GetString(byteData);
                    }
                    else if (param_id == ControlData_PI_Retmap)
                    {
                        ngcrControlData.RetMap = Encoding.Default.GetString(byteData);
                    }
                    else if (param_id == ControlData_PI_Sbtmap)
                    {
                        ngcrControlData.SbtMap = Encoding.Default.GetString(byteData);
                    }
                    else if (param_id == ControlData_PI_Ailpmap)
                    {
                        ngcrControlData.AilpMap = Encoding.Default.GetString(byteData);
                    }
                    else if (param_id == ControlData_PI_pn)
                    {
                        ngcrControlData.PN_Str = Encoding.Default.GetString(byteData);
                    }
                    else if (param_id == ControlData_PI_type)
                    {
                        ngcrControlData.Type_Str = Encoding.Default.GetString(byteData);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region data bytes
        /// <summary>
        /// Everything after the header, set by DeSerializeData; null until then.
        /// </summary>
        byte[] dataProcess_bytes = null;

        public byte[] DataProcess_Bytes
        {
            get { return dataProcess_bytes; }
        }

        #endregion

        #region Methods
        public LCAC_BinayFileHeader()
        {
        }

        /// <summary>
        /// Builds only the header, in a buffer sized 60 plus the user-data length. It writes the
        /// current crcValue and fileSize, so UpdateCRCForBytes and UpdateFileSize must run first.
        /// </summary>
        public byte[] SerializeData()
        {
            int userDataLen = userdata_bytes != null ? userdata_bytes.Length : 0;
            DataBuffer headerBuffer = new DataBuffer(DATA_HDR_SIZE + 2 + userDataLen);
            //Add HeaderSignature
            headerBuffer.AddData((byte)'C');
            headerBuffer.AddData((byte)'A');
            headerBuffer.AddData((byte)'C');
            headerBuffer.AddData((byte)'M');
            headerBuffer.AddData((byte)0xFE);
            // A deserialized identifier starts with the signature and 0xFE, so the 11 characters
            // after them are taken; otherwise the stored identifier is written as it stands.
            headerBuffer.AddData(Identifier.StartsWith("CACM") ? Identifier.Substring(5, 11) : Identifier);//23
            // These seven zero bytes pad the field: with the 4-byte signature, 0xFE and 11
            // characters they make the 23 bytes DeSerializeData reads back as the identifier.
            headerBuffer.AddData((byte)0x00);
            headerBuffer.AddData((byte)0x00);
            headerBuffer.AddData((byte)0x00);//3
            headerBuffer.AddData((byte)0x00);
            headerBuffer.AddData((byte)0x00);
            headerBuffer.AddData((byte)0x00);//3
            headerBuffer.AddData((byte)0x00);//1
            headerBuffer.AddData(Version);//11
            // A 10-digit ddMMyyHHmm value of the local time now; the two '0' bytes after it pad it
            // to the 12 bytes read back as DateTimeStr.
            DateTime currDateTime = DateTime.Now;
            string strDateTime = currDateTime.ToString("ddMMyyHHmm");
            headerBuffer.AddData(strDateTime);//10
            headerBuffer.AddData((byte)'0');//1
            headerBuffer.AddData((byte)'0');//1
            headerBuffer.AddData(Convert.ToByte(DB_Version));//1
            // User-data length as two little-endian bytes.
            headerBuffer.AddData((byte)(userDataLen & 0xff));
            headerBuffer.AddData((byte)((userDataLen >> 8) & 0xff));//2
            if (userDataLen > 0)
            {
                for (int index = 0; index < userdata_bytes.Length; index++)
                {
                    headerBuffer.AddData(userdata_bytes[index]);
                }
            }

            // Trailing 11 bytes: header ID, CRC, file size and block count, all little-endian.
            headerBuffer.AddData(headerID);
            headerBuffer.AddData((byte)(crcValue & 0x000000ff));
            headerBuffer.AddData((byte)((crcValue & 0x0000ff00) >> 8));
            headerBuffer.AddData((byte)((crcValue & 0x00ff0000) >> 16));
            headerBuffer.AddData((byte)((crcValue & 0xff000000) >> 24));
            headerBuffer.AddData((byte)(fileSize & 0x000000ff));
            headerBuffer.AddData((byte)((fileSize & 0x0000ff00) >> 8));
            headerBuffer.AddData((byte)((fileSize & 0x00ff0000) >> 16));
            headerBuffer.AddData((byte)((fileSize & 0xff000000) >> 24));
            headerBuffer.AddData((byte)(numberBlocks & 0xff));
            headerBuffer.AddData((byte)((numberBlocks & 0Xff00) >> 8));

            return headerBuffer.Data_Buffer;
        }

        public void DeSerializeData(byte[] data_bytes)
        {
            // Null or empty input leaves every field as it was.
            if ((data_bytes == null) || ((data_bytes != null) && (data_bytes.Length == 0)))
            {
                // not using default value, just silenty return
                return;
            }

            // Fewer than 58 bytes cannot hold the fixed fields, so the file is rejected before any
            // read.
            if (data_bytes.Length < DATA_HDR_SIZE)
            {
                throw new System.Exception("Antenna Configuration File have insufficient MET and Header data bytes!");
            }

            int data_Indx = 0;

            // ASCII decoding turns bytes above 127, such as the 0xFE signature byte, into '?'.
            // That keeps one character per byte, so Substring(5, 11) in SerializeData still lines
            // up.
            identifier = UTF8Encoding.ASCII.GetString(data_bytes, data_Indx, 23);
            data_Indx += 23;

            version = UTF8Encoding.ASCII.GetString(data_bytes, data_Indx, 11);
            data_Indx += 11;

            strDateTime = UTF8Encoding.ASCII.GetString(data_bytes, data_Indx, 12);
            data_Indx += 12;

            db_Version = Convert.ToChar(data_bytes[data_Indx++]);

            // A zero length keeps the existing userdata_bytes.
            short dataLen = (short)(data_bytes[data_Indx++] & 0xff);
            dataLen |= (short)((data_bytes[data_Indx++] & 0xff) << 8);
            int userDataLen = dataLen > 0 ? dataLen : 0;
            // 11 is the header ID, CRC, size and block count. Checking them with the user data up
            // front turns short input into this exception rather than an index error.
            if (data_bytes.Length - data_Indx < userDataLen + 11)
            {
                throw new System.Exception("Antenna Configuration File have insufficient MET and Header data bytes!");
            }
            if (dataLen > 0)
            {
                userdata_bytes = new byte[dataLen];
                Buffer.BlockCopy(data_bytes, data_Indx, userdata_bytes, 0, dataLen);

                data_Indx += dataLen;
            }

            // Skips the header ID byte.
            data_Indx += 1;

            crcValue = (uint)(data_bytes[data_Indx++] & 0xff);
            crcValue |= (uint)((data_bytes[data_Indx++] & 0xff) << 8);
            crcValue |= (uint)((data_bytes[data_Indx++] & 0xff) << 16);
            crcValue |= (uint)((data_bytes[data_Indx++] & 0xff) << 24);

            fileSize = (uint)(data_bytes[data_Indx++] & 0xff);
            fileSize |= (uint)((data_bytes[data_Indx++] & 0xff) << 8);
            fileSize |= (uint)((data_bytes[data_Indx++] & 0xff) << 16);
            fileSize |= (uint)((data_bytes[data_Indx++] & 0xff) << 24);

            numberBlocks = (short)(data_bytes[data_Indx++] & 0xff);
            numberBlocks |= (short)((data_bytes[data_Indx++] & 0xff) << 8);

            // The rest is the payload and may be empty.
            dataProcess_bytes = new byte[data_bytes.Length - data_Indx];
            Buffer.BlockCopy(data_bytes, data_Indx, dataProcess_bytes, 0, dataProcess_bytes.Length);
        }

        public void UpdateCRCForBytes(byte[] data_bytes)
        {
            // Validate_ACF_Header compares against the CRC of the message payloads taken by
            // GetStructDataBytesFromAllDataBytes. The bytes passed here must be those payloads for
            // a written file to validate.
            crcValue = CRCHandler.CalcCRC32(data_bytes);
        }

        public void UpdateFileSize(int payloadLength)
        {
            // Matches the serialized header length plus payload. A 1000-byte payload with 23 bytes
            // of user data gives 58 + 1000 + 2 + 23 = 1083. Must run after the user data is final.
            fileSize = (uint)(DATA_HDR_SIZE + payloadLength + 2 + userdata_bytes.Length);
        }

        #endregion

        /// <summary>
        /// Expects DeSerializeData to have been called on the same bytes, since identifier,
        /// fileSize, crcValue and userdata_bytes come from it.
        /// </summary>
        public void Validate_ACF_Header(byte[] data_bytes)
        {
            if (!Identifier.Contains("CACM"))
            {
                throw new Exception("Invalid Header Signature in met data section");
            }
            // Any identifier containing COMMRET2S passes, which includes COMMRET2SI.
            if (!((Identifier.Contains("COMMRET2S")) || (Identifier.Contains("COMMRET2SI"))))
            {
                throw new Exception("Invalid Product Number value in Meta Data section");
            }

            if (FileSize != data_bytes.Length)
            {
                throw new Exception("file size value in Meta Data section does not match with actual file size.");
            }

            // The database version of NORROTIAAntennaConfigurationFileClass must convert to a
            // nonzero number.
            int dbVersion = Convert.ToInt32(NORROTIAAntennaConfigurationFileClass.DB_VERSION);
            if (dbVersion == 0)
            {
                throw new Exception(String.Format("Invalid internal Database Version[{0}].", dbVersion));
            }

            // Payload length is the file length minus the 60 fixed bytes and the user data.
            int payloadLen = data_bytes.Length -
                                (
                                    LCAC_BinayFileHeader.DATA_HDR_SIZE +
                                    2 +
                                    userdata_bytes.Length
                                );
            if (payloadLen < 0)
            {
                throw new Exception("file size value in Meta Data section does not match with actual file size.");
            }

            byte[] structDataBytes = new byte[payloadLen];
            Buffer.BlockCopy(data_bytes, LCAC_BinayFileHeader.DATA_HDR_SIZE + 2 + userdata_bytes.Length, structDataBytes, 0, payloadLen);
            // The CRC covers only the concatenated message payloads, not the message headers or
            // the file header.
            byte[] structCrcData = LCAC_BinayFileHeader.GetStructDataBytesFromAllDataBytes(structDataBytes);
            uint calculatedCRC = CRCHandler.CalcCRC32(structCrcData);
            if (calculatedCRC != crcValue)
            {
                throw new Exception("CRC value in Meta Data section does not match with calculated CRC.");
            }
        }

        /// <summary>
        /// Walks messages of the form 0xCC, 4 skipped bytes, a 4-byte little-endian payload length,
        /// 3 more skipped bytes, then the payload, and returns all payloads joined in order. For
        /// example, 15 bytes [0xCC, 4 bytes, 3 0 0 0, 3 bytes, p1 p2 p3] yield [p1 p2 p3].
        /// </summary>
        public static byte[] GetStructDataBytesFromAllDataBytes(byte[] all_data_bytes)
        {
            byte[] str_data_bytes = null;
            if ((all_data_bytes == null) ||
                ((all_data_bytes != null) && (all_data_bytes.Length == 0)))
            {
                return str_data_bytes;
            }

            uint data_len = 0;
            int str_data_len = 0;

            for (int all_index = 0; all_index < all_data_bytes.Length; )
            {
                data_len = 0;
                // A message is recognized only when at least 13 bytes remain from its 0xCC byte.
                if (((all_index + 12) < all_data_bytes.Length) &&
                    (all_data_bytes[all_index] == 0xCC)) //request message Identifier
                {
                    all_index += 1 + 4; //message Payload Length
                    data_len = (uint)(all_data_bytes[all_index++] & 0xff);
                    data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 8);
                    data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 16);
                    data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 24);
                    all_index += 3; //ModuleID, MsgID

                    // A payload running past the end throws. This first pass only sizes and
                    // checks, so the second pass can copy without checks.
                    if (data_len > (uint)(all_data_bytes.Length - all_index))
                    {
                        throw new Exception("Message payload length in data section exceeds actual file size.");
                    }
                    str_data_len += (int)data_len;

                    all_index += (int)data_len;
                }
                else
                {
                    // Bytes that do not start a message are skipped one at a time.
                    all_index++;
                }
            }

            // Returns null when no payload bytes are found.
            if (str_data_len > 0)
            {
                str_data_bytes = new byte[str_data_len];
                int str_data_indx = 0;
                // Repeats the same walk, this time copying each payload.
                for (int all_index = 0; all_index < all_data_bytes.Length; )
                {
                    data_len = 0;
                    if (((all_index + 12) < all_data_bytes.Length) &&
                        (all_data_bytes[all_index] == 0xCC)) //request message Identifier
                    {
                        all_index += 1 + 4; //message Payload Length
                        data_len = (uint)(all_data_bytes[all_index++] & 0xff);
                        data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 8);
                        data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 16);
                        data_len |= (uint)((all_data_bytes[all_index++] & 0xff) << 24);
                        str_data_len += (int)data_len;

                        all_index += 3; //ModuleID, MsgID

                        Buffer.BlockCopy(all_data_bytes, all_index, str_data_bytes, str_data_indx, (int)data_len);
                        str_data_indx += (int)data_len;

                        all_index += (int)data_len;
                    }
                    else
                    {
                        all_index++;
                    }
                }
            }

            return str_data_bytes;
        }

        /// <summary>
        /// Concatenates the arrays in list order; returns null for a null or empty list or when
        /// every array is empty.
        /// </summary>
        public static byte[] GetArrayFromBytesList(List<byte[]> imageDataBytesList)
        {
            byte[] output = null;
            if ((imageDataBytesList == null) ||
                ((imageDataBytesList != null) && (imageDataBytesList.Count == 0)))
            {
                return output;
            }

            int total_len = 0;
            foreach (byte[] imageData in imageDataBytesList)
            {
                total_len += imageData.Length;
            }
            if (total_len == 0)
            {
                return output;
            }

            output = new byte[total_len];
            int curr_len = 0;
            foreach (byte[] imageData in imageDataBytesList)
            {
                Buffer.BlockCopy(imageData, 0, output, curr_len, imageData.Length);
                curr_len += imageData.Length;
            }

            return output;
        }

        /// <summary>
        /// Reads band values as 4-byte little-endian integers from offset 3, inside the leading 160
        /// record. Band 2 reads bytes 7 to 10 and needs at least 11 bytes of user data. Returns 0
        /// when bandNum is below 1 or the bytes are missing.
        /// </summary>
        public int GetLowHighFreqValueForBandNum(int bandNum)
        {
            int freqValue = 0;
            if ((userdata_bytes == null) ||
                ((userdata_bytes != null) && (userdata_bytes.Length == 0)))
            {
                return freqValue;
            }

            int data_indx = 3;
            if (bandNum >= 1 && (data_indx + ((bandNum - 1) * 4) + 4) <= userdata_bytes.Length)
            {
                data_indx += (bandNum - 1) * 4;
                freqValue = userdata_bytes[data_indx++];
                freqValue |= userdata_bytes[data_indx++] << 8;
                freqValue |= userdata_bytes[data_indx++] << 16;
                freqValue |= userdata_bytes[data_indx++] << 24;
            }

            return freqValue;
        }
    }
}
