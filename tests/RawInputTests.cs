using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RawInputLibrary;
using Xunit;

// The user32 stand-in, the forms and the settings are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs RawMouse against user32's stand-in (stubs/user32) as a host window does: the stand-in
    /// reads its devices and packets from a file written here, and the registry from stubs/registry.
    /// </summary>
    public class RawInputTests : IDisposable
    {
        /// <summary>
        /// A sample mouse of stubs/rawinput.txt, whose registry entries ship in stubs/registry.
        /// </summary>
        private const string ListedMouse = @"\\?\HID#VID_046D&PID_C077#7&1a2b3c4d&0&0000#{378de44c-56ef-11d1-bc8c-00a0c91e6bf6}";
        /// <summary>
        /// This path has no entry in stubs/registry.
        /// </summary>
        private const string UnlistedDevice = @"\\?\HID#VID_9999&PID_0001#1&2&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        /// <summary>
        /// Given as both name and hardware ID when a device path is not found in the registry.
        /// </summary>
        private const string Malformed = "Device is malformed unable to look up in the registry";
        /// <summary>
        /// Non-zero, because background input refuses a zero window.
        /// </summary>
        private static readonly IntPtr Window = new IntPtr(0x5150);

        private readonly string StandInFile = Path.GetTempFileName();
        private readonly List<MouseArgs> Events = new List<MouseArgs>();
        private RawMouse Mouse;

        /// <summary>
        /// Runs before any test reads the registry. It walks up from the build folder to the first
        /// one holding stubs.
        /// </summary>
        static RawInputTests()
        {
            string Folder = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends in '/', and GetDirectoryName would return that same folder
            // without the trim, looping forever. With no stubs folder anywhere, the walk runs out
            // and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(Folder, "stubs")))
                Folder = Path.GetDirectoryName(Folder.TrimEnd('/'));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "stubs", "registry"));
        }

        /// <summary>
        /// The window registration and Settings outlive a test, so both are undone here.
        /// </summary>
        public void Dispose()
        {
            if (Mouse != null)
                Mouse.Release();
            File.Delete(StandInFile);
            Settings.MouseLockFeature = false;
            Settings.MouseLockEntireDevice = false;
            Settings.MouseLocks.Clear();
        }

        private void Start(params string[] Lines)
        {
            // The file and the variable must be in place before RawMouse is built, since
            // enumeration reads them.
            File.WriteAllLines(StandInFile, Lines);
            Environment.SetEnvironmentVariable("USER32_STANDIN_FILE", StandInFile);
            Mouse = new RawMouse(Window, false);
            Mouse.EnumerateDevices();
            // Each event is copied and ButtonStates cloned, so later packets cannot alter what was
            // recorded if the same objects are handed on again.
            Mouse.MouseEvent = Args => Events.Add(new MouseArgs
            {
                DeviceInfo = Args.DeviceInfo,
                ButtonStates = (MouseButtonState[])Args.ButtonStates.Clone(),
                X = Args.X,
                Y = Args.Y,
                WheelDelta = Args.WheelDelta,
                ExtraInformation = Args.ExtraInformation
            });
        }

        /// <summary>
        /// Hands at most Count queued WM_INPUT messages to ProcessRawInput.
        /// </summary>
        private void Pump(int Count = int.MaxValue)
        {
            Message Msg = new Message();
            // Count is checked first, so no message is removed beyond Count.
            while (Count-- > 0 && Win32.PeekMessage(ref Msg, Window, 0, 0, Win32.PM_REMOVE))
                Mouse.ProcessRawInput(Msg.LParam);
        }

        [Fact]
        public void WindowIsRegisteredAndReleased()
        {
            Start("mouse 0x11 5 " + ListedMouse, "packet 0x11 0 0 0 1 1 0");
            Message Msg = new Message();

            // 0x00FF is WM_INPUT, queued for the registered window.
            Assert.True(Win32.PeekMessage(ref Msg, Window, 0, 0, Win32.PM_NOREMOVE));
            Assert.Equal(0x00FF, Msg.Msg);
            Mouse.Release();
            // Release also empties the window's queue.
            Assert.False(Win32.PeekMessage(ref Msg, Window, 0, 0, Win32.PM_NOREMOVE));
            // Input in the background needs a window; in the foreground it does not.
            Assert.Throws<ApplicationException>(() => new RawMouse(IntPtr.Zero, false));
            // Foreground input works without a window.
            new RawMouse(IntPtr.Zero, true).Release();
        }

        [Fact]
        public void EnumerationListsTheMiceWithTheirRegistryEntries()
        {
            Start("mouse 0x11 3 " + ListedMouse, "hid 0x12 " + UnlistedDevice, "keyboard 0x13 " + UnlistedDevice);

            // The keyboard gets no entry. IntPtr.Zero holds the simulated device, numbered
            // long.MaxValue.
            Assert.Equal(2, Mouse.NumberOfMouses);
            Assert.Equal(new[] { IntPtr.Zero, new IntPtr(0x11), new IntPtr(0x12) }, Mouse.DeviceList.Keys.ToArray());
            MouseDevice Simulated = Mouse.DeviceList[IntPtr.Zero];
            Assert.Equal(long.MaxValue, Simulated.Number);
            MouseDevice Listed = Mouse.DeviceList[new IntPtr(0x11)];
            Assert.Equal("MOUSE", Listed.Type);
            Assert.Equal("HID-compliant mouse", Listed.Name);
            Assert.Equal(@"HID\VID_046D&PID_C077&REV_7200;HID\VID_046D&PID_C077", Listed.HardwareID);
            Assert.Equal(3u, Listed.DeviceInfo.MouseInfo.NumberOfButtons);
            // A device's Number is the hash of its path.
            Assert.Equal(Hash.GetHash(ListedMouse), Listed.Number);
            MouseDevice Unlisted = Mouse.DeviceList[new IntPtr(0x12)];
            Assert.Equal("HID", Unlisted.Type);
            Assert.Equal(Malformed, Unlisted.Name);
            Assert.Equal(Malformed, Unlisted.HardwareID);
        }

        [Fact]
        public void PacketsBecomeTheDevicesEvents()
        {
            Start("mouse 0x11 5 " + ListedMouse, "mouse 0x12 5 " + UnlistedDevice,
                "packet 0x11 0 0x0003 0 0 0 0",
                "packet 0x11 0 0x0140 0 0 0 0",
                "packet 0x12 0 0x0400 0xFF88 0 0 0",
                "packet 0x12 0 0 0 7 -4 9",
                "packet 0x11 1 0 0 100 100 0",
                "packet 0x99 0 0x0001 0 0 0 0");

            // The 0x99 packet comes from an unknown handle, and the packet with 1 in its second
            // field gives no event either.
            Pump();

            Assert.Equal(4, Events.Count);
            MouseButtonState U = MouseButtonState.Unknown, P = MouseButtonState.Pressed, R = MouseButtonState.Released;
            // Down and up in one packet leave Released.
            Assert.Equal(new[] { R, U, U, U, U }, Events[0].ButtonStates);
            // 0x0140 sets the down flags of buttons 4 and 5.
            Assert.Equal(new[] { U, U, U, P, P }, Events[1].ButtonStates);
            Assert.Same(Mouse.DeviceList[new IntPtr(0x12)], Events[2].DeviceInfo);
            // The wheel data 0xFF88 is read as signed 16 bits: 65416 - 65536 = -120.
            Assert.Equal(-120, Events[2].WheelDelta);
            Assert.Equal(new[] { U, U, U, U, U }, Events[2].ButtonStates);
            Assert.Equal(7, Events[3].X);
            Assert.Equal(-4, Events[3].Y);
            Assert.Equal(9u, Events[3].ExtraInformation);
        }

        [Fact]
        public void LockedInputIsMarkedInTheQueuedCopies()
        {
            Start("mouse 0x11 5 " + ListedMouse, "mouse 0x12 5 " + UnlistedDevice,
                "packet 0x11 0 0x0001 0 0 0 0",
                "packet 0x11 0 0x0004 0 0 0 0",
                "packet 0x11 0 0x0400 0x0078 0 0 0",
                "packet 0x11 0 0 0 3 0 0",
                "packet 0x12 0 0x0001 0 0 0 0",
                "packet 0x11 0 0x0004 0 0 0 0",
                "packet 0x12 0 0x0001 0 0 0 0",
                "packet 0x12 0 0x0001 0 0 0 0");
            Settings.MouseLockFeature = true;
            // Locks three entries of the listed mouse. Its 0x0004 packet is not among them and
            // stays 0, as does all of the other mouse's input.
            Settings.MouseLocks[Hash.GetHash(ListedMouse)] = new List<byte> { 0, Settings.MouseDeviceMouseWheelID, Settings.MouseDeviceMouseID };

            Pump(5);
            // With the whole device locked, its 0x0004 packet is marked too.
            Settings.MouseLockEntireDevice = true;
            Pump(2);

            uint L = Settings.CheckLockValue;
            Assert.Equal(new uint[] { L, 0, L, L, 0, L, 0 }, Mouse.MouseBlockEvents.Select(e => e.ExtraInformation).ToArray());
            // Queued entries hold their own copy of the button states, not the device's live
            // array.
            Assert.NotSame(Mouse.DeviceList[new IntPtr(0x11)].CurrentState.ButtonStates, Mouse.MouseBlockEvents.First().ButtonStates);
            // More than a second since the last packet empties the queue first.
            Mouse.LastBlockTime = DateTime.Now.AddSeconds(-2);
            Pump();
            // The stale queue was dropped before the last packet was added.
            Assert.Single(Mouse.MouseBlockEvents);
        }

        [Fact]
        public void MessageHelpersGiveTheirDocumentedValues()
        {
            Assert.Equal(0x0001, Win32.LoWord(0x00020001));
            // Only the low 16 bits count, even in a 64-bit value: 0x700020001 gives 1.
            Assert.Equal(0x0001L, Win32.LoWord(0x700020001L));
            Assert.Equal(7, Win32.HiWord(0x80070000L));
            // The scan code is bits 16 to 23: 0x002A0001 gives 0x2A.
            Assert.Equal(0x2AL, Win32.GetScanCode(0x002A0001));
            Assert.Equal((ushort)0x0001, Win32.LowWord(0x00020001u));
            Assert.Equal((ushort)0x0002, Win32.HighWord(0x00020001u));
            // BuildWParam(low, high) undoes LowWord and HighWord.
            Assert.Equal(0x00020001u, Win32.BuildWParam(0x0001, 0x0002));
            // Types past 2 read as UNKNOWN.
            Assert.Equal(new[] { "MOUSE", "KEYBOARD", "HID", "UNKNOWN" }, new uint[] { 0, 1, 2, 3 }.Select(Win32.GetDeviceType).ToArray());
        }

        [Fact]
        public void NativeReadsRememberAnAddressThatFaulted()
        {
            MOUSEHOOKSTRUCTEX Hook = new MOUSEHOOKSTRUCTEX();
            Hook.MouseHookStruct.pt.x = 10;
            Hook.MouseHookStruct.hwnd = Window;
            Hook.MouseData = 0x00780000;
            IntPtr Memory = Marshal.AllocHGlobal(Marshal.SizeOf(Hook));
            Marshal.StructureToPtr(Hook, Memory, false);
            MOUSEHOOKSTRUCTEX ReadEx = new MOUSEHOOKSTRUCTEX();
            MOUSEHOOKSTRUCT Read = new MOUSEHOOKSTRUCT();
            int MouseData = 0;
            long First = 0;

            Assert.True(Win32.CustomAccessViolationExceptionHandler.GetMOUSEHOOKSTRUCTEX(Memory, ref ReadEx));
            Assert.True(Win32.CustomAccessViolationExceptionHandler.GetMOUSEHOOKSTRUCT(Memory, ref Read));
            // The offset comes from the marshalled layout, so it follows any change to the struct.
            Assert.True(Win32.CustomAccessViolationExceptionHandler.GetInt32(Memory, (int)Marshal.OffsetOf(typeof(MOUSEHOOKSTRUCTEX), "MouseData"), ref MouseData));
            // The first 8 bytes are pt.x and pt.y. With y at 0, the low half is x = 10.
            Assert.True(Win32.CustomAccessViolationExceptionHandler.GetInt64(Memory, 0, ref First));
            // Freed only after every read has copied its value out.
            Marshal.FreeHGlobal(Memory);
            Assert.Equal(0x00780000, ReadEx.MouseData);
            Assert.Equal(Window, Read.hwnd);
            Assert.Equal(0x00780000, MouseData);
            Assert.Equal(10, (int)First);

            // The first fault reaches the caller; later reads of that address return false untouched.
            IntPtr Bad = new IntPtr(16);
            Assert.ThrowsAny<Exception>(() => Win32.CustomAccessViolationExceptionHandler.GetInt32(Bad, 0, ref MouseData));
            Assert.False(Win32.CustomAccessViolationExceptionHandler.GetInt64(Bad, 0, ref First));
            Assert.False(Win32.CustomAccessViolationExceptionHandler.GetMOUSEHOOKSTRUCT(Bad, ref Read));
        }
    }
}
