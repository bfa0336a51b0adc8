using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using VirtualController;
using VirtualControllerUI;
using VirtualControllerUI.Forms.ControlsManager;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The dialogs as Program opens them, with Core's devices and with key input through the device
    /// stand-in's message filter. A timer on the dialogs' thread plays the user's part.
    /// </summary>
    public class DialogTests : IDisposable
    {
        private const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;

        /// <summary>
        /// Core.Profile is shared by the whole process, so binds are cleared before and after each
        /// test.
        /// </summary>
        public DialogTests()
        {
            Core.Profile.Controls.Data.Clear();
        }

        public void Dispose()
        {
            Core.Profile.Controls.Data.Clear();
        }

        /// <summary>
        /// Runs Open while a timer hands the steps to the dialogs it opens, one step a tick; a step
        /// that returns false is tried again on the next tick. A failure closes the dialogs.
        /// </summary>
        private static void Drive(Action Open, params Func<bool>[] Steps)
        {
            // Captured so the step's exception is rethrown with its own stack once Open has
            // returned.
            ExceptionDispatchInfo Failure = null;
            int Next = 0;
            // A step that never returns true, or a last step that never closes the dialogs, ends
            // as a timeout after 30 seconds.
            DateTime Deadline = DateTime.Now.AddSeconds(30);
            // A Forms timer ticks on this thread inside Open's modal loop, so steps can touch
            // controls directly.
            using (Timer Timer = new Timer { Interval = 50 })
            {
                Timer.Tick += (s, e) =>
                {
                    // Closes the most recently opened form on each tick until Open's loop ends.
                    if (Failure != null)
                    {
                        Application.OpenForms.Cast<Form>().Last().Close();
                        return;
                    }
                    try
                    {
                        if (DateTime.Now > Deadline)
                            throw new TimeoutException("step " + Next + " did not happen");
                        if (Next < Steps.Length && Steps[Next]())
                            Next++;
                    }
                    catch (Exception Exception)
                    {
                        Failure = ExceptionDispatchInfo.Capture(Exception);
                    }
                };
                Timer.Start();
                // Blocks until every dialog that Open shows has closed.
                Open();
            }
            if (Failure != null)
                Failure.Throw();
            // Every step must have succeeded, not just the last one to run.
            Assert.Equal(Steps.Length, Next);
        }

        private static T Find<T>() where T : Form
        {
            // Hidden forms are skipped; returns null when none is shown.
            return Application.OpenForms.OfType<T>().FirstOrDefault(F => F.Visible);
        }

        private static T Field<T>(object Owner, string Name)
        {
            // Reads private instance fields by name. A renamed field makes GetField return null,
            // which fails here.
            return (T)Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
        }

        private static void Call(object Owner, string Name, params object[] Arguments)
        {
            Owner.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Owner, Arguments);
        }

        /// <summary>
        /// A key message of the dialog's window, as the message loop hands it to the filters.
        /// </summary>
        private static void Send(Form Window, int Msg, Keys Key)
        {
            // Targets the dialog's own window. Handle creates it if it does not exist yet.
            Message Message = Message.Create(Window.Handle, Msg, new IntPtr((int)Key), IntPtr.Zero);
            Application.FilterMessage(ref Message);
        }

        /// <summary>
        /// The scan dialog is shown and past its wait for the DirectInput game controller.
        /// </summary>
        private static bool Scanning()
        {
            ScanInputForm Scan = Find<ScanInputForm>();
            // The update timer only runs once the scan has finished waiting.
            return Scan != null && Field<Timer>(Scan, "it_UpdateTimer").Enabled;
        }

        private static DataGridView Table()
        {
            return Field<DataGridView>(Find<QuickBindingForm>(), "idgv_IOTable");
        }

        private static bool ClickCell(int Column, int Row)
        {
            QuickBindingForm Quick = Find<QuickBindingForm>();
            // Later, so that this tick ends before Assign opens its modal scan dialog.
            Quick.BeginInvoke(new Action(() => Call(Quick, "idgv_IOTable_CellContentClick", Table(), new DataGridViewCellEventArgs(Column, Row))));
            return true;
        }

        private static bool SelectOutputDevice(int Index)
        {
            // Setting the index raises the same change event that a user's pick does.
            Field<ToolStripComboBox>(Find<QuickBindingForm>(), "itscb_OutputDevices").SelectedIndex = Index;
            return true;
        }

        [Fact]
        public void QuickBindingAssignsClearsAndSavesBinds()
        {
            List<string> Texts = null;
            Drive(() => Program.Main(new[] { "quick" }),
                () => Find<QuickBindingForm>() != null && Table().RowCount == 24,
                () => SelectOutputDevice(2),
                () =>
                {
                    // The pad's rows: 14 buttons by XInput bit, plus and minus of X, Y, RX and RY,
                    // and plus alone of Z and RZ.
                    Texts = Table().Rows.Cast<DataGridViewRow>().Select(R => (string)R.Cells[0].Value).ToList();
                    return SelectOutputDevice(0);
                },
                () => ClickCell(2, 0),
                () => Scanning(),
                () =>
                {
                    // The release of B comes first and must not end the scan; only the press of A
                    // is taken.
                    Send(Find<ScanInputForm>(), WM_KEYUP, Keys.B);
                    Send(Find<ScanInputForm>(), WM_KEYDOWN, Keys.A);
                    return true;
                },
                () => Find<ScanInputForm>() == null && (string)Table().Rows[0].Cells[1].Value == "Keyboard A",
                () => SelectOutputDevice(1),
                () =>
                {
                    // Switching to another output device has stored the assigned row's two binds
                    // in the profile.
                    Assert.Equal(2, Core.Profile.Controls.Data.Count);
                    Find<QuickBindingForm>().Close();
                    return true;
                });

            Assert.Equal(24, Texts.Count);
            // Button labels give the XInput bit in decimal: 4096 is 0x1000 and 8 is 0x0008. Z
            // follows Y with its plus only, then RX.
            Assert.Equal(new[] { "Button 4096", "Button 8", "Axis X +", "Axis X -", "Axis Z +", "Axis RX +" },
                new[] { Texts[0], Texts[13], Texts[14], Texts[15], Texts[18], Texts[19] });
            // One key press makes two binds, a press (Positive) and then a release
            // (ReleasePositive), both on output 0, vJoy Device 1.
            Bind Press = Core.Profile.Controls.Data[0];
            Assert.Equal(DeviceType.Keyboard, Press.InputData.Device.Type);
            Assert.Equal((int)Keys.A, Press.InputData.Number);
            Assert.Equal("vJoy Device 1", Press.OutputData.Device.Name);
            Assert.Equal(new[] { ControlModifierType.Positive, ControlModifierType.ReleasePositive },
                Core.Profile.Controls.Data.Select(B => B.OutputData.Modifier).ToArray());

            // A bind for another output, with its own input range, which opening the form must
            // leave as it is.
            Bind Other = new Bind();
            Other.InputData.Device.Type = DeviceType.JoystickX;
            Other.InputData.Control = ControlType.Axis;
            Other.InputData.Value1 = 0.25;
            Other.InputData.Value2 = 0.75;
            Other.OutputData.Device.Type = DeviceType.Mouse;
            Core.Profile.Controls.Data.Add(Other);
            // Binds stay in the profile between openings, so row 0 still shows the key.
            Drive(() => Program.Main(new[] { "quick" }),
                () => Find<QuickBindingForm>() != null && (string)Table().Rows[0].Cells[1].Value == "Keyboard A",
                () => ClickCell(3, 0),
                () =>
                {
                    // Retried each tick until the cleared row shows in the table.
                    if ((string)Table().Rows[0].Cells[1].Value != "")
                        return false;
                    Find<QuickBindingForm>().Close();
                    return true;
                });

            // Clearing the row removed both of its binds, and left the other output's bind and its
            // 0.25..0.75 range as they were.
            Assert.Equal(new[] { Other }, Core.Profile.Controls.Data);
            Assert.Equal(new[] { 0.25, 0.75 }, new[] { Other.InputData.Value1, Other.InputData.Value2 });
        }

        [Fact]
        public void QuickBindingAssignsAJoystickHatFromTheStandInFile()
        {
            string StateFile = Path.GetTempFileName();
            // The joystick reads its state from the file named by this variable.
            Environment.SetEnvironmentVariable("JOYSTICK_STANDIN_FILE", StateFile);
            try
            {
                Drive(() => Program.Main(new[] { "quick" }),
                    () => Find<QuickBindingForm>() != null && Table().RowCount == 24,
                    () => ClickCell(2, 0),
                    () => Scanning(),
                    () =>
                    {
                        // Written only once the scan runs, so the hat moving to 9000 arrives as
                        // fresh input and reads as Right.
                        File.WriteAllText(StateFile, "pov 1 9000\n");
                        return true;
                    },
                    () => Find<ScanInputForm>() == null && (string)Table().Rows[0].Cells[1].Value == "DirectInput Joystick POV 1 Right",
                    () =>
                    {
                        Find<QuickBindingForm>().Close();
                        return true;
                    });
            }
            finally
            {
                // Reset in finally so later tests see no joystick state.
                Environment.SetEnvironmentVariable("JOYSTICK_STANDIN_FILE", null);
                File.Delete(StateFile);
            }
        }

        [Fact]
        public void QuickBindingKeepsTheSelectedRowWhenItRedraws()
        {
            Drive(() => Program.Main(new[] { "quick" }),
                () => Find<QuickBindingForm>() != null && Table().RowCount > 0,
                () =>
                {
                    Table().ClearSelection();
                    Table().Rows[5].Selected = true;
                    // Rebuilding the table must keep row 5 selected.
                    Call(Find<QuickBindingForm>(), "ShowUI");
                    Assert.Equal(new[] { 5 }, Table().SelectedRows.Cast<DataGridViewRow>().Select(R => R.Index).ToArray());
                    Find<QuickBindingForm>().Close();
                    return true;
                });
        }

        [Fact]
        public void ScanInputReturnsAKeyPressAndCancelsWhenClosed()
        {
            IOEventArgs Result = new IOEventArgs();
            DialogResult Pressed = DialogResult.None, Closed = DialogResult.None;

            Drive(() =>
                {
                    // The OK result fills IOEArgsResult. The second dialog has none and ends with
                    // Cancel.
                    using (ScanInputForm Scan = new ScanInputForm { IOEArgsResult = Result })
                        Pressed = Scan.ShowDialog();
                    using (ScanInputForm Scan = new ScanInputForm())
                        Closed = Scan.ShowDialog();
                },
                () => Scanning(),
                () =>
                {
                    ScanInputForm Scan = Find<ScanInputForm>();
                    Assert.Contains("Keyboard: Low Level Hook\nMouse: Low Level Hook\nGame Controller: Direct Input", Field<Label>(Scan, "label1").Text);
                    Send(Scan, WM_KEYUP, Keys.B);
                    return true;
                },
                () =>
                {
                    // A release alone does not end the scan.
                    Assert.False(Field<bool>(Find<ScanInputForm>(), "End"));
                    Send(Find<ScanInputForm>(), WM_KEYDOWN, Keys.A);
                    return true;
                },
                () => Pressed != DialogResult.None && Scanning(),
                () =>
                {
                    // Closing without any input gives Cancel.
                    Find<ScanInputForm>().Close();
                    return true;
                });

            Assert.Equal(DialogResult.OK, Pressed);
            Assert.Equal(ControlModifierType.On, Result.Modifier);
            Assert.Equal((int)Keys.A, Result.Number);
            Assert.Equal(DialogResult.Cancel, Closed);
        }

        [Fact]
        public void ScanInputTakesAxesOutsideTheDeadZoneAndHatDirections()
        {
            // Calls OutputHandler directly; End is set only when the input is taken as the result.
            Func<ControlType, ControlModifierType, double, IOEventArgs> Scan = (Control, Modifier, Value1) =>
            {
                ScanInputForm Form = new ScanInputForm { IOEArgsResult = new IOEventArgs() };
                Form.DisabledControlModifier.Add(ControlModifierType.KeyDown);
                Form.OutputHandler(new IOEventArgs { DeviceType = DeviceType.JoystickX, Control = Control, Modifier = Modifier, Value1 = Value1, Value2 = 1 });
                return Field<bool>(Form, "End") ? Form.IOEArgsResult : null;
            };

            // 0.53 lies close to the 0.5 middle, so it is ignored. 0.7 is taken as Positive with
            // Value1 0.3, and 0.2 as Negative.
            Assert.Null(Scan(ControlType.Axis, ControlModifierType.None, 0.53));
            IOEventArgs Right = Scan(ControlType.Axis, ControlModifierType.None, 0.7);
            Assert.Equal(ControlModifierType.Positive, Right.Modifier);
            Assert.Equal(0.3, Right.Value1, 6);
            Assert.Equal(ControlModifierType.Negative, Scan(ControlType.Axis, ControlModifierType.None, 0.2).Modifier);
            Assert.Equal(ControlModifierType.Right, Scan(ControlType.POV, ControlModifierType.None, 9000).Modifier);
            Assert.Equal(ControlModifierType.LeftUp, Scan(ControlType.POV, ControlModifierType.None, 31500).Modifier);
            Assert.Equal(ControlModifierType.RightDown, Scan(ControlType.POV, ControlModifierType.None, 13500).Modifier);
            // KeyDown is in DisabledControlModifier, so the button is ignored.
            Assert.Null(Scan(ControlType.Button, ControlModifierType.KeyDown, 0));
        }

        [Fact]
        public void DeviceReplacementMovesTheTargetAtThePositions()
        {
            // Three keyboard binds to Outputs[0] (vJoy Device 1). Positions 0 and 1 pick only the
            // first two.
            List<Device> Outputs = Core.IOHandler.OutputDevices;
            for (int i = 1; i <= 3; i++)
            {
                Bind Bind = new Bind();
                Bind.InputData.Device.CopyFrom(Core.IOHandler.InputDevices[0]);
                Bind.InputData.Number = i;
                Bind.OutputData.Device.CopyFrom(Outputs[0]);
                Bind.OutputData.Number = i;
                Core.Profile.Controls.AddBind(Bind);
            }
            DeviceReplacementForm Replacement = null;
            bool KeyboardHasCandidate = true;

            Drive(() =>
                {
                    using (Replacement = new DeviceReplacementForm
                    {
                        Positions = new[] { 0, 1 },
                        Binds = Core.Profile.Controls,
                        InputDevices = Core.IOHandler.InputDevices,
                        OutputDevices = Outputs
                    })
                        Replacement.ShowDialog();
                },
                () => Find<DeviceReplacementForm>() != null,
                () =>
                {
                    ComboBox Targets = Field<ComboBox>(Replacement, "icb_TargetDevices");
                    Assert.Equal(new[] { "Keyboard", "vJoy Device 1" }, Targets.Items.Cast<string>().ToArray());
                    Targets.SelectedIndex = 0;
                    // The keyboard offers no replacement, so OK is disabled while it is the
                    // target.
                    KeyboardHasCandidate = Field<Button>(Replacement, "ib_OK").Enabled;
                    Targets.SelectedIndex = 1;
                    // Only the other vJoy device is offered for vJoy Device 1.
                    Assert.Equal(new[] { "vJoy Device 2" }, Field<ComboBox>(Replacement, "icb_ReplacementDevices").Items.Cast<string>().ToArray());
                    Field<Button>(Replacement, "ib_OK").PerformClick();
                    return true;
                });

            Assert.Equal(DialogResult.OK, Replacement.DialogResult);
            Assert.False(KeyboardHasCandidate);
            // Only the binds at positions 0 and 1 move; the third keeps vJoy Device 1, and inputs
            // never change.
            Assert.Equal(new[] { "vJoy Device 2", "vJoy Device 2", "vJoy Device 1" }, Core.Profile.Controls.Data.Select(B => B.OutputData.Device.Name).ToArray());
            Assert.All(Core.Profile.Controls.Data, B => Assert.Equal("Keyboard", B.InputData.Device.Name));
        }

        [Fact]
        public void DevicePairingPairsTheButtonsOfTwoJoysticksOnce()
        {
            string[] Inputs = null, Outputs = null;
            int Once = 0, Twice = 0;

            Drive(() => Program.Main(new[] { "pair" }),
                () => Find<DevicePairing>() != null,
                () =>
                {
                    DevicePairing Pairing = Find<DevicePairing>();
                    ComboBox InputBox = Field<ComboBox>(Pairing, "comboBox_InputDevices");
                    ComboBox OutputBox = Field<ComboBox>(Pairing, "comboBox_OutputDevices");
                    Inputs = InputBox.Items.Cast<string>().ToArray();
                    Outputs = OutputBox.Items.Cast<string>().ToArray();
                    // Input 2 is the joystick and output 0 the pad.
                    InputBox.SelectedIndex = 2;
                    OutputBox.SelectedIndex = 0;
                    Field<Button>(Pairing, "button_Make").PerformClick();
                    Once = Core.Profile.Controls.Data.Count;
                    // Making the same pair again adds nothing, and pairing the keyboard with the
                    // pad adds nothing either.
                    Field<Button>(Pairing, "button_Make").PerformClick();
                    InputBox.SelectedIndex = 0;
                    Field<Button>(Pairing, "button_Make").PerformClick();
                    Twice = Core.Profile.Controls.Data.Count;
                    Pairing.Close();
                    return true;
                });

            Assert.Equal(new[] { "Keyboard", "Mouse", "DirectInput Joystick" }, Inputs);
            Assert.Equal(new[] { "Xbox 360 Controller 1", "Keyboard", "Mouse" }, Outputs);
            // The joystick's 12 buttons against the pad's 14: a press and a release bind for each,
            // on the pad's buttons by XInput bit, from A (0x1000) to d-pad down (0x0002).
            Assert.Equal(24, Once);
            Assert.Equal(24, Twice);
            Assert.Equal(0x1000, Core.Profile.Controls.Data[0].OutputData.Number);
            Assert.Equal(0x0002, Core.Profile.Controls.Data[23].OutputData.Number);
            // The last bind is the release of button 12. Ids count from 0, so the 24th is 23.
            Bind Release = Core.Profile.Controls.Data[23];
            Assert.Equal(12, Release.InputData.Number);
            Assert.Equal(ControlModifierType.ReleasePositive, Release.OutputData.Modifier);
            Assert.Equal(DeviceType.vXbox360Gamepad, Release.OutputData.Device.Type);
            Assert.Equal(23, Release.Id);
        }

        [Fact]
        public void WaitDialogClosesByItself()
        {
            Stopwatch Watch = Stopwatch.StartNew();

            // Returns only once the wait dialog has closed by itself after 300 ms.
            Program.Main(new[] { "wait", "300" });

            // The lower bound shows it did not close early; the upper bound only keeps a hung run
            // from passing.
            Assert.InRange(Watch.ElapsedMilliseconds, 300, 10000);
        }
    }
}
