using System;
using System.Collections.Generic;

namespace VirtualController
{
    public delegate void ModuleEventDelegate(IOEventArgs IOEArgs);

    /// <summary>
    /// An event of an input module: a control of a device and its state.
    /// </summary>
    public class IOEventArgs : EventArgs
    {
        public DeviceType DeviceType;
        public int DeviceNumber;
        public ControlType Control;
        public int Number;
        public ControlModifierType Modifier;
        public double Value1;
        public double Value2;

        public void CopyFrom(IOEventArgs Source)
        {
            DeviceType = Source.DeviceType;
            DeviceNumber = Source.DeviceNumber;
            Control = Source.Control;
            Number = Source.Number;
            Modifier = Source.Modifier;
            Value1 = Source.Value1;
            Value2 = Source.Value2;
        }
    }

    public class Profile
    {
        public Binds Controls = new Binds();
    }

    /// <summary>
    /// Axis values run from 0 to 1.
    /// </summary>
    public class AxisSettings
    {
        public double NeutralPosition = 0.5;
        /// <summary>
        /// How far from NeutralPosition a value still reads as neutral, where ApplyFilter is asked to
        /// use the dead zone.
        /// </summary>
        public double DeadZone = 0;
    }

    /// <summary>
    /// What the program's dialogs share: the profile, the devices and their settings.
    /// </summary>
    public static class Core
    {
        public static Profile Profile = new Profile();
        public static IOHandler IOHandler = new IOHandler();
        public static Dictionary<DeviceType, AxisSettings> GlobalAxisSettings = new Dictionary<DeviceType, AxisSettings>();

        static Core()
        {
            foreach (DeviceType Type in Enum.GetValues(typeof(DeviceType)))
            {
                GlobalAxisSettings[Type] = new AxisSettings();
            }
        }
    }

    public static class AxisFunctions
    {
        /// <summary>
        /// Keeps Value between 0 and 1 and, when UseDeadZone is set, gives the neutral position for
        /// a value within the dead zone of it.
        /// </summary>
        public static double ApplyFilter(double Value, AxisSettings Settings, bool UseDeadZone)
        {
            if (UseDeadZone && Math.Abs(Value - Settings.NeutralPosition) <= Settings.DeadZone)
                return Settings.NeutralPosition;
            return Math.Max(0, Math.Min(1, Value));
        }
    }

    public static class PovFunctions
    {
        /// <summary>
        /// Sets the four directions of a hat from its position in hundredths of a degree clockwise
        /// from up: 0 is up, 4500 up and right, 9000 right. A centred hat (-1, or any value outside
        /// 0 to 35999) sets none.
        /// </summary>
        public static void GetDirectionState(int Pov, ref Dictionary<DirectionType, bool> Directions)
        {
            bool Centred = Pov < 0 || Pov >= 36000;
            Directions[DirectionType.Up] = !Centred && (Pov < 9000 || Pov > 27000);
            Directions[DirectionType.Right] = !Centred && Pov > 0 && Pov < 18000;
            Directions[DirectionType.Down] = !Centred && Pov > 9000 && Pov < 27000;
            Directions[DirectionType.Left] = !Centred && Pov > 18000;
        }
    }

    public static class EnumFunctions
    {
        public static string GetCaptureTypeName(CaptureType Type)
        {
            return Type.ToString();
        }
    }
}
