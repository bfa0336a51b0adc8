using System.Collections.Generic;

namespace VirtualController
{
    public class DeviceCapabilities
    {
        public int ButtonCount;
        public List<AxisType> Axes = new List<AxisType>();
        public int PovCount;
    }

    /// <summary>
    /// An input or output device, as listed by IOHandler and as named by a bind.
    /// </summary>
    public class Device
    {
        public string Name = "";
        public DeviceType Type = DeviceType.None;
        public int Number;
        /// <summary>
        /// Whether the device is listed now; Binds.DeviceSynchronization keeps it up to date.
        /// </summary>
        public bool IsExist;
        public DeviceCapabilities Capabilities = new DeviceCapabilities();

        public void CopyFrom(Device Source)
        {
            Name = Source.Name;
            Type = Source.Type;
            Number = Source.Number;
            IsExist = Source.IsExist;
            Capabilities.ButtonCount = Source.Capabilities.ButtonCount;
            Capabilities.Axes = new List<AxisType>(Source.Capabilities.Axes);
            Capabilities.PovCount = Source.Capabilities.PovCount;
        }

        /// <summary>
        /// Two devices are the same device when their Type and Number agree, so copies compare
        /// equal.
        /// </summary>
        public static bool operator ==(Device A, Device B)
        {
            if (ReferenceEquals(A, B))
                return true;
            if (ReferenceEquals(A, null) || ReferenceEquals(B, null))
                return false;
            return A.Type == B.Type && A.Number == B.Number;
        }

        public static bool operator !=(Device A, Device B)
        {
            return !(A == B);
        }

        public override bool Equals(object Obj)
        {
            return this == (Obj as Device);
        }

        public override int GetHashCode()
        {
            return ((int)Type << 16) ^ Number;
        }
    }
}
