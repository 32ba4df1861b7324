/*
 * Builds the About box text from the assembly version and the edition number and shows it through
 * the shared message window.
 */
using Fortress.tools;

namespace Fortress.about
{
	// Program name, version and edition
	public class AboutForm : MessageForm
	{
		/// <summary>
		/// Any app type other than Options.DEMO_VERSION is reported as the full version.
		/// </summary>
		public AboutForm(int iAppType) : base("About Fortress", "Fortress" + "\nVersion " + typeof(AboutForm).Assembly.GetName().Version
		                                      + "\n" + (iAppType == Options.DEMO_VERSION ? "Free version" : "Full version")
		                                      + "\n\nBrowse folders and encrypt, decrypt and open files with your keys.")
		{
		}
	}
}
