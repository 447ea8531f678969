using System.Configuration;

namespace EACommon.Utils
{
    /// <summary>
    /// Reads and writes the appSettings of the running program's config file.
    /// </summary>
    public class AppSettingsConfiguration
    {
        private readonly Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        public string Get(string key)
        {
            return config.AppSettings.Settings[key]?.Value;
        }

        public void Set(string key, string value)
        {
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
        }

        public void Save()
        {
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Makes ConfigurationManager.AppSettings read the saved file again.
        /// </summary>
        public void Refresh()
        {
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
