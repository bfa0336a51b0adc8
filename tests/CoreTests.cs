using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VirtualController;
using VirtualController.IO.Virtual.vXbox360Gamepad.Ixtatra;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the VirtualController core that the dialogs rest on.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Shared by every test; MakeBind copies them with CopyFrom, so no bind holds one of these
        /// instances.
        /// </summary>
        private static readonly Device Keyboard = MakeDevice(DeviceType.Keyboard, 1, "Keyboard");
        private static readonly Device Mouse = MakeDevice(DeviceType.Mouse, 1, "Mouse");
        private static readonly Device VJoy1 = MakeDevice(DeviceType.vJoy, 1, "vJoy Device 1");
        private static readonly Device VJoy2 = MakeDevice(DeviceType.vJoy, 2, "vJoy Device 2");

        private static Device MakeDevice(DeviceType Type, int Number, string Name)
        {
            return new Device { Type = Type, Number = Number, Name = Name, IsExist = true };
        }

        /// <summary>
        /// The same modifier goes on both sides, so two binds that differ only in modifier differ
        /// on input and output alike.
        /// </summary>
        private static Bind MakeBind(Device Input, int InputNumber, Device Output, int OutputNumber, ControlModifierType Modifier = ControlModifierType.Positive)
        {
            Bind Bind = new Bind();
            Bind.InputData.Device.CopyFrom(Input);
            Bind.InputData.Number = InputNumber;
            Bind.InputData.Modifier = Modifier;
            Bind.OutputData.Device.CopyFrom(Output);
            Bind.OutputData.Number = OutputNumber;
            Bind.OutputData.Modifier = Modifier;
            return Bind;
        }

        [Fact]
        public void DevicesAreTheSameByTypeAndNumber()
        {
            // Name and IsExist take no part in equality; only Type and Number do.
            Device Renamed = MakeDevice(DeviceType.vJoy, 1, "another name");
            Renamed.IsExist = false;

            Assert.True(VJoy1 == Renamed);
            Assert.True(VJoy1 != VJoy2);
            // The same number and name under another type is a different device.
            Assert.True(VJoy1 != MakeDevice(DeviceType.vXbox360Gamepad, 1, "vJoy Device 1"));
            // Comparing with null gives false rather than throwing.
            Assert.True(VJoy1 != null);
        }

        [Fact]
        public void BindsAreFoundByValueAndDeletedOnce()
        {
            Binds Binds = new Binds();
            Bind Stored = MakeBind(Keyboard, 65, VJoy1, 1);
            Binds.AddBind(Stored);

            // Contains matches by value, so a freshly built equal bind is found.
            Assert.True(Binds.Contains(MakeBind(Keyboard, 65, VJoy1, 1)));
            Bind Other = MakeBind(Keyboard, 65, VJoy1, 1);
            // Output values take part in the match, so changing Value1 alone is enough to miss.
            Other.OutputData.Value1 = 0.5;
            Assert.False(Binds.Contains(Other));
            Binds.DeleteBind(Stored);
            // Deleting twice, or deleting a bind that was never added, leaves the list as it is
            // and does not throw.
            Binds.DeleteBind(Stored);
            Binds.DeleteBind(Other);
            Assert.Empty(Binds.Data);
        }

        [Fact]
        public void DeviceSynchronizationRefreshesNamesAndMarksDevicesThatAreGone()
        {
            Binds Binds = new Binds();
            Binds.AddBind(MakeBind(MakeDevice(DeviceType.Keyboard, 1, "old name"), 65, VJoy2, 1));

            // The keyboard is listed, so its stale name is replaced; VJoy2 is in neither list, so
            // the output side is only marked as gone and keeps its entry.
            Binds.DeviceSynchronization(new List<Device> { Keyboard }, new List<Device> { VJoy1, Keyboard });

            Assert.Equal("Keyboard", Binds.Data[0].InputData.Device.Name);
            Assert.True(Binds.Data[0].InputData.Device.IsExist);
            Assert.False(Binds.Data[0].OutputData.Device.IsExist);
        }

        [Fact]
        public void AutoSortOrdersItsRangeAndCorrectIdsNumbersTheList()
        {
            Binds Binds = new Binds();
            Bind[] Added =
            {
                MakeBind(Keyboard, 1, VJoy2, 1),
                MakeBind(Keyboard, 2, VJoy1, 2),
                MakeBind(Keyboard, 3, VJoy1, 1),
                MakeBind(Keyboard, 2, VJoy1, 2, ControlModifierType.ReleasePositive)
            };
            foreach (Bind Bind in Added)
                Binds.AddBind(Bind);

            // Only indices 1 to 3 are sorted, so Added[0] stays first. In the range, Added[2]
            // (output 1) leads Added[1] (output 2), and Added[1] leads Added[3], which differs
            // only in modifier.
            Binds.AutoSort(1, 3);
            // Ids are renumbered to match list positions, from 0.
            Binds.CorrectIds();

            Assert.Equal(new[] { Added[0], Added[2], Added[1], Added[3] }, Binds.Data);
            Assert.Equal(new[] { 0, 1, 2, 3 }, Binds.Data.Select(B => B.Id));
            Binds Empty = new Binds();
            // An empty list gives the range 0 to -1, which must do nothing.
            Empty.AutoSort(0, Empty.Data.Count - 1);
            Empty.CorrectIds();
            Assert.Empty(Empty.Data);
        }

        [Fact]
        public void HatPositionsGiveTheirDirections()
        {
            // Positions step by 4500, an eighth of the circle clockwise from Up. -1 and 65535 set
            // no direction.
            var Expected = new Dictionary<int, string>
            {
                { 0, "Up" }, { 4500, "Up Right" }, { 9000, "Right" }, { 13500, "Down Right" }, { 18000, "Down" },
                { 22500, "Down Left" }, { 27000, "Left" }, { 31500, "Up Left" }, { -1, "" }, { 65535, "" }
            };
            foreach (var Case in Expected)
            {
                var Directions = new Dictionary<DirectionType, bool>();
                PovFunctions.GetDirectionState(Case.Key, ref Directions);

                // All four directions are always present, set to false when the hat is centred.
                Assert.Equal(4, Directions.Count);
                Assert.Equal(Case.Value, string.Join(" ", new[] { DirectionType.Up, DirectionType.Down, DirectionType.Left, DirectionType.Right }.Where(D => Directions[D])));
            }
        }

        [Fact]
        public void ApplyFilterKeepsTheRangeAndTheDeadZone()
        {
            AxisSettings Settings = new AxisSettings { DeadZone = 0.1 };

            // With the flag set, 0.55 lies 0.05 from the neutral 0.5, inside the 0.1 dead zone, so
            // it snaps to 0.5. Without the flag it passes unchanged.
            Assert.Equal(0.5, AxisFunctions.ApplyFilter(0.55, Settings, true));
            Assert.Equal(0.55, AxisFunctions.ApplyFilter(0.55, Settings, false));
            // Clamping to 0..1 happens whether or not the dead zone applies.
            Assert.Equal(1, AxisFunctions.ApplyFilter(1.3, Settings, true));
            Assert.Equal(0, AxisFunctions.ApplyFilter(-0.2, Settings, false));
            Assert.All(Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>(), T => Assert.Equal(0.5, Core.GlobalAxisSettings[T].NeutralPosition));
        }

        [Fact]
        public void XInputButtonCodesFollowThePadsButtonOrder()
        {
            // Pad buttons 1 to 14 give XInput bits; numbers outside that range give 0, meaning no
            // button.
            Assert.Equal(0x1000, vXbox360.GetXInputButtonCode(1));
            Assert.Equal(0x0020, vXbox360.GetXInputButtonCode(7));
            Assert.Equal(0x0008, vXbox360.GetXInputButtonCode(14));
            Assert.Equal(0, vXbox360.GetXInputButtonCode(15));
            Assert.Equal(0, vXbox360.GetXInputButtonCode(0));
        }

        [Fact]
        public void IOHandlerHandsMatchingInputToItsHandlerWhileItRuns()
        {
            IOHandler IOHandler = new IOHandler();
            List<IOEventArgs> Events = new List<IOEventArgs>();
            Binds Controls = new Binds();
            Controls.AddBind(MakeBind(Keyboard, (int)Keys.A, VJoy1, 1));
            Bind Wheel = MakeBind(Mouse, (int)AxisType.Wheel, VJoy1, 2);
            Wheel.InputData.Control = ControlType.Axis;
            Controls.AddBind(Wheel);
            IOHandler.SetInputHandler(Events.Add);
            IOHandler.SetControls(Controls);

            // Run has not been called yet, so this press reaches no handler.
            Send(0x0100, (int)Keys.A);
            IOHandler.Run();
            try
            {
                // A press arrives as On and its release as ReleasePositive.
                Send(0x0100, (int)Keys.A);
                Send(0x0101, (int)Keys.A);
                // B and the left mouse button have no bind, so they produce no event.
                Send(0x0100, (int)Keys.B);
                Send(0x0201, 0);
                // The wheel delta sits in the high word of wParam. Up arrives as Positive with
                // Value1 1.0, and down as Negative with 0.0.
                Send(0x020A, 120 << 16);
                Send(0x020A, -120 << 16);
                // A disabled keyboard drops its input even though A is bound.
                IOHandler.IODevices.Keyboard.Enabled = false;
                Send(0x0100, (int)Keys.A);
                IOHandler.IODevices.Keyboard.Enabled = true;
                // After ClearIOHandlers nothing is handed on, even while running.
                IOHandler.ClearIOHandlers();
                Send(0x0100, (int)Keys.A);
            }
            finally
            {
                // In finally, so a failed step cannot leave the filter installed for the tests
                // that follow in the same process.
                IOHandler.Stop();
            }

            Assert.Equal(new[] { ControlModifierType.On, ControlModifierType.ReleasePositive, ControlModifierType.Positive, ControlModifierType.Negative },
                Events.Select(E => E.Modifier).ToArray());
            Assert.Equal(new[] { DeviceType.Keyboard, DeviceType.Keyboard, DeviceType.Mouse, DeviceType.Mouse }, Events.Select(E => E.DeviceType).ToArray());
            Assert.Equal(new[] { (int)Keys.A, (int)Keys.A, 56, 56 }, Events.Select(E => E.Number));
            Assert.Equal(new[] { 1.0, 0.0 }, Events.Skip(2).Select(E => E.Value1));
        }

        /// <summary>
        /// Goes through Application.FilterMessage, the path the message loop gives filters, without
        /// any window.
        /// </summary>
        private static void Send(int Msg, int WParam)
        {
            Message Message = Message.Create(IntPtr.Zero, Msg, new IntPtr(WParam), IntPtr.Zero);
            Application.FilterMessage(ref Message);
        }
    }
}
