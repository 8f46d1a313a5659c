/*
 * Holds the editable proxy server settings. Load copies the host, port, mode, basic-auth flag,
 * user name and a masked password from RaConfig.Instance.NetworkConfig, and Save writes them back.
 * The validation attributes make host and port required only in Manual mode, and the user name
 * required only when basic auth is on. The stored password is never loaded into the view model. A
 * placeholder stands in for it, and Save writes the password only when the user has replaced that
 * placeholder.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using GalroLio.Common;
using GalroLio.Wpf.ViewModel.Attributes;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class ProxySettingsVM : INotifyPropertyChanged, IOptionsVM
    {
        #region ProxyServerConfigMode

        private GalroLio.Common.ProxyServerConfigMode _proxyServerConfigMode;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public GalroLio.Common.ProxyServerConfigMode ProxyServerConfigMode
        {
            get { return this._proxyServerConfigMode; }
            set
            {
                this._proxyServerConfigMode = value;
                OnPropertyChanged("ProxyServerConfigMode");
            }
        }

        #endregion //ProxyServerConfigMode

        #region ProxyServerHost

        private string _proxyServerHost;
        /// <summary>
        /// Required only while ProxyServerConfigMode equals Manual. In other modes an empty host
        /// passes validation.
        /// </summary>
        [RequiredDepend("ProxyServerConfigMode", "Manual", AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "strAddressCannotBeEmpty")]
        public string ProxyServerHost
        {
            get { return this._proxyServerHost; }
            set
            {
                this._proxyServerHost = value;
                OnPropertyChanged("ProxyServerHost");
            }
        }

        #endregion //ProxyServerHost

        #region ProxyServerPort

        private string _proxyServerPort;
        /// <summary>
        /// Kept as a string for binding. It must fall within 0 to 65535 and, in Manual mode, must
        /// not be empty.
        /// </summary>
        [RangeVerification(0, 65535, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "strErrorPortRange")]
        [RequiredDepend("ProxyServerConfigMode", "Manual", AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "strPortCannotBeEmpty")]
        public string ProxyServerPort
        {
            get { return this._proxyServerPort; }
            set
            {
                this._proxyServerPort = value;
                OnPropertyChanged("ProxyServerPort");
            }
        }

        #endregion //ProxyServerPort

        #region ProxyServerUseBasicAuth

        private bool _proxyServerUseBasicAuth;
        public bool ProxyServerUseBasicAuth
        {
            get { return this._proxyServerUseBasicAuth; }
            set
            {
                this._proxyServerUseBasicAuth = value;
                OnPropertyChanged("ProxyServerUseBasicAuth");
            }
        }

        #endregion //ProxyServerUseBasicAuth

        #region ProxyServerUserName

        private string _proxyServerUserName;
        /// <summary>
        /// Required only while ProxyServerUseBasicAuth is true.
        /// </summary>
        [RequiredDepend("ProxyServerUseBasicAuth", "True", AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "strUserNameCannotBeEmpty")]
        public string ProxyServerUserName
        {
            get { return this._proxyServerUserName; }
            set
            {
                this._proxyServerUserName = value;
                OnPropertyChanged("ProxyServerUserName");
            }
        }

        #endregion //ProxyServerUserName

        #region ProxyServerPassword

        /// <summary>
        /// Shown in place of an existing stored password so the real value never reaches the view.
        /// </summary>
        private const string PseudoPassword = "::::::::";

        private string _proxyServerPassword;
        public string ProxyServerPassword
        {
            get { return this._proxyServerPassword; }
            set
            {
                this._proxyServerPassword = value;
                OnPropertyChanged("ProxyServerPassword");
            }
        }

        #endregion //ProxyServerPassword

        public void Load()
        {
            var network = RaConfig.Instance.NetworkConfig;
            ProxyServerConfigMode = network.ProxyServerConfigMode;
            ProxyServerHost = network.ProxyServerHost;
            ProxyServerPort = network.ProxyServerPort;
            ProxyServerUseBasicAuth = network.ProxyServerUseBasicAuth;
            ProxyServerUserName = network.ProxyServerUserName;
            // With no stored password the field is empty. Otherwise it shows the placeholder.
            ProxyServerPassword = String.IsNullOrEmpty(network.ProxyServerPassword) ? String.Empty : PseudoPassword;
        }

        /// <summary>
        /// Updates only the in-memory NetworkConfig. Persisting it is left to the caller.
        /// </summary>
        public void Save()
        {
            var network = RaConfig.Instance.NetworkConfig;
            network.ProxyServerConfigMode = ProxyServerConfigMode;
            network.ProxyServerHost = ProxyServerHost;
            network.ProxyServerPort = ProxyServerPort;
            network.ProxyServerUseBasicAuth = ProxyServerUseBasicAuth;
            network.ProxyServerUserName = ProxyServerUserName;

            // Example: a stored password "abc" loads as the placeholder. Leaving it untouched
            // keeps "abc", and clearing the field stores an empty string. With no stored password,
            // the empty field is written back as empty.
            if (ProxyServerPassword != PseudoPassword)
            {
                network.ProxyServerPassword = ProxyServerPassword;
            }
        }
    }
}
