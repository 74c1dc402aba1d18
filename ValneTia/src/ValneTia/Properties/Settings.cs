/*
 * Holds the user's settings through ApplicationSettingsBase. Each property reads and writes the
 * indexer slot of its own name, and a slot the user never set takes its DefaultSettingValue text,
 * converted to the property's type. Values changed here stay in memory until Save is called.
 */
using System.Configuration;

namespace ValneTia.Properties
{
    /// <summary>
    /// The user's settings: the proxy choices of the sign-in view, and the addresses of the task
    /// server and of the web app, which point at this machine unless the user's settings say
    /// otherwise.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that access from several threads is locked, and
        /// every caller shares this single object through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseProxyServer
        {
            // The key must match a declared setting name, or the indexer throws
            // SettingsPropertyNotFoundException. The cast needs the stored value to be a bool.
            get { return (bool)this["UseProxyServer"]; }
            set { this["UseProxyServer"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseDefaultProxy
        {
            get { return (bool)this["UseDefaultProxy"]; }
            set { this["UseDefaultProxy"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyServerAddress
        {
            get { return (string)this["ProxyServerAddress"]; }
            set { this["ProxyServerAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8080")]
        public int ProxyServerPort
        {
            // The default text "8080" is converted to the int 8080 the first time this is read.
            get { return (int)this["ProxyServerPort"]; }
            set { this["ProxyServerPort"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8080/")]
        public string ServerAddress
        {
            // ServerAddress and WebAddress default to the same local address and are stored apart,
            // so either can be changed alone.
            get { return (string)this["ServerAddress"]; }
            set { this["ServerAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8080/")]
        public string WebAddress
        {
            get { return (string)this["WebAddress"]; }
            set { this["WebAddress"] = value; }
        }
    }
}
