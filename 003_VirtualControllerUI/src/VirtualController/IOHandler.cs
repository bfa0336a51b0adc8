using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows.Forms;
using VirtualController.IO;

namespace VirtualController
{
    public class ModuleConfiguration
    {
        public bool LockFeature;
        public CaptureType CaptureType = CaptureType.LowLevelHook;
    }

    public class Module
    {
        public bool Enabled = true;
    }

    public class InputModule : Module
    {
        public ModuleConfiguration Configuration = new ModuleConfiguration();
    }

    public class NetJoyServerModule : Module
    {
        public ProtocolType Protocol = ProtocolType.Udp;
        public int LocalPort;

        public NetJoyServerModule()
        {
            Enabled = false;
        }
    }

    /// <summary>
    /// The input and output modules. Keyboard and mouse are captured by the low-level hook, game
    /// controllers through DirectInput.
    /// </summary>
    public class IODevices
    {
        public InputModule Keyboard = new InputModule();
        public InputModule Mouse = new InputModule();
        public InputModule GameController = new InputModule { Configuration = { CaptureType = CaptureType.DirectInput } };
        public NetJoyServerModule NetJoyServer = new NetJoyServerModule();
        public Module NetJoyClient = new Module();
        public Module InternalJoystick = new Module();
        public Module MathUnit = new Module();
        public Module Timers = new Module();
        public Module vJoy = new Module();
        public Module vKeyboard = new Module();
        public Module vMouse = new Module();
        public Module vXbox360 = new Module();
    }

    /// <summary>
    /// Lists the devices and, while it runs, hands the input handler each event of an enabled input
    /// module whose device, control and number stand as an input of the controls set. The modifier
    /// is not matched, so a release reaches the handler as well as a press.
    /// </summary>
    public class IOHandler
    {
        public List<Device> InputDevices = DeviceStandIn.GetInputDevices();
        public List<Device> OutputDevices = DeviceStandIn.GetOutputDevices();
        public IODevices IODevices = new IODevices();

        private ModuleEventDelegate InputHandler;
        private Binds Controls = new Binds();
        private InputHook Hook;
        private JoystickStandIn Joystick;

        public void SetInputHandler(ModuleEventDelegate Handler)
        {
            InputHandler = Handler;
        }

        public void SetControls(Binds Controls)
        {
            this.Controls = Controls;
        }

        /// <summary>
        /// Starts the capture on the calling thread, whose message loop carries the input.
        /// </summary>
        public void Run()
        {
            if (Hook != null)
                return;
            Hook = new InputHook(this);
            Application.AddMessageFilter(Hook);
            Joystick = new JoystickStandIn(this, InputDevices.Find(D => D.Type == DeviceType.JoystickX));
        }

        public void Stop()
        {
            if (Hook == null)
                return;
            Application.RemoveMessageFilter(Hook);
            Hook = null;
            Joystick.Dispose();
        }

        public void ClearIOHandlers()
        {
            InputHandler = null;
        }

        /// <summary>
        /// A key: its virtual-key code is the button number, On when pressed and ReleasePositive when
        /// released.
        /// </summary>
        public void KeyboardInput(int VirtualKey, bool Pressed)
        {
            Report(IODevices.Keyboard, DeviceType.Keyboard, ControlType.Button, VirtualKey,
                Pressed ? ControlModifierType.On : ControlModifierType.ReleasePositive, 0);
        }

        /// <summary>
        /// A mouse button, 1 to 5 for left, right, middle, X1 and X2, as a key is.
        /// </summary>
        public void MouseButtonInput(int Button, bool Pressed)
        {
            Report(IODevices.Mouse, DeviceType.Mouse, ControlType.Button, Button,
                Pressed ? ControlModifierType.On : ControlModifierType.ReleasePositive, 0);
        }

        /// <summary>
        /// A wheel notch: the wheel axis above its neutral position when turned away from the user,
        /// below it when turned toward the user.
        /// </summary>
        public void MouseWheelInput(int Delta)
        {
            bool Away = Delta > 0;
            Report(IODevices.Mouse, DeviceType.Mouse, ControlType.Axis, (int)AxisType.Wheel,
                Away ? ControlModifierType.Positive : ControlModifierType.Negative, Away ? 1 : 0);
        }

        /// <summary>
        /// A control of the DirectInput joystick: a button as a key is (Value non-zero when
        /// pressed), an axis with its position from 0 to 1 in Value1 and the top of its range, 1, in
        /// Value2, and a hat with its position in hundredths of a degree in Value1.
        /// </summary>
        public void JoystickInput(ControlType Control, int Number, double Value)
        {
            if (Control == ControlType.Button)
                Report(IODevices.GameController, DeviceType.JoystickX, Control, Number,
                    Value != 0 ? ControlModifierType.On : ControlModifierType.ReleasePositive, 0);
            else
                Report(IODevices.GameController, DeviceType.JoystickX, Control, Number, ControlModifierType.None, Value,
                    Control == ControlType.Axis ? 1 : 0);
        }

        private void Report(InputModule Source, DeviceType Type, ControlType Control, int Number, ControlModifierType Modifier, double Value1, double Value2 = 0)
        {
            Device Device = InputDevices.Find(D => D.Type == Type);
            ModuleEventDelegate Handler = InputHandler;
            if (Hook == null || Handler == null || !Source.Enabled || Device == null)
                return;
            foreach (Bind Bind in Controls.Data)
            {
                IOBindData Input = Bind.InputData;
                if (Input.Device == Device && Input.Control == Control && Input.Number == Number)
                {
                    Handler(new IOEventArgs
                    {
                        DeviceType = Type,
                        DeviceNumber = Device.Number,
                        Control = Control,
                        Number = Number,
                        Modifier = Modifier,
                        Value1 = Value1,
                        Value2 = Value2
                    });
                    return;
                }
            }
        }
    }
}
