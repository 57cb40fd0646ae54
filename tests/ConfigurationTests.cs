/*
 * Checks that Configuration reads sections from the application's config file by default, or from
 * a given file path, and returns null for an undeclared section.
 */
using System.Collections.Specialized;
using System.IO;
using Quariza.Utils;
using Xunit;

namespace Quariza.Tests
{
	public class ConfigurationTests
	{
		[Fact]
		public void GetConfigReadsADeclaredSectionAndNullForAnother()
		{
			IConfiguration configuration = new Configuration();

			NameValueCollection settings = (NameValueCollection)configuration.GetConfig("Language/GeneralSettings");

			// Settings.ini comes from the test App.config, and LanguageTests depends on this same
			// value.
			Assert.Equal("Settings.ini", settings["configFilePath"]);
			Assert.Null(configuration.GetConfig("NotDeclared"));
		}

		[Fact]
		public void GetConfigReadsTheFileOfTheGivenPath()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<configuration><appSettings><add key=\"source\" value=\"given file\" /></appSettings></configuration>");

			// The temporary file holds only appSettings, so a match shows that this file was read
			// and not the default config.
			System.Configuration.AppSettingsSection settings = (System.Configuration.AppSettingsSection)new Configuration(file).GetConfig("appSettings");

			Assert.Equal("given file", settings.Settings["source"].Value);
		}
	}
}
