/*
 * Loads an encrypted data file into static state: the version, actor and build settings, and a
 * list of model names. The file's raw bytes are hex-encoded and passed to Decrypt_DES. Decrypt_DES
 * undoes the character transform in ConvertData, checks and removes a trailing MD5 tag, and
 * DES-decrypts the rest. Initial then splits the plain text into lines, reads the sections, and
 * checks the version. Encrypt_DES builds the same layout in reverse, and separate helpers hash
 * strings and files, check characters and delete certificate files.
 */
using System.Collections.Generic;
using System;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Linq;

namespace NordeVan
{
    class NameList
    {
        #region "Property"
        /// <summary>
        /// Filled from the control_version line. IsValideVersion compares it exactly, so
        /// surrounding spaces are trimmed when it is read.
        /// </summary>
        public static string Version = string.Empty;
        /// <summary>
        /// Initial replaces this list with a new one on every call, but Version, actor and build
        /// are not cleared, so a file without those keys keeps the values from an earlier call.
        /// </summary>
        public static List<string> ModelList = new List<string>();
        public static string actor = string.Empty;
        public static string build = string.Empty;
        #endregion

        #region "Variables"
        /// <summary>
        /// VerifyHex accepts both cases of hex digit.
        /// </summary>
        static string Hex_Chars = "0123456789ABCDEFabcdef";
        /// <summary>
        /// VerifyAntennaModelChar allows only digits, uppercase letters and hyphen, so "AB-12"
        /// passes and "ab" fails.
        /// </summary>
        static string Antenna_Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-";
        /// <summary>
        /// Encrypt_DES and Decrypt_DES share this key and IV, so data round-trips only while both
        /// stay the same; DES needs 8 bytes for each.
        /// </summary>
        static byte[] b_key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        static byte[] b_iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        #endregion

        #region "Functions"

        /// <summary>
        /// Returns true on success; any failure puts the exception message in msg and returns
        /// false, and ModelList may then hold the names read before the failure.
        /// </summary>
        public static bool Initial(string fileName, ref string msg)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    throw new Exception("ACF.dat File does not exist!" + " Exiting the application.");
                }

                byte[] ar = File.ReadAllBytes(fileName);
                if (ar.Length == 0)
                {
                    throw new Exception("Data error.");
                }

                // The bytes are turned into lowercase hex because Decrypt_DES takes a hex string
                // and turns it back into bytes itself.
                StringBuilder sbArray = new StringBuilder();

                foreach (byte b in ar)
                {
                    sbArray.Append(b.ToString("x2"));
                }

                // Line feeds are removed so that the split on carriage return alone handles CRLF:
                // "a\r\nb" becomes "a\rb" and then the lines "a" and "b".
                string data = replaceChar10(Decrypt_DES(sbArray.ToString()));

                bool bSectionControl = false;
                bool bSectionModel = false;


                ModelList = new List<string>();
                string[] strlines = data.Split(System.Convert.ToChar(13));

                foreach (string line in strlines)
                {
                    // The flags are only ever set, never cleared, so once [model] is seen every
                    // later non-empty line is treated as a model name, and lines before any header
                    // are ignored.
                    if (line == "[control]")
                    {
                        bSectionControl = true;
                    }

                    if (line == "[model]")
                    {
                        bSectionModel = true;
                        continue;
                    }

                    if (bSectionControl)
                    {
                        if (line.StartsWith("control_version"))
                        {
                            // With no '=' IndexOf gives -1, so the whole line is kept;
                            // "control_version = 001" gives "001".
                            Version = line.Substring(line.IndexOf("=") + 1).Trim();
                        }

                        if (line.StartsWith("control_actor"))
                        {
                            actor = line.Substring(line.IndexOf("=") + 1).Trim();
                        }

                        if (line.StartsWith("control_build"))
                        {
                            build = line.Substring(line.IndexOf("=") + 1).Trim();
                        }
                    }

                    if (bSectionModel)
                    {
                        // Blank lines, including the empty piece after a trailing carriage return,
                        // are skipped before the character check.
                        if (line == string.Empty)
                        {
                            continue;
                        }

                        // One bad name aborts the whole load.
                        if (!VerifyAntennaModelChar(line))
                        {
                            throw new Exception("Name is not correct");
                        }

                        // Duplicate names are kept once, in first-seen order.
                        if (!ModelList.Contains(line))
                        {
                            ModelList.Add(line);
                        }
                    }
                }

                // The check runs after the whole file is parsed, so a missing control_version
                // fails here unless an earlier call already set Version.
                if (!IsValideVersion("001"))
                {
                    throw new Exception("File version is not correct");
                }

                return true;
            }
            catch (Exception exp)
            {
                msg = exp.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds the result one character at a time, dropping every 0x0A; an empty input gives "".
        /// </summary>
        private static string replaceChar10(string str)
        {
            char[] clist = str.ToCharArray();

            string rtnStr = "";
            foreach (Char c in clist)
            {
                if (c != '\x0A')
                {
                    rtnStr += c.ToString();
                }
            }

            return rtnStr;
        }

        public static bool IsValideVersion(string ver)
        {
            return (Version == ver);
        }

        public static bool IsInList(string modelName)
        {
            return (ModelList.Contains(modelName));
        }

        /// <summary>
        /// Wraps the message in fixed text before and after it, hashes the UTF-8 bytes with
        /// SHA-256, and returns 64 lowercase hex characters.
        /// </summary>
        static string CalHash(string msg)
        {
            string finalMsg = "Garletra" + msg + "HelloWorld";
            using (SHA256 sHA256 = SHA256.Create())
            {
                byte[] hashArray = sHA256.ComputeHash(Encoding.UTF8.GetBytes(finalMsg));

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashArray.Length; i++)
                {
                    sb.Append(hashArray[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// The comparison is case-sensitive, so an uppercase hex hash never matches.
        /// </summary>
        public static bool IsHashEqual(string hash, string msg)
        {
            string calMsg = CalHash(msg);
            if (hash.Length != calMsg.Length)
            {
                return false;
            }

            for (int i = 0; i < hash.Length; i++)
            {
                if (calMsg[i] != hash[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Expects hex text: after ConvertData, the last 32 characters must be the getMd5Hash of
        /// everything before them.
        /// </summary>
        public static string Decrypt_DES(string ptodecrypt)
        {
            ptodecrypt = ConvertData(StringByteToSting(ptodecrypt));

            // Input shorter than 32 characters makes Substring throw ArgumentOutOfRangeException;
            // Initial turns that into its error message.
            if (!ptodecrypt.EndsWith(getMd5Hash(ptodecrypt.Substring(0, ptodecrypt.Length - 32))))
            {
                throw new Exception("Invalid data");
            }

            ptodecrypt = ptodecrypt.Substring(0, ptodecrypt.Length - 32);



            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            // Two hex characters make one byte, so 32 characters give 16 bytes; a trailing odd
            // character is ignored.
            int length = ptodecrypt.Length / 2 - 1;
            byte[] inputbytearray = new byte[length + 1];

            for (int i = 0; i <= length; i++)
            {
                int intVal = System.Convert.ToInt32(ptodecrypt.Substring(i * 2, 2), 16);
                inputbytearray[i] = System.Convert.ToByte(intVal);
            }
            DES.Key = b_key;
            DES.IV = b_iv;

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputbytearray, 0, inputbytearray.Length);
            // FlushFinalBlock removes the padding and throws CryptographicException when the data
            // does not decrypt to valid padding, for example with a different key.
            cs.FlushFinalBlock();

            Trace.WriteLine(System.Text.Encoding.Default.GetString(ms.ToArray()));
            return System.Text.Encoding.Default.GetString(ms.ToArray());
        }

        /// <summary>
        /// The reverse of Decrypt_DES: it encrypts, hex-encodes, appends the MD5 tag, applies
        /// ConvertData, and hex-encodes the bytes of the result.
        /// </summary>
        public static string Encrypt_DES(string ptoencrypt)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            byte[] inputbytearray = Encoding.Default.GetBytes(ptoencrypt);

            DES.Key = b_key;
            DES.IV = b_iv;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputbytearray, 0, inputbytearray.Length);
            cs.FlushFinalBlock();

            StringBuilder sbArray = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                sbArray.Append(b.ToString("x2"));
            }


            string strData = sbArray.ToString();

            strData += getMd5Hash(strData);


            Trace.WriteLine(strData);

            // Initial reads the file as raw bytes, so the file holds the bytes that this hex
            // string spells out.
            return ByteToString(System.Text.Encoding.Default.GetBytes(ConvertData(strData)));
        }

        /// <summary>
        /// Adds a fixed suffix and hashes the Encoding.Default bytes, giving 32 lowercase hex
        /// characters, the length Decrypt_DES strips.
        /// </summary>
        public static string getMd5Hash(string input)
        {
            input += "cRet";
            MD5 md5Hash = MD5.Create();

            Aes aesAlg = Aes.Create();
            //Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sbArray = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            foreach (byte b in data)
            {
                sbArray.Append(b.ToString("x2"));
            }
            Trace.WriteLine(sbArray.ToString());
            // Return the hexadecimal string.
            return sbArray.ToString();
        }

        private static string ConvertData(string sData)
        {

            int i;
            string nData = string.Empty;
            // Rnd(-1) resets the generator, so each call XORs with the same sequence from the
            // start; applying the function twice gives back the input, which lets both directions
            // share it.
            Microsoft.VisualBasic.VBMath.Rnd(-1);

            // VB indexing starts at 1, so i runs over every character once.
            for (i = 1; i <= Strings.Len(sData); i++)
            {
                nData = nData + Strings.Chr(Strings.Asc(Strings.Mid(sData, i)) ^ ((int)Microsoft.VisualBasic.VBMath.Rnd() * 99)).ToString();
            }

            return nData;
        }

        /// <summary>
        /// Two lowercase hex characters per byte; an empty array gives "".
        /// </summary>
        private static string ByteToString(byte[] byteArray)
        {
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sbArray = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            foreach (byte b in byteArray)
            {
                sbArray.Append(b.ToString("x2"));
            }
            Trace.WriteLine(sbArray.ToString());
            // Return the hexadecimal string.
            return sbArray.ToString();
        }

        /// <summary>
        /// Hex to bytes to text through Encoding.Default, so ConvertData can work on characters.
        /// </summary>
        private static string StringByteToSting(string strData)
        {
            byte[] strBytes = StringByteToArray(strData);
            return System.Text.Encoding.Default.GetString(strBytes);
        }

        /// <summary>
        /// return the String(hex string) to byte array
        /// </summary>
        /// <param name="strData">Hex-String</param>
        /// <returns>The byte array</returns>
        public static byte[] StringByteToArray(string strData)
        {
            // Allocates Length/2 bytes; for odd lengths the last character is dropped, and non-hex
            // pairs make Convert.ToByte throw FormatException.
            byte[] inputbytearray = new byte[strData.Length / 2 - 1 + 1];

            for (int i = 0; i <= strData.Length - 2; i += 2)
            {
                inputbytearray[i / 2] = System.Convert.ToByte(strData.Substring(i, 2), 16);
            }

            return inputbytearray;
        }

        public static bool VerifyHex(string strData)
        {
            // An empty string returns true.
            for (int i = 0; i <= strData.Length - 1; i++)
            {
                if (!(Hex_Chars.Contains(strData.Substring(i, 1))))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool VerifyAntennaModelChar(string modelName)
        {
            for (int i = 0; i <= modelName.Length - 1; i++)
            {
                if (!(Antenna_Chars.Contains(modelName.Substring(i, 1))))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns uppercase hex, unlike getMd5Hash, which returns lowercase, so compare the two
        /// only without regard to case.
        /// </summary>
        public static string GetMd5File(string FileFullName)
        {
            FileStream file = null;
            file = File.OpenRead(FileFullName);
            MD5 md5 = MD5.Create();

            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sbArray = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            for (int i = 0; i <= retVal.Length - 1; i++)
            {
                sbArray.Append(retVal[i].ToString("x2"));
            }

            return sbArray.ToString().ToUpper();
        }

        /// <summary>
        /// Delete all cert file in specific folder
        /// </summary>
        /// <param name="filePath"></param>
        /// <remarks></remarks>
        public static void DeletePfx(string filePath)
        {
            try
            {
                // Only the top folder is searched.
                foreach (string f in Directory.GetFiles(filePath, "*.pfx"))
                {
                    // A file that cannot be deleted is skipped and the loop goes on; a missing
                    // folder is ignored by the outer catch.
                    try
                    {
                        File.Delete(f);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
    }
}
