using System.Configuration;

namespace EvlaRel.Properties
{
    /// <summary>
    /// User-scoped settings kept across runs: the budget of elevated relaunches and the path of
    /// the configuration opened at start.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int RestartCount
        {
            get { return (int)this["RestartCount"]; }
            set { this["RestartCount"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentConfig
        {
            get { return (string)this["CurrentConfig"]; }
            set { this["CurrentConfig"] = value; }
        }
    }
}
