/*
 * Holds integer codes, grouped by purpose: dialog kind, function, encryption target, startup panel
 * and version; each group counts up from zero, with -1 marking an unknown function.
 */
namespace Fortress.tools
{
    public static class Options
    {
		public const int PASSWORD_DIALOG_TYPE = 0;
		public const int LOCAL_KEY_DIALOG_TYPE = 1;
		public const int REMOTE_KEY_DIALOG_TYPE = 2;

		public const int UNKNOWN_FUNCTION = -1;
		public const int ENCRYPTION_FUNCTION = 0;
		public const int DECRYPTION_FUNCTION = 1;

		public const int LOCAL_ENCRYPTION = 0;
		public const int REMOTE_ENCRYPTION = 1;
		public const int OTHER_ENCRYPTION = 2;

		public const int APPLICATION_PASSWORD_PANEL = 0;
		public const int LOCAL_KEY_PANEL = 1;
		public const int PUBLIC_KEY_PANEL = 2;

		/// <summary>
		/// Equals PUBLIC_KEY_PANEL, the highest panel code above.
		/// </summary>
		public const int MAX_STARTUP_PANEL_NUM = 2;

		public const int DEMO_VERSION = 0;
		public const int FULL_VERSION = 1;
    }
}
