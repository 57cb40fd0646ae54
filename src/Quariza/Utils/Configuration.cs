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
		/// Only stored; GetConfig always reads the running application's configuration file,
		/// whatever this path holds.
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
			return ConfigurationManager.GetSection(section);			
		}


	}
}
