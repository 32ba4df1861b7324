using Fortress.tools;

namespace Fortress.security
{
	// Shown in the free edition when the local key does not open a file
	public class InvalidKeyDlg : MessageForm
	{
		public InvalidKeyDlg() : base("Invalid Key", "The local key does not open this file, so it stays encrypted.")
		{
		}
	}
}
