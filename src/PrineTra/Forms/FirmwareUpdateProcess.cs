/*
 * A dialog without a close box that shows upload progress; setProgress clamps its input to 0..1
 * and scales it to the bar.
 */
using System;
using System.Windows.Forms;

namespace PrineTra.Forms
{
    public partial class FirmwareUpdateProcess : Form
    {
        public FirmwareUpdateProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public void setProgress(float progress)
        {
            // For example, 0.456 with the default Maximum of 100 gives 46, and 1.7 is clamped to 1
            // and gives 100.
            progressBar.Value = (int)Math.Round(Math.Max(0, Math.Min(1, progress)) * progressBar.Maximum);
        }
    }
}
