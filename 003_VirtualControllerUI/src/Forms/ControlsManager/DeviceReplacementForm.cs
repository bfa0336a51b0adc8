/*
 * Dialog that swaps one device for another inside a chosen set of binds. The caller fills
 * Positions, Binds, InputDevices and OutputDevices before showing it. On Shown the target combo
 * lists every distinct device used on either side of the binds at Positions, and picking a target
 * lists the existing devices of the same type from the caller's lists as replacements. OK passes
 * the positions, the selected target and a copy of the selected replacement to Binds.ReplaceDevice
 * and closes with DialogResult.OK; Cancel closes without touching Binds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VirtualController;

namespace VirtualControllerUI.Forms.ControlsManager
{
    public class DeviceReplacementForm : Form
    {
        /// <summary>
        /// Indices into Binds.Data naming the binds the replacement applies to; this and the other
        /// three public fields must be set before the form is shown, since the Shown handler reads
        /// them.
        /// </summary>
        public int[] Positions;
        public VirtualController.Binds Binds;
        public List<VirtualController.Device> InputDevices;
        public List<VirtualController.Device> OutputDevices;

        private IContainer components;
        private Button ib_OK;
        private Button ib_Cancel;
        private ComboBox icb_TargetDevices;
        private ComboBox icb_ReplacementDevices;
        private Label label1;
        private Label label2;

        /// <summary>
        /// Item i of icb_TargetDevices is TargetDevices[i], and the same holds for
        /// ReplacementDevices and its combo; Devices is only scratch space for
        /// ShowReplacementDevices.
        /// </summary>
        private List<VirtualController.Device> TargetDevices = new List<VirtualController.Device>();
        private List<VirtualController.Device> ReplacementDevices = new List<VirtualController.Device>();
        private List<VirtualController.Device> Devices = new List<VirtualController.Device>();

        public DeviceReplacementForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Matches with the == operator, so what counts as a duplicate depends on how Device
        /// defines ==.
        /// </summary>
        private bool Contains(List<VirtualController.Device> Devices, VirtualController.Device Target)
        {
            foreach (VirtualController.Device device in Devices)
            {
                if (device == Target)
                {
                    return true;
                }
            }
            return false;
        }

        private void ShowTargetDevices()
        {
            this.TargetDevices.Clear();
            // Both ends of each bind are collected. For positions whose binds are A→X and A→Y, the
            // targets come out as A, X, Y.
            for (int i = 0; i < this.Positions.Length; i++)
            {
                VirtualController.Device inputDevice = this.Binds.Data[this.Positions[i]].InputData.Device;
                VirtualController.Device outputDevice = this.Binds.Data[this.Positions[i]].OutputData.Device;
                if (!this.Contains(this.TargetDevices, inputDevice))
                {
                    this.TargetDevices.Add(inputDevice);
                }
                if (!this.Contains(this.TargetDevices, outputDevice))
                {
                    this.TargetDevices.Add(outputDevice);
                }
            }
            this.icb_TargetDevices.Items.Clear();
            foreach (VirtualController.Device targetDevice in this.TargetDevices)
            {
                // A device whose IsExist is false stays selectable as a target but is shown with a
                // "[?] " prefix.
                if (targetDevice.IsExist)
                {
                    this.icb_TargetDevices.Items.Add(targetDevice.Name);
                }
                else
                {
                    this.icb_TargetDevices.Items.Add("[?] " + targetDevice.Name);
                }
            }
            if (this.icb_TargetDevices.Items.Count > 0)
            {
                this.icb_ReplacementDevices.Enabled = true;
                this.ib_OK.Enabled = true;
                this.icb_TargetDevices.Enabled = true;
                // Clearing the items leaves no selection, so setting index 0 raises
                // SelectedIndexChanged, which fills the replacement list and decides whether OK
                // stays enabled.
                this.icb_TargetDevices.SelectedIndex = 0;
            }
            else
            {
                // With no targets OK is disabled, so Replace never indexes an empty list.
                this.icb_TargetDevices.Enabled = false;
                this.icb_ReplacementDevices.Enabled = false;
                this.ib_OK.Enabled = false;
            }
        }

        private void ShowReplacementDevices(VirtualController.Device TargetDevice)
        {
            // Inputs first, then outputs, skipping any device already merged.
            this.Devices.Clear();
            foreach (VirtualController.Device inputDevice in this.InputDevices)
            {
                if (!this.Contains(this.Devices, inputDevice))
                {
                    this.Devices.Add(inputDevice);
                }
            }
            foreach (VirtualController.Device outputDevice in this.OutputDevices)
            {
                if (!this.Contains(this.Devices, outputDevice))
                {
                    this.Devices.Add(outputDevice);
                }
            }
            this.ReplacementDevices.Clear();
            foreach (VirtualController.Device candidate in this.Devices)
            {
                // A candidate must be a different device of the same Type that currently exists;
                // IsExist is checked here, unlike in the target list.
                if ((TargetDevice != candidate) && ((TargetDevice.Type == candidate.Type) && (candidate.IsExist && !this.Contains(this.ReplacementDevices, candidate))))
                {
                    // ReplaceDevice is given this new Device filled by CopyFrom, not the entry
                    // from the caller's list.
                    VirtualController.Device replacement = new VirtualController.Device();
                    replacement.CopyFrom(candidate);
                    this.ReplacementDevices.Add(replacement);
                }
            }
            this.icb_ReplacementDevices.Items.Clear();
            foreach (VirtualController.Device replacementDevice in this.ReplacementDevices)
            {
                this.icb_ReplacementDevices.Items.Add(replacementDevice.Name);
            }
            if (this.icb_ReplacementDevices.Items.Count > 0)
            {
                this.ib_OK.Enabled = true;
                this.icb_ReplacementDevices.Enabled = true;
                this.icb_ReplacementDevices.SelectedIndex = 0;
            }
            else
            {
                this.ib_OK.Enabled = false;
                this.icb_ReplacementDevices.Enabled = false;
            }
        }

        private void Replace()
        {
            // Both combos have a selection here: OK ends up enabled only after a target was
            // selected and the replacement list is non-empty, with index 0 preselected.
            VirtualController.Device target = this.TargetDevices[this.icb_TargetDevices.SelectedIndex];
            VirtualController.Device replaced = this.ReplacementDevices[this.icb_ReplacementDevices.SelectedIndex];
            this.Binds.ReplaceDevice(this.Positions, target, replaced);
        }

        private void ib_OK_Click(object sender, EventArgs e)
        {
            this.Replace();
            // OK is reported only after ReplaceDevice has returned; Cancel closes without calling
            // Replace.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void ib_Cancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private void icb_TargetDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            VirtualController.Device targetDevice = this.TargetDevices[this.icb_TargetDevices.SelectedIndex];
            this.ShowReplacementDevices(targetDevice);
        }

        private void DeviceReplacementForm_Shown(object sender, EventArgs e)
        {
            this.ShowTargetDevices();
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
        /// CenterParent places the dialog over its owner; both combos are DropDownList, so
        /// selections come only from the lists built above.
        /// </summary>
        private void InitializeComponent()
        {
            this.ib_OK = new Button();
            this.ib_Cancel = new Button();
            this.icb_TargetDevices = new ComboBox();
            this.icb_ReplacementDevices = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            base.SuspendLayout();
            this.ib_OK.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.ib_OK.Location = new Point(0xf6, 0x47);
            this.ib_OK.Name = "ib_OK";
            this.ib_OK.Size = new Size(0x4b, 0x17);
            this.ib_OK.TabIndex = 0;
            this.ib_OK.Text = "OK";
            this.ib_OK.UseVisualStyleBackColor = true;
            this.ib_OK.Click += new EventHandler(this.ib_OK_Click);
            this.ib_Cancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.ib_Cancel.Location = new Point(0x147, 0x47);
            this.ib_Cancel.Name = "ib_Cancel";
            this.ib_Cancel.Size = new Size(0x4b, 0x17);
            this.ib_Cancel.TabIndex = 1;
            this.ib_Cancel.Text = "Cancel";
            this.ib_Cancel.UseVisualStyleBackColor = true;
            this.ib_Cancel.Click += new EventHandler(this.ib_Cancel_Click);
            this.icb_TargetDevices.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.icb_TargetDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            this.icb_TargetDevices.FormattingEnabled = true;
            this.icb_TargetDevices.Location = new Point(0x76, 0x11);
            this.icb_TargetDevices.Name = "icb_TargetDevices";
            this.icb_TargetDevices.Size = new Size(0x11c, 0x15);
            this.icb_TargetDevices.TabIndex = 2;
            this.icb_TargetDevices.SelectedIndexChanged += new EventHandler(this.icb_TargetDevices_SelectedIndexChanged);
            this.icb_ReplacementDevices.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.icb_ReplacementDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            this.icb_ReplacementDevices.FormattingEnabled = true;
            this.icb_ReplacementDevices.Location = new Point(0x76, 0x2c);
            this.icb_ReplacementDevices.Name = "icb_ReplacementDevices";
            this.icb_ReplacementDevices.Size = new Size(0x11c, 0x15);
            this.icb_ReplacementDevices.TabIndex = 3;
            this.label1.Location = new Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new Size(100, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Target";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            this.label2.Location = new Point(12, 0x2f);
            this.label2.Name = "label2";
            this.label2.Size = new Size(100, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Replacement";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1b3, 0x74);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.icb_ReplacementDevices);
            base.Controls.Add(this.icb_TargetDevices);
            base.Controls.Add(this.ib_Cancel);
            base.Controls.Add(this.ib_OK);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DeviceReplacementForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Device Replacement";
            base.Shown += new EventHandler(this.DeviceReplacementForm_Shown);
            base.ResumeLayout(false);
        }
    }
}
