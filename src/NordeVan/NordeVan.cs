/*
 * Defines the per-band antenna configuration fields and the binary block framing used to pack and
 * unpack configuration data. NGCRDataItem holds one field's id, value, UI controls, key and
 * section strings, and tooltip. NGCRBandDataItemGroup builds a dictionary holding one default item
 * per field. Block_Header writes a 12-byte little-endian header, parses a byte stream into
 * header-plus-payload blocks, and computes a two-sum checksum into crc16. Serialize writes
 * whatever crc16 holds, so the header carries a checksum only if Calc_CRC16 ran before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NordeVan
{
    public class NGCRDataItem
    {
        /// <summary>
        /// Only the constructors here and in the subclass set this, and Data_ID exposes it
        /// read-only.
        /// </summary>
        protected eNGCRDataID data_ID;
        public eNGCRDataID Data_ID
        {
            get { return data_ID; }
        }
        /// <summary>
        /// Holds either a string or a boxed int, depending on the default given at construction, so
        /// readers must cast or unbox to the matching type.
        /// </summary>
        public object data_Value;

        public Control data_labelControl;
        public Control data_InputControl;

        public NGCRDataValidate data_Validate;

        public string data_KeyString;
        /// <summary>
        /// In the group this is "header" or "band{0}"; the latter is a composite format string, so
        /// string.Format("band{0}", 2) yields "band2".
        /// </summary>
        public string data_SecString;

        public string input_toolTipString;


        /// <summary>
        /// ID_END marks an item with no real field; all strings, the value and the controls stay
        /// null.
        /// </summary>
        public NGCRDataItem()
        {
            data_ID = eNGCRDataID.ID_END;
        }

        public NGCRDataItem(eNGCRDataID _ID, string _keyStr, string _secStr, Object dataDefault, string toolTipStr)
        {
            data_ID = _ID;

            data_KeyString = _keyStr;
            data_SecString = _secStr;

            data_Value = dataDefault;
            input_toolTipString = toolTipStr;
        }
    }


    public class NGCRBandDataItem: NGCRDataItem
    {
        /// <summary>
        /// Neither constructor sets this, so it stays 0 unless assigned afterwards.
        /// </summary>
        public int band_no;

        protected string data_String;

        public NGCRBandDataItem()
        {
            data_ID = eNGCRDataID.ID_END;
            data_Value = null;

        }

        /// <summary>
        /// The base default constructor runs first and sets ID_END, which is then overwritten; the
        /// key, section and tooltip strings stay null.
        /// </summary>
        public NGCRBandDataItem( eNGCRDataID dataID, object _dataVal)
        {
            data_ID = dataID;
            data_Value = _dataVal;
        }


    }

    public class NGCRBandDataItemGroup
    {
        public int band_no;

        public Dictionary<eNGCRDataID, NGCRDataItem> dataDict;

        public NGCRBandDataItemGroup()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each field id can
            // appear only once here.
            dataDict = new Dictionary<eNGCRDataID, NGCRDataItem>();

            // The model entry is the only one placed in the "header" section; every other entry
            // uses "band{0}".
            dataDict.Add(eNGCRDataID.ID_ANT_MODEL, new NGCRDataItem(eNGCRDataID.ID_ANT_MODEL, "model", "header", string.Empty, "Max 15 Characters"));

            dataDict.Add(eNGCRDataID.ID_ARRAY_ID, new NGCRDataItem(eNGCRDataID.ID_ARRAY_ID, "array id", "band{0}", string.Empty, "Enter ID values as R1, Y1"));

            dataDict.Add(eNGCRDataID.ID_DRIVE_ROD, new NGCRDataItem(eNGCRDataID.ID_DRIVE_ROD, "drive rod id", "band{0}", string.Empty, ""));

            // Numeric fields start as a boxed int 0 and text fields as string.Empty.
            dataDict.Add(eNGCRDataID.ID_CONN_NUM, new NGCRDataItem(eNGCRDataID.ID_CONN_NUM, "connector number", "band{0}", (int)0, "Select AISG connector"));

            dataDict.Add(eNGCRDataID.ID_SNSR_LEN, new NGCRDataItem(eNGCRDataID.ID_SNSR_LEN, "sensor length", "band{0}", (int)0, "Sensor Length 88, 105"));

            dataDict.Add(eNGCRDataID.ID_NUM_PTS, new NGCRDataItem(eNGCRDataID.ID_NUM_PTS, "number of points", "band{0}", (int)0, "Number of Tilt Sensor values (4 - 16)"));

            dataDict.Add(eNGCRDataID.ID_OVRSHT_DIR, new NGCRDataItem(eNGCRDataID.ID_OVRSHT_DIR, "overshoot direction", "band{0}", (int)0, ""));
            dataDict.Add(eNGCRDataID.ID_OVRSHT_AMT, new NGCRDataItem(eNGCRDataID.ID_OVRSHT_AMT, "overshoot amount",  "band{0}", (int)0, "Overshoot value (1 - 4x(Counts per mm))"));

            dataDict.Add(eNGCRDataID.ID_MIN_TLT, new NGCRDataItem(eNGCRDataID.ID_MIN_TLT, "min tilt", "band{0}", (int)0, "Minimum Tilt \n-10.0 to +35.0"));
            dataDict.Add(eNGCRDataID.ID_MAX_TLT, new NGCRDataItem(eNGCRDataID.ID_MAX_TLT, "max tilt", "band{0}", (int)0, "Maximum Tilt \n0.0 to +80.0"));

            dataDict.Add(eNGCRDataID.ID_LOW_FREQ, new NGCRDataItem(eNGCRDataID.ID_LOW_FREQ, "low freq", "band{0}", (int)0, "Frequency Range (380 - 6000 Mhz)"));
            dataDict.Add(eNGCRDataID.ID_HIG_FREQ, new NGCRDataItem(eNGCRDataID.ID_HIG_FREQ, "high freq", "band{0}", (int)0, "Frequency Range (380 - 6000 Mhz)"));


            dataDict.Add(eNGCRDataID.ID_BEAM_WIDTH, new NGCRDataItem(eNGCRDataID.ID_BEAM_WIDTH, "beamwidth", "band{0}", string.Empty, "BeamWidth xx,xx,xx,xx \n(xx-> 10 - 120)"));

            dataDict.Add(eNGCRDataID.ID_GAIN, new NGCRDataItem(eNGCRDataID.ID_GAIN, "gain", "band{0}", string.Empty, "Gain xx.x,xx.x,xx.x,xx \n(xx-> 4 - 22)"));

            dataDict.Add(eNGCRDataID.ID_TILT, new NGCRDataItem(eNGCRDataID.ID_TILT, "tilt values", "band{0}", string.Empty, ""));

            dataDict.Add(eNGCRDataID.ID_SENSORS, new NGCRDataItem(eNGCRDataID.ID_SENSORS, "sensor values", "band{0}", string.Empty, ""));

            dataDict.Add(eNGCRDataID.ID_TRAVEL_RANGE, new NGCRDataItem(eNGCRDataID.ID_TRAVEL_RANGE, "Travel Range", "band{0}", (int)0, "4380 < (Travel Range) > max sensor count"));

        }

        public void DumpData()
        {
            // Iterates a copy of the values, so changes to dataDict during the loop do not
            // invalidate the enumerator; an empty model prints as "  Band[0] model = ".
            foreach (var dataItem in new List<NGCRDataItem>(dataDict.Values))
            {
                System.Diagnostics.Trace.WriteLine(string.Format("  Band[{0}] {1} = {2}", this.band_no, dataItem.data_KeyString, dataItem.data_Value));
            }
        }
    }



    public class Block_Header
    {
        /// <summary>
        /// Set to 0xCC by the constructor, or read from the stream by the parser, and written as
        /// the first header byte.
        /// </summary>
        private Byte block_mask;

        public enum BlockType : int
        {
            NORROTIA_STRUCT = 1,
            NORROTIA_DATA = 2
        }

        private enum ACF_Block : int
        {
            NORROTIA_ACF_Block = 0xCC
        }

        public enum STRUCT_ID : int
        {
            ST_DB_RET_CONFIG = 10,
            ST_DB_ANNEX_B_ANT = 11,
            /// <summary>
            /// An alias with the same value, 11, as ST_DB_ANNEX_B_ANT.
            /// </summary>
            ST_DB_FREQ = ST_DB_ANNEX_B_ANT,
            ST_DB_CONNECTOR = 12,
            ST_DB_MFG = 13,
            ST_DB_TILT_RANGE = 14,
            ST_DB_ANTENNA_SHARING = 15,
            ST_DB_OEM_DATA = 16
        }

        public UInt16 sequenc_ID;
        public Byte block_type;
        /// <summary>
        /// Only the low byte is serialized, so a value such as 0x010A is written as 0x0A.
        /// </summary>
        public UInt16 db_struct_id;
        public UInt32 block_size;

        public UInt16 crc16;
        public Byte buff_index;

        public Byte[] buff_payload;

        public Block_Header()
        {
            block_mask = (byte)ACF_Block.NORROTIA_ACF_Block;
            block_type = (byte)BlockType.NORROTIA_STRUCT;
        }

        public Byte[] Serialize()
        {
            // Layout: mask at 0, sequence at 1–2, type at 3, struct id at 4, size at 5–8, checksum
            // at 9–10 and buffer index at 11, all little-endian. The payload is not included.
            Byte[] ret_valByte = new Byte[12];
            int index = 0;

            ret_valByte[index++] = block_mask;
            // For example, sequenc_ID 0x1234 is written as 0x34 then 0x12.
            ret_valByte[index++] = (Byte)((sequenc_ID >> 0) & 0xFF);
            ret_valByte[index++] = (Byte)((sequenc_ID >> 8) & 0xFF);

            ret_valByte[index++] = block_type;
            ret_valByte[index++] = (Byte)db_struct_id;

            ret_valByte[index++] = (Byte)((block_size >> 0) & 0xFF);
            ret_valByte[index++] = (Byte)((block_size >> 8) & 0xFF);
            ret_valByte[index++] = (Byte)((block_size >> 16) & 0xFF);
            ret_valByte[index++] = (Byte)((block_size >> 24) & 0xFF);

            ret_valByte[index++] = (Byte)((crc16 >> 0) & 0xFF);
            ret_valByte[index++] = (Byte)((crc16 >> 8) & 0xFF);

            ret_valByte[index++] = buff_index;

            return ret_valByte;
        }


        public static Block_Header[] GetBlockHeaderDataArray(Byte[] data_bytes)
        {
            // Once serialized, it can be added to ACF file and be deserialized
            List<Block_Header> ret_val = new List<Block_Header>();

            // Null and empty input both return null rather than an empty array.
            if (data_bytes == null || (data_bytes != null && data_bytes.Length == 0))
            {
                return null;
            }

            int index = 0;
            while (index < data_bytes.Length)
            {
                // If fewer than 12 bytes remain, index jumps to the end, the loop stops and the
                // trailing bytes are ignored.
                if ((index + 12) > data_bytes.Length)
                {
                    //$ invalid size 
                    index = data_bytes.Length;
                    continue;
                }
                Block_Header acf_block_header = new Block_Header();

                acf_block_header.block_mask = data_bytes[index++];
                // Reads the fields back in the same order and byte order that Serialize writes
                // them.
                acf_block_header.sequenc_ID = data_bytes[index++];
                acf_block_header.sequenc_ID |= (UInt16)((data_bytes[index++] << 8) & 0xFF00);

                acf_block_header.block_type = data_bytes[index++];
                acf_block_header.db_struct_id = data_bytes[index++];

                acf_block_header.block_size = data_bytes[index++];
                acf_block_header.block_size |= (UInt32)(((data_bytes[index++]) << 8) & 0xFF00);
                acf_block_header.block_size |= (UInt32)(((data_bytes[index++]) << 16) & 0xFF0000);
                acf_block_header.block_size |= (UInt32)(((data_bytes[index++]) << 24) & 0xFF000000);


                acf_block_header.crc16 = data_bytes[index++];
                acf_block_header.crc16 |= (UInt16)(((data_bytes[index++]) << 8) & 0xFF00);

                acf_block_header.buff_index = data_bytes[index++];

                // Let's just add the buffer in the struct and not have the structure overflow
                if ((index + acf_block_header.block_size) <= data_bytes.Length)
                {
                    acf_block_header.buff_payload = new Byte[acf_block_header.block_size];
                    Buffer.BlockCopy(data_bytes, index, acf_block_header.buff_payload, 0, (int)acf_block_header.block_size);

                    ret_val.Add(acf_block_header);
                }

                // Skips past the payload, or to the end if it is too short. For example, with 20
                // bytes and block_size 10, index is 12 after the header, 22 > 20 so nothing is
                // added, and index += min(10, 8) reaches 20.
                index += (int)Math.Min(acf_block_header.block_size, (uint)(data_bytes.Length - index));
            }

            return ret_val.ToArray();
        }

        /// <summary>
        /// A null array throws at dataBytes.Length. An empty array leaves sum1 at 1 and sum2 at 0,
        /// giving 0x0001.
        /// </summary>
        public void Calc_CRC16(Byte[] dataBytes)
        {
            // This is a simple checksum 
            // Layered checksum

            UInt16 sum1 = 1;
            UInt16 sum2 = 0;
            for (int i = 0; i < dataBytes.Length; i++)
            {
                // Both sums stay below 251, so each fits in a byte and the addition cannot
                // overflow UInt16.
                sum1 = (UInt16)((sum1 + dataBytes[i]) % 251);
                sum2 = (UInt16)((sum2 + sum1) % 251);
            }

            // sum2 becomes the high byte and sum1 the low byte; bytes {1, 2} give sum1 = 4 and
            // sum2 = 6, so crc16 is 0x0604.
            crc16 = (UInt16)(((sum2 << 8) & 0xFF00) | sum1);
        }
    }

}
