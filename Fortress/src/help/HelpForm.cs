/*
 * Shows fixed usage text for the main window in the shared message window; it reads none of the
 * program's state.
 */
using Fortress.tools;

namespace Fortress.help
{
	// How to use the main window
	public class HelpForm : MessageForm
	{
		/// <summary>
		/// The whole text is one concatenated string; MessageForm wraps it at 360 pixels and sizes
		/// the window to the wrapped height, so longer text makes a taller window instead of being
		/// cut off.
		/// </summary>
		public HelpForm() : base("Fortress Help",
		                         "Browse: pick a folder in the tree on the left; its folders and files are listed on the right. " +
		                         "Double-click a folder to go into it, or a file to open it.\n\n" +
		                         "Encrypt: select files or folders, then File > Encrypt (or the toolbar, or a right-click) " +
		                         "with the local key, the public key or a new key. Each file becomes a .enc file beside it.\n\n" +
		                         "Decrypt: select .enc files, then File > Decrypt. The stored keys are tried first.\n\n" +
		                         "Encrypted files are coloured by the key that opens them: local, public or other.\n\n" +
		                         "View: choose Tile, Details, List, Large Icons or Small Icons; a click on View steps through them.\n\n" +
		                         "Tools > Preferences: whether the source file is deleted, the colours, the application " +
		                         "password and the keys.")
		{
		}
	}
}
