namespace Fortress.Preferences
{
	/// <summary>
	/// This represents the configuration element that instructs the .NET Framework to use the custom configuration section.  
	/// </summary>
	public class AppSection : System.Configuration.ConfigurationSection
	{
		public AppSection()
		{
		}
	
		/// <summary>
		/// The "appElement" name must match the element name used in the configuration file.
		/// </summary>
		[System.Configuration.ConfigurationPropertyAttribute("appElement")]
		public AppConfigElement AppElement
		{
    		get { return (AppConfigElement) this["appElement"];}
    		set { this["appElement"] = value;}
		}
	}
}
