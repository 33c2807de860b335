/*
 * Static helpers shared across the stack. They cover byte and string conversions, hex dumps, byte
 * arrays grown by reallocation, HDLC octet stuffing combined with an FCS update from Checksum,
 * mapping between COM port names, bus numbers and task instances through Config.COM_PORT, logging
 * the COM running object table, and searching DataGridView rows. The byte-array helpers take the
 * array by ref and replace it with a new one, so callers must use the updated reference after each
 * call. ObjectCopier makes deep copies through binary serialization, while Parser and ByteBuffer
 * repeat several of the same conversions and buffer edits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using ThreeGPP_AISGStack.Diagnostic;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace ThreeGPP_AISGStack.Utility
{
    public static class Utils
    {
        #region externs
        /// <summary>
        /// OLE success HRESULT; OleCheck treats any other result as a failure.
        /// </summary>
        const int S_OK = 0;

        [DllImport("ole32.dll")]
        static extern Int32 GetRunningObjectTable(UInt32 reserved, out IRunningObjectTable pprot);

        [DllImport("ole32.dll")]
        static extern int CreateBindCtx(uint reserved, out IBindCtx ppbc);

        #endregion        
        #region fields
        public static bool logicAnalyzerOnly = false;

        #endregion

        /// <summary>
        /// Reads a little-endian unsigned 16-bit value at start_idx and returns it as decimal text.
        /// For example, 0x34 0x12 gives 0x1234, or "4660". Needs start_idx + 1 to lie inside the
        /// array.
        /// </summary>
        public static string getFreqString(byte[] bytes, int start_idx)
        {
            int low_byte = (int)bytes[start_idx] << 0;
            int high_byte = (int)bytes[start_idx + 1] << 8;
            return (high_byte + low_byte).ToString();
        }

        public static string bytesToString(byte[] bytes)
        {
            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Little-endian and signed: the short cast sign-extends, so {0xFE, 0xFF} gives -2. Any
        /// length other than 2 returns 0.
        /// </summary>
        public static double bytesToInt16(byte[] bytes)
        {
            double result = 0;
            if (bytes.Length == 2)
            {
                result = (short)(bytes[0] | ((bytes[1] << 8) & 0xff00));
            }
            return result;
        }

        public static string bytesToString(byte[] src, int start_idx, int length)
        {
            return System.Text.Encoding.UTF8.GetString(src, start_idx, length);
        }

        /// <summary>
        /// Round-trips the characters through UTF-8 bytes to build the string.
        /// </summary>
        public static string charsToString(char[] chars)
        {
            return bytesToString(System.Text.Encoding.UTF8.GetBytes(chars, 0, chars.Length));
        }

        public static byte[] stringToBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// The array size counts characters, not encoded bytes, so only the first str.Length UTF-8
        /// bytes are copied; for ASCII text that is the whole string. Example: "AB", 3, ' ' gives
        /// 41 42 20 20 20.
        /// </summary>
        public static byte[] stringToBytes(string str, int pad_count, char pad_char)
        {
            byte[] bytes = new byte[(str.Length + pad_count)];
            System.Array.Copy(System.Text.Encoding.UTF8.GetBytes(str), bytes, str.Length);
            // Counts pad_count down to 1, so Length - pad_count walks through the last pad_count
            // slots. pad_char is cast to byte, which keeps its low 8 bits.
            for (; pad_count > 0; pad_count--)
            {
                bytes[bytes.Length - pad_count] = (byte)pad_char;
            }
            return bytes;
        }

        /// <summary>
        /// Sleeps in 10 ms slices and calls DoEvents between them so the Windows Forms message loop
        /// keeps running, then sleeps the remainder. For example, 25 ms gives two slices plus 5 ms.
        /// A negative argument makes both parts 0, so the call returns at once. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        public static void sleep(int miliseconds)
        {
            try
            {
                int rem = Math.Max(0, miliseconds % 10);
                int count = Math.Max(0, miliseconds / 10);
                for (int i = 0; i < count; i++)
                {
                    Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                }
                Thread.Sleep(rem);
            }
            catch (Exception e)
            {
                Logger.Output.WriteFormatted("exception: unable to perform Thread.Sleep() {0}", e.ToString()); 
            }
        }

        /// <summary>
        /// This method help to add a single octet to the end of the array
        /// It's not really efficient to use this method as it continuously creates new arrays
        /// and copy the elements over.
        /// </summary>
        /// <param name="src_buff"></param>
        /// <param name="octet"></param>
        public static void addOctetToArray(ref byte[] src_buff, byte octet)
        {
            if (src_buff == null || src_buff.Length == 0)
            {
                src_buff = new byte[1];
            }
            else
            {
                // The old contents are copied to temp before src_buff is reassigned to the longer
                // array, then copied back.
                byte[] temp = new byte[src_buff.Length];
                Array.Copy(src_buff, temp, src_buff.Length);
                src_buff = new byte[src_buff.Length + 1];
                //copy the elements over
                Array.Copy(temp, src_buff, temp.Length);
            }
            // Both branches leave the last slot free, and the octet goes there.
            src_buff[src_buff.Length - 1] = octet;
        }

        /// <summary>
        /// Appends src_buff to dst_buff through a new array; the caller's old array is never
        /// written. An empty src_buff leaves dst_buff untouched, even when it is null. Example: dst
        /// {1,2} with src {3} gives {1,2,3}.
        /// </summary>
        public static void appendToArray(byte[] src_buff, ref byte[] dst_buff)
        {
            if (src_buff == null || src_buff.Length == 0)
            {
                return;
            }
            byte[] tmp;
            if (dst_buff == null || dst_buff.Length == 0)
            {
                // copying from array to empty truncates the src array...
                //  need to re-initialize array with same length as source array
                dst_buff = new byte[0];
                // dst_buff is reset to an empty array so that its Length of 0 serves as the copy
                // offset below.
                tmp = new byte[src_buff.Length];
            }
            else
            {
                tmp = new byte[src_buff.Length + dst_buff.Length];
                Array.Copy(dst_buff, 0, tmp, 0, dst_buff.Length);
            }
            //        (src_arr,src_idx, dst_arr,destIdx, count)
            Array.Copy(src_buff, 0, tmp, dst_buff.Length, src_buff.Length);
            dst_buff = new byte[tmp.Length];
            //now that we have tmp, copy it to dst_buff
            Array.Copy(tmp, dst_buff, tmp.Length);

        }

        /// <summary>
        /// Appends one octet with byte stuffing: CE or FLAG becomes CE followed by the octet XOR
        /// TAG, and any other octet is appended as is. Returns the FCS advanced over the octet, for
        /// the caller to pass back in as the seed for the next octet.
        /// </summary>
        public static int addOctetStuffingToArray(ref byte[] src_buff, byte octet, int seed)
        {
            if (octet == Config.CE || octet == Config.FLAG)
            {
                addOctetToArray(ref src_buff, Config.CE);
                addOctetToArray(ref src_buff, (byte)(octet ^ Config.TAG));
            }
            else
            {
                addOctetToArray(ref src_buff, octet);
            }
            // The FCS covers the original octet, not the escape bytes. Because >> binds tighter
            // than ^, this is (seed >> 8) ^ table, masked to 16 bits.
            return (seed >> 8 ^ Checksum.fcs_table((seed ^ octet) & 0xff)) & 0xffff;

        }

        /// <summary>
        /// Lowercase two-digit hex with no separators, for example {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static string GetHexString(byte[] byte_array)
        {
            var sb = new StringBuilder(byte_array.Length * 2);

            foreach (byte b in byte_array)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats count bytes starting at offset, each followed by a space, so the result ends in
        /// a space: "0a ff ". The offset parameter is a local copy, so the caller's value does not
        /// change.
        /// </summary>
        public static string ByteArrayToString(byte[] ba, int offset, int count)
        {
            StringBuilder hex = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                String s = ba[offset++].ToString("x2") + " ";
                hex.Append(s);
            }


            return hex.ToString();
        }

        public static string GetHexString(byte byte_data)
        {
            var sb = new StringBuilder(2);

            sb.AppendFormat("{0:x2}", byte_data);

            return sb.ToString();
        }

        /// <summary>
        /// Returns value unchanged if it parses as the given type, otherwise null. Types not listed
        /// always give null. For Single, "aisg" in any letter case is also accepted.
        /// Single.TryParse uses the current culture, so the decimal separator it accepts follows
        /// the thread's culture.
        /// </summary>
        public static string CheckStringValueType(string value, Type type)
        {
            if (type == typeof(System.String))
            {
                return value;
            }
            else if (type == typeof(System.Boolean))
            {
                bool test;
                if (Boolean.TryParse(value, out test))
                {
                    return value;
                }
            }
            else if (type == typeof(System.Int32))
            {
                int test;
                if (Int32.TryParse(value, out test))
                {
                    return value;
                }

            }
            else if (type == typeof(System.Int64))
            {
                Int64 test;
                if (Int64.TryParse(value, out test))
                {
                    return value;
                }
            }
            else if (type == typeof(System.Single))
            {
                Single test;
                if (Single.TryParse(value, out test))
                {
                    return value;
                }
                else if (value.ToLower() == "aisg")
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields every declared value of enum T in the order Enum.GetValues gives them.
        /// Enum.GetValues throws ArgumentException if T is not an enum.
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Convert Busnr(devLabel) to Task instance
        /// </summary>
        /// <param name="busNr"></param>
        /// <returns></returns>
        public static Int32 BusNrToTaskInstance(Int32 busNr)
        {
            Int32 instance;

            for (instance = 0; instance < 3; instance++)
            {
                if (Config.COM_PORT[instance].Equals("COM" + busNr.ToString()))
                {
                    return instance;
                }
            }
            return -1;
        }

        /// <summary>
        /// Converts the busnr (e.g. "COM3") to numeric (e.g. "3") value
        /// </summary>
        /// <param name="CommPortName">The bus/port name used to connect ([COM1,COM2,COM3])</param>
        /// <returns>The numeric value of the bus/port</returns>
        public static byte COMPortNameToBusNr(string CommPortName)
        {
            return Convert.ToByte(CommPortName.Replace("COM", "").Trim());
        }

        /// <summary>
        /// Reverse of BusNrToTaskInstance: instances 0 to 2 map through Config.COM_PORT, and any
        /// other value gives -1.
        /// </summary>
        public static Int32 TaskInstanceToBusNr(Int32 instance)
        {
            if ((instance > -1) && (instance < 3))
            {
                return Utils.COMPortNameToBusNr(Config.COM_PORT[instance]);
            }
            return -1;
        }


        #region functions
        /// <summary>
        /// Turns a failed HRESULT into a COMException that carries the code.
        /// </summary>
        private static void OleCheck(string message, Int32 result)
        {
            if (result != S_OK)
            {
                throw new COMException(message, result);
            }
        }

        /// <summary>
        /// Being an iterator, this fetches the running object table only when enumeration starts.
        /// Next fills the one-element array that is reused each time, and iteration stops as soon
        /// as Next returns anything other than 0.
        /// </summary>
        private static IEnumerable<IMoniker> EnumRunningObjects()
        {

            IRunningObjectTable pprot;
            OleCheck("GetRunningObjectTable failed",
            GetRunningObjectTable(0, out pprot));
            IMoniker[] monikers = new IMoniker[1];
            IEnumMoniker enumMoniker;
            pprot.EnumRunning(out enumMoniker);
            enumMoniker.Reset();
            while (enumMoniker.Next(1, monikers, IntPtr.Zero) == 0)
            {
                yield return monikers[0];
            }
        }

        /// <summary>
        /// Takes the text from the first '{' through the first '}', braces included; for example,
        /// "x{1234}y" gives "{1234}". Because start must be above 0, a name that begins with '{'
        /// returns false.
        /// </summary>
        private static Boolean TryGetCLSIDFromDisplayName(string displayName, out string clsid)
        {
            int start = displayName.IndexOf("{");
            int end = displayName.IndexOf("}");
            if (start > 0 && end > 0 && end > start)
            {
                clsid = displayName.Substring(start, end - start + 1);
                return true;
            }
            clsid = string.Empty;
            return false;
        }

        /// <summary>
        /// Reads the unnamed default value of the subkey. Returns empty when the subkey or its
        /// value is missing, and disposes the subkey.
        /// </summary>
        private static string ReadSubKeyValue(string keyName, RegistryKey key)
        {
            RegistryKey subKey = key.OpenSubKey(keyName);
            if (subKey != null)
            {
                using (subKey)
                {
                    object v = subKey.GetValue("");
                    return v == null ? string.Empty : v.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds one tab-separated line to match the header in CheckRegisteredCOMObjects: display
        /// name, then the class name, ProgID and LocalServer32 from HKEY_CLASSES_ROOT\CLSID. When
        /// no CLSID is found or it is not registered, only the display name and a trailing tab
        /// remain.
        /// </summary>
        private static string GetMonikerString(IMoniker moniker)
        {
            IBindCtx bindCtx;
            OleCheck("CreateBindCtx failed", CreateBindCtx(
            0, out bindCtx));
            StringBuilder sb = new StringBuilder();
            string displayName;
            moniker.GetDisplayName(bindCtx, null, out displayName);
            sb.Append(displayName);
            sb.Append('\t');
            string clsid;
            if (TryGetCLSIDFromDisplayName(displayName, out clsid))
            {
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\"
                + clsid);
                if (key != null)
                {
                    using (key)
                    {
                        sb.Append(key.GetValue(""));
                        sb.Append('\t');
                        sb.Append(ReadSubKeyValue("ProgID", key));
                        sb.Append('\t');
                        sb.Append(ReadSubKeyValue("LocalServer32", key));
                    }
                }
            }

            return sb.ToString();
        }
        #endregion

        public static void CheckRegisteredCOMObjects()
        {
            Logger.Output.WriteFormatted("DisplayName\tRegId\tProgId\tServer");
            foreach (IMoniker moniker in EnumRunningObjects())
            {
                Logger.Output.WriteFormatted(GetMonikerString(moniker));
            }

        }

        /// <summary>
        /// Best used on a list that contains unique entries meaning the cellValue 
        /// is unique over all rows...
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="cellName"></param>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        public static int rowIndexForRowCellValue(DataGridView dataGrid, String cellName, String searchValue)
        {
            Int32 retVal = -1;
            if (dataGrid != null)
            {
                foreach (DataGridViewRow itemRow in dataGrid.Rows)
                {
                    DataGridViewCell cell = itemRow.Cells[cellName];
                    if (cell == null)
                    {
                        break;
                    }
                    if ((cell.Value != null) && cell.Value.ToString().Equals(searchValue))
                    {
                        retVal = itemRow.Index;
                        break;
                    }
                }
            }
            return retVal;
        }

        public static class ObjectCopier
        {

            /// <summary>
            /// Perform a deep Copy of the object.
            /// </summary>
            /// <typeparam name="T">The type of object being copied.</typeparam>
            /// <param name="source">The object instance to copy.</param>
            /// <returns>The copied object.</returns>
            public static T Clone<T>(T source)
            {
                // Checks the declared type T, not the runtime type, and does so before the null
                // check, so a null source of a non-serializable T still throws.
                if (!typeof(T).IsSerializable)
                {
                    throw new ArgumentException("The type must be serializable.", "source");
                }

                // Don't serialize a null object, simply return the default for that object
                if (Object.ReferenceEquals(source, null))
                {
                    return default(T);
                }

                // BinaryFormatter copies the whole reachable object graph, private fields
                // included. Every object in it must be serializable, or Serialize throws.
                IFormatter formatter = new BinaryFormatter();
                Stream stream = new MemoryStream();
                using (stream)
                {
                    formatter.Serialize(stream, source);
                    // Rewinds so Deserialize reads from the start of the bytes just written.
                    stream.Seek(0, SeekOrigin.Begin);
                    return (T)formatter.Deserialize(stream);
                }
            }
        }

        public class Parser
        {
            /// <summary>
            /// Converts an array of ASCII characters to a string.
            /// </summary>
            /// <param name="src">[IN] Array of ASCII bytes</param>
            /// <param name="start_idx">[IN] Array index of first character to start conversion</param>
            /// <param name="length">[IN] Number of characters to be converted</param>
            /// <returns>String representation of the character array.</returns>
            public static string ToString(byte[] src, int start_idx, int length)
            {
                // Decodes as UTF-8, which gives the same result as ASCII for bytes below 0x80.
                return System.Text.Encoding.UTF8.GetString(src, start_idx, length);
            }

            /// <summary>
            /// Converts an array of ASCII characters to a string.
            /// </summary>
            /// <param name="array">[IN] Array of ASCII bytes</param>
            /// <returns>String representation of the character array.</returns>
            public static string ToString(byte[] array)
            {
                return ToString(array, 0, array.Length);
            }

            /// <summary>
            /// Converts an array to a string.
            /// </summary>
            /// <param name="array">Array to be converted into a string.</param>
            /// <returns>String representation of the array.</returns>
            public string ToString(char[] array)
            {
                return ToString(System.Text.Encoding.UTF8.GetBytes(array, 0, array.Length));
            }

            /// <summary>
            /// Read a string from a network stream.
            /// </summary>
            /// <param name="stream">The stream read from.</param>
            /// <returns>String representation of data read from the network stream.</returns>
            public static string ToString(NetworkStream stream)
            {
                var retVal = new StringBuilder();

                if (stream.CanRead)
                {
                    var readBuffer = new Byte[256];
                    var bytesRead = 0;

                    do
                    {
                        bytesRead = stream.Read(readBuffer, 0, readBuffer.Length);
                        retVal.AppendFormat("{0}", Encoding.ASCII.GetString(readBuffer, 0, bytesRead));
                    }
                    while (stream.DataAvailable);

                }

                return retVal.ToString();
            }

            /// <summary>
            /// Unsigned little-endian, unlike Utils.bytesToInt16: {0xFE, 0xFF} gives 65534. Any
            /// length other than 2 returns 0.
            /// </summary>
            public static double ToInt16(byte[] array)
            {
                double value = 0;
                if (array.Length == 2)
                {
                    value = array[0];
                    value += (array[1] << 8) & 0xff00;
                }
                return value;
            }

            /// <summary>
            /// Each byte is followed by a space, so the result ends in a space. The single-byte
            /// overload wraps its byte in a one-element array.
            /// </summary>
            public static string ToHexString(byte[] array)
            {
                StringBuilder sb = new StringBuilder(array.Length * 2);

                foreach (byte b in array)
                {
                    sb.AppendFormat("{0:x2} ", b);
                }

                return sb.ToString();
            }

            public static string ToHexString(byte data)
            {
                return ToHexString(new byte[] { data });
            }

            public static byte[] ToBytes(string str)
            {
                return System.Text.Encoding.UTF8.GetBytes(str);
            }

            /// <summary>
            /// PadRight never shortens a longer string, and non-ASCII characters encode to several
            /// bytes, so the byte count can exceed totalWidth.
            /// </summary>
            public static byte[] ToBytesAfterPadRight(string str, int totalWidth, char paddingChar)
            {
                return ToBytes(str.PadRight(totalWidth, paddingChar));
            }
        }

        public class ByteBuffer
        {
            /// <summary>
            /// Always returns 0. Returns early when the source is empty, leaving a null destination
            /// null. Otherwise a null destination is treated as empty.
            /// </summary>
            public static int AppendToBuffer(ref byte[] destination, byte[] source)
            {
                if ((source == null) || (source.Length == 0))
                {
                    return 0;
                }
                if (destination == null)
                {
                    // copying from array to empty truncates the src array...
                    //  need to re-initialize array with same length as source array
                    destination = new byte[0];
                }
                byte[] tmp = new byte[destination.Length + source.Length];
                destination.CopyTo(tmp, 0);
                source.CopyTo(tmp, destination.Length);
                destination = new byte[tmp.Length];
                tmp.CopyTo(destination, 0);

                return 0;
            }

            public static int AppendToBuffer(ref byte[] destination, byte data)
            {
                return AppendToBuffer(ref destination, new byte[]{data});
            }

            /// <summary>
            /// Stuffs each byte as addOctetStuffingToArray does, and returns the FCS chained over
            /// the unstuffed source bytes. An empty source returns fcs_seed unchanged.
            /// </summary>
            public static int AppendToBuffer(ref byte[] destination, byte[] source, int fcs_seed)
            {
                foreach (byte data in source)
                {
                    if ((data == Config.CE) || (data == Config.FLAG))
                    {
                        AppendToBuffer(ref destination, new byte[] { Config.CE, (byte)(data ^ Config.TAG) });
                    }
                    else
                    {
                        AppendToBuffer(ref destination, new byte[] { data }); 
                    }
                    fcs_seed = (fcs_seed >> 8 ^ Checksum.fcs_table((fcs_seed ^ data) & 0xff)) & 0xffff;
                }

                return fcs_seed;
            }


            /// <summary>
            /// Deletes numBytes starting at position. Example: {1,2,3,4,5} with position 1 and
            /// numBytes 2 gives {1,4,5}. A span past the end makes an array size negative, and
            /// allocating it throws OverflowException.
            /// </summary>
            public static int RemoveFromBuffer(ref byte[] destination, int position, int numBytes)
            {
                byte[] temp = new byte[destination.Length - numBytes];

                byte[] left = new byte[position];
                byte[] right = new byte[destination.Length - position - numBytes];

                Array.Copy(destination, 0, left, 0, left.Length);
                Array.Copy(destination, position + numBytes, right, 0, right.Length);
                left.CopyTo(temp, 0);
                right.CopyTo(temp, position);

                destination = new byte[temp.Length];
                temp.CopyTo(destination, 0);
                return 0;
            }

            public static int AddToBuffer(ref byte[] destination, byte source, int position)
            {
                return AddToBuffer(ref destination, new byte[] { source }, position);
            }

            /// <summary>
            /// Inserts source at position and shifts the tail right. Example: inserting {2,3} into
            /// {1,4,5} at 1 gives {1,2,3,4,5}. A position equal to Length appends.
            /// </summary>
            public static int AddToBuffer(ref byte[] destination, byte[] source, int position)
            {
                byte[] temp = new byte[destination.Length + source.Length];

                byte[] left = new byte[position];
                byte[] right = new byte[destination.Length - position];

                Array.Copy(destination, 0, left, 0, left.Length);
                Array.Copy(destination, position, right, 0, right.Length);

                left.CopyTo(temp, 0);
                source.CopyTo(temp, position);                
                right.CopyTo(temp, position + source.Length);

                destination = new byte[temp.Length];
                temp.CopyTo(destination, 0);
                return 0;
            }            
        }
    }
}
