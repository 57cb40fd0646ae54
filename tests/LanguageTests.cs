/*
 * Checks Language: reading INI values in any case with a fallback default, setting the UI culture
 * from the LANGID in the configured INI file, and choosing a help folder from the current UI
 * culture.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Utilities;
using Xunit;

namespace Quariza.Tests
{
	public class LanguageTests
	{
		[Fact]
		public void GetIniFileStringFindsKeysInAnyCaseElseTheDefault()
		{
			string iniFile = Path.GetTempFileName();
			// The spaces around key and value, and the LANGID in another section, test trimming
			// and section matching.
			File.WriteAllText(iniFile, "[Other]\nLANGID=9\n[International]\n  LangId =  3  \n");

			Assert.Equal("3", Language.GetIniFileString("INTERNATIONAL", "langid", "1", iniFile));
			Assert.Equal("1", Language.GetIniFileString("International", "Missing", "1", iniFile));
			Assert.Equal("1", Language.GetIniFileString("International", "LANGID", "1", iniFile + ".missing"));
		}

		[Fact]
		public void SetCultureInfoTakesTheLanguageOfTheConfiguredIniFile()
		{
			// Settings.ini is the configFilePath of the test App.config.
			File.WriteAllText("Settings.ini", "[International]\nLANGID=3\n");
			Language.SetCultureInfo();
			// LANGID 3 gives pt-BR and 6 gives en-US, and the thread's UI culture follows.
			Assert.Equal("pt-BR", Language.GetCultureInfo().Name);
			Assert.Equal("pt-BR", Thread.CurrentThread.CurrentUICulture.Name);

			File.WriteAllText("Settings.ini", "[International]\nLANGID=6\n");
			Language.SetCultureInfo();
			Assert.Equal("en-US", Language.GetCultureInfo().Name);
		}

		[Fact]
		public void FigureOUTHelpFolderNamesTheFolderOfASupportedCultureElseEnglish()
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
			Assert.Equal("fr", Language.FigureOUTHelpFolder());

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
			// fr-CA is not a supported culture here, so the folder falls back to en.
			Assert.Equal("en", Language.FigureOUTHelpFolder());
		}
	}
}
