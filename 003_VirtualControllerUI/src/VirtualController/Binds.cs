using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VirtualController
{
    /// <summary>
    /// One side of a bind: a control of a device and how it acts.
    /// </summary>
    public class IOBindData
    {
        public Device Device = new Device();
        public ControlType Control;
        public int Number;
        public ControlModifierType Modifier;
        public double Value1;
        public double Value2;
        public bool UseInput;

        public void CopyFrom(IOBindData Source)
        {
            Device.CopyFrom(Source.Device);
            Control = Source.Control;
            Number = Source.Number;
            Modifier = Source.Modifier;
            Value1 = Source.Value1;
            Value2 = Source.Value2;
            UseInput = Source.UseInput;
        }

        /// <summary>
        /// The control's text: the Keys name of a keyboard button, the MouseButtons name of a
        /// mouse button numbered by that flag, the AxisType name of an axis, and otherwise the
        /// button or hat number.
        /// </summary>
        public string GetControlString()
        {
            switch (Control)
            {
                case ControlType.Button:
                    if (Device.Type == DeviceType.Keyboard)
                        return ((Keys)Number).ToString();
                    if (Device.Type == DeviceType.Mouse && Number != 0 && Enum.IsDefined(typeof(MouseButtons), Number))
                        return ((MouseButtons)Number).ToString();
                    return "Button " + Number;
                case ControlType.Axis:
                    return "Axis " + (AxisType)Number;
                default:
                    return "POV " + Number;
            }
        }
    }

    /// <summary>
    /// An input driving an output. Id is the bind's place in its list, as CorrectIds numbers it.
    /// </summary>
    public class Bind
    {
        public int Id;
        public IOBindData InputData = new IOBindData();
        public IOBindData OutputData = new IOBindData();
    }

    /// <summary>
    /// The binds of a profile.
    /// </summary>
    public class Binds
    {
        public List<Bind> Data = new List<Bind>();

        public void AddBind(Bind Bind)
        {
            Data.Add(Bind);
        }

        /// <summary>
        /// Removes this bind object; a bind that is already gone is no error.
        /// </summary>
        public void DeleteBind(Bind Bind)
        {
            Data.Remove(Bind);
        }

        /// <summary>
        /// Whether a bind with the same values on both sides is in the list, whichever object it is.
        /// </summary>
        public bool Contains(Bind Bind)
        {
            return Data.Any(B => IsSame(B.InputData, Bind.InputData) && IsSame(B.OutputData, Bind.OutputData));
        }

        private static bool IsSame(IOBindData A, IOBindData B)
        {
            return A.Device == B.Device && A.Control == B.Control && A.Number == B.Number && A.Modifier == B.Modifier &&
                A.Value1 == B.Value1 && A.Value2 == B.Value2 && A.UseInput == B.UseInput;
        }

        /// <summary>
        /// Puts Replacement in place of Target on both sides of the binds at Positions only. Target
        /// may be a device of one of those binds, so it is compared as it was before the first
        /// replacement.
        /// </summary>
        public void ReplaceDevice(int[] Positions, Device Target, Device Replacement)
        {
            Device OldDevice = new Device();
            OldDevice.CopyFrom(Target);
            foreach (int Position in Positions)
            {
                if (Data[Position].InputData.Device == OldDevice)
                    Data[Position].InputData.Device.CopyFrom(Replacement);
                if (Data[Position].OutputData.Device == OldDevice)
                    Data[Position].OutputData.Device.CopyFrom(Replacement);
            }
        }

        /// <summary>
        /// Refreshes the name and IsExist of each bind's input device from Inputs and of its output
        /// device from Outputs; a device in neither is marked as not existing.
        /// </summary>
        public void DeviceSynchronization(List<Device> Inputs, List<Device> Outputs)
        {
            foreach (Bind Bind in Data)
            {
                Synchronize(Bind.InputData.Device, Inputs);
                Synchronize(Bind.OutputData.Device, Outputs);
            }
        }

        private static void Synchronize(Device Device, List<Device> Devices)
        {
            Device Listed = Devices.FirstOrDefault(D => D == Device);
            Device.IsExist = Listed != null;
            if (Listed != null)
                Device.Name = Listed.Name;
        }

        /// <summary>
        /// Sorts the binds From to To, both included, by output device, control and number; binds
        /// equal in those keep their order, so a press stays before its release.
        /// </summary>
        public void AutoSort(int From, int To)
        {
            List<Bind> Sorted = Data.GetRange(From, To - From + 1)
                .OrderBy(B => B.OutputData.Device.Type)
                .ThenBy(B => B.OutputData.Device.Number)
                .ThenBy(B => B.OutputData.Control)
                .ThenBy(B => B.OutputData.Number)
                .ToList();
            Data.RemoveRange(From, Sorted.Count);
            Data.InsertRange(From, Sorted);
        }

        public void CorrectIds()
        {
            for (int i = 0; i < Data.Count; i++)
            {
                Data[i].Id = i;
            }
        }
    }
}
