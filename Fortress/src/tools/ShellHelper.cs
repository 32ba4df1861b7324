using System;
using System.Diagnostics;

namespace Fortress.tools
{
    public static class ShellHelper
    {
        /// <summary>
        /// Opens a document with its associated program, or a URL in the browser. Mono cannot do
        /// this through shell execute, so on Unix the desktop's xdg-open is started with it.
        /// </summary>
        public static Process Open(string stTarget)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return Process.Start("xdg-open", "\"" + stTarget + "\"");
            }
            return Process.Start(stTarget);
        }
    }
}
