/*
 * Tree node for one address book contact. It wraps a RaClientAddressBookItem and an editing proxy
 * built over it, and keeps DisplayName in step with the proxy's Id, ContactName and ComputerName.
 * Every property change raised by the proxy recomputes the name, and the constructor computes it
 * once before editing starts. Search matching reads the wrapped item directly, so it sees
 * committed values rather than pending edits.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using GalroLio.Common;
using GalroLio.Wpf.ViewModel.EditObjects;
using GalroLio.Wpf.ViewModel.Options;

using TorbeRo.Shared.DynamicProxies;

using ComponentModel=System.ComponentModel;
using Diagnostics=System.Diagnostics;
using Reflection=System.Reflection;


namespace GalroLio.Wpf.ViewModel
{
    [Reflection.Obfuscation]
    public class ContactNode : TreeNode
    {
        public RaClientAddressBookItem ServerInfo { get; set; }

        /// <summary>
        /// Nodes start marked as new until a caller clears the flag.
        /// </summary>
        private bool _isNew = true;
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                OnPropertyChanged("IsNew");
            }
        }

        public bool IsInAddressBook { get; set; }

        private DataErrorInfoProxy _editObject;
        public DataErrorInfoProxy EditObject
        {
            get { return _editObject; }
            set
            {
                _editObject = value;
                OnPropertyChanged("EditObject");
            }
        }

        public ContactNode()
        {
        }

        /// <summary>
        /// Subscribing before the first name computation and before BeginEdit keeps the name
        /// current for all later proxy changes. The parameterless constructor leaves ServerInfo and
        /// EditObject null, and the members below that read them depend on this constructor.
        /// </summary>
        public ContactNode(RaClientAddressBookItem serverInfo)
        {
            ServerInfo = serverInfo;

            _editObject = new EditServerConfigInfo(ServerInfo);

            _editObject.PropertyChanged += UpdateDisplayName;

            //  Generate DisplayName here
            UpdateDisplayName(_editObject, new ComponentModel.PropertyChangedEventArgs("Id"));

            _editObject.BeginEdit();
        }

        /// <summary>
        /// Builds the name from the proxy's current values rather than from ServerInfo, so it shows
        /// uncommitted edits. Any value that is missing or not a string becomes null, and which
        /// property changed is ignored.
        /// </summary>
        public void UpdateDisplayName(object sender, ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            object value;

            _editObject.TryGetMember("Id", out value);
            string id = value as string;

            _editObject.TryGetMember("ContactName", out value);
            string contactName = value as string;

            _editObject.TryGetMember("ComputerName", out value);
            string computerName = value as string;

            DisplayName = GetDisplayName(id, contactName, computerName);
        }

        /// <summary>
        /// Reads the wrapped item instead of the proxy, for use once changes have been written to
        /// ServerInfo.
        /// </summary>
        public void UpdateDisplayName()
        {
            DisplayName = ServerInfo.GetDisplayName();
        }

        /// <summary>
        /// Formats through a temporary item, so the name matches the one the item itself produces.
        /// </summary>
        public static string GetDisplayName(string id, string contactName, string computerName)
        {
            return new RaClientAddressBookItem {Id = id, ContactName = contactName, ComputerName = computerName}.GetDisplayName();
        }

        public bool SearchInDisplayName(string searchString)
        {
            if (string.IsNullOrEmpty(searchString))
            { return false; }

            // Spaces are removed first, so "my pc" is searched as "mypc"; an empty or all-space
            // search never matches.
            string searchStr = searchString.Replace(" ", string.Empty);

            if (string.IsNullOrEmpty(searchStr))
            { return false; }

            // The match is a case-insensitive substring test on Id, then ContactName, then
            // ComputerName. A null ContactName or ComputerName is skipped.
            if (ServerInfo.Id.Contains(searchStr, StringComparison.CurrentCultureIgnoreCase))
            { return true; }

            if (ServerInfo.ContactName != null && ServerInfo.ContactName.Contains(searchStr, StringComparison.CurrentCultureIgnoreCase))
            { return true; }

            if (ServerInfo.ComputerName != null && ServerInfo.ComputerName.Contains(searchStr, StringComparison.CurrentCultureIgnoreCase))
            { return true; }

            return false;
        }

        private bool _isSearchResult;
        public bool IsSearchResult
        {
            get { return _isSearchResult; }
            set
            {
                _isSearchResult = value;
                OnPropertyChanged("IsSearchResult");
            }
        }

        public override string ToString()
        {
	        return ServerInfo.Id;
        }
    }
}
