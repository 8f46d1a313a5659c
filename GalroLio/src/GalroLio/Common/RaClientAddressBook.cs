using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// A remote computer this app connected to, by its id.
    /// </summary>
    public class RaClientServerItem
    {
        public string Id { get; set; }
        public string ComputerName { get; set; }

        public RaClientServerItem()
        {
        }

        public RaClientServerItem(string id)
        {
            Id = id;
        }

        public bool IdEquals(string id) =>
            string.Equals(RaServerConfig.NormalizeId(Id), RaServerConfig.NormalizeId(id), StringComparison.CurrentCultureIgnoreCase);

        /// <summary>
        /// Returns whether the computer name changed.
        /// </summary>
        public bool UpdateComputerName(string computerName)
        {
            if (ComputerName == computerName)
                return false;
            ComputerName = computerName;
            return true;
        }
    }

    /// <summary>
    /// A contact of the address book: a remote computer with a name, a comment and, when its
    /// connections must be encrypted, its RSA public key.
    /// </summary>
    public class RaClientAddressBookItem : RaClientServerItem
    {
        public string ContactName { get; set; }
        public string Comment { get; set; }
        public bool IsEncryptionRequired { get; set; }
        public string RsaPublicKeyBase64 { get; set; }

        public void Copy(RaClientAddressBookItem target)
        {
            target.Id = Id;
            target.ComputerName = ComputerName;
            target.ContactName = ContactName;
            target.Comment = Comment;
            target.IsEncryptionRequired = IsEncryptionRequired;
            target.RsaPublicKeyBase64 = RsaPublicKeyBase64;
        }

        /// <summary>
        /// The contact name, else the computer name; else the id when idIfEmpty.
        /// </summary>
        public string GetDescription(bool idIfEmpty)
        {
            if (!string.IsNullOrEmpty(ContactName))
                return ContactName;
            if (!string.IsNullOrEmpty(ComputerName))
                return ComputerName;
            return idIfEmpty ? Id : string.Empty;
        }

        public string GetDisplayName()
        {
            var description = GetDescription(false);
            var id = RaServerConfig.FormatId(Id);
            return string.IsNullOrEmpty(description) ? id : $"{description} ({id})";
        }
    }

    /// <summary>
    /// The address book, kept in the settings and written to (read from) an XML file; the licence
    /// sets how many contacts it holds.
    /// </summary>
    public class RaClientAddressBook
    {
        [Newtonsoft.Json.JsonIgnore]
        public int MaxItems => RaLicensedConfig.AddressBookMaxItems;
        public List<RaClientAddressBookItem> Items { get; set; } = new List<RaClientAddressBookItem>();

        public RaClientAddressBookItem GetItem(string id) => Items.FirstOrDefault(item => item.IdEquals(id));

        /// <summary>
        /// Adds the item, its id in plain form; one with its id is replaced when replace is set, else
        /// kept. Returns whether the book changed.
        /// </summary>
        public bool Add(RaClientAddressBookItem item, bool replace)
        {
            item.Id = RaServerConfig.NormalizeId(item.Id);
            var index = Items.FindIndex(existing => existing.IdEquals(item.Id));
            if (index < 0)
                Items.Add(item);
            else if (replace)
                Items[index] = item;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Returns whether the contact's computer name changed.
        /// </summary>
        public bool UpdateComputerName(string id, string computerName) => GetItem(id)?.UpdateComputerName(computerName) == true;
    }

    /// <summary>
    /// The computers connected to, the latest first, at most MaxItemsToStore of them (no limit at
    /// zero or below).
    /// </summary>
    public class RaClientServersList
    {
        public int MaxItemsToStore { get; set; }
        public List<RaClientServerItem> Items { get; set; } = new List<RaClientServerItem>();

        public RaClientServerItem GetItem(string id) => Items.FirstOrDefault(item => item.IdEquals(id));

        /// <summary>
        /// Puts the computer first; returns whether it was new to the list.
        /// </summary>
        public bool Add(RaClientServerItem item)
        {
            var existing = GetItem(item.Id);
            if (existing != null)
                Items.Remove(existing);
            Items.Insert(0, existing ?? item);
            if (MaxItemsToStore > 0 && Items.Count > MaxItemsToStore)
                Items.RemoveRange(MaxItemsToStore, Items.Count - MaxItemsToStore);
            return existing == null;
        }

        public bool UpdateComputerName(string id, string computerName) => GetItem(id)?.UpdateComputerName(computerName) == true;
    }
}
