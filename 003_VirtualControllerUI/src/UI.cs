/*
 * Holds shared UI state (a lock object, a string table and a module event handler) and a blocking
 * wait that shows a modal WaitForm.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using VirtualController;
using VirtualControllerUI.Forms;
using VirtualControllerUI.Forms.Misc;

namespace VirtualControllerUI
{
    public static class UI
    {
        public static object SyncRoot = new object();
        public static Dictionary<string, string> Locale;

        public static ModuleEventDelegate ModuleEventHandler;


        public static void Wait(int MS)
        {
            // Calls are serialized, so a second caller blocks until the first wait dialog has
            // closed.
            lock (SyncRoot)
            {
                WaitForm WF = new WaitForm
                {
                    StartPosition = FormStartPosition.CenterParent,
                    SleepTimeMS = MS
                };
                WF.ShowDialog();
                // WinForms does not dispose a form shown with ShowDialog when it closes, so it is
                // disposed here.
                WF.Dispose();
            }
        }
    }
}
