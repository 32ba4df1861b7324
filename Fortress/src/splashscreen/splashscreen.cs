using System;
using System.Drawing;
using System.Windows.Forms;

using Fortress.tools;

namespace Fortress.splashscreen
{
    /// <summary>
    /// The splash screen: the program's name and, in the free edition, that this is the free
    /// version. It closes itself.
    /// </summary>
    public class splashscreen : Form
    {
        private System.Windows.Forms.Timer mxCloseTimer = new System.Windows.Forms.Timer();

        private splashscreen(int iSeconds, int iAppType)
        {
            Label xNameLabel = new Label();
            // The text stands at the top, above the dialog that the start shows in front.
            xNameLabel.Dock = DockStyle.Top;
            xNameLabel.Height = 100;
            xNameLabel.Font = new Font(FontFamily.GenericSansSerif, 20F, FontStyle.Bold);
            xNameLabel.TextAlign = ContentAlignment.MiddleCenter;
            xNameLabel.Text = "Fortress";
            if (iAppType == Options.DEMO_VERSION)
            {
                xNameLabel.Text += "\nFREE VERSION";
            }
            Controls.Add(xNameLabel);
            BackColor = Color.White;
            ClientSize = new Size(560, 440);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            mxCloseTimer.Interval = iSeconds * 1000;
            mxCloseTimer.Tick += new EventHandler(CloseTimerTick);
            mxCloseTimer.Start();
        }

        /// <summary>
        /// Shows the splash screen for iSeconds seconds, as soon as the first message loop runs
        /// (the first-run or password dialog's), behind that dialog, so the start goes on. It stays on this
        /// thread: Mono's X11 driver deadlocks when a second thread runs its own message loop.
        /// </summary>
        public static void ShowSplashScreen(int iSeconds, int iAppType)
        {
            splashscreen xSplash = new splashscreen(iSeconds, iAppType);
            EventHandler xShow = null;
            xShow = delegate
            {
                Application.Idle -= xShow;
                xSplash.Show();
                foreach (Form xForm in Application.OpenForms)
                {
                    if (xForm != xSplash)
                    {
                        xForm.BringToFront();
                    }
                }
            };
            Application.Idle += xShow;
        }

        private void CloseTimerTick(object sender, EventArgs e)
        {
            // Dispose, not Close: Mono ignores Close on a form that a modal dialog has disabled.
            mxCloseTimer.Stop();
            Dispose();
        }
    }
}
