using System.Configuration;

namespace JalvaTor.Framework.settings
{
    /// <summary>
    /// The appSettings section of the program's app.config.
    /// </summary>
    public class AppSettings
    {
        private static AppSettings instance;

        public static AppSettings Instance
        {
            get { return instance ?? (instance = new AppSettings()); }
        }

        /// <summary>
        /// The program type; with "db" appended it is the database alias, e.g. "TTSRF".
        /// </summary>
        public string AppType
        {
            get { return ConfigurationManager.AppSettings["AppType"]; }
        }

        /// <summary>
        /// The culture name of the texts, e.g. "ru-RU".
        /// </summary>
        public string Culture
        {
            get { return ConfigurationManager.AppSettings["Culture"]; }
        }
    }
}
