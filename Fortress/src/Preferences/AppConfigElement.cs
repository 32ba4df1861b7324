/*
 * Holds one set of application preferences as a .NET configuration element, storing each value in
 * the base class's attribute store under a short key that is distinct from the property name.
 * Typed properties cast the stored objects back to string, Color or bool, and the six-argument
 * constructor fills every value except the "other" background color.
 */
using System.Drawing;

namespace Fortress.Preferences
{
	/// <summary>
	/// A section within an applicatoin configuration file which contains name-value attributes.
	/// </summary>
	public class AppConfigElement : System.Configuration.ConfigurationElement
	{
		/// <summary>
		/// Leaves every property at its declared default.
		/// </summary>
		public AppConfigElement()
		{
			
		}
	
		/// <summary>
		/// creates an element for the model.
		/// </summary>
		/// <param name="stAppAccP"></param>
		/// <param name="stLclKey"></param>
		/// <param name="stRemKey"></param>
		/// <param name="xEncBgClrLcl"></param>
		/// <param name="xEncBgClrRem"></param>
		/// <param name="bDelInFile"></param>
		public AppConfigElement(string  stAppAccP, string stLclKey, string stRemKey, Color xEncBgClrLcl, Color xEncBgClrRem, bool
		                        bDelInFile)
		{
			// Each assignment goes through a property setter into the base class's attribute
			// store, so these values are saved under the short keys declared below.
			this.Password = stAppAccP;
			this.LocalKey  = stLclKey;
			this.RemoteKey  = stRemKey;
			this.BackgroundColorLocal  = xEncBgClrLcl;
			this.BackgroundColorRemote  = xEncBgClrRem;
    		this.DeleteInFile = bDelInFile;
		}
		
		/// <summary>
		/// The short key, not the property name, is what the configuration store uses, so renaming
		/// it would stop existing stored values from being read.
		/// </summary>
		[System.Configuration.ConfigurationPropertyAttribute("AppAccP", DefaultValue = "",
		                                                     IsRequired = false)]
		public string Password
		{
			get { return  (string) this["AppAccP"]; }
			set { this["AppAccP"] = value; }
		}
		[System.Configuration.ConfigurationPropertyAttribute("LclKey", DefaultValue = "",
		                                                     IsRequired = false)]
		public string  LocalKey
		{
    		get { return (string) this["LclKey"]; }
    		set { this["LclKey"] = value; }
		}
		[System.Configuration.ConfigurationPropertyAttribute("RemKey", DefaultValue = "",
		                                                     IsRequired = false)]
		public string  RemoteKey
		{
    		get { return (string) this["RemKey"]; }
    		set { this["RemKey"] = value; }
		}
		
		/// <summary>
		/// Unlike the string and bool properties, the three color properties declare no default
		/// value.
		/// </summary>
		[System.Configuration.ConfigurationPropertyAttribute("EncBgClrLcl")]
		public Color BackgroundColorLocal
		{
    		get { return (Color) this["EncBgClrLcl"]; }
    		set { this["EncBgClrLcl"] = value; }
		}
		[System.Configuration.ConfigurationPropertyAttribute("EncBgClrRem")]
		public Color BackgroundColorRemote
		{
    		get { return (Color) this["EncBgClrRem"]; }
    		set { this["EncBgClrRem"] = value; }
		}
		/// <summary>
		/// The six-argument constructor never sets this value.
		/// </summary>
		[System.Configuration.ConfigurationPropertyAttribute("EncBgClrOth")]
		public Color BackgroundColorOther
		{
    		get { return (Color) this["EncBgClrOth"]; }
    		set { this["EncBgClrOth"] = value; }
		}
	    /// <summary>
	    /// When this attribute is absent, the getter returns the declared default of true.
	    /// </summary>
	    [System.Configuration.ConfigurationPropertyAttribute("DelInputFile", DefaultValue = true,
	                                                     IsRequired = false)]
		public bool  DeleteInFile
		{
		    get { return (bool) this["DelInputFile"]; }
		    set { this["DelInputFile"] = value; }
		}
		
	}
}
