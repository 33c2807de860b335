/*
 * Pairs an antenna model name with its configuration byte buffer.
 */
namespace AntennaSharingHub_ConfigurationTool
{
    public class ASH_ConfigData_SendRecvWrapper
    {
        public string AntennaModelName { get; set; }

        public byte[] ASH_ConfigData_Buffer { get; set; }
    }
}
