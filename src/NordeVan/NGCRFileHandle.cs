/*
 * Reads and writes single values of an INI-format ngcr2 file through the Windows private-profile
 * functions, and picks the way by the runtime type of a given value: int goes through
 * GetPrivateProfileInt, while string and float go through GetPrivateProfileString, with float
 * parsed and written in the invariant culture. Each call opens the file by its full path, and the
 * static methods share no state.
 */
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Controls;

namespace NordeVan
{
    public class NGCRFileHandle
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileInt(string Section, string Key, int defValue, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        public string port_array_id;
        public string port_drive_rod_id;
        public string port_freq_band_info;

        public static void LoadNGCRHeaderDataFromFile(NGCRDataItem dataItem, string /*full path of ngcr2 file*/ ngcr2FileName)
        {
            // The type of the current value picks the read. A missing int key gives 0, while a
            // missing or empty string key leaves the existing value in place.
            if (dataItem.data_Value is int)
            {
                uint val = GetPrivateProfileInt(dataItem.data_SecString, dataItem.data_KeyString, 0, ngcr2FileName);
                dataItem.data_Value = (int)val;
            }
            else if (dataItem.data_Value is string)
            {
                // At most 63 characters and the terminator are read, and longer values are cut
                // off.
                StringBuilder retString = new StringBuilder(64);

                if (GetPrivateProfileString(dataItem.data_SecString, dataItem.data_KeyString, string.Empty, retString, 64, ngcr2FileName) > 0)
                {
                    dataItem.data_Value = retString.ToString();
                }
            }
        }

        public static object LoadNGCRDataFromFile(string sectionStr, string keyStr, object defaultVal, string /*full path of ngcr2 file*/ ngcr2FileName)
        {
            object retVal = null;

            // A missing int key gives 0, not defaultVal; defaultVal only picks the type, and any
            // type other than int, string or float returns null.
            if (defaultVal is int)
            {
                retVal = (int)GetPrivateProfileInt(sectionStr, keyStr, 0, ngcr2FileName);
            }
            else if (defaultVal is string || defaultVal is float)
            {
                StringBuilder retString = new StringBuilder(128);

                if (GetPrivateProfileString(sectionStr, keyStr, string.Empty, retString, 128, ngcr2FileName) > 0)
                {
                    if (defaultVal is string)
                    {
                        retVal = retString.ToString();
                    }
                    else if (defaultVal is float)
                    {
                        float fTryParseVal = 0;
                        // With AllowThousands, "1,234.5" parses to 1234.5; text that does not
                        // parse gives 0.
                        retVal = (float.TryParse(retString.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fTryParseVal)) ? fTryParseVal : 0.0f;
                    }
                }
                else
                {
                    // A missing or empty key gives an empty string or 0.0f, whatever defaultVal
                    // was.
                    if (defaultVal is string)
                    {
                        retVal = string.Empty;
                    }
                    else if (defaultVal is float)
                    {
                        retVal = 0.0f;
                    }
                }
            }

            return retVal;
        }

        public static bool WriteNGCRDataToFile(string sectionStr, string keyStr, object objValue, string ngcr2FileName)
        {
            bool ret = true;
            string dataVal = string.Empty;

            // A float is written with one decimal, so 12.34f becomes "12.3". Any other type, and
            // null, is written as an empty value.
            if (objValue is int || objValue is float)
            {
                if (objValue is int)
                    dataVal = ((int)objValue).ToString();
                else if (objValue is float)
                    dataVal = ((float)objValue).ToString("F1", CultureInfo.InvariantCulture);
            }
            else if (objValue is string)
            {
                dataVal = (string)objValue;
            }

            // The API returns zero on failure, and this then returns false.
            if (WritePrivateProfileString(sectionStr, keyStr, dataVal, ngcr2FileName) == 0)
                ret = false;

            return ret;
        }
    }
}
