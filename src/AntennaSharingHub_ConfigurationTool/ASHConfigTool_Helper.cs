/*
 * Converts an antenna-sharing hub configuration between an AntennaSharingHub_ConfigData object and
 * a byte buffer of blocks, where each block is a control byte, a length byte and its data. It also
 * checks edits to the configuration's RET-to-AISG-port map. UpdateAntShareDataObjectFromBuffer
 * reads the AISG mode (0x04), antenna model name (0x01) and mapping (0x05) blocks into the object.
 * GetBufferForAntShareDataObject writes those blocks in that order, plus an extended-band block
 * (0x0A), after an optional five-byte header and a key byte. Both sides use the same bit layouts:
 * one mode bit per AISG port, set for MRET, and two map bits per port in a little-endian 16-bit
 * word per RET. Both also build a 1-based RET-by-port table and pass it to
 * DumpAntennaShareMapvalues for a text listing, while IsShareMapValueAllowed, IsAntShareMapEmpty
 * and GetFailureStringFromObject each work alone on the object or a FailureData.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using System.Text;
using static ThreeGPP_AISGStack.Protocol.ThreeGPPData;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Its fields and methods are all static, so it keeps no state between calls and every method
    /// works only on the objects passed in.
    /// </summary>
    public class ASHConfigTool_Helper
    {
        /// <summary>
        /// Each mode takes its integer value from the matching THREEGPPDEVICE_TYPE member, so a
        /// cast between the two enums keeps the device type.
        /// </summary>
        public enum EnumProtocolModes { SRETMode = (int)ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE.SRET, MRETMode = (int)ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE.MRET }
        /// <summary>
        /// The first mapping row read from a buffer is placed at UI row 5, the next at 6, and so
        /// on, since the row is the RET index plus UI_ROW_START.
        /// </summary>
        public static readonly int UI_ROW_START = 5;
        public static readonly int UI_ROW_END   = 14;       // UI Block RET5 - RET14
        
        /// <summary>
        /// Six ports fit both layouts: six bits of the mode byte and, at two bits per port, 12 of
        /// each RET's 16 map bits.
        /// </summary>
        public static readonly int AISG_PORTS_MAX = 6;

        /// <summary>
        /// These are folder names only; the methods here read and write no files themselves.
        /// </summary>
        public static readonly string ASH_CONFIG_DATA_FOLDER = "HubConfigurationFiles";

        public static readonly string ASH_REPORT_FILE_FOLDER = "HubReportFiles";


        /// <summary>
        /// Fills curAntModelData from a block buffer. It walks the blocks from the first control
        /// byte and applies blocks 0x04, 0x01 and 0x05 when their length is non-zero and fits the
        /// buffer. It steps over any other block, or any block that does not fit, by its length
        /// byte. Fields whose block is absent keep their earlier values, so arrayAISGProtoModeData
        /// must already hold at least six entries.
        /// </summary>
        public static void UpdateAntShareDataObjectFromBuffer(byte[] contents, bool hasHeader, AntennaSharingHub_ConfigData curAntModelData)
        {
            // Stays null unless a mapping block is read; the dump call then gets a row count of 0
            // and never indexes it.
            int[,] arrayMapping = null;
            int nCount = 0;
            // Skips the five header bytes and the key byte that GetBufferForAntShareDataObject
            // writes, or only the key byte when there is no header, so nIndex lands on the first
            // control byte.
            int nIndex = hasHeader ? 6 : 1;     // Headers + Length


            // Each pass consumes at least a control byte and a length byte, so the loop always
            // moves forward and ends; a control byte at the very end reads a length of 0.
            while (nIndex < contents.Length)
            {

                int ControlByte = (nIndex < contents.Length) ? Convert.ToInt32(contents[nIndex]) : 0;
                nIndex += 1;
                int dataLen = (nIndex < contents.Length) ? Convert.ToInt32(contents[nIndex]) : 0;
                nIndex += 1;

                // Only the first data byte of the mode block is read, and nIndex moves past just
                // that byte.
                if ((ControlByte == 4) && (dataLen > 0) && ((nIndex + dataLen) <= contents.Length)) // AISG Mode & Value
                {
                    byte protoModeBits = contents[nIndex++];
                    
                    // taking the complement of protoModeBits so that the output is correct
                    for (int cnt=0; cnt<AISG_PORTS_MAX; cnt++)
                    {
                        // Every port defaults to SRET and is switched to MRET when its bit is set;
                        // e.g. 0x05 sets bits 0 and 2, giving ports 1 and 3 MRET and the other
                        // four SRET.
                        curAntModelData.arrayAISGProtoModeData[cnt] = true; // true === "SRET"
                        if ((protoModeBits & (1 << cnt)) > 0)
                            curAntModelData.arrayAISGProtoModeData[cnt] = false; // false === "MRET"                        
                    }
                }
                else if ((ControlByte == 1) && (dataLen > 0) && ((nIndex + dataLen) <= contents.Length))  // AISG PM Name
                {
                    // Each byte is taken as one character code, so the name is read as single-byte
                    // characters with no terminator, and its length comes only from the length
                    // byte.
                    StringBuilder pmStr = new StringBuilder();
                    for (int cnt = 0; cnt < dataLen; cnt++)
                    {
                        int ascii = Convert.ToInt32(contents[nIndex + cnt]);
                        pmStr.Append(Convert.ToChar(ascii));        
                    }

                    // Set the PM Name in AntennaSharingHube_Configdata
                    curAntModelData.AntennaModelName = pmStr.ToString();

                    // Moves past the whole name, since the loop above only read at offsets from
                    // nIndex.
                    nIndex += dataLen;
                }
                else if ((ControlByte == 5) && (dataLen > 0) && ((nIndex + dataLen) <= contents.Length))// RET-AISG Mapping Instructions
                {
                    // Each RET entry is three bytes: a RET number, then the low and high byte of
                    // its map word; e.g. a length of 6 gives two RETs.
                    nCount = dataLen / 3;

                    // The old map is cleared only when at least one entry will replace it.
                    if (nCount > 0)
                        curAntModelData.ListAntennaShareMapData.Clear();

                    // Rows and columns are 1-based, so row 0 and column 0 are never written.
                    arrayMapping = new int[nCount + 1, AISG_PORTS_MAX + 1];

                    for (int retCount = 0; retCount < nCount; retCount++)
                    {
                        byte RET_item = contents[nIndex++];
                        // The map word is little-endian, with the low byte first.
                        UInt16 mapBits = (UInt16)((contents[nIndex]) | (contents[nIndex + 1] << 8));
                        nIndex += 2;

                        for (int aisgCount = 0; aisgCount < AISG_PORTS_MAX; aisgCount++)
                        {
                            // Port n (counted from 0) holds bits 2n and 2n+1; e.g. mapBits 0x0009
                            // gives port 1 the value 1 (0x9 & 0x3) and port 2 the value 2 ((0x9 &
                            // 0xC) >> 2).
                            int mapDataValue = (UInt16)(mapBits & (UInt16)(0x3 << (aisgCount * 2))) >> (aisgCount * 2);
                            arrayMapping[retCount + 1, aisgCount + 1] = mapDataValue;

                            // One entry is added per port per RET, including value 0, so a block
                            // of two RETs adds 12 entries; the first constructor argument is the
                            // UI row, RET index + UI_ROW_START.
                            AntennaShareMapData antMapData = new AntennaShareMapData(((retCount + UI_ROW_START)), aisgCount + 1);
                            antMapData.AISGPortNum = aisgCount + 1;
                            antMapData.RETBandNum = retCount + 1;
                            // The two-bit value 0 to 3 is cast straight to ANT_SHARE_MAP_VALUE
                            // with no range check.
                            antMapData.MapAccessValue = (ANT_SHARE_MAP_VALUE)mapDataValue;

                            curAntModelData.ListAntennaShareMapData.Add(antMapData);
                        }
                    }
                }
                else
                    nIndex += dataLen;      // Step over a block not read here, e.g. 0x0A Extended Antenna Module
            }


            // nCount is 0 when no mapping block was read, so no map rows are listed.
            DumpAntennaShareMapvalues(curAntModelData.AntennaModelName, arrayMapping, curAntModelData.arrayAISGProtoModeData, nCount);
        }

        /// <summary>
        /// Builds a text listing in the StringBuilder with the model name, the mode of each of the
        /// six ports, and one line per RET row from 1 to nRowItems, showing
        /// AISG&lt;n&gt;=&lt;value&gt; for non-zero cells and dots otherwise. arrayMapping needs
        /// nRowItems+1 rows and seven columns, and it may be null only when nRowItems is 0.
        /// </summary>
        public static void DumpAntennaShareMapvalues(string antennaModelName, int[,] arrayMapping, bool[] arrayAisgProtoModes, int nRowItems)
        {
            StringBuilder s = new StringBuilder();
            s.Append(string.Format("Antenna Model: {0}\n", antennaModelName));
            s.Append("AISG modes: ");
            for (int cnt =0; cnt<AISG_PORTS_MAX; cnt++)
            {
                // false is shown as MRET and true as SRET, matching both the parser and the
                // writer.
                s.Append((arrayAisgProtoModes[cnt] == false) ? "MRET" : "SRET");
                s.Append(", ");
            }

            s.Append("\n\nRET - AISG Mapping: \n");
            for (int retCount = 1; retCount < nRowItems + 1; retCount++)
            {
                s.Append(string.Format("RET{0} --> ", retCount));
                for (int aisgCount = 1; aisgCount <= AISG_PORTS_MAX; aisgCount++)
                {
                    if (arrayMapping[retCount, aisgCount] > 0)
                        s.Append(string.Format("AISG{0}=<{1}> ", aisgCount, arrayMapping[retCount, aisgCount]));
                    else
                        s.Append(string.Format("   ....   "));
                }
                s.Append(string.Format("\n"));
            }
        }


        /// <summary>
        /// Builds the block buffer for ashConfigData, the inverse of
        /// UpdateAntShareDataObjectFromBuffer, with one mapping entry per element of bandDataArray.
        /// It returns null when ashConfigData is null, and otherwise an array trimmed to the bytes
        /// actually written.
        /// </summary>
        public static byte[] GetBufferForAntShareDataObject(bool needsHeader, AntennaSharingHub_ConfigData ashConfigData, AntennaModelBandData[] bandDataArray)
        {
            byte[] contents = null;
            int[,] arrayMapping = null;

            if (ashConfigData == null)
                return contents;

            // A null bandDataArray counts as zero RETs, which writes an empty mapping block
            // (length 0) and no extended block.
            int nRowItems = (bandDataArray == null) ? 0 : bandDataArray.Length;

            if (nRowItems > 0)
            {
                // List entries are copied into a 1-based RET-by-port table. Entries with a RET
                // number above the band count are dropped, a later entry for the same cell
                // overwrites an earlier one, and cells with no entry stay 0.
                arrayMapping = new int[nRowItems + 1, AISG_PORTS_MAX + 1];


                // Initialise 
                foreach (AntennaShareMapData antMapData in ashConfigData.ListAntennaShareMapData)
                    if (antMapData.RETBandNum <= nRowItems)
                        arrayMapping[antMapData.RETBandNum, antMapData.AISGPortNum] = (int)antMapData.MapAccessValue;

                DumpAntennaShareMapvalues(ashConfigData.AntennaModelName, arrayMapping, ashConfigData.arrayAISGProtoModeData, nRowItems);
            }

            // Header and key (6), AISG mode (3), PM name (2 + name), mapping (2 + 3 per RET), extended bands (3 + 2 per RET)
            byte[] m_massBuffer = new byte[0x10 + ashConfigData.AntennaModelName.Length + (nRowItems * 5)];
            // nMemIndex counts bytes written and becomes the returned length. E.g. the name "ABC"
            // with two RETs allocates 16 + 3 + 10 = 29 bytes; 22 are written with a header and no
            // extended band, and all 29 are written when both RETs are extended.
            int nMemIndex = 0;

            // With the header, the layout the reader expects is the five bytes C, A, S, H, M
            // followed by the key byte, six bytes in all.
            if (needsHeader == true)
            {
                m_massBuffer[nMemIndex++] = (byte)'C';
                m_massBuffer[nMemIndex++] = (byte)'A';
                m_massBuffer[nMemIndex++] = (byte)'S';
                m_massBuffer[nMemIndex++] = (byte)'H';
                m_massBuffer[nMemIndex++] = (byte)'M';
            }

            m_massBuffer[nMemIndex++] = AntennaSharingHub_DataBase.ASH_DATA_KEY_ID;     // ASH Key ID
            m_massBuffer[nMemIndex++] = (byte)0x04;     // 0x04 = AISG Mode
            m_massBuffer[nMemIndex++] = (byte)0x01;     // data len
            // Bit n is set when port n+1 is MRET (false), and SRET ports leave their bit at 0;
            // e.g. only ports 2 and 6 MRET gives 0x22.
            byte aisg_Mode = 0;
            for (int cnt = 0; cnt < AISG_PORTS_MAX; cnt++)
            {
                if (ashConfigData.arrayAISGProtoModeData[cnt] == false)
                    aisg_Mode |= (byte)(1 << cnt);
            }
            m_massBuffer[nMemIndex++] = aisg_Mode;



            m_massBuffer[nMemIndex++] = (byte)0x01;     // 0x01 = Antenna PM
            // The length is the name length cast to a byte, so a name of 256 or more characters
            // does not fit this field.
            m_massBuffer[nMemIndex++] = (byte)ashConfigData.AntennaModelName.Length;     // data len
            // Convert.ToByte throws OverflowException for any character above 255, so the name
            // must consist of single-byte characters.
            foreach (char ch in ashConfigData.AntennaModelName)
                m_massBuffer[nMemIndex++] = Convert.ToByte(ch);


            m_massBuffer[nMemIndex++] = (byte)0x05;     // 0x05 = Mapping information
            // Three bytes per RET: the RET number, then the low and high map byte.
            m_massBuffer[nMemIndex++] = (byte)(nRowItems * 3);     // data len

            // firstMramRET is the 1-based number of the first extended RET and stays 0 while none
            // is found; MramBands collects two array-id characters per extended RET, in row order.
            int firstMramRET = 0;
            List<char[]> MramBands = new List<char[]>();
            
            for (int rowCount = 0; rowCount < nRowItems; rowCount++)
            {
                // RET numbers are written 1-based in row order, which matches the position-based
                // index the parser uses.
                m_massBuffer[nMemIndex++] = (byte)(rowCount + 1);

                UInt16 mapDataBit = 0;
                for (int colCount = 0; colCount < AISG_PORTS_MAX; colCount++)
                {
                    // Each port value is shifted to bits 2n and 2n+1; e.g. port 1 = 1 and port 3 =
                    // 2 give 1 | (2 << 4) = 0x0021.
                    int mapValue = (arrayMapping != null) ? arrayMapping[rowCount + 1, colCount + 1] : 0;
                    if (mapValue > 0)
                        mapDataBit |= (UInt16)(mapValue << (colCount * 2));
                }

                // Written low byte first, as the parser reads it.
                m_massBuffer[nMemIndex++] = (byte)(mapDataBit & 0xFF);
                m_massBuffer[nMemIndex++] = (byte)((mapDataBit >> 8) & 0xFF);

                // Identify the extended bands
                if (bandDataArray[rowCount].RET_extended == true)
                {
                    if (firstMramRET == 0)
                        firstMramRET = rowCount + 1;

                    // array_id must hold at least two characters for each extended RET.
                    char[] bandType = new char[2];
                    bandType[0] = bandDataArray[rowCount].array_id[0];
                    bandType[1] = bandDataArray[rowCount].array_id[1];

                    MramBands.Add(bandType);
                }
            }

            // Append Extended Band Info
            if (firstMramRET > 0 && MramBands.Count > 0)
            {
                // The block holds the first extended RET number and then two characters per
                // extended RET, so its length is 2 × count + 1; e.g. RETs 3 and 4 extended give
                // length 5 with data 3 followed by the four id characters.
                m_massBuffer[nMemIndex++] = (byte)0x0A;     // 0x0A = Extended Antenna Module
                m_massBuffer[nMemIndex++] = (byte)((MramBands.Count * 2) + 1);     // data len
                m_massBuffer[nMemIndex++] = (byte)(firstMramRET);
                foreach (char[] band in MramBands)
                {
                    m_massBuffer[nMemIndex++] = (byte)band[0];
                    m_massBuffer[nMemIndex++] = (byte)band[1];
                }

            }


            // Copies only the written bytes, so the result is usually shorter than the allocation.
            contents = new byte[nMemIndex];

            Array.Copy(m_massBuffer, 0, contents, 0, nMemIndex);

            return contents;
        }

        // May the RET take this access value on this AISG port under the preferences (read-only RETs, one RET on several ports)
        public static bool IsShareMapValueAllowed(AntennaSharingHub_ConfigData ashConfigData, int retBandNum, int aisgPortNum, ANT_SHARE_MAP_VALUE mapValue,
                                                  bool isAllowReadOnlyRETs, bool isAllowConfigMultiAISG)
        {
            // READ_ONLY is refused outright when read-only RETs are not allowed, before any other
            // check.
            if (mapValue == ANT_SHARE_MAP_VALUE.READ_ONLY && !isAllowReadOnlyRETs)
                return false;

            // NO_ACCESS is always accepted, and so is any value when one RET may serve several
            // ports.
            if (mapValue == ANT_SHARE_MAP_VALUE.NO_ACCESS || isAllowConfigMultiAISG)
                return true;

            // Otherwise the value is refused when the same RET already has a non-NO_ACCESS value
            // on a different port. The entry on the port itself is ignored, so changing a value in
            // place passes; e.g. RET 2 with READ_ONLY on port 1 refuses any non-NO_ACCESS value on
            // port 3.
            return !ashConfigData.ListAntennaShareMapData.Exists(x => (x.RETBandNum == retBandNum) && (x.AISGPortNum != aisgPortNum) &&
                                                                      (x.MapAccessValue != ANT_SHARE_MAP_VALUE.NO_ACCESS));
        }

        // No RET has access on any AISG port
        public static bool IsAntShareMapEmpty(AntennaSharingHub_ConfigData ashConfigData)
        {
            // An empty list also counts as empty.
            return !ashConfigData.ListAntennaShareMapData.Exists(x => x.MapAccessValue != ANT_SHARE_MAP_VALUE.NO_ACCESS);
        }

        /// <summary>
        /// Returns an empty string for null; otherwise each FailCodes item followed by a comma,
        /// then FailureCode. E.g. FailCodes {A, B} with FailureCode C gives "A,B,C", and with no
        /// FailCodes only FailureCode is returned.
        /// </summary>
        public static string GetFailureStringFromObject(FailureData failureData)
        {
            StringBuilder strBuilder = new StringBuilder();

            if (failureData == null)
                return strBuilder.ToString();

            if (failureData.FailCodes != null && failureData.FailCodes.Length > 0)
            {
                foreach (var item in failureData.FailCodes)
                {
                    strBuilder.Append(item.ToString());
                    strBuilder.Append(",");
                }
            }

            strBuilder.Append(failureData.FailureCode.ToString());
            
            return strBuilder.ToString();
        }
    }

}
