/*
 * Settings of the stack: the COM port of each bus instance and the HDLC octets used for framing.
 */
using ThreeGPP_AISGStack.Protocol;

namespace ThreeGPP_AISGStack
{
    public static class Config
    {
        // one entry per bus instance (Utils looks at instances 0..2)
        public static string[] COM_PORT = { "COM1", "COM2", "COM3" };
        public static bool[] COM_Enabled = new bool[3];

        public const byte CE = Octet.OCTET_CTL_ESC;     // control escape
        public const byte FLAG = Octet.OCTET_FLAG_SEQ;  // frame delimiter
        public const byte TAG = 0x20;                   // XORed into an escaped octet
    }
}
