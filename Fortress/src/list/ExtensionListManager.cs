using System;
using System.Collections;
using Microsoft.Win32;



namespace Fortress.list {
	/// <summary>
	/// Gives the type name that Windows shows for a file extension, remembered per extension.
	/// </summary>
	public class ExtensionListManager {

		private Hashtable mxFileTypes = new Hashtable();

		#region Public Methods
		/**
		 * stExt includes the leading dot. Where the registry names no type (always on Mono),
		 * the name is the extension in capitals followed by " File", as Windows shows it.
		 */
		public String GetFileType(String stExt) {

			String stFileType = (String)mxFileTypes[stExt];

			if (stFileType == null) {

				stFileType = getRegisteredType(stExt);

				if (stFileType == null || stFileType.Length == 0) {
					stFileType = stExt.Substring(1).ToUpper() + " File";
				}
				mxFileTypes[stExt] = stFileType;
			}
			return stFileType;
		}
		#endregion



		#region Private Methods
		/**
		 * HKEY_CLASSES_ROOT names the extension's class, and the class its type name.
		 */
		private static String getRegisteredType(String stExt) {

			String stFileType = null;
			RegistryKey xExtKey = Registry.ClassesRoot.OpenSubKey(stExt);

			if (xExtKey != null) {

				String stClass = xExtKey.GetValue("") as String;
				RegistryKey xClassKey = (stClass != null) ? Registry.ClassesRoot.OpenSubKey(stClass) : null;

				if (xClassKey != null) {
					stFileType = xClassKey.GetValue("") as String;
				}
			}
			return stFileType;
		}
		#endregion
	}
}
