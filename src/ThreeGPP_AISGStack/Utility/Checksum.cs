/*
 * Computes the 16-bit HDLC frame check sequence as a reflected CRC with polynomial 0x8408 and seed
 * 0xFFFF. fcsCalc advances a running value by one byte. fcsCheck runs the whole received frame,
 * FCS included, through the same step and accepts it when the residue equals FCS_GOOD.
 */
using System;

namespace ThreeGPP_AISGStack.Utility
{
    static class Checksum
    {
        public const Int32 FCS_INITIAL = 0xFFFF;

        private const int FCS_POLYNOMIAL = 0x8408;
        public const Int32 FCS_GOOD = 0xF0B8;

        /// <summary>
        /// Works out the table entry bit by bit on every call instead of looking it up: the byte is
        /// shifted right eight times, the polynomial is XORed in whenever the dropped bit is 1, and
        /// the result is masked to 16 bits.
        /// </summary>
        public static int fcs_table(int b)
        {
            int i;
            int value = (b & 0xFF);

            for (i = 0; i < 8; i++)
            {
                if ((value & 0x0001) == 1)
                {
                    value = (value >> 1) ^ FCS_POLYNOMIAL;
                }
                else
                {
                    value = value >> 1;
                }
            }

            return value & FCS_INITIAL;
        }

        public static Boolean fcsCheck(Byte[] stream)
        {
            int crc = FCS_INITIAL; //seed

            for (int i = 0; i < stream.Length; i++)
            {
                crc = (crc >> 8) ^ fcs_table((crc ^ stream[i]) & 0xFF);
            }

            return (crc == FCS_GOOD);
        }

        public static int fcsCalc(byte data, int fcsSeed)
        {
            fcsSeed = (fcsSeed >> 8) ^ fcs_table((fcsSeed ^ data) & 0xff);
            return fcsSeed;
        }
    }
}
