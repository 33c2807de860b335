/*
 * The "Ports (COM & LPT)" devices of Windows with their descriptions, read through SetupAPI. Where
 * SetupAPI is not there, the port names come from SerialPort.GetPortNames without descriptions.
 * ATC200LITEUSB_Comm finds among them the virtual COM port of an ATC200-LITE USB AISG controller.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Lists COM ports with descriptions by walking the present devices of the Ports setup class.
    /// </summary>
    public static class Win32DeviceMgmt
    {
        /// <summary>
        /// name is the port name, such as "COM5". decsription is the friendly name, else the device
        /// description, else empty.
        /// </summary>
        public class DeviceInfo
        {
            public string name;
            public string decsription;
        }

        /// <summary>
        /// Must match the native SP_DEVINFO_DATA layout. cbSize is set to the marshalled size
        /// before enumeration, and that size differs between 32- and 64-bit processes because of
        /// the pointer field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        /// <summary>
        /// Setup class of the Ports (COM &amp; LPT) devices.
        /// </summary>
        private static Guid GUID_DEVCLASS_PORTS = new Guid("4D36E978-E325-11CE-BFC1-08002BE10318");
        /// <summary>
        /// With DIGCF_PRESENT only devices attached now are listed, so unplugged USB adapters are
        /// left out.
        /// </summary>
        private const uint DIGCF_PRESENT = 0x02;
        private const uint SPDRP_DEVICEDESC = 0x00;
        private const uint SPDRP_FRIENDLYNAME = 0x0C;
        private const uint DICS_FLAG_GLOBAL = 0x01;
        private const uint DIREG_DEV = 0x01;
        private const int KEY_READ = 0x20019;

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint property,
                                                                    out uint propertyRegDataType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiOpenDevRegKey(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint scope, uint hwProfile, uint keyType, int samDesired);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        public static List<DeviceInfo> GetAllCOMPorts()
        {
            List<DeviceInfo> devices;
            try
            {
                // Falls back only when setupapi.dll or one of its functions cannot be loaded;
                // every other exception reaches the caller.
                devices = GetCOMPortsFromSetupAPI();
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                devices = SerialPort.GetPortNames().Distinct().Select(x => new DeviceInfo() { name = x, decsription = string.Empty }).ToList();
            }
            // Sorted by length and then by text, so COM2 comes before COM10 instead of after it as
            // in plain text order.
            return devices.OrderBy(x => x.name.Length).ThenBy(x => x.name).ToList();
        }

        private static List<DeviceInfo> GetCOMPortsFromSetupAPI()
        {
            List<DeviceInfo> devices = new List<DeviceInfo>();
            IntPtr deviceInfoSet = SetupDiGetClassDevs(ref GUID_DEVCLASS_PORTS, IntPtr.Zero, IntPtr.Zero, DIGCF_PRESENT);
            // Both zero and -1 (an invalid handle) give an empty list.
            if (deviceInfoSet == IntPtr.Zero || deviceInfoSet == new IntPtr(-1))
                return devices;

            try
            {
                SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
                devInfoData.cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
                // The loop ends at the first index for which SetupDiEnumDeviceInfo fails, which is
                // past the last device; the same struct is reused for every device.
                for (uint index = 0; SetupDiEnumDeviceInfo(deviceInfoSet, index, ref devInfoData); index++)
                {
                    string portName = GetPortName(deviceInfoSet, ref devInfoData);
                    // The class also holds the printer (LPT) ports
                    if (string.IsNullOrEmpty(portName) || !portName.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
                        continue;

                    // The friendly name usually carries the COM name in parentheses; the plain
                    // device description is the fallback.
                    string description = GetDeviceProperty(deviceInfoSet, ref devInfoData, SPDRP_FRIENDLYNAME);
                    if (string.IsNullOrEmpty(description))
                        description = GetDeviceProperty(deviceInfoSet, ref devInfoData, SPDRP_DEVICEDESC);

                    devices.Add(new DeviceInfo() { name = portName, decsription = description });
                }
            }
            finally
            {
                // The device set is freed even when an exception stops the loop.
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
            return devices;
        }

        private static string GetPortName(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA devInfoData)
        {
            // Opens the device's hardware registry key for reading; its PortName value holds the
            // COM name.
            IntPtr hKey = SetupDiOpenDevRegKey(deviceInfoSet, ref devInfoData, DICS_FLAG_GLOBAL, 0, DIREG_DEV, KEY_READ);
            if (hKey == IntPtr.Zero || hKey == new IntPtr(-1))
                return null;

            // ownsHandle is true, so disposing the key closes the handle opened above.
            using (RegistryKey key = RegistryKey.FromHandle(new SafeRegistryHandle(hKey, true)))
            {
                // Null when the value is missing or is not a string; the caller then skips the
                // device.
                return key.GetValue("PortName") as string;
            }
        }

        private static string GetDeviceProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA devInfoData, uint property)
        {
            // The 1024-byte buffer holds 512 UTF-16 characters. A longer property makes the call
            // fail, and this then returns an empty string.
            byte[] buffer = new byte[1024];
            if (!SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref devInfoData, property, out uint regType, buffer, (uint)buffer.Length, out uint requiredSize))
                return string.Empty;

            // requiredSize counts bytes including the terminating null, which TrimEnd removes;
            // Math.Min keeps the read inside the buffer.
            return Encoding.Unicode.GetString(buffer, 0, (int)Math.Min(requiredSize, (uint)buffer.Length)).TrimEnd('\0');
        }
    }

    public static class ATC200LITEUSB_Comm
    {
        /// <summary>
        /// The COM port whose description names the ATC200-LITE (e.g. "ATC200-LITE USB Serial Port (COM5)"),
        /// or null when none is plugged in.
        /// </summary>
        public static string GetATCLITE200USBVirtualCOMPortName()
        {
            // Hyphens and spaces are removed before a case-insensitive search, so "ATC200-LITE"
            // and "ATC 200 LITE" both match. Because the list is sorted, the lowest-numbered
            // matching port wins when there are several.
            Win32DeviceMgmt.DeviceInfo atcDevice = Win32DeviceMgmt.GetAllCOMPorts().FirstOrDefault(x =>
                !string.IsNullOrEmpty(x.decsription) &&
                x.decsription.Replace("-", string.Empty).Replace(" ", string.Empty).IndexOf("ATC200LITE", StringComparison.OrdinalIgnoreCase) >= 0);

            return atcDevice?.name;
        }
    }
}
