using System.Windows.Forms;

namespace Fortress.tools
{
    /// <summary>
    /// Drives the status bar's progress bar through a task.
    /// </summary>
    public static class ProgressHelper
    {
        public static void startProgress(int iMin, int iMax, ToolStripProgressBar xProgressBar)
        {
            xProgressBar.Minimum = iMin;
            xProgressBar.Maximum = iMax;
            xProgressBar.Value = iMin;
        }

        /// <summary>
        /// A value outside the bar's range is ignored.
        /// </summary>
        public static void updateProgress(int iValue, ToolStripProgressBar xProgressBar)
        {
            if (iValue >= xProgressBar.Minimum && iValue <= xProgressBar.Maximum)
            {
                xProgressBar.Value = iValue;
            }
        }

        /// <summary>
        /// Resets the bar once the task is done.
        /// </summary>
        public static void completeProgress(ToolStripProgressBar xProgressBar)
        {
            xProgressBar.Value = xProgressBar.Minimum;
        }
    }
}
