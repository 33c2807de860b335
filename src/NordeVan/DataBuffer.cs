/*
 * Collects bytes into a fixed-size array in order: AddData appends one byte or each character of a
 * string, and ignores anything beyond the size given to the constructor; ResetData swaps in a
 * zeroed array of the same size and starts again at index 0.
 */
using System.Windows;

namespace NordeVan
{
    public class DataBuffer
    {
        public byte[] Data_Buffer
        {
            get { return data_buf; }
        }
        byte[] data_buf;
        int data_index;
        public DataBuffer(int sizeData)
        {
            data_buf = new byte[sizeData];
            data_index = 0;
        }
        public void ResetData()
        {
            data_buf = new byte[data_buf.Length];
            data_index = 0;
        }
        public void AddData(byte data_byte)
        {
            if (data_index < data_buf.Length)
            {
                data_buf[data_index] = data_byte;
                data_index++;
            }
        }
        public void AddData(string strdata)
        {
            for (int cntr = 0; cntr < strdata.Length; cntr++)
            {
                if (data_index < data_buf.Length)
                {
                    // The cast keeps only the low 8 bits of each char, so 'A' becomes 0x41.
                    data_buf[data_index] = (byte)strdata[cntr];
                    data_index++;
                }
            }
        }
    }
}
