using System;
using System.Windows.Forms;

using Fortress.splashscreen;
using Fortress.tools;

namespace Fortress
{
	// Fortress: Entry point for the application
	sealed class Program
	{

		/// <summary>
		/// The main entry point for the Fortress application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The same start value goes to both the splash screen and the main form.
			int iStart = 0;
			
			// display the splash screen
			splashscreen.splashscreen.ShowSplashScreen(10, iStart);
						
			Application.EnableVisualStyles();

			Application.SetCompatibleTextRenderingDefault(false);

			// declare a main form
			MainForm xMainDlg = new MainForm(iStart);
			
			// When kill() is true, the form is disposed without ever starting the message loop.
			if (!xMainDlg.kill()){
				try{
					Application.Run(xMainDlg);
				}catch (Exception xe){
						ErrorHandler.ShowUnhandledError(xe);
						xMainDlg.Dispose();
				 }
			}
			else{
				xMainDlg.Dispose();
			}
		} // Main end
	} // Program end
}
