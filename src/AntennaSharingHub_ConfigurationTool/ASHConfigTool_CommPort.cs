/*
 * The serial (COM) ports of this computer, and whether the hub's port can be opened.
 */
using System;
using System.IO.Ports;
using System.Linq;

namespace AntennaSharingHub_ConfigurationTool
{
    public static class ASHConfigTool_CommPort
    {
        public static string[] GetAvailableCOMports()
        {
            return SerialPort.GetPortNames().Distinct().OrderBy(x => x.Length).ThenBy(x => x).ToArray();
        }

        /// <summary>Opens and closes the port; false when no name is given or the port is missing or in use.</summary>
        public static bool IsCOMPortCanOpen(string portName)
        {
            if (string.IsNullOrEmpty(portName))
                return false;

            try
            {
                using (SerialPort port = new SerialPort(portName))
                {
                    port.Open();
                    port.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
