/*
 * Runs a modal scan that waits for the first qualifying button, axis or POV input from the enabled
 * input devices and hands it back to the caller in IOEArgsResult. When the form is shown, Start
 * points the shared IOHandler at OutputHandler, turns off the virtual and other non-capture
 * devices, lists each enabled device's capture type on the label, and loads a Binds set covering
 * every button, axis direction and POV direction of each input device. OutputHandler only
 * classifies events and sets End, and it touches no controls. it_UpdateTimer polls End and, once
 * it is set, stops the handler, sets DialogResult to OK and closes the form. When the game
 * controller uses DirectInput, it_DelayTimer holds input back for its 1000 ms interval before
 * polling starts, and closing without a result gives Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;

namespace VirtualControllerUI.Forms.ControlsManager
{
    public partial class ScanInputForm : Form
    {
        /// <summary>
        /// Modifiers the caller puts here are ignored. OutputHandler checks the modifier an event
        /// arrives with, before any axis or POV direction is worked out from it.
        /// </summary>
        public List<VirtualController.ControlModifierType> DisabledControlModifier = new List<VirtualController.ControlModifierType>();
        /// <summary>
        /// Result of the scan. The caller may supply an instance before showing the form, and Start
        /// creates one only if it is null. OutputHandler overwrites it through CopyFrom, so after
        /// an OK result it holds the event that set End.
        /// </summary>
        public VirtualController.IOEventArgs IOEArgsResult;

        /// <summary>
        /// Shared handler from VirtualController.Core. Start changes its input handler, its bind
        /// set and which devices are enabled, and the close paths stop it and clear its handlers.
        /// </summary>
        VirtualController.IOHandler IOHandler = VirtualController.Core.IOHandler;
        /// <summary>
        /// Bind set filled by Start so that the handler reports events for every button, axis and
        /// POV direction of each input device.
        /// </summary>
        VirtualController.Binds ScanControls = new VirtualController.Binds();

        /// <summary>
        /// Set by OutputHandler once a qualifying input is seen. After that all further events are
        /// ignored, it_UpdateTimer_Tick closes with OK, and FormClosing skips setting Cancel.
        /// </summary>
        bool End = false;
        /// <summary>
        /// Holds the label text while "PLEASE WAIT" is shown, so it_DelayTimer_Tick can put it
        /// back.
        /// </summary>
        string TempText = "";
        /// <summary>
        /// True only while the DirectInput start delay is running. OutputHandler drops every event
        /// until it_DelayTimer_Tick clears it.
        /// </summary>
        bool NeedWait = false;

        public ScanInputForm()
        {
            InitializeComponent();
        }

        #region Основные функции

        /// <summary>
        /// Called by IOHandler for each input event. It may change the event's Modifier and Value1
        /// before copying it into IOEArgsResult.
        /// </summary>
        public void OutputHandler(VirtualController.IOEventArgs IOEArgs)
        {
            try
            {
                // Events are dropped here while NeedWait is set, and also once End is set.
                if (!End && !NeedWait) // Выходим сразу, если сканирование завершено
                {
                    // Any event that reaches the end of this switch without returning is copied
                    // into IOEArgsResult, even when it does not set End. A button event whose
                    // modifier is not On is one example, and so is a control type the switch does
                    // not list.
                    switch (IOEArgs.Control)
                    {
                        case VirtualController.ControlType.Button:
                            // A button event ends the scan only when its modifier is On.
                            if (DisabledControlModifier.Contains(IOEArgs.Modifier)) return; // Выходим, если модификатор в исключениях
                            if (IOEArgs.Modifier == VirtualController.ControlModifierType.On) End = true; // Завершаем сканирование
                            break;
                        case VirtualController.ControlType.Axis:
                            if (DisabledControlModifier.Contains(IOEArgs.Modifier)) return; // Выходим, если модификатор в исключениях
                            // Axis filtering and the neutral position come from the global
                            // settings for this device type.
                            VirtualController.AxisSettings AxisSettings = VirtualController.Core.GlobalAxisSettings[IOEArgs.DeviceType];
                            if (IOEArgs.DeviceType == VirtualController.DeviceType.Mouse)
                            {
                                // Mouse slider axes are ignored, so they can never be chosen by a
                                // scan.
                                if ((IOEArgs.Number == (int)VirtualController.AxisType.Sliders1) || (IOEArgs.Number == (int)VirtualController.AxisType.Sliders2)) return; // Для слайдерамыши не работает
                                // The mouse is filtered with false as the last argument, and every
                                // other device with true.
                                IOEArgs.Value1 = VirtualController.AxisFunctions.ApplyFilter(IOEArgs.Value1, AxisSettings, false);
                                IOEArgs.Value2 = VirtualController.AxisFunctions.ApplyFilter(IOEArgs.Value2, AxisSettings, false);
                            }
                            else
                            {
                                IOEArgs.Value1 = VirtualController.AxisFunctions.ApplyFilter(IOEArgs.Value1, AxisSettings, true);
                                IOEArgs.Value2 = VirtualController.AxisFunctions.ApplyFilter(IOEArgs.Value2, AxisSettings, true);
                            }
                            // The range is taken from the filtered values before Value1 is
                            // overwritten below. Value1 is then replaced with this span, and its
                            // sign is set by direction.
                            double buf_Range = IOEArgs.Value2 - IOEArgs.Value1;
                            // Small movements near neutral are skipped. With neutral 0.5, a Value1
                            // of 0.47 differs by 0.03, which is under the 0.05 margin, so the
                            // event is ignored.
                            if (Math.Abs(IOEArgs.Value1 - AxisSettings.NeutralPosition) < 0.05) return; // Пропускаем, если прешли в нейтральное положение
                            // Direction is chosen by which side of neutral Value1 lies on. With
                            // neutral 0.5, Value1 0.8 and Value2 1.0, the result is Positive with
                            // Value1 = 1.0 − 0.8 = 0.2. A NaN Value1 fails every comparison and
                            // reaches the final return.
                            if (IOEArgs.Value1 > AxisSettings.NeutralPosition) // ВПРАВО/ВНИЗ
                            {
                                IOEArgs.Modifier = VirtualController.ControlModifierType.Positive; // Направление вправо/вниз
                                IOEArgs.Value1 = buf_Range; // Диапазон
                            }
                            else if (IOEArgs.Value1 < AxisSettings.NeutralPosition) // ВЛЕВО/ВВЕРХ
                            {
                                IOEArgs.Modifier = VirtualController.ControlModifierType.Negative; // Направление влево/вверх
                                // The range is negated on this side. With Value1 0.2 and Value2
                                // 0.0, the range is −0.2, so the result is Negative with Value1
                                // 0.2.
                                IOEArgs.Value1 = -buf_Range; // Диапазон
                            }
                            else return;
                            // Reached only after one of the two direction branches, so a scanned
                            // axis result always carries Positive or Negative.
                            End = true; // Завершаем сканирование
                            break;
                        case VirtualController.ControlType.POV:
                            // As with the other controls, the incoming modifier is tested here,
                            // not the direction derived below.
                            if (DisabledControlModifier.Contains(IOEArgs.Modifier)) return; // Выходим, если модификатор в исключениях
                            
                            // Получаем нажатые направления
                            var buf_Direction = new Dictionary<VirtualController.DirectionType, bool>();
                            // Value1 is truncated to int and decoded into per-direction flags. The
                            // lookups below assume all four keys are filled in; a missing key
                            // throws, and the catch drops the event.
                            VirtualController.PovFunctions.GetDirectionState((int)IOEArgs.Value1, ref buf_Direction);
                            
                            // These assignments run in order and the last true one wins. With Left
                            // and Up both pressed, the modifier becomes Left, then Up, then
                            // LeftUp, so the diagonal is what gets returned.
                            if (buf_Direction[VirtualController.DirectionType.Left]) IOEArgs.Modifier = VirtualController.ControlModifierType.Left; // Лево
                            if (buf_Direction[VirtualController.DirectionType.Right]) IOEArgs.Modifier = VirtualController.ControlModifierType.Right; // Право
                            if (buf_Direction[VirtualController.DirectionType.Up]) IOEArgs.Modifier = VirtualController.ControlModifierType.Up; // Верх
                            if (buf_Direction[VirtualController.DirectionType.Down]) IOEArgs.Modifier = VirtualController.ControlModifierType.Down; // Низ

                            if (buf_Direction[VirtualController.DirectionType.Left] && buf_Direction[VirtualController.DirectionType.Up]) IOEArgs.Modifier = VirtualController.ControlModifierType.LeftUp; // Верх-Лево
                            if (buf_Direction[VirtualController.DirectionType.Left] && buf_Direction[VirtualController.DirectionType.Down]) IOEArgs.Modifier = VirtualController.ControlModifierType.LeftDown; // Низ-Лево
                            if (buf_Direction[VirtualController.DirectionType.Right] && buf_Direction[VirtualController.DirectionType.Up]) IOEArgs.Modifier = VirtualController.ControlModifierType.RightUp; // Верх-Право
                            if (buf_Direction[VirtualController.DirectionType.Right] && buf_Direction[VirtualController.DirectionType.Down]) IOEArgs.Modifier = VirtualController.ControlModifierType.RightDown; // Низ-Право
                            
                            // The scan ends even when no direction flag is set. In that case
                            // Modifier keeps the value the event came with.
                            End = true; // Завершаем сканирование
                            break;
                    }
                    // The caller's result object is filled in place, so a reference held by the
                    // caller sees the update.
                    IOEArgsResult.CopyFrom(IOEArgs);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs once from the Shown handler. It must finish setting up the handler, devices and
        /// binds before Run is called at the end.
        /// </summary>
        public void Start()
        {
            // Keeps CopyFrom in OutputHandler from running on a null result.
            if (IOEArgsResult == null) IOEArgsResult = new VirtualController.IOEventArgs();

            // From here on, every input event passes through OutputHandler.
            IOHandler.SetInputHandler(this.OutputHandler); // Назначение обработчика событий

            // LockFeature is cleared on the keyboard and the mouse for the scan.
            IOHandler.IODevices.Keyboard.Configuration.LockFeature = false;
            IOHandler.IODevices.Mouse.Configuration.LockFeature = false;

            // Network client, internal, math, timer and virtual output devices are disabled,
            // leaving the capture devices and the NetJoy server as the sources of input.
            IOHandler.IODevices.NetJoyClient.Enabled = false;
            IOHandler.IODevices.InternalJoystick.Enabled = false;
            IOHandler.IODevices.MathUnit.Enabled = false;
            IOHandler.IODevices.Timers.Enabled = false;
            IOHandler.IODevices.vJoy.Enabled = false;
            IOHandler.IODevices.vKeyboard.Enabled = false;
            IOHandler.IODevices.vMouse.Enabled = false;
            IOHandler.IODevices.vXbox360.Enabled = false;

            // Device lines are appended to the designer text "INPUT WAITING" after a blank line,
            // one line for each enabled device.
            label1.Text += "\n";
            if (IOHandler.IODevices.Keyboard.Enabled)
            {
                label1.Text += "\nKeyboard: ";
                switch (IOHandler.IODevices.Keyboard.Configuration.CaptureType)
                {
                    case VirtualController.CaptureType.LowLevelHook:
                        label1.Text += "Low Level Hook";
                        break;
                    case VirtualController.CaptureType.RawInput:
                        label1.Text += "Raw Input";
                        break;
                    case VirtualController.CaptureType.DirectInput:
                        label1.Text += "Direct Input";
                        break;
                    case VirtualController.CaptureType.XInput:
                        label1.Text += "XInput";
                        break;
                    default:
                        label1.Text += VirtualController.EnumFunctions.GetCaptureTypeName(IOHandler.IODevices.Keyboard.Configuration.CaptureType);
                        break;
                }
            }
            if (IOHandler.IODevices.Mouse.Enabled)
            {
                label1.Text += "\nMouse: ";
                switch (IOHandler.IODevices.Mouse.Configuration.CaptureType)
                {
                    case VirtualController.CaptureType.LowLevelHook:
                        label1.Text += "Low Level Hook";
                        break;
                    case VirtualController.CaptureType.RawInput:
                        label1.Text += "Raw Input";
                        break;
                    case VirtualController.CaptureType.DirectInput:
                        label1.Text += "Direct Input";
                        break;
                    case VirtualController.CaptureType.XInput:
                        label1.Text += "XInput";
                        break;
                    default:
                        label1.Text += VirtualController.EnumFunctions.GetCaptureTypeName(IOHandler.IODevices.Mouse.Configuration.CaptureType);
                        break;
                }
            }
            if (IOHandler.IODevices.GameController.Enabled)
            {
                label1.Text += "\nGame Controller: ";
                switch (IOHandler.IODevices.GameController.Configuration.CaptureType)
                {
                    case VirtualController.CaptureType.LowLevelHook:
                        label1.Text += "Low Level Hook";
                        break;
                    case VirtualController.CaptureType.RawInput:
                        label1.Text += "Raw Input";
                        break;
                    case VirtualController.CaptureType.DirectInput:
                        // Only a DirectInput game controller turns on the start delay. Keyboard
                        // and mouse capture types never set it.
                        NeedWait = true;
                        label1.Text += "Direct Input";
                        break;
                    case VirtualController.CaptureType.XInput:
                        label1.Text += "XInput";
                        break;
                    default:
                        label1.Text += VirtualController.EnumFunctions.GetCaptureTypeName(IOHandler.IODevices.GameController.Configuration.CaptureType);
                        break;
                }
            }
            // The NetJoy server line shows its protocol and local port, and any protocol other
            // than TCP or UDP is shown as "???".
            if (IOHandler.IODevices.NetJoyServer.Enabled)
            {
                label1.Text += "\nNetJoy (Server): ";
                switch (IOHandler.IODevices.NetJoyServer.Protocol)
                {
                    case ProtocolType.Tcp:
                        label1.Text += "TCP Port " + IOHandler.IODevices.NetJoyServer.LocalPort;
                        break;
                    case ProtocolType.Udp:
                        label1.Text += "UDP Port " + IOHandler.IODevices.NetJoyServer.LocalPort;
                        break;
                    default:
                        label1.Text += "???";
                        break;
                }
            }

            #region Формирую список контролов для сканирования, START

            // Each input device gets 255 button binds numbered from 1, two binds (Positive and
            // Negative) for each AxisType value, and four direction binds for each of POV 1 to 4.
            foreach (var buf_fromIODevice in IOHandler.InputDevices)
            {
                // Клавиши с 1 по 255
                for (int buf_NumberCount = 1; buf_NumberCount <= 255; buf_NumberCount++)
                {
                    var buf_Bind = new VirtualController.Bind();
                    buf_Bind.OutputData.Device.IsExist = true;
                    buf_Bind.InputData.Device = buf_fromIODevice;
                    buf_Bind.InputData.Control = VirtualController.ControlType.Button;
                    buf_Bind.InputData.Modifier = VirtualController.ControlModifierType.On;
                    buf_Bind.InputData.Number = buf_NumberCount;
                    ScanControls.AddBind(buf_Bind);
                }
                // Enum.GetValues includes every AxisType value, including the mouse sliders that
                // OutputHandler later ignores for the mouse.
                foreach (VirtualController.AxisType buf_AxisType in Enum.GetValues(typeof(VirtualController.AxisType)))
                {
                    var buf_Bind = new VirtualController.Bind();
                    buf_Bind.OutputData.Device.IsExist = true;
                    buf_Bind.InputData.Device = buf_fromIODevice;
                    buf_Bind.InputData.Control = VirtualController.ControlType.Axis;
                    buf_Bind.InputData.Modifier = VirtualController.ControlModifierType.Positive;
                    buf_Bind.InputData.Number = (int)buf_AxisType;
                    ScanControls.AddBind(buf_Bind);
                    var buf_Bind2 = new VirtualController.Bind();
                    buf_Bind2.OutputData.Device.IsExist = true;
                    buf_Bind2.InputData.Device = buf_fromIODevice;
                    buf_Bind2.InputData.Control = VirtualController.ControlType.Axis;
                    buf_Bind2.InputData.Modifier = VirtualController.ControlModifierType.Negative;
                    buf_Bind2.InputData.Number = (int)buf_AxisType;
                    ScanControls.AddBind(buf_Bind2);
                }
                // POV 1-4, Направления
                for (int buf_NumberCount = 1; buf_NumberCount <= 4; buf_NumberCount++)
                {
                    // Лево-Право
                    var buf_Bind = new VirtualController.Bind();
                    buf_Bind.OutputData.Device.IsExist = true;
                    buf_Bind.InputData.Device = buf_fromIODevice;
                    buf_Bind.InputData.Control = VirtualController.ControlType.POV;
                    buf_Bind.InputData.Modifier = VirtualController.ControlModifierType.Left;
                    buf_Bind.InputData.Number = buf_NumberCount;
                    ScanControls.AddBind(buf_Bind);
                    var buf_Bind2 = new VirtualController.Bind();
                    buf_Bind2.OutputData.Device.IsExist = true;
                    buf_Bind2.InputData.Device = buf_fromIODevice;
                    buf_Bind2.InputData.Control = VirtualController.ControlType.POV;
                    buf_Bind2.InputData.Modifier = VirtualController.ControlModifierType.Right;
                    buf_Bind2.InputData.Number = buf_NumberCount;
                    ScanControls.AddBind(buf_Bind2);
                    // Верх-Низ
                    var buf_Bind3 = new VirtualController.Bind();
                    buf_Bind3.OutputData.Device.IsExist = true;
                    buf_Bind3.InputData.Device = buf_fromIODevice;
                    buf_Bind3.InputData.Control = VirtualController.ControlType.POV;
                    buf_Bind3.InputData.Modifier = VirtualController.ControlModifierType.Up;
                    buf_Bind3.InputData.Number = buf_NumberCount;
                    ScanControls.AddBind(buf_Bind3);
                    var buf_Bind4 = new VirtualController.Bind();
                    buf_Bind4.OutputData.Device.IsExist = true;
                    buf_Bind4.InputData.Device = buf_fromIODevice;
                    buf_Bind4.InputData.Control = VirtualController.ControlType.POV;
                    buf_Bind4.InputData.Modifier = VirtualController.ControlModifierType.Down;
                    buf_Bind4.InputData.Number = buf_NumberCount;
                    ScanControls.AddBind(buf_Bind4);
                }
            }

            #endregion

            // In both branches the binds are set before Run. The only difference is whether
            // polling starts at once or after the 1000 ms delay timer.
            if (NeedWait)
            {
                TempText = label1.Text;
                label1.Text = "PLEASE WAIT";
                // The handler runs during the wait, but OutputHandler discards its events until
                // NeedWait is cleared.
                IOHandler.SetControls(ScanControls);
                IOHandler.Run();
                it_DelayTimer.Start();
            }
            else
            {
                IOHandler.SetControls(ScanControls);
                IOHandler.Run();
                it_UpdateTimer.Start();
            }
        }

        #endregion

        /// <summary>
        /// Start runs on Shown, so the label updates happen on a form that is already visible.
        /// </summary>
        private void ScanInput_Shown(object sender, EventArgs e)
        {
            Start();
        }

        private void ScanInput_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The handler is shut down here in any case, since End may be set after the last
                // tick. Cancel is set only when no result was found; when End is set,
                // it_UpdateTimer_Tick sets OK.
                it_UpdateTimer.Stop();

                IOHandler.Stop();
                IOHandler.ClearIOHandlers();

                if (!End)
                    DialogResult = DialogResult.Cancel;
            }
            catch (Exception) { }
        }

        #region Тайемры сканирования

        /// <summary>
        /// Fires once after the 1000 ms delay. It stops itself, lets OutputHandler accept events,
        /// restores the device list on the label and starts polling.
        /// </summary>
        private void it_DelayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                NeedWait = false;
                it_DelayTimer.Stop();

                label1.Text = TempText;

                it_UpdateTimer.Start();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Polls End at the timer's default interval. This is the only path in the form that sets
        /// DialogResult to OK.
        /// </summary>
        private void it_UpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens until OutputHandler sets End. The handler is then stopped first,
                // so no later event can overwrite IOEArgsResult before the form closes.
                if (End)
                {
                    it_UpdateTimer.Stop();

                    IOHandler.Stop();
                    IOHandler.ClearIOHandlers();

                    // OK is set before Close, so FormClosing sees End set and leaves this result
                    // in place.
                    DialogResult = DialogResult.OK;

                    this.Close();
                }
            }
            catch (Exception) { }
        }

        #endregion

        /// <summary>
        /// Cancels the scan with the same shutdown steps used on close, then sets Cancel and closes
        /// the form. FormClosing then runs its own Stop and ClearIOHandlers calls again.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            it_UpdateTimer.Stop();

            IOHandler.Stop();
            IOHandler.ClearIOHandlers();

            DialogResult = DialogResult.Cancel;

            this.Close();
        }
    }
}
