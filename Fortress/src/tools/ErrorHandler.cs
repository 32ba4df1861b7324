using System;
using System.Windows.Forms;

namespace Fortress.tools
{
    /// <summary>
    /// Shows errors to the user in a message box.
    /// </summary>
    public static class ErrorHandler
    {
        public static void ShowError(string stMessage)
        {
            MessageBox.Show(stMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Shows the exception's message followed by its stack trace.
        /// </summary>
        public static void ShowUnhandledError(Exception xError)
        {
            ShowError(xError.Message + Environment.NewLine + xError.StackTrace);
        }
    }
}
