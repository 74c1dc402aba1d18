/*
 * Holds the proxy choices shown on the sign-in form and moves them to and from the application's
 * persisted settings. LoadSettings and SaveSettings copy all four values between this model and
 * Properties.Settings.Default, and SaveSettings also writes them to storage. GetProxy turns the
 * two flags into a proxy: none, the system proxy, or one built from the entered address and port.
 * ProxySettingsEnabled depends on both flags, so each flag's setter also raises a change
 * notification for it.
 */
using System.Net;

namespace ValneTia.GUI
{
    public class ProxySettingsModel : ViewModel
    {
        private bool _useProxy;
        public bool UseProxy
        {
            get
            {
                return _useProxy;
            }
            set
            {
                _useProxy = value;
                this.OnPropertyChanged("UseProxy");
                this.OnPropertyChanged("ProxySettingsEnabled");
            }
        }

        /// <summary>
        /// Starts as true, so until LoadSettings runs, turning on UseProxy selects the system
        /// proxy.
        /// </summary>
        private bool _useDefaultProxy = true;
        public bool UseDefaultProxy
        {
            get
            {
                return _useDefaultProxy;
            }
            set
            {
                _useDefaultProxy = value;
                this.OnPropertyChanged("UseDefaultProxy");
                this.OnPropertyChanged("ProxySettingsEnabled");
            }
        }

        /// <summary>
        /// Address and port are plain properties with no change notification, so bindings do not
        /// see changes made to them in code.
        /// </summary>
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }

        /// <summary>
        /// True only when a proxy is used and it is not the system default, which is the one case
        /// in which the address and port apply.
        /// </summary>
        public bool ProxySettingsEnabled
        {
            get
            {
                return (this.UseProxy && !this.UseDefaultProxy);
            }
        }

        /// <summary>
        /// Goes through the property setters, so loading raises the change notifications and
        /// refreshes bound controls.
        /// </summary>
        public void LoadSettings()
        {
            Properties.Settings settings = Properties.Settings.Default;

            this.UseProxy = settings.UseProxyServer;
            this.UseDefaultProxy = settings.UseDefaultProxy;
            this.ProxyAddress = settings.ProxyServerAddress;
            this.ProxyPort = settings.ProxyServerPort;
        }

        public void SaveSettings()
        {
            Properties.Settings settings = Properties.Settings.Default;

            settings.UseProxyServer = this.UseProxy;
            settings.UseDefaultProxy = this.UseDefaultProxy;
            settings.ProxyServerAddress = this.ProxyAddress;
            settings.ProxyServerPort = this.ProxyPort;

            settings.Save();
        }

        /// <summary>
        /// Returns null when UseProxy is false. If UseProxy is true, it returns the system proxy
        /// when UseDefaultProxy is set; otherwise it builds a proxy from the entered address and
        /// port, for example host "proxy.local" and port 8080.
        /// </summary>
        public IWebProxy GetProxy()
        {
            IWebProxy proxy = null;
            if (this.UseProxy)
            {
                if (this.UseDefaultProxy)
                {
                    proxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    proxy = new WebProxy(this.ProxyAddress, this.ProxyPort);
                }
            }

            return proxy;
        }
    }
}
