using System;
using System.Text;

namespace NordeVan
{
    /// <summary>
    /// Values of the [OEM] section and the OEM_DATA block of a .bin file.
    /// Block layout: cfg mask (u16 LE), then the text fields as zero-padded ASCII of fixed width:
    /// vendor code 2, product number 20, prefix 4, factory code 4, mfg year 4, mfg week 2,
    /// sequence number 5, suffix 4 (47 bytes).
    /// </summary>
    public class NGCRnokiaOEMdataModel
    {
        private static readonly int[] FieldWidths = { 2, 20, 4, 4, 4, 2, 5, 4 };

        public string OEM_VendorCode = string.Empty;
        public string OEM_ProductNum = string.Empty;
        public string OEM_UIDPrefix = string.Empty;
        public string OEM_FactoryCode = string.Empty;
        public string OEM_MfgYear = string.Empty;
        public string OEM_MfgWeek = string.Empty;
        public string OEM_SequenceNo = string.Empty;
        public string OEM_UIDSuffix = string.Empty;
        /// <summary>0x8000 serial uses prefix, 0x4000 suffix, 0x2000 array id, 0x0800 beamwidth and 0x0400 gain write enabled.</summary>
        public UInt16 OEM_CfgMask;

        public void ClearAllData()
        {
            OEM_VendorCode = OEM_ProductNum = OEM_UIDPrefix = OEM_FactoryCode = string.Empty;
            OEM_MfgYear = OEM_MfgWeek = OEM_SequenceNo = OEM_UIDSuffix = string.Empty;
            OEM_CfgMask = 0;
        }

        private string[] GetFields()
        {
            return new string[] { OEM_VendorCode, OEM_ProductNum, OEM_UIDPrefix, OEM_FactoryCode, OEM_MfgYear, OEM_MfgWeek, OEM_SequenceNo, OEM_UIDSuffix };
        }

        /// <summary>Returns null (no OEM block) when no OEM value is set.</summary>
        public byte[] Serialize_Oem_Data()
        {
            string[] fields = GetFields();
            if (OEM_CfgMask == 0 && Array.TrueForAll(fields, string.IsNullOrEmpty))
            {
                return null;
            }
            byte[] data_bytes = new byte[2 + 45];
            data_bytes[0] = (byte)(OEM_CfgMask & 0xFF);
            data_bytes[1] = (byte)((OEM_CfgMask >> 8) & 0xFF);
            int index = 2;
            for (int i = 0; i < fields.Length; i++)
            {
                string value = fields[i] ?? string.Empty;
                for (int jj = 0; jj < FieldWidths[i] && jj < value.Length; jj++)
                {
                    data_bytes[index + jj] = (byte)value[jj];
                }
                index += FieldWidths[i];
            }
            return data_bytes;
        }

        public void DeSerialize_Oem_Data(byte[] data_bytes)
        {
            ClearAllData();
            if (data_bytes == null || data_bytes.Length < 2 + 45)
            {
                return;
            }
            OEM_CfgMask = (UInt16)(data_bytes[0] | (data_bytes[1] << 8));
            string[] fields = new string[FieldWidths.Length];
            int index = 2;
            for (int i = 0; i < FieldWidths.Length; i++)
            {
                fields[i] = Encoding.ASCII.GetString(data_bytes, index, FieldWidths[i]).TrimEnd('\0');
                index += FieldWidths[i];
            }
            OEM_VendorCode = fields[0];
            OEM_ProductNum = fields[1];
            OEM_UIDPrefix = fields[2];
            OEM_FactoryCode = fields[3];
            OEM_MfgYear = fields[4];
            OEM_MfgWeek = fields[5];
            OEM_SequenceNo = fields[6];
            OEM_UIDSuffix = fields[7];
        }
    }
}
