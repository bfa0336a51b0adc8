/*
 * Lets the user pick one input and one output controller device and, on Make, adds
 * button-to-button binds between them to the profile's control binds. When the form is shown, each
 * Show method filters the IOHandler's device list down to joystick, keyboard and mouse kinds,
 * keeps the result in a private list and puts the names into the matching combo box, so a combo
 * index is also an index into that list. Make reads both selections back through those lists and
 * acts only when both devices are joystick kinds. It hands each bind to AddButtonBind, which skips
 * binds Ctrls already holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VirtualController;

namespace VirtualControllerUI.Forms.ControlsManager
{
    public class DevicePairing : Form
    {
        private IContainer components;
        private ComboBox comboBox_InputDevices;
        private Label label1;
        private Label label2;
        private ComboBox comboBox_OutputDevices;
        private Button button_Make;

        /// <summary>
        /// Read once when the form is constructed; every bind Make adds goes into this Binds
        /// object.
        /// </summary>
        private VirtualController.Binds Ctrls = VirtualController.Core.Profile.Controls;

        /// <summary>
        /// Kept in step with comboBox_InputDevices: item i of the combo is the name of
        /// InputDevices[i], which Make relies on to turn a selected index back into a device.
        /// </summary>
        private List<VirtualController.Device> InputDevices = new List<VirtualController.Device>();
        private List<VirtualController.Device> OutputDevices = new List<VirtualController.Device>();

        /// <summary>
        /// Taken by both Show methods while they rebuild combo items; nothing else in this form
        /// locks it.
        /// </summary>
        private object FormLock = new object();

        public DevicePairing()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// True for JoystickX, vXInput and XInput; any other type falls through the switch to the
        /// XInput comparison and gets false.
        /// </summary>
        private bool IsJoystickType(DeviceType Type)
        {
            switch (Type)
            {
                case DeviceType.JoystickX:
                    return true;
                case DeviceType.vXInput:
                    return true;
            }
            return Type == DeviceType.XInput;
        }

        private bool IsKeyboardType(DeviceType Type)
        {
            if (!(Type == DeviceType.Keyboard | (Type == DeviceType.vKeyboard)))
            {
                return false;
            }
            return true;
        }

        private bool IsMouseType(DeviceType Type)
        {
            if (!(Type == DeviceType.Mouse | (Type == DeviceType.vMouse)))
            {
                return false;
            }
            return true;
        }

        private bool IsControllerType(DeviceType Type)
        {
            // A device counts as a controller if it is a joystick, keyboard or mouse kind, real or
            // virtual; other types never reach the combo boxes.
            return IsJoystickType(Type) | IsKeyboardType(Type) | IsMouseType(Type);
        }

        private void ShowInputDevices()
        {
            // The list is rebuilt before the combo is cleared and refilled in the same order, so
            // indices line up again even when two devices share a name.
            this.InputDevices.Clear();
            foreach (VirtualController.Device dev in VirtualController.Core.IOHandler.InputDevices)
            {
                if (IsControllerType(dev.Type))
                {
                    this.InputDevices.Add(dev);
                }
            }
            lock (this.FormLock)
            {
                this.comboBox_InputDevices.Items.Clear();
                for (int i = 0; i < this.InputDevices.Count; i++)
                {
                    this.comboBox_InputDevices.Items.Add(this.InputDevices[i].Name);
                }
            }
        }

        private void ShowOutputDevices()
        {
            this.OutputDevices.Clear();
            foreach (VirtualController.Device device in VirtualController.Core.IOHandler.OutputDevices)
            {
                if (IsControllerType(device.Type))
                {
                    this.OutputDevices.Add(device);
                }
            }
            lock (this.FormLock)
            {
                this.comboBox_OutputDevices.Items.Clear();
                for (int i = 0; i < this.OutputDevices.Count; i++)
                {
                    this.comboBox_OutputDevices.Items.Add(this.OutputDevices[i].Name);
                }
            }
        }

        private void Make()
        {
            // Returns without change if either combo has nothing selected, which is the case until
            // the user picks an item.
            if (this.comboBox_InputDevices.SelectedIndex < 0)
            {
                return;
            }
            if (this.comboBox_OutputDevices.SelectedIndex < 0)
            {
                return;
            }
            VirtualController.Device inputDevice = this.InputDevices[this.comboBox_InputDevices.SelectedIndex];
            VirtualController.Device outputDevice = this.OutputDevices[this.comboBox_OutputDevices.SelectedIndex];
            // Keyboard and mouse devices can be picked in the lists, but a pair that isn't a
            // joystick kind on both sides adds no binds.
            if (!IsJoystickType(inputDevice.Type))
            {
                return;
            }
            if (!IsJoystickType(outputDevice.Type))
            {
                return;
            }
            // Button n of the input drives the output's n-th button, for each button both have.
            int ButtonCount = Math.Min(inputDevice.Capabilities.ButtonCount, outputDevice.Capabilities.ButtonCount);
            // Buttons are numbered from 1. With 12 input buttons and 10 output buttons,
            // ButtonCount is 10 and the loop makes 20 AddButtonBind calls, a Positive and a
            // ReleasePositive one per button.
            for (int i = 1; i <= ButtonCount; i++)
            {
                AddButtonBind(inputDevice, outputDevice, i, ControlModifierType.Positive);
                AddButtonBind(inputDevice, outputDevice, i, ControlModifierType.ReleasePositive);
            }
            // Called once after the loop, even when no bind was added because ButtonCount was zero
            // or every bind was already present.
            this.Ctrls.CorrectIds();
        }

        /// <summary>
        /// Adds the bind from input button Number to the output's Number-th button with Modifier on
        /// both sides, as QuickBindingForm builds it for a button row, unless Ctrls already holds
        /// it. The Xbox pad's button is numbered by its XInput bit, as Quick Binding numbers its
        /// rows; other outputs keep Number.
        /// </summary>
        private void AddButtonBind(VirtualController.Device Input, VirtualController.Device Output, int Number, ControlModifierType Modifier)
        {
            VirtualController.Bind bind = new VirtualController.Bind();
            bind.InputData.Device.CopyFrom(Input);
            bind.InputData.Control = ControlType.Button;
            bind.InputData.Number = Number;
            bind.InputData.Modifier = Modifier;
            bind.InputData.Value1 = double.NegativeInfinity;
            bind.InputData.Value2 = double.NegativeInfinity;
            bind.OutputData.Device.CopyFrom(Output);
            bind.OutputData.Control = ControlType.Button;
            bind.OutputData.Number = Output.Type == DeviceType.vXInput ? VirtualController.IO.Virtual.vXbox360Gamepad.Ixtatra.vXbox360.GetXInputButtonCode(Number) : Number;
            bind.OutputData.Modifier = Modifier;
            // Because of this check, running Make again on the same pair adds only the binds Ctrls
            // does not already contain.
            if (!this.Ctrls.Contains(bind))
            {
                this.Ctrls.AddBind(bind);
            }
        }

        private void button_Make_Click(object sender, EventArgs e)
        {
            this.Make();
        }

        /// <summary>
        /// The lists are filled when the form is shown, as in DeviceReplacementForm.
        /// </summary>
        private void DevicePairing_Shown(object sender, EventArgs e)
        {
            this.ShowInputDevices();
            this.ShowOutputDevices();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both combos use DropDownList, so their SelectedIndex is either -1 or a valid index into
        /// the item list; the Shown handler hooked here is what first fills them.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox_InputDevices = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.comboBox_OutputDevices = new ComboBox();
            this.button_Make = new Button();
            base.SuspendLayout();
            this.comboBox_InputDevices.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.comboBox_InputDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_InputDevices.FormattingEnabled = true;
            this.comboBox_InputDevices.Location = new Point(0x86, 0x19);
            this.comboBox_InputDevices.Name = "comboBox_InputDevices";
            this.comboBox_InputDevices.Size = new Size(0x12f, 0x15);
            this.comboBox_InputDevices.TabIndex = 3;
            this.label1.Location = new Point(12, 0x1c);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x74, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Input Device";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            this.label2.Location = new Point(12, 0x37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x74, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Output Device";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            this.comboBox_OutputDevices.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.comboBox_OutputDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_OutputDevices.FormattingEnabled = true;
            this.comboBox_OutputDevices.Location = new Point(0x86, 0x34);
            this.comboBox_OutputDevices.Name = "comboBox_OutputDevices";
            this.comboBox_OutputDevices.Size = new Size(0x12f, 0x15);
            this.comboBox_OutputDevices.TabIndex = 7;
            this.button_Make.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Make.Location = new Point(0x16a, 0x5c);
            this.button_Make.Name = "button_Make";
            this.button_Make.Size = new Size(0x4b, 0x17);
            this.button_Make.TabIndex = 8;
            this.button_Make.Text = "Make";
            this.button_Make.UseVisualStyleBackColor = true;
            this.button_Make.Click += new EventHandler(this.button_Make_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1c1, 0x7f);
            base.Controls.Add(this.button_Make);
            base.Controls.Add(this.comboBox_OutputDevices);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.comboBox_InputDevices);
            base.Name = "DevicePairing";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "Device Pairing";
            base.Shown += new EventHandler(this.DevicePairing_Shown);
            base.ResumeLayout(false);
        }
    }
}
