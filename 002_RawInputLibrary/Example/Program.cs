using System;
using System.Windows.Forms;

namespace RawInputLibrary.Example
{
    /// <summary>
    /// Does a host window's part: registers a window for raw mouse input, prints the mice, hands
    /// each WM_INPUT message to RawMouse, prints each event and releases the registration.
    /// </summary>
    public static class Program
    {
        private const int WM_INPUT = 0x00FF;

        [STAThread]
        public static void Main()
        {
            using (Form Window = new Form())
            {
                RawMouse Mouse = new RawMouse(Window.Handle, false);
                Mouse.EnumerateDevices();
                Console.WriteLine("{0} mice and the simulated entry:", Mouse.NumberOfMouses);
                foreach (MouseDevice Device in Mouse.DeviceList.Values)
                {
                    Console.WriteLine("  {0} | {1} | {2} | {3}", Device.HidName, Device.Name, Device.HardwareID, Device.Number);
                }

                Mouse.MouseEvent = PrintEvent;
                Message Msg = new Message();
                while (Win32.PeekMessage(ref Msg, Window.Handle, WM_INPUT, WM_INPUT, Win32.PM_REMOVE))
                {
                    Mouse.ProcessRawInput(Msg.LParam);
                }
                Mouse.Release();
            }
        }

        private static void PrintEvent(MouseArgs Args)
        {
            Console.WriteLine("{0}: buttons {1}, X {2}, Y {3}, wheel {4}", Args.DeviceInfo.Name,
                string.Join(" ", Args.ButtonStates), Args.X, Args.Y, Args.WheelDelta);
        }
    }
}
