using System;
using System.Collections.Generic;

namespace RawInputLibrary
{
    /// <summary>
    /// Settings of the mouse lock feature, read by RawMouse as it handles each packet.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// ProcessButton fills five slots: left, right, middle and the two X buttons.
        /// </summary>
        public const int MouseButtonPerDeviceLimit = 5;
        /// <summary>
        /// When set, RawMouse queues a copy of each handled packet in MouseBlockEvents.
        /// </summary>
        public static bool MouseLockFeature = false;
        /// <summary>
        /// When set, a device listed in MouseLocks is locked whole; otherwise only the ids listed
        /// for it are.
        /// </summary>
        public static bool MouseLockEntireDevice = false;
        /// <summary>
        /// ExtraInformation of a queued copy that is to be blocked.
        /// </summary>
        public const uint CheckLockValue = 0xFFFFFFFF;
        /// <summary>
        /// Lock ids of the wheel and of movement, apart from the button indexes 0 to 4.
        /// </summary>
        public const byte MouseDeviceMouseWheelID = 0xFE;
        public const byte MouseDeviceMouseID = 0xFF;
        /// <summary>
        /// The locked ids (button indexes, MouseDeviceMouseWheelID, MouseDeviceMouseID) of each
        /// locked device, keyed by MouseDevice.Number.
        /// </summary>
        public static Dictionary<long, List<byte>> MouseLocks = new Dictionary<long, List<byte>>();

        public static bool ContainsMouseLock(long Number)
        {
            return MouseLocks.ContainsKey(Number);
        }

        public static bool ContainsMouseLock(long Number, byte ID)
        {
            List<byte> IDs;
            return MouseLocks.TryGetValue(Number, out IDs) && IDs.Contains(ID);
        }
    }
}
