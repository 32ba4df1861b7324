using System;

namespace Fortress.tools
{
    public static class PublicFolderHelper
    {
        /// <summary>
        /// The desktop folder shared by all users; empty where the system has none.
        /// </summary>
        public static string GetAllUsersDesktopFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        }
    }
}
