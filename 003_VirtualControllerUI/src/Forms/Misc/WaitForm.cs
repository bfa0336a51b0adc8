using System;
using System.Windows.Forms;

namespace VirtualControllerUI.Forms.Misc
{
    /// <summary>
    /// A modal wait dialog that closes itself SleepTimeMS milliseconds after it is shown.
    /// </summary>
    public partial class WaitForm : Form
    {
        public int SleepTimeMS;

        public WaitForm()
        {
            InitializeComponent();
        }

        private void WaitForm_Shown(object sender, EventArgs e)
        {
            it_CloseTimer.Interval = SleepTimeMS;
            it_CloseTimer.Start();
        }

        private void it_CloseTimer_Tick(object sender, EventArgs e)
        {
            it_CloseTimer.Stop();
            this.Close();
        }
    }
}
