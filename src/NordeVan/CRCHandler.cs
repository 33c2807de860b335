using System;

namespace NordeVan
{
    public class CRCHandler
    {
        public static UInt32 crc32_halfbyte(Byte[] data, int length, UInt32 previousCrc32)
        {
            UInt32 crc;
            UInt32[] table = new UInt32[] {                          // Nibble lookup table for 0x04C11DB7 polynomial 
                 0u, 498536548u, 997073096u, 651767980u,
                 1994146192u, 1802195444u, 1303535960u, 1342533948u,
                 3988292384u, 4027552580u, 3604390888u, 3412177804u,
                 2607071920u, 2262029012u, 2685067896u, 3183342108u
            };

            int i = 0;

            crc = ~previousCrc32;
            while (length-- != 0)
            {
                crc = table[(crc ^ data[i]) & 0xf] ^ (crc >> 4); // Do two calcs - one for each nibble of the data 
                crc = table[(crc ^ (data[i] >> 4)) & 0xf] ^ (crc >> 4); // Assumes little endian - so this is the MS nibble of the data
                i++;
            }
            return ~crc;
        }

        public static UInt32 CalcCRC32(byte[] data)
        {
            return crc32_halfbyte(data, data.Length, 0);
        }
    }
}
