using System;
using System.Linq;
using System.Windows.Forms;
using VirtualController;
using VirtualControllerUI.Forms.ControlsManager;

namespace VirtualControllerUI
{
    public static class Program
    {
        /// <summary>
        /// Opens the dialogs named on the command line in order, sharing one Core: quick (Quick
        /// Binding), replace (Device Replacement over every bind of the profile), pair (Device
        /// Pairing) and wait MS (the wait dialog). With no argument it opens quick.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
                args = new[] { "quick" };
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "quick":
                        using (QuickBindingForm QuickBinding = new QuickBindingForm())
                            QuickBinding.ShowDialog();
                        break;
                    case "replace":
                        using (DeviceReplacementForm Replacement = new DeviceReplacementForm
                        {
                            Positions = Enumerable.Range(0, Core.Profile.Controls.Data.Count).ToArray(),
                            Binds = Core.Profile.Controls,
                            InputDevices = Core.IOHandler.InputDevices,
                            OutputDevices = Core.IOHandler.OutputDevices
                        })
                            Replacement.ShowDialog();
                        break;
                    case "pair":
                        using (DevicePairing Pairing = new DevicePairing())
                            Pairing.ShowDialog();
                        break;
                    case "wait":
                        UI.Wait(int.Parse(args[++i]));
                        break;
                    default:
                        Console.Error.WriteLine("usage: VirtualControllerUI.exe [quick | replace | pair | wait MS] ...");
                        return 2;
                }
            }
            return 0;
        }
    }
}
