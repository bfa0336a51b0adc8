namespace VirtualController
{
    /// <summary>
    /// A new Device is None, and GetSRBinds marks a release bind that is not to be kept with None.
    /// vXInput is the name DevicePairing uses for the virtual Xbox 360 pad.
    /// </summary>
    public enum DeviceType
    {
        None,
        Keyboard,
        Mouse,
        JoystickX,
        XInput,
        vJoy,
        vXbox360Gamepad,
        vKeyboard,
        vMouse,
        MultimediaKey,
        FakeKeyboard,
        vXInput = vXbox360Gamepad
    }

    public enum ControlType
    {
        Button,
        Axis,
        Pov,
        POV = Pov
    }

    /// <summary>
    /// The scan dialog's names for axis and hat directions are the same values as the binds' names:
    /// Positive is AxisPlus, Negative is AxisMinus, and Up, Down, Left and Right are PovUp,
    /// PovDown, PovLeft and PovRight.
    /// </summary>
    public enum ControlModifierType
    {
        None,
        On,
        Positive,
        AxisPlus = Positive,
        Negative,
        AxisMinus = Negative,
        ReleasePositive,
        AxisRelativePlus,
        AxisRelativeMinus,
        Hold,
        ValueX,
        PovUp,
        Up = PovUp,
        PovDown,
        Down = PovDown,
        PovLeft,
        Left = PovLeft,
        PovRight,
        Right = PovRight,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown,
        ReleasePovUp,
        ReleasePovDown,
        ReleasePovLeft,
        ReleasePovRight,
        KeyPressed,
        KeyUp,
        KeyPress,
        KeyDown
    }

    /// <summary>
    /// An axis control's Number is its AxisType value. Wheel is the mouse wheel.
    /// </summary>
    public enum AxisType
    {
        X = 48,
        Y = 49,
        Z = 50,
        RX = 51,
        RY = 52,
        RZ = 53,
        Sliders1 = 54,
        Sliders2 = 55,
        Wheel = 56
    }

    public enum DirectionType
    {
        Up,
        Down,
        Left,
        Right
    }

    public enum CaptureType
    {
        LowLevelHook,
        RawInput,
        DirectInput,
        XInput
    }
}
