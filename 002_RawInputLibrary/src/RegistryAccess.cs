using System;
using Microsoft.Win32;

namespace RawInputLibrary
{
    public static class RegistryAccess
    {
        /// <summary>
        /// The device's key under HKLM\System\CurrentControlSet\Enum, or null when there is none.
        /// Example: \\?\HID#VID_046D&amp;PID_C077#7&amp;1a2b&amp;0&amp;0000#{guid} gives
        /// Enum\HID\VID_046D&amp;PID_C077\7&amp;1a2b&amp;0&amp;0000.
        /// </summary>
        public static RegistryKey GetDeviceKey(string Device)
        {
            string[] Parts = Device.Substring(4).Split('#');
            return Registry.LocalMachine.OpenSubKey(string.Format(@"System\CurrentControlSet\Enum\{0}\{1}\{2}", Parts[0], Parts[1], Parts[2]));
        }
    }
}
