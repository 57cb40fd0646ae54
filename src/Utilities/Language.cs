using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace Utilities
{
   public class Language
    {
        #region DLLImports
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetPrivateProfileString", SetLastError = true)]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, System.Text.StringBuilder returnValue, int liBufferLen, string iniFile);
        #endregion
        /// <summary>
        /// Default constructor for Languages.
        /// </summary>
        public Language()
        {
        //Default constructor.
            Language.InitializeSupportedLanguages();
        }

        /// <summary>
        /// Size used for the ini value buffer and for its maximum, so longer values come back cut
        /// short.
        /// </summary>
        static int liBufferLen = 255;

        /// <summary>
        /// The numbers 1 to 5 are the LANGID values in the ini file, and minus one they are
        /// positions in m_SupportedLanguages.
        /// </summary>
        public enum LanguagesSupported { English = 1, French, Portuguese, German, Spanish };

        private static CultureInfo culture;

        /// <summary>
        /// The languages supported.
        /// </summary>
        private static ArrayList m_SupportedLanguages;

        #region Static Methods
        /// <summary>
        /// Static method to get a string corresponding to a key from a ini file.
        /// </summary>
        /// <param name="section">The section containing the key-value</param>
        /// <param name="key">The key whose value is being requested.</param>
        /// <param name="defaultValue">The default value returned if the key doesnt exist.</param>
        /// <param name="iniFile">The fully qualified path to the Settings.ini file.</param>
        /// <returns></returns>
        public static string GetIniFileString(string section, string key, string defaultValue, string iniFile)
        {
            StringBuilder str = new StringBuilder(liBufferLen, liBufferLen);
            // The return value is ignored; a missing key or file gives defaultValue.
            Language.GetPrivateProfileString(section, key, defaultValue, str, Language.liBufferLen, iniFile);
            return str.ToString();
        }

        

        /// <summary>
        /// Current Culture info.
        /// </summary>
        /// <returns>Returns a cultureInfo object with the current value in the Settings.ini [International]LANGID=n]</returns>
        public static CultureInfo GetCultureInfo()
        {

        // Stays null until SetCultureInfo has run.
        return Language.culture;
        }

        /// <summary>
        /// From the ini file named in the application configuration, defines the current locale.
        /// 1 English(us), 2 French, 3 Portuguese, 4 German, 5 Spanish.
        /// </summary>
        public static void SetCultureInfo()
        {
            Language.InitializeSupportedLanguages();
            //the path of the ini file is read from the application configuration.
            NameValueCollection settings = (NameValueCollection)ConfigurationManager.GetSection("Language/GeneralSettings");
            // A missing Language/GeneralSettings section makes settings null and this line throws.
            string iniFile = settings["configFilePath"];
            string strLangKey = Language.GetIniFileString("International", "LANGID", "1", iniFile);
            // A value that is not a number throws here instead of falling back to English.
            int langKey = Convert.ToInt32(strLangKey);

            // Out-of-range ids fall back to English, e.g. LANGID=9 becomes 1.
            if (langKey < 1 || langKey > 5)
                //set a default languange id here considering something went wrong in the reading, 1 is the default for now.
                langKey = 1;

            langKey--;//as the language id starts from 1 and the index from 0.

            Language.culture = new CultureInfo((string)Language.m_SupportedLanguages[langKey], true);
            // Only the calling thread's UI culture changes; other threads keep theirs.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Language.culture;
        }

        /// <summary>
        /// Returns the help folder name for the current UI culture.
        /// </summary>
        /// <returns>The help folder name</returns>
        public static string FigureOUTHelpFolder()
        {
            // The list must be filled before index 0 is read below.
            Language.InitializeSupportedLanguages();

            // Default culture is en-US
            string cultureName = (string)m_SupportedLanguages[0];

            // Only an exact culture name matches, so fr-CA gets the English folder.
            if (m_SupportedLanguages.Contains(Thread.CurrentThread.CurrentUICulture.Name))
            {
                cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            }

            return MapSupportedLanguageToFolderName(cultureName);
        
        }

        /// <summary>
        /// Private method to initialize the unique languages supported by the product.
        /// This method is a safeguard to be sure that somebody hasn't removed the string from the list.
        /// </summary>
        private static void InitializeSupportedLanguages()
        {
            if (Language.m_SupportedLanguages == null)
            {
                // This order must follow LanguagesSupported, since SetCultureInfo indexes it by
                // LANGID minus one.
                m_SupportedLanguages = new ArrayList(5);
                m_SupportedLanguages.Add("en-US");
                m_SupportedLanguages.Add("fr-FR");
                m_SupportedLanguages.Add("pt-BR");
                m_SupportedLanguages.Add("de-DE");
                m_SupportedLanguages.Add("es-ES");
            }
        }

        /// <summary>
        /// Given a CultureName is is converted to a folder name
        /// </summary>
        /// <param name="CultureName">The name of the culture.</param>
        /// <returns>Converted foldername</returns>
        private static string MapSupportedLanguageToFolderName(string CultureName)
        {
            string folderName = "";
            // Uses the first two letters of an "xx-YY" name, e.g. "pt-BR" gives "pt"; the fallback
            // "EN" is upper case while the others come out lower case.
            if (CultureName.Length != 5)
                //setting default language if its not within supported range.
                folderName = "EN";
            else
                folderName = CultureName.Substring(0, 2);
            
            return folderName;         
        }

        #endregion



    }
}
