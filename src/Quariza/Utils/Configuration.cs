using System.Configuration;


namespace Quariza.Utils
{
	/// <summary>
	/// This class encapsulates the windows .NET configuration management
	/// class
	/// </summary>
	public class Configuration : IConfiguration
	{
		/// <summary>
		/// The configuration file GetConfig reads; null for the running application's own.
		/// </summary>
		private string m_Path;

		/// <summary>
		/// Default constructor that uses the application configuration file.
		/// </summary>
		public Configuration()
		{
		}

		/// <summary>
		/// Gets or sets the path to the configuration file
		/// </summary>
		public string Path
		{
			get
			{
				return m_Path;
			}
			set
			{
				m_Path = value;
			}
		}

		/// <summary>
		/// Overloaded constructor that takes the full path to a configration file to read from
		/// </summary>
		/// <param name="path"></param>
		public Configuration(string path)
		{
			m_Path = path;
		}




		/// <summary>
		/// Gets the configuration by section name.
		/// </summary>
		/// <param name="section">Name of the configuration section, as exists in the configuration file</param>
		/// <returns>Returns the section if it exists, null otherwise</returns>
		public object GetConfig(string section)
		{
			// Returns null when the section is not declared in the configuration file.
			if (m_Path == null)
			{
				return ConfigurationManager.GetSection(section);			
			}

			// From a given file the section comes as System.Configuration's own object for it, e.g.
			// an AppSettingsSection for appSettings.
			ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
			fileMap.ExeConfigFilename = m_Path;
			return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None).GetSection(section);
		}


	}
}
