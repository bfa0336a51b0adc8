using System;

namespace RawInputLibrary
{
    /// <summary>
    /// One entry of RawMouse.DeviceList: a raw input mouse and the state of its last packet.
    /// </summary>
    public class MouseDevice
    {
        public IntPtr Handle;
        /// <summary>
        /// The raw input device name, such as \\?\HID#VID_046D&amp;PID_C077#7&amp;1a2b3c4d&amp;0&amp;0000#{guid}.
        /// </summary>
        public string HidName;
        /// <summary>
        /// The device description read from the registry.
        /// </summary>
        public string Name;
        public string HardwareID;
        /// <summary>
        /// Win32.GetDeviceType of the raw input type, such as "MOUSE" or "HID".
        /// </summary>
        public string Type;
        /// <summary>
        /// Hash.GetHash of the device name, so a device keeps its number across runs.
        /// </summary>
        public long Number;
        /// <summary>
        /// A field, not a property, so that RawMouse can set DeviceInfo.MouseInfo in place.
        /// </summary>
        public DeviceInfo DeviceInfo;
        public MouseArgs CurrentState;
    }
}
