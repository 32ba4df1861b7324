/*
 * Keeps the application's three background colours, a delete-input-file flag, a password and two
 * keys in a section named "appSection" of the executable's per-user roaming-and-local
 * configuration. The constructor opens that configuration once into mxConfig and, if the section
 * is absent, adds it with default values and saves it. Every getter and setter then fetches the
 * section from mxConfig again. Getters fall back to the same defaults when the configuration or
 * section is missing. Setters save each change at once, and the password and keys pass through
 * StringEncryption on the way in and out.
 */
using System.Configuration;
using System.Windows.Forms;
using System.Drawing;

using Fortress.tools;

using daldalin;

namespace Fortress.Preferences 
{
	// Model for managing Application preferences
	public class AppPreferencesModel : ConfigurationElement
	{
		/// <summary>
		/// Opened once by the constructor and shared by every getter and setter, each of which
		/// checks it for null before use.
		/// </summary>
		Configuration mxConfig;
	
		// Constructor
		public AppPreferencesModel()
		{
			openConfigurationFile();
		}

	/**********************************Application methods*************************************/

		// Opens the application configuration file
		// and deal with the errors
		private void openConfigurationFile()
		{
			// With PerUserRoamingAndLocal the machine, roaming and local user files are merged,
			// and saving writes to the local user file; this call sits outside the try, so its
			// exceptions reach whoever constructs the model.
			mxConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                    
			try{
				// add the application section if they do not already exist
				string lstSection = "appSection";
				AppSection xAppSection = new AppSection();
				// Defaults are written only when the section is missing, so values saved in an
				// earlier run are kept.
				if (mxConfig.Sections[lstSection] == null)
				{
					// Lets the section be defined down to the local-user level, which is where
					// this configuration saves; the default setting does not allow adding it in a
					// user file.
					xAppSection.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
					// An empty string means "not set": the string getters return null for a
					// zero-length stored value without trying to decrypt it.
					xAppSection.AppElement.Password = "";
					xAppSection.AppElement.LocalKey = "";
					xAppSection.AppElement.RemoteKey = "";
					// These defaults match the fallback values the getters start from, so a
					// missing section and a fresh one read the same.
					xAppSection.AppElement.BackgroundColorLocal =  Color.Aqua;
					xAppSection.AppElement.BackgroundColorRemote = Color.DarkCyan;
					xAppSection.AppElement.BackgroundColorOther =  Color.BlueViolet;
					xAppSection.AppElement.DeleteInFile = true;
					mxConfig.Sections.Add(lstSection, xAppSection);
					// Modified mode writes only changed settings, and RefreshSection makes the
					// next ConfigurationManager read of the section reload it from disk.
					mxConfig.Save(ConfigurationSaveMode.Modified);
                                        ConfigurationManager.RefreshSection(lstSection);
				}
			}catch(ConfigurationErrorsException xExcMsg)
			{
				// The constructor still completes after this message; mxConfig stays set, but if
				// the section was not added the getters return defaults and the setters do
				// nothing.
				MessageBox.Show(xExcMsg.Message + xExcMsg.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}


		// Methods for accessing and modifying individual parameters
		// The get methods
		public Color getBackgroundLocal(){ 
			// Starts from the first-run default so that value is returned when mxConfig or the
			// section is missing; the other colour and flag getters follow the same pattern.
			Color xBackClr = Color.Aqua;
			if (mxConfig != null){
				// Reads from the opened mxConfig object rather than ConfigurationManager, so a
				// value set through this instance is seen at once.
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xBackClr = xAppElem.AppElement.BackgroundColorLocal;
				 }
			}
			return xBackClr;
		}
		public Color getBackgroundOther(){ 
			Color xBackClr = Color.BlueViolet;
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xBackClr = xAppElem.AppElement.BackgroundColorOther;
				 }
			}
			return xBackClr;
		}
		public Color getBackgroundRemote(){ 
			Color xBackClr = Color.DarkCyan;
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xBackClr = xAppElem.AppElement.BackgroundColorRemote;
				 }
			}
			return xBackClr;
		}
		public bool getDelInputFile(){ 
			bool bDel = true;
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					bDel = xAppElem.AppElement.DeleteInFile;
				 }
			}
			return bDel; 
		}
		/// <summary>
		/// Has three outcomes: an empty string when mxConfig or the section is missing, null when
		/// the stored key is empty or fails to decrypt, otherwise the decrypted text; callers need
		/// to handle both null and empty.
		/// </summary>
		public string getKeyLocal(){ 
			string stPwd = "";
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					stPwd = xAppElem.AppElement.LocalKey;
					if (stPwd.Length > 0 ){
						StringEncryption xStrEncryptor = new StringEncryption();
						stPwd = xStrEncryptor.decryptString(stPwd);
						// The error code is read from the same StringEncryption instance right
						// after the call; on any code other than ERROR_OK the decrypted value is
						// discarded and null is returned after the message.
						if (xStrEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
							ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xStrEncryptor.getErrorCode()));
							stPwd = null;
						}
					}
					else{
						stPwd =  null;
					}
				 }
			}
			return stPwd;
		}
		/// <summary>
		/// Same three-way result as getKeyLocal, applied to the stored RemoteKey.
		/// </summary>
		public string getKeyRemote(){ 
			string stPwd = "";
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					stPwd = xAppElem.AppElement.RemoteKey;
					if (stPwd.Length > 0 ){
						StringEncryption xStrEncryptor = new StringEncryption();
						stPwd = xStrEncryptor.decryptString(stPwd);
						if (xStrEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
							ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xStrEncryptor.getErrorCode()));
							stPwd = null;
						}
					 }
					 else{
						stPwd = null;
					 }
				 }
			}
			return stPwd;
		}
		/// <summary>
		/// Same three-way result as getKeyLocal, applied to the stored Password.
		/// </summary>
		public string getPassword(){ 
			string stPwd = "";
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					stPwd = xAppElem.AppElement.Password;
					if (stPwd.Length > 0 ){
						StringEncryption xStrEncryptor = new StringEncryption();
						stPwd = xStrEncryptor.decryptString(stPwd);
						if (xStrEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
							ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xStrEncryptor.getErrorCode()));
							stPwd = null;
						}
					 }
					 else{
						stPwd = null;
					 }
				 }
			}
			return stPwd;
		}


		// The set methods
		public void setBackgroundLocal(Color xBgClr)
		{
			// Does nothing if mxConfig or the section is missing; otherwise the new value is saved
			// and refreshed straight away, like every setter here.
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xAppElem.AppElement.BackgroundColorLocal = xBgClr;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}
		public void setBackgroundOther(Color xBgClr)
		{
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xAppElem.AppElement.BackgroundColorOther = xBgClr;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}
		public void setBackgroundRemote(Color xBgClr)
		{
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xAppElem.AppElement.BackgroundColorRemote = xBgClr;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}
		public void setDelInputFile(bool bSet){
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					xAppElem.AppElement.DeleteInFile = bSet;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}

		}
		public void setKeyLocal(string stLclKey){ 
			// A null or empty key is ignored and the stored key kept, which fits getKeyLocal
			// treating an empty stored value as unset.
			if (mxConfig != null && stLclKey != null && stLclKey.Length > 0){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					StringEncryption xEncryptor = new StringEncryption();
					string stEncrypted = xEncryptor.encryptString(stLclKey);
					// On an encryption error nothing is written or saved, so the previously stored
					// key remains.
					if (xEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
						ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xEncryptor.getErrorCode()));
						return;
					}
					xAppElem.AppElement.LocalKey = stEncrypted;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}
		public void setKeyRemote(string stRemKey){ 
			// Same guards as setKeyLocal: null or empty input and encryption errors leave the
			// stored remote key unchanged.
			if (mxConfig != null && stRemKey != null && stRemKey.Length > 0){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					StringEncryption xEncryptor = new StringEncryption();
					string stEncrypted = xEncryptor.encryptString(stRemKey);
					if (xEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
						ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xEncryptor.getErrorCode()));
						return;
					}
					xAppElem.AppElement.RemoteKey = stEncrypted;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}
		public void setPassword(string stPwd){ 
			// Passes stPwd to encryptString as given, with the same early return on an encryption
			// error as the key setters.
			if (mxConfig != null){
				AppSection xAppElem = (AppSection)mxConfig.GetSection("appSection");
				if (xAppElem != null){
					StringEncryption xEncryptor = new StringEncryption();
					string stEncrypted = xEncryptor.encryptString(stPwd);
					if (xEncryptor.getErrorCode() != ErrorMessage.ERROR_OK){
						ErrorHandler.ShowError(ErrorMessage.getErrorMessage(xEncryptor.getErrorCode()));
						return;
					}
					xAppElem.AppElement.Password = stEncrypted;
					mxConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSection");
				}
			}
		}

	} // end class AppPreferencesModel
}
