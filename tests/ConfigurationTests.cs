using System.Collections.Specialized;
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

			Assert.Equal("Settings.ini", settings["configFilePath"]);
			Assert.Null(configuration.GetConfig("NotDeclared"));
		}
	}
}
