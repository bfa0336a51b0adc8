/*
 * Edits the profile's binds one output device at a time: a combo box lists the usable output
 * devices, and the grid shows one row per button, axis direction or POV direction of the chosen
 * device, together with the input bound to it. On Shown, Init collects Binds and the device lists
 * and fills the combo box; the resulting index change builds the rows (MakeIORows), matches them
 * to existing binds (UpdateIORows through FindSRBinds) and draws them (ShowUI). Assign opens a
 * scan dialog and turns the scanned input into a press bind and a release bind with GetSRBinds,
 * and Clear drops both. These edits live only in IORows until SaveChanges writes them into Binds,
 * which happens when another device is picked or the form closes. The shared flags ProgramAction
 * and Changed keep saves from running during the form's own updates or when nothing was edited.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VirtualController;

namespace VirtualControllerUI.Forms.ControlsManager
{
    public partial class QuickBindingForm : Form
    {
        /// <summary>
        /// Set while the form itself changes the combo box or rebuilds the grid. The combo and
        /// closing handlers check it, so a selection made by code never triggers SaveChanges and
        /// overwrites Binds with rows that were never edited.
        /// </summary>
        private bool ProgramAction = false;
        /// <summary>
        /// Set by AssignInput and ClearInput and reset only after a device switch. SaveChanges does
        /// nothing while it is false, so browsing through devices without editing leaves Binds
        /// untouched.
        /// </summary>
        private bool Changed = false;
        /// <summary>
        /// Rows of the selected output device, in grid order. MakeIORows gives each row an Index
        /// equal to its position in this list, so the row index from a grid click leads to the same
        /// IORow through GetIORow.
        /// </summary>
        private List<IORow> IORows = new List<IORow>();
        /// <summary>
        /// One grid row: a single output control plus the press and release binds currently
        /// assigned to it. SBind and RBind are working values, and Binds itself changes only when
        /// SaveChanges runs.
        /// </summary>
        private class IORow
        {
            /// <summary>
            /// Zero-based and contiguous over all rows of the device, because buttons skipped in
            /// MakeIORows do not use up a number.
            /// </summary>
            public int Index;
            /// <summary>
            /// Device, control, number and modifier that the row stands for: Positive for buttons,
            /// AxisPlus or AxisMinus for axes, or a POV direction. GetSRBinds reads the modifier to
            /// choose the direction of the binds it generates.
            /// </summary>
            public IOBindData OutputData;
            /// <summary>
            /// Press bind, shown in the Input column; null when the row has no input.
            /// </summary>
            public Bind SBind;
            /// <summary>
            /// Release bind paired with SBind. It is null when there is none, as for the mouse X
            /// and Y cases in GetSRBinds, where the release input device is set to None.
            /// </summary>
            public Bind RBind;
        }
        /// <summary>
        /// Filtered subset of OutputDevices, kept in the same order as the combo box items and
        /// filled by ShowOutputDevices.
        /// </summary>
        private List<Device> AvailableOutputDevices = new List<Device>();
        /// <summary>
        /// Window state applied by ResizeForm together with LastSize and LastLocation when the form
        /// is shown.
        /// </summary>
        public System.Windows.Forms.FormWindowState LastWindowsState = System.Windows.Forms.FormWindowState.Normal;
        /// <summary>
        /// A zero width or height here means no geometry is stored, and ResizeForm then leaves the
        /// default placement.
        /// </summary>
        public Size LastSize = new Size(0, 0);
        public Point LastLocation = new Point(0, 0);
        /// <summary>
        /// Bind set being edited. If the caller leaves it null, Init takes Core.Profile.Controls.
        /// </summary>
        public Binds Binds;
        /// <summary>
        /// Used to look up the name of a scanned device and passed to DeviceSynchronization; Init
        /// falls back to Core.IOHandler.InputDevices when it is null.
        /// </summary>
        public List<Device> InputDevices;
        /// <summary>
        /// Source of the combo box entries; Init falls back to Core.IOHandler.OutputDevices when it
        /// is null.
        /// </summary>
        public List<Device> OutputDevices;

        public QuickBindingForm()
        {
            // InitializeComponent wires the grid's CellContentClick, the combo's
            // SelectedIndexChanged and the form's FormClosing and Shown events to the handlers
            // below. No data is loaded here: that waits for Init in the Shown handler.
            InitializeComponent();
        }

        /* Program Related */
        private void Init()
        {
            // Each field is filled only if the caller left it null, so a caller can point the form
            // at other binds or device lists by setting them before the form is shown.
            if (Binds == null)
                Binds = Core.Profile.Controls;
            if (InputDevices == null)
                InputDevices = Core.IOHandler.InputDevices;
            if (OutputDevices == null)
                OutputDevices = Core.IOHandler.OutputDevices;

            // With at least one device, ShowOutputDevices sets SelectedIndex to 0, and that change
            // handler already builds, matches and draws the rows. The next two calls then run
            // again on those same rows. With no device the handler never runs, and they leave an
            // empty grid.
            ShowOutputDevices();
            UpdateIORows();
            ShowUI();
        }
        /// <summary>
        /// Linear search by Index. Returns null when no row carries that index, for example -1, so
        /// the click handler can skip the Assign and Clear actions for such a click.
        /// </summary>
        private IORow GetIORow(int Index)
        {
            foreach (IORow Row in IORows)
            {
                if (Row.Index == Index)
                    return Row;
            }
            return null;
        }
        private void ShowOutputDevices()
        {
            // Marks the coming selection change as made by code, so the change handler does not
            // save.
            ProgramAction = true;

            AvailableOutputDevices.Clear();
            // Only the six device types listed below get quick-binding rows; any other output
            // device is left out of the combo box entirely.
            foreach (Device Device in OutputDevices)
            {
                if (Device.Type == DeviceType.vJoy ||
                    Device.Type == DeviceType.vXbox360Gamepad ||
                    Device.Type == DeviceType.MultimediaKey ||
                    Device.Type == DeviceType.Keyboard ||
                    Device.Type == DeviceType.Mouse ||
                    Device.Type == DeviceType.FakeKeyboard)
                {
                    AvailableOutputDevices.Add(Device);
                }
            }
            // The items are names only. The matching Device is found by position in
            // AvailableOutputDevices, which is why both lists are filled in the same order.
            itscb_OutputDevices.Items.Clear();
            foreach (Device AvailableOutputDevice in AvailableOutputDevices)
            {
                itscb_OutputDevices.Items.Add(AvailableOutputDevice.Name);
            }
            // Selecting index 0 raises SelectedIndexChanged while ProgramAction is still true, so
            // the rows of the first device are built without a save. With an empty list the combo
            // box is disabled, and no rows are built.
            if (itscb_OutputDevices.Items.Count > 0)
            {
                itscb_OutputDevices.Enabled = true;
                itscb_OutputDevices.SelectedIndex = 0;
            }
            else
                itscb_OutputDevices.Enabled = false;
            // Cleared only after the selection change above has run its handler.
            ProgramAction = false;
        }
        /// <summary>
        /// Rebuilds IORows for one output device: first the buttons, then a plus and a minus row
        /// per axis, with device-specific exceptions, then four rows per POV. Example: a device
        /// outside the special cases with 8 buttons, 3 axes and 1 POV gives 8 + 6 + 4 = 18 rows
        /// with Index 0 to 17.
        /// </summary>
        private void MakeIORows(Device OutputDevice)
        {
            // Rows and their unsaved bind edits are discarded here, which is why the combo handler
            // saves before calling this method.
            IORows.Clear();

            // Next free Index. It grows only when a row is actually added, so Index always equals
            // the position in IORows.
            int RowCount = 0;
            // i runs from 0 to ButtonCount - 1. How it becomes the output number depends on the
            // device type below.
            for (int i = 0; i < OutputDevice.Capabilities.ButtonCount; i++)
            {
                // Set when i has no matching key or mouse button. A skipped row is not added and
                // takes no RowCount value.
                bool Skip = false;

                IORow OutputIORow = new IORow();
                OutputIORow.Index = RowCount;
                OutputIORow.OutputData = new IOBindData();
                OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                OutputIORow.OutputData.Control = ControlType.Button;
                switch (OutputDevice.Type)
                {
                    case DeviceType.vXbox360Gamepad:
                        // Gamepad button numbers come from GetXInputButtonCode, called with a
                        // one-based index.
                        OutputIORow.OutputData.Number = VirtualController.IO.Virtual.vXbox360Gamepad.Ixtatra.vXbox360.GetXInputButtonCode(i + 1);
                        break;
                    // Keyboard rows use i itself as the key code, so only values that are defined
                    // System.Windows.Forms.Keys members keep a row. Example: i = 8 is Keys.Back
                    // and gets a row; i = 7 is not a Keys value and is skipped, as is i = 0, since
                    // 0 is never put in the list.
                    case DeviceType.Keyboard:
                        {
                            List<int> KeyboardButtons = new List<int>();
                            int LastValue = 0;
                            // Enum.GetValues returns the values sorted, so values shared by
                            // several names sit next to each other, and comparing with the
                            // previous value adds each number once. The list comes out the same on
                            // every pass of the outer loop.
                            foreach (System.Windows.Forms.Keys k in Enum.GetValues(typeof(System.Windows.Forms.Keys)))
                            {
                                if ((int)k != LastValue)
                                {
                                    if ((int)k != 0)
                                    {
                                        KeyboardButtons.Add((int)k);
                                        LastValue = (int)k;
                                    }
                                }
                            }
                            // Only the test result matters here. The number stored below is i,
                            // whatever the list holds.
                            if (!KeyboardButtons.Contains(i))
                                Skip = true;

                            OutputIORow.OutputData.Number = i;
                            break;
                        }
                    // Mouse rows map i = 0 to 4 to Left, Right, Middle, XButton1 and XButton2 and
                    // store the MouseButtons flag value, not i, as the number. For i of 5 or more
                    // Check stays 0, which the list never holds, so that row is skipped.
                    case DeviceType.Mouse:
                        {
                            List<int> MouseButtons = new List<int>();
                            int LastValue = 0;
                            foreach (System.Windows.Forms.MouseButtons b in Enum.GetValues(typeof(System.Windows.Forms.MouseButtons)))
                            {
                                if ((int)b != LastValue)
                                {
                                    if ((int)b != 0)
                                    {
                                        MouseButtons.Add((int)b);
                                        LastValue = (int)b;
                                    }
                                }
                            }

                            int Check = 0;
                            switch (i)
                            {
                                case 0:
                                    Check = (int)System.Windows.Forms.MouseButtons.Left;
                                    break;
                                case 1:
                                    Check = (int)System.Windows.Forms.MouseButtons.Right;
                                    break;
                                case 2:
                                    Check = (int)System.Windows.Forms.MouseButtons.Middle;
                                    break;
                                case 3:
                                    Check = (int)System.Windows.Forms.MouseButtons.XButton1;
                                    break;
                                case 4:
                                    Check = (int)System.Windows.Forms.MouseButtons.XButton2;
                                    break;
                            }
                            if (!MouseButtons.Contains(Check))
                                Skip = true;

                            // The stored number is the flag value, for example MouseButtons.Right
                            // rather than 1.
                            OutputIORow.OutputData.Number = Check;
                            break;
                        }
                    // Other devices use one-based button numbers: i = 0 becomes button 1.
                    default:
                        OutputIORow.OutputData.Number = i + 1;
                        break;
                }
                // Every button row stands for the pressed state; GetSRBinds derives the release
                // side from it.
                OutputIORow.OutputData.Modifier = ControlModifierType.Positive;

                if (!Skip)
                {
                    IORows.Add(OutputIORow);
                    RowCount ++;
                }
            }


            // Axes: the gamepad's Z and RZ get only a plus row, mouse X and Y get no row at all,
            // and every other axis gets a plus row followed by a minus row.
            foreach (AxisType Axis in OutputDevice.Capabilities.Axes)
            {
                switch (OutputDevice.Type)
                {
                    case DeviceType.vXbox360Gamepad:
                        {
                            if (Axis == AxisType.Z || Axis == AxisType.RZ)
                            {
                                IORow OutputIORow = new IORow();
                                // The post-increment hands out the current RowCount as Index and
                                // then advances it, keeping indices contiguous across the axis
                                // rows.
                                OutputIORow.Index = RowCount ++;
                                OutputIORow.OutputData = new IOBindData();
                                OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                                OutputIORow.OutputData.Control = ControlType.Axis;
                                OutputIORow.OutputData.Number = (int)Axis;
                                OutputIORow.OutputData.Modifier = ControlModifierType.AxisPlus;
                                IORows.Add(OutputIORow);
                            }
                            else
                            {
                                IORow OutputIORow = new IORow();
                                OutputIORow.Index = RowCount ++;
                                OutputIORow.OutputData = new IOBindData();
                                OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                                OutputIORow.OutputData.Control = ControlType.Axis;
                                OutputIORow.OutputData.Number = (int)Axis;
                                OutputIORow.OutputData.Modifier = ControlModifierType.AxisPlus;
                                IORows.Add(OutputIORow);

                                IORow OutputIORow2 = new IORow();
                                OutputIORow2.Index = RowCount ++;
                                OutputIORow2.OutputData = new IOBindData();
                                OutputIORow2.OutputData.Device.CopyFrom(OutputDevice);
                                OutputIORow2.OutputData.Control = ControlType.Axis;
                                OutputIORow2.OutputData.Number = (int)Axis;
                                OutputIORow2.OutputData.Modifier = ControlModifierType.AxisMinus;
                                IORows.Add(OutputIORow2);
                            }
                            break;
                        }
                    case DeviceType.Mouse:
                        {
                            // Mouse X and Y are left out here; each remaining mouse axis gets the
                            // usual plus and minus pair.
                            if (Axis != AxisType.X && Axis != AxisType.Y)
                            {
                                IORow OutputIORow = new IORow();
                                OutputIORow.Index = RowCount ++;
                                OutputIORow.OutputData = new IOBindData();
                                OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                                OutputIORow.OutputData.Control = ControlType.Axis;
                                OutputIORow.OutputData.Number = (int)Axis;
                                OutputIORow.OutputData.Modifier = ControlModifierType.AxisPlus;
                                IORows.Add(OutputIORow);

                                IORow OutputIORow2 = new IORow();
                                OutputIORow2.Index = RowCount ++;
                                OutputIORow2.OutputData = new IOBindData();
                                OutputIORow2.OutputData.Device.CopyFrom(OutputDevice);
                                OutputIORow2.OutputData.Control = ControlType.Axis;
                                OutputIORow2.OutputData.Number = (int)Axis;
                                OutputIORow2.OutputData.Modifier = ControlModifierType.AxisMinus;
                                IORows.Add(OutputIORow2);
                            }
                            break;
                        }
                    default:
                        {
                            IORow OutputIORow = new IORow();
                            OutputIORow.Index = RowCount ++;
                            OutputIORow.OutputData = new IOBindData();
                            OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                            OutputIORow.OutputData.Control = ControlType.Axis;
                            OutputIORow.OutputData.Number = (int)Axis;
                            OutputIORow.OutputData.Modifier = ControlModifierType.AxisPlus;
                            IORows.Add(OutputIORow);

                            IORow OutputIORow2 = new IORow();
                            OutputIORow2.Index = RowCount ++;
                            OutputIORow2.OutputData = new IOBindData();
                            OutputIORow2.OutputData.Device.CopyFrom(OutputDevice);
                            OutputIORow2.OutputData.Control = ControlType.Axis;
                            OutputIORow2.OutputData.Number = (int)Axis;
                            OutputIORow2.OutputData.Modifier = ControlModifierType.AxisMinus;
                            IORows.Add(OutputIORow2);
                            break;
                        }
                }
            }

            // Each POV gets four rows, in the order Up, Down, Left, Right, all carrying the
            // one-based POV number i + 1.
            for (int i = 0; i < OutputDevice.Capabilities.PovCount; i++)
            {
                IORow OutputIORow = new IORow();
                OutputIORow.Index = RowCount ++;
                OutputIORow.OutputData = new IOBindData();
                OutputIORow.OutputData.Device.CopyFrom(OutputDevice);
                OutputIORow.OutputData.Control = ControlType.Pov;
                OutputIORow.OutputData.Number = i + 1;
                OutputIORow.OutputData.Modifier = ControlModifierType.PovUp;
                IORows.Add(OutputIORow);

                IORow OutputIORow2 = new IORow();
                OutputIORow2.Index = RowCount ++;
                OutputIORow2.OutputData = new IOBindData();
                OutputIORow2.OutputData.Device.CopyFrom(OutputDevice);
                OutputIORow2.OutputData.Control = ControlType.Pov;
                OutputIORow2.OutputData.Number = i + 1;
                OutputIORow2.OutputData.Modifier = ControlModifierType.PovDown;
                IORows.Add(OutputIORow2);

                IORow OutputIORow3 = new IORow();
                OutputIORow3.Index = RowCount ++;
                OutputIORow3.OutputData = new IOBindData();
                OutputIORow3.OutputData.Device.CopyFrom(OutputDevice);
                OutputIORow3.OutputData.Control = ControlType.Pov;
                OutputIORow3.OutputData.Number = i + 1;
                OutputIORow3.OutputData.Modifier = ControlModifierType.PovLeft;
                IORows.Add(OutputIORow3);

                IORow OutputIORow4 = new IORow();
                OutputIORow4.Index = RowCount ++;
                OutputIORow4.OutputData = new IOBindData();
                OutputIORow4.OutputData.Device.CopyFrom(OutputDevice);
                OutputIORow4.OutputData.Control = ControlType.Pov;
                OutputIORow4.OutputData.Number = i + 1;
                OutputIORow4.OutputData.Modifier = ControlModifierType.PovRight;
                IORows.Add(OutputIORow4);
            }
        }
        /// <summary>
        /// Looks for an existing bind whose input, turned by GetSRBinds into a press and release
        /// pair for this row, is already present in Binds, and stores the first such pair in the
        /// row. A pair counts when Binds.Contains accepts the press bind and, unless the release
        /// input device is None, the release bind too. Returns false and leaves the row unchanged
        /// when nothing matches.
        /// </summary>
        private bool FindSRBinds(IORow Row)
        {
            // Every bind in Binds is tried as a possible input, including release binds and binds
            // aimed at other outputs. Only the Contains checks below decide whether the generated
            // pair really exists.
            foreach (Bind CurrentBind in Binds.Data)
            {
                // A copy, because GetSRBinds overwrites the values of the input it is given.
                IOBindData BInputData = new IOBindData();
                BInputData.CopyFrom(CurrentBind.InputData);
                Bind NewSBind = new Bind();
                Bind NewRBind = new Bind();

                GetSRBinds(BInputData, Row.OutputData, ref NewSBind, ref NewRBind);

                if (Binds.Contains(NewSBind))
                {
                    // A release input device of None marks a pair that has no release bind, so
                    // only the press bind has to exist.
                    if (NewRBind.InputData.Device.Type != DeviceType.None)
                    {
                        // When the press bind exists but its release partner does not, the search
                        // moves on to the next bind instead of showing half a pair.
                        if (Binds.Contains(NewRBind))
                        {
                            Row.SBind = NewSBind;
                            Row.RBind = NewRBind;
                            return true;
                        }
                    }
                    else
                    {
                        Row.SBind = NewSBind;
                        Row.RBind = null;
                        return true;
                    }
                }
            }
            // No match: the row's SBind and RBind keep their previous values.
            return false;
        }
        /// <summary>
        /// True only for the five release modifiers. AssignInput uses it to refuse a scan that
        /// caught a release instead of a press.
        /// </summary>
        private bool IsReleaseModifier(ControlModifierType Modifier)
        {
            if (Modifier == ControlModifierType.ReleasePositive ||
                Modifier == ControlModifierType.ReleasePovUp ||
                Modifier == ControlModifierType.ReleasePovDown ||
                Modifier == ControlModifierType.ReleasePovLeft ||
                Modifier == ControlModifierType.ReleasePovRight)
                return true;
            return false;
        }
        /// <summary>
        /// Opens ScanInputForm as a modal dialog and returns the IOEventArgs object handed to it
        /// when the dialog ends with OK, or null on any other result or on an exception. The same
        /// object is passed in and returned, so its fields hold whatever the dialog stored there.
        /// </summary>
        private IOEventArgs ScanInput()
        {
            ScanInputForm ScanForm = new ScanInputForm();
            IOEventArgs IOEArgsResult = new IOEventArgs();
            ScanForm.IOEArgsResult = IOEArgsResult;
            // The four key-event modifiers are put on the dialog's DisabledControlModifier list.
            ScanForm.DisabledControlModifier.Add(ControlModifierType.KeyPressed);
            ScanForm.DisabledControlModifier.Add(ControlModifierType.KeyUp);
            ScanForm.DisabledControlModifier.Add(ControlModifierType.KeyPress);
            ScanForm.DisabledControlModifier.Add(ControlModifierType.KeyDown);
            ScanForm.ShowInTaskbar = false;
            ScanForm.StartPosition = FormStartPosition.CenterParent;
            try
            {
                // Any result other than OK, such as Cancel, falls through to the null return.
                if (ScanForm.ShowDialog() == DialogResult.OK)
                    return IOEArgsResult;
            }
            catch (Exception) { }
            finally { ScanForm.Dispose(); }
            // Reached on cancel or after an exception; the finally block has already disposed the
            // dialog.
            return null;
        }
        /// <summary>
        /// Turns a scanned event into bind input data. The device name comes from the input device
        /// with the same type and number; if several match, the last one wins, and if none matches,
        /// the name keeps the value a new IOBindData starts with.
        /// </summary>
        private IOBindData GetIOBindData(IOEventArgs IOEArgs)
        {
            IOBindData BindData = new IOBindData();
            foreach (Device Device in InputDevices)
            {
                if (Device.Type == IOEArgs.DeviceType && Device.Number == IOEArgs.DeviceNumber)
                {
                    BindData.Device.Name = Device.Name;
                }
            }
            BindData.Device.Type = IOEArgs.DeviceType;
            BindData.Device.Number = IOEArgs.DeviceNumber;
            // Set to true whatever the device search above found.
            BindData.Device.IsExist = true;
            BindData.Control = IOEArgs.Control;
            BindData.Number = IOEArgs.Number;
            BindData.Modifier = IOEArgs.Modifier;
            return BindData;
        }
        /// <summary>
        /// Builds the press bind (SBind) and release bind (RBind) that tie InputData to one row's
        /// OutputData, choosing modifiers by the pair of control types, each Button, Axis or Pov.
        /// Both binds are written into the objects passed in. An input control outside those three
        /// leaves them as they came. InputData is modified as well.
        /// </summary>
        private void GetSRBinds(IOBindData InputData, IOBindData OutputData, ref Bind SBind, ref Bind RBind)
        {
            // Both input values are reset here, before the input is copied into SBind and RBind
            // below.
            InputData.Value1 = double.NegativeInfinity;
            InputData.Value2 = double.NegativeInfinity;
            switch (InputData.Control)
            {
                case ControlType.Button:
                    {
                        switch (OutputData.Control)
                        {
                            // Button to button: the press maps Positive to Positive, and the
                            // release maps ReleasePositive to ReleasePositive.
                            case ControlType.Button:
                                {
                                    ControlModifierType IModifier = ControlModifierType.Positive;
                                    ControlModifierType RIModifier = ControlModifierType.ReleasePositive;
                                    ControlModifierType OModifier = ControlModifierType.Positive;
                                    ControlModifierType ROModifier = ControlModifierType.ReleasePositive;

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }
                            // Button to axis: the press bind outputs the row's direction and the
                            // release bind the opposite direction, both with the same Value1.
                            // Example: the gamepad's Z plus row gives a press of AxisPlus with 1
                            // and a release of AxisMinus with 1.
                            case ControlType.Axis:
                                {
                                    ControlModifierType IModifier = ControlModifierType.Positive;
                                    ControlModifierType RIModifier = ControlModifierType.ReleasePositive;
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    // Any row modifier other than AxisPlus is treated as the minus
                                    // direction.
                                    if (OutputData.Modifier == ControlModifierType.AxisPlus)
                                    {
                                        OModifier = ControlModifierType.AxisPlus;
                                        ROModifier = ControlModifierType.AxisMinus;
                                    }
                                    else
                                    {
                                        OModifier = ControlModifierType.AxisMinus;
                                        ROModifier = ControlModifierType.AxisPlus;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                    // Default step for the press bind; the switch below changes it
                                    // for some devices and axes.
                                    SBind.OutputData.Value1 = 0.5;
                                    switch (OutputData.Device.Type)
                                    {
                                        // Gamepad axes Z and RZ use 1 instead of 0.5,
                                        // on press and on release alike.
                                        case DeviceType.vXbox360Gamepad:
                                            if(OutputData.Number == (int)AxisType.Z || OutputData.Number == (int)AxisType.RZ)
                                                SBind.OutputData.Value1 = 1;
                                            break;
                                        // Mouse axes X and Y switch the press input to Hold
                                        // with a step of 0.01, and they get no release bind (see
                                        // below).
                                        case DeviceType.Mouse:
                                            switch (OutputData.Number)
                                            {
                                                case (int)AxisType.X:
                                                    SBind.InputData.Modifier = ControlModifierType.Hold;
                                                    SBind.OutputData.Value1 = 0.01;
                                                    break;
                                                case (int)AxisType.Y:
                                                    SBind.InputData.Modifier = ControlModifierType.Hold;
                                                    SBind.OutputData.Value1 = 0.01;
                                                    break;
                                                case (int)AxisType.RX:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.RY:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Wheel:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                            }
                                            break;
                                    }
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    // Release step, set separately from the press side; the switch
                                    // below adjusts it with the same per-axis rules.
                                    RBind.OutputData.Value1 = 0.5;
                                    switch (OutputData.Device.Type)
                                    {
                                        case DeviceType.vXbox360Gamepad:
                                            if(OutputData.Number == (int)AxisType.Z || OutputData.Number == (int)AxisType.RZ)
                                                RBind.OutputData.Value1 = 1;
                                            break;
                                        case DeviceType.Mouse:
                                            switch (OutputData.Number)
                                            {
                                                case (int)AxisType.X:
                                                    // A release input device of None tells AssignInput
                                                    // and FindSRBinds that this pair has no release
                                                    // bind.
                                                    RBind.InputData.Device.Type = DeviceType.None;
                                                    break;
                                                case (int)AxisType.Y:
                                                    RBind.InputData.Device.Type = DeviceType.None;
                                                    break;
                                                case (int)AxisType.RX:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.RY:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Wheel:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Z:
                                                case (int)AxisType.RZ:
                                                case (int)AxisType.Sliders1:
                                                case (int)AxisType.Sliders2:
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                                }
                            // Button to POV: the press sets the row's POV direction, and the
                            // release uses the matching Release modifier. A row modifier that is
                            // not a POV direction leaves both output modifiers at None.
                            case ControlType.Pov:
                                {
                                    ControlModifierType IModifier = ControlModifierType.Positive;
                                    ControlModifierType RIModifier = ControlModifierType.ReleasePositive;
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    switch (OutputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            OModifier = ControlModifierType.PovUp;
                                            ROModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            OModifier = ControlModifierType.PovDown;
                                            ROModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            OModifier = ControlModifierType.PovLeft;
                                            ROModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            OModifier = ControlModifierType.PovRight;
                                            ROModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }
                        }
                        break;
                    }
                // Axis input: the press condition is always one of the relative modifiers, and the
                // release is always ReleasePositive.
                case ControlType.Axis:
                    {
                        switch (OutputData.Control)
                        {
                            // Axis to button. Example: a scanned AxisPlus or AxisRelativePlus
                            // becomes AxisRelativePlus; any other input modifier, AxisMinus
                            // included, becomes AxisRelativeMinus.
                            case ControlType.Button:
                                {
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    if (InputData.Modifier == ControlModifierType.AxisPlus ||
                                        InputData.Modifier == ControlModifierType.AxisRelativePlus)
                                    {
                                        IModifier = ControlModifierType.AxisRelativePlus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    else
                                    {
                                        IModifier = ControlModifierType.AxisRelativeMinus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.Positive;
                                    ControlModifierType ROModifier = ControlModifierType.ReleasePositive;

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }                              
                            // Axis to axis: the press bind outputs ValueX with UseInput set and
                            // Value1 = 1 for a plus row or -1 for a minus row, so the row's
                            // direction decides the sign. The release bind outputs ReleasePositive
                            // with Value1 = 0.
                            case ControlType.Axis:
                                {
                                    bool FlipInput = false;
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    if (InputData.Modifier == ControlModifierType.AxisPlus ||
                                        InputData.Modifier == ControlModifierType.AxisRelativePlus)
                                    {
                                        IModifier = ControlModifierType.AxisRelativePlus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    else
                                    {
                                        IModifier = ControlModifierType.AxisRelativeMinus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    // Both branches below set Th, so this initial 1 is replaced in
                                    // every case.
                                    double Th = 1;
                                    if (OutputData.Modifier == ControlModifierType.AxisPlus)
                                    {
                                        Th = 1;
                                        OModifier = ControlModifierType.ValueX;
                                        FlipInput = true;
                                        ROModifier = ControlModifierType.ReleasePositive;
                                    }
                                    else
                                    {
                                        Th = -1;
                                        OModifier = ControlModifierType.ValueX;
                                        FlipInput = true;
                                        ROModifier = ControlModifierType.ReleasePositive;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                    SBind.OutputData.Value1 = Th;
                                    SBind.OutputData.UseInput = FlipInput;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    RBind.OutputData.Value1 = 0;
                                    break;
                                }
                            // Axis to POV: the input side works as in the other axis cases, and
                            // the output side as in button to POV.
                            case ControlType.Pov:
                                {
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    if (InputData.Modifier == ControlModifierType.AxisPlus ||
                                        InputData.Modifier == ControlModifierType.AxisRelativePlus)
                                    {
                                        IModifier = ControlModifierType.AxisRelativePlus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    else
                                    {
                                        IModifier = ControlModifierType.AxisRelativeMinus;
                                        RIModifier = ControlModifierType.ReleasePositive;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    switch (OutputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            OModifier = ControlModifierType.PovUp;
                                            ROModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            OModifier = ControlModifierType.PovDown;
                                            ROModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            OModifier = ControlModifierType.PovLeft;
                                            ROModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            OModifier = ControlModifierType.PovRight;
                                            ROModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;                                  
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }
                        }
                        break;
                    }
                // POV input: the scanned direction picks both the press modifier and its Release
                // counterpart. A modifier that is not a POV direction leaves both at None.
                case ControlType.Pov:
                    {
                        switch (OutputData.Control)
                        {
                            case ControlType.Button:
                                {
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    switch (InputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            IModifier = ControlModifierType.PovUp;
                                            RIModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            IModifier = ControlModifierType.PovDown;
                                            RIModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            IModifier = ControlModifierType.PovLeft;
                                            RIModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            IModifier = ControlModifierType.PovRight;
                                            RIModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.Positive;
                                    ControlModifierType ROModifier = ControlModifierType.ReleasePositive;

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }                            
                            // POV to axis: same output values and device rules as button to axis,
                            // with the POV direction as the press input.
                            case ControlType.Axis:
                                {
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    switch (InputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            IModifier = ControlModifierType.PovUp;
                                            RIModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            IModifier = ControlModifierType.PovDown;
                                            RIModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            IModifier = ControlModifierType.PovLeft;
                                            RIModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            IModifier = ControlModifierType.PovRight;
                                            RIModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    if (OutputData.Modifier == ControlModifierType.AxisPlus)
                                    {
                                        OModifier = ControlModifierType.AxisPlus;
                                        ROModifier = ControlModifierType.AxisMinus;
                                    }
                                    else
                                    {
                                        OModifier = ControlModifierType.AxisMinus;
                                        ROModifier = ControlModifierType.AxisPlus;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                  
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                    SBind.OutputData.Value1 = 0.5;
                                    // Same value rules as the button-to-axis case, including Hold
                                    // and the missing release bind for mouse axes X and Y.
                                    switch (OutputData.Device.Type)
                                    {
                                        case DeviceType.vXbox360Gamepad:
                                            if(OutputData.Number == (int)AxisType.Z || OutputData.Number == (int)AxisType.RZ)
                                                SBind.OutputData.Value1 = 1;
                                            break;
                                        case DeviceType.Mouse:
                                            switch (OutputData.Number)
                                            {
                                                case (int)AxisType.X:
                                                    SBind.InputData.Modifier = ControlModifierType.Hold;
                                                    SBind.OutputData.Value1 = 0.01;
                                                    break;
                                                case (int)AxisType.Y:
                                                    SBind.InputData.Modifier = ControlModifierType.Hold;
                                                    SBind.OutputData.Value1 = 0.01;
                                                    break;
                                                case (int)AxisType.RX:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.RY:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Wheel:
                                                    SBind.OutputData.Value1 = 0.5;
                                                    break;
                                            }
                                            break;
                                    }

                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    RBind.OutputData.Value1 = 0.5;
                                    switch (OutputData.Device.Type)
                                    {
                                        case DeviceType.vXbox360Gamepad:
                                            if(OutputData.Number == (int)AxisType.Z || OutputData.Number == (int)AxisType.RZ)
                                                RBind.OutputData.Value1 = 1;
                                            break;
                                        case DeviceType.Mouse:
                                            switch (OutputData.Number)
                                            {
                                                case (int)AxisType.X:
                                                    RBind.InputData.Device.Type = DeviceType.None;
                                                    break;
                                                case (int)AxisType.Y:
                                                    RBind.InputData.Device.Type = DeviceType.None;
                                                    break;
                                                case (int)AxisType.RX:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.RY:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Wheel:
                                                    RBind.OutputData.Value1 = 0.5;
                                                    break;
                                                case (int)AxisType.Z:
                                                case (int)AxisType.RZ:
                                                case (int)AxisType.Sliders1:
                                                case (int)AxisType.Sliders2:
                                                    break;
                                            }
                                            break;
                                    }
                                    break;
                                }                            
                            // POV to POV: the input and output directions are mapped
                            // independently, and each uses its Release form in the release bind.
                            case ControlType.Pov:
                                {
                                    ControlModifierType IModifier = ControlModifierType.None;
                                    ControlModifierType RIModifier = ControlModifierType.None;
                                    switch (InputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            IModifier = ControlModifierType.PovUp;
                                            RIModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            IModifier = ControlModifierType.PovDown;
                                            RIModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            IModifier = ControlModifierType.PovLeft;
                                            RIModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            IModifier = ControlModifierType.PovRight;
                                            RIModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }
                                    ControlModifierType OModifier = ControlModifierType.None;
                                    ControlModifierType ROModifier = ControlModifierType.None;
                                    switch (OutputData.Modifier)
                                    {
                                        case ControlModifierType.PovUp:
                                            OModifier = ControlModifierType.PovUp;
                                            ROModifier = ControlModifierType.ReleasePovUp;
                                            break;
                                        case ControlModifierType.PovDown:
                                            OModifier = ControlModifierType.PovDown;
                                            ROModifier = ControlModifierType.ReleasePovDown;
                                            break;
                                        case ControlModifierType.PovLeft:
                                            OModifier = ControlModifierType.PovLeft;
                                            ROModifier = ControlModifierType.ReleasePovLeft;
                                            break;
                                        case ControlModifierType.PovRight:
                                            OModifier = ControlModifierType.PovRight;
                                            ROModifier = ControlModifierType.ReleasePovRight;
                                            break;
                                    }

                                    SBind.InputData.CopyFrom(InputData);
                                    SBind.InputData.Modifier = IModifier;
                                    SBind.OutputData.CopyFrom(OutputData);
                                    SBind.OutputData.Modifier = OModifier;
                                  
                                    RBind.InputData.CopyFrom(InputData);
                                    RBind.InputData.Modifier = RIModifier;
                                    RBind.OutputData.CopyFrom(OutputData);
                                    RBind.OutputData.Modifier = ROModifier;
                                    break;
                                }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Runs when Assign is clicked: scans one input, builds the press and release pair for the
        /// row and stores it in the row only, leaving Binds alone until SaveChanges. A cancelled or
        /// failed scan, or one that caught a release modifier, leaves the row as it was and Changed
        /// unset.
        /// </summary>
        private void AssignInput(IORow Row)
        {
            IOEventArgs IOEArgs = ScanInput();
            if (IOEArgs == null)
                return;

            IOBindData InputData = GetIOBindData(IOEArgs);
            IOBindData OutputData = Row.OutputData;
            // Checked on the scanned modifier, because GetSRBinds replaces the modifier it
            // receives.
            if (IsReleaseModifier(IOEArgs.Modifier))
                return;

            Bind NewSBind = new Bind();
            Bind NewRBind = new Bind();

            GetSRBinds(InputData, OutputData, ref NewSBind, ref NewRBind);
            
            // A bind whose input device type is None is stored as null. On the release side this
            // is how the mouse X and Y cases end up without an RBind.
            if (NewSBind.InputData.Device.Type != DeviceType.None)
                Row.SBind = NewSBind;
            else
                Row.SBind = null;
            
            if (NewRBind.InputData.Device.Type != DeviceType.None)
                Row.RBind = NewRBind;
            else
                Row.RBind = null;

            // Marks that the current device's rows differ from Binds, so the next SaveChanges
            // writes them back.
            Changed = true;
        }
        /// <summary>
        /// Drops both binds of the row. The matching entries in Binds are deleted only when
        /// SaveChanges runs UpdateBinds.
        /// </summary>
        private void ClearInput(IORow Row)
        {
            Row.SBind = null;
            Row.RBind = null;
            Changed = true;
        }
        /// <summary>
        /// Writes the rows back into Binds. Every existing bind that targets one of the rows'
        /// outputs is deleted, each row's SBind and RBind is added unless Binds already contains
        /// it, and the result is sorted. The match ignores the input and the modifier, so press and
        /// release binds of both axis directions, and binds from any input, are replaced by what
        /// the rows hold.
        /// </summary>
        private void UpdateBinds()
        {
            // Matches are gathered first and deleted afterwards, so the loop over Binds.Data has
            // finished before any DeleteBind call.
            List<Bind> PreBinds = new List<Bind>();
            foreach (IORow Row in IORows)
            {
                foreach (Bind PBind in Binds.Data)
                {
                    if (PBind.OutputData.Device == Row.OutputData.Device &&
                        PBind.OutputData.Control == Row.OutputData.Control &&
                        PBind.OutputData.Number == Row.OutputData.Number)
                    {
                        PreBinds.Add(PBind);
                    }
                }
            }
            foreach (Bind PreBind in PreBinds)
            {
                Binds.DeleteBind(PreBind);
            }

            foreach (IORow Row in IORows)
            {
                // Rows left null by ClearInput add nothing, so after the deletions above their
                // outputs end up with no binds.
                if (Row.SBind != null && !Binds.Contains(Row.SBind))
                    Binds.AddBind(Row.SBind);
                if (Row.RBind != null && !Binds.Contains(Row.RBind))
                    Binds.AddBind(Row.RBind);
                // DeviceSynchronization runs once for every row, after that row's binds are added.
                Binds.DeviceSynchronization(InputDevices, OutputDevices);
            }
            // The sort covers the whole Data range, from index 0 to the last.
            Binds.AutoSort(0, Binds.Data.Count - 1);
        }
        /// <summary>
        /// Fills SBind and RBind of each row from Binds. Rows with no match keep what they had,
        /// which right after MakeIORows is null. The boolean result of FindSRBinds is not used.
        /// </summary>
        private void UpdateIORows()
        {
            foreach (IORow Row in IORows)
            {
                FindSRBinds(Row);
            }
        }
        /// <summary>
        /// Writes the rows into Binds and renumbers ids, but only if an Assign or Clear happened
        /// since the last device switch. Changed is not reset here; the combo handler resets it
        /// after switching.
        /// </summary>
        private void SaveChanges()
        {
            if (Changed)
            {
                UpdateBinds();
                Binds.CorrectIds();
            }
        }

        /* UI Related */
        private void ShowUI()
        {
            // Marks the rebuild below as a change made by code.
            ProgramAction = true;

            DataGridView DataGridView = idgv_IOTable;
            // Scroll position and the first selected row are read before Rows.Clear discards them.
            int FirstDisplayedScrollingRowIndex = idgv_IOTable.FirstDisplayedScrollingRowIndex;
            int SelectedRowsCount = DataGridView.SelectedRows.Count;
            int SelectedRowIndex = 0;
            if (SelectedRowsCount > 0)
                SelectedRowIndex = DataGridView.SelectedRows[0].Index;
            DataGridView.Rows.Clear();

            // Hidden while rows are added and shown again once all are filled.
            DataGridView.Visible = false;
            foreach (IORow Row in IORows)
            {
                DataGridView.Rows.Add();
                // The newly added row is always the last one, so its cells are filled in the same
                // order as IORows, keeping grid index equal to IORow.Index.
                DataGridViewRow DGVRow = DataGridView.Rows[DataGridView.Rows.Count - 1];
                // Output column: the control name from GetControlString plus +/- for axis rows and
                // Up, Down, Left or Right for POV rows.
                string OutputText = Row.OutputData.GetControlString();
                switch (Row.OutputData.Control)
                {
                    case ControlType.Axis:
                        switch (Row.OutputData.Modifier)
                        {
                            case ControlModifierType.AxisPlus:
                                OutputText += " +";
                                break;
                            case ControlModifierType.AxisRelativePlus:
                                OutputText += " +";
                                break;
                            case ControlModifierType.AxisMinus:
                                OutputText += " -";
                                break;
                            case ControlModifierType.AxisRelativeMinus:
                                OutputText += " -";
                                break;
                        }
                        break;
                    case ControlType.Pov:
                        switch (Row.OutputData.Modifier)
                        {
                            case ControlModifierType.PovUp:
                                OutputText += " Up";
                                break;
                            case ControlModifierType.PovDown:
                                OutputText += " Down";
                                break;
                            case ControlModifierType.PovLeft:
                                OutputText += " Left";
                                break;
                            case ControlModifierType.PovRight:
                                OutputText += " Right";
                                break;
                        }
                        break;
                }

                // Input column: device name and control of the press bind only; the release bind
                // is not shown. Axis inputs carry the relative modifiers set by GetSRBinds, hence
                // the AxisRelative cases below. Rows without a press bind show an empty cell.
                string BindText = "";
                if (Row.SBind != null)
                {
                    BindText = Row.SBind.InputData.Device.Name;
                    BindText += " " + Row.SBind.InputData.GetControlString();
                    switch (Row.SBind.InputData.Control)
                    {
                        case ControlType.Axis:
                            switch (Row.SBind.InputData.Modifier)
                            {
                                case ControlModifierType.AxisPlus:
                                    BindText += " +";
                                    break;
                                case ControlModifierType.AxisRelativePlus:
                                    BindText += " +";
                                    break;                              
                                case ControlModifierType.AxisMinus:
                                    BindText += " -";
                                    break;
                                case ControlModifierType.AxisRelativeMinus:
                                    BindText += " -";
                                    break;
                            }
                            break;
                        case ControlType.Pov:
                            switch (Row.SBind.InputData.Modifier)
                            {
                                case ControlModifierType.PovUp:
                                    BindText += " Up";
                                    break;
                                case ControlModifierType.PovDown:
                                    BindText += " Down";
                                    break;
                                case ControlModifierType.PovLeft:
                                    BindText += " Left";
                                    break;
                                case ControlModifierType.PovRight:
                                    BindText += " Right";
                                    break;
                            }
                            break;
                    }
                }
                DGVRow.Cells[0].Value = OutputText;
                DGVRow.Cells[1].Value = BindText;
                // Labels of the Assign and Clear button columns, which CellContentClick tells
                // apart by column index 2 and 3.
                DGVRow.Cells[2].Value = "Assign";
                DGVRow.Cells[3].Value = "Clear";
            }
            DataGridView.Visible = true;

            // The selection was read before the clear, as the scroll position was. So this selects
            // again the first row that was selected, if it still exists, and clears every other row.
            int DataGridViewRowCount = DataGridView.RowCount;
            for (int i = 0; i < DataGridViewRowCount; i++)
            {
                if (SelectedRowsCount > 0)
                {
                    if (i == SelectedRowIndex)
                        DataGridView.Rows[i].Selected = true;
                    else
                        DataGridView.Rows[i].Selected = false;
                }
                else
                    DataGridView.Rows[i].Selected = false;
            }

            // With no rows the saved index is -1 and nothing is restored; an index past the new
            // row count is ignored as well.
            if (FirstDisplayedScrollingRowIndex >= 0 &&
                FirstDisplayedScrollingRowIndex < DataGridView.RowCount)
                DataGridView.FirstDisplayedScrollingRowIndex = FirstDisplayedScrollingRowIndex;

            ProgramAction = false;
        }
        /// <summary>
        /// Applies the stored geometry only when LastSize has a nonzero width and height. Example:
        /// the default Size(0, 0) skips it, leaving the CenterParent placement set in the designer.
        /// </summary>
        private void ResizeForm()
        {
            if (LastSize.Height != 0 && LastSize.Width != 0)
            {
                Size = LastSize;
                Location = LastLocation;
                WindowState = LastWindowsState;
            }
        }

        /* UI Events */
        private void itscb_OutputDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves the rows of the previously selected device: IORows still holds them at this
            // point, so the save has to come before MakeIORows. When ShowOutputDevices sets the
            // index, ProgramAction skips the save.
            if(!ProgramAction)
                SaveChanges();
            // AvailableOutputDevices is in the same order as the combo items, so the combo index
            // picks the device directly.
            Device SelectedOutputDevice = AvailableOutputDevices[itscb_OutputDevices.SelectedIndex];
            // Builds, matches and draws the rows of the newly selected device, in that order; each
            // step reads what the one before it produced.
            MakeIORows(SelectedOutputDevice);
            UpdateIORows();
            ShowUI();
            // The new device's rows start unedited, so a later save happens only after an Assign
            // or Clear on them.
            Changed = false;
        }
        /// <summary>
        /// Handles the Assign and Clear buttons; clicks in the text columns match no case. ShowUI
        /// redraws the whole grid after either button, even when the scan was cancelled or no row
        /// was found.
        /// </summary>
        private void idgv_IOTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            switch (e.ColumnIndex)
            {
                case 2:// Assign Button
                    {
                        IORow Row = GetIORow(e.RowIndex);
                        if(Row != null)
                            AssignInput(Row);
                        ShowUI();
                        break;
                    }

                case 3:// Clear Button
                    {
                        IORow Row = GetIORow(e.RowIndex);
                        if (Row != null)
                            ClearInput(Row);
                        ShowUI();
                        break;
                    }
            }
        }
        private void QuickBindingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsaved Assign or Clear edits of the current device are written into Binds when the
            // form closes; nothing here cancels the closing.
            if(!ProgramAction)
                SaveChanges();
        }
        /// <summary>
        /// Restores the stored geometry first, then loads the data. Init runs here rather than in
        /// the constructor, so public fields the caller sets after construction are used.
        /// </summary>
        private void QuickBindingForm_Shown(object sender, EventArgs e)
        {
            ResizeForm();
            Init();
        }
    }
}
