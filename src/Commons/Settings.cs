using System.Configuration;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// Reads one appSettings value, falling back to a default when it is missing or unreadable.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The text of a setting, or the default.
        /// </summary>
        public static string GetString(string name, string defaultValue)
        {
            return ConfigurationManager.AppSettings[name] ?? defaultValue;
        }

        /// <summary>
        /// A setting read as a bool ("true"/"false" or "1"/"0"), or the default.
        /// </summary>
        public static bool GetBool(string name, bool defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            bool result;
            if (value == "1") return true;
            if (value == "0") return false;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// A setting read as an int, or the default.
        /// </summary>
        public static int GetInt(string name, int defaultValue)
        {
            int result;
            return int.TryParse(ConfigurationManager.AppSettings[name], out result) ? result : defaultValue;
        }
    }
}
