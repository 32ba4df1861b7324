/*
 * Reads and writes string settings in HKEY_CURRENT_USER under a key path built from the three
 * constants below: Software, then the company key, then the application key. A read returns the
 * caller's default when any key on that path, or the named value, is absent. A write first creates
 * any missing company or application key.
 */
using System;
using Microsoft.Win32;

namespace Fortress.splashscreen
{
    public class RegistryAccess
    {
        /// <summary>
        /// These are the path segments below HKEY_CURRENT_USER, and both methods walk them in this
        /// order.
        /// </summary>
        private const string SOFTWARE_KEY = "Software";
        private const string COMPANY_NAME = "Renbelia Software";
        private const string APPLICATION_NAME = "Fortress";

        #region Get and Set Registry String Setting Methods

        /// <summary>
        /// Gets String Registry Value
        /// </summary>
        /// <param name="key">Registry Key</param>
        /// <param name="defaultValue">Default Value</param>
        /// <returns>String Value</returns>
        public static string GetStringRegistryValue(string key, string defaultValue)
        {
            RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, false);
            // Each parent key is closed as soon as its child is opened, because the child key
            // holds its own handle.
            RegistryKey companyKey = softwareKey.OpenSubKey(COMPANY_NAME, false);
            softwareKey.Close();
            if (companyKey != null)
            {
                RegistryKey appKey = companyKey.OpenSubKey(APPLICATION_NAME, true);
                companyKey.Close();
                if (appKey != null)
                {
                    string[] names = appKey.GetValueNames();
                    // Value names are compared with ordinal ==, so a stored name that differs only
                    // in letter case is treated as missing and the default is returned.
                    foreach (string registryKey in names)
                    {
                        if (registryKey == key)
                        {
                            // The cast assumes the value was stored as text, as
                            // SetStringRegistryValue stores it.
                            string value = (string)appKey.GetValue(registryKey);
                            appKey.Close();
                            return value;
                        }
                    }
                    appKey.Close();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets String Registry Value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="stringValue">String Value</param>
        public static void SetStringRegistryValue(string key, string stringValue)
        {
            RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, true);
            // CreateSubKey opens the key if it exists and creates it otherwise, so the first write
            // builds the whole path.
            RegistryKey companyKey = softwareKey.CreateSubKey(COMPANY_NAME);
            softwareKey.Close();
            if (companyKey != null)
            {
                RegistryKey appKey = companyKey.CreateSubKey(APPLICATION_NAME);
                companyKey.Close();
                if (appKey != null)
                {
                    // A string argument is stored as a REG_SZ value and replaces any earlier value
                    // of the same name.
                    appKey.SetValue(key, stringValue);
                    appKey.Close();
                }
            }
        }
        #endregion
    }
}
