/*
 * Drives the address book dialog. It loads a copy of the configured server address book into an
 * observable list, lets the user add, edit and delete contacts there, and writes the list back to
 * the shared configuration only when Apply runs: from OK, from the unsaved-changes prompt on
 * Cancel, or before an export. Add and edit both go through StartEdit, which shows a separate edit
 * control on the working copy EditableContact and calls EditCompleted only when that control
 * closes with a true result. The _saved flag tracks whether the list differs from what was last
 * applied. The _maxItems limit, taken from whichever book was last read, caps how many contacts
 * are loaded and added. Import replaces the list from an XML file and leaves the configuration
 * alone until Apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Controls;
using GalroLio.WinApi;
using static GalroLio.WinApi.WinApiDialogs;
using File=System.IO.File;
using MessageBox=System.Windows.MessageBox;
using MessageBoxButton=System.Windows.MessageBoxButton;
using MessageBoxImage=System.Windows.MessageBoxImage;
using MessageBoxResult=System.Windows.MessageBoxResult;
using Resources=GalroLio.Wpf.Properties.Resources;
using Thickness=System.Windows.Thickness;
using Visibility=System.Windows.Visibility;
using System.Reflection;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows;

namespace GalroLio.Wpf.ViewModel
{
    #region AddressBookControlVM

    [Obfuscation]
    public class AddressBookControlVM : DialogWindowVM
    {

        private const string ClsName = "AddressBookControlVM";

        /// <summary>
        /// Id to select once the list is loaded. OnOkButton overwrites it with the selected
        /// contact's Id, so the caller can read the final choice after the dialog closes. If no
        /// contact has this Id, SetDefaultSelectedContact opens the add editor prefilled with it.
        /// </summary>
        public string InitialId; // to select in list after load

        /// <summary>
        /// Working copy of the address book. Its entries are copies made by ReadContacts, so edits
        /// here do not reach the configuration until Apply. The setter raises change notification,
        /// which matters because sorting replaces the whole collection instead of reordering it.
        /// </summary>
        private ObservableCollection<RaClientAddressBookItem> _contactsCollection;
        public ObservableCollection<RaClientAddressBookItem> ContactsCollection
        {
            get { return _contactsCollection; }
            private set { _contactsCollection = value; OnPropertyChanged("ContactsCollection"); }
        }

        /// <summary>
        /// Limit taken from the MaxItems of the last book read, whether that is the configuration
        /// or an imported file. Zero or less means no limit, both in ReadContacts and in CanAdd.
        /// </summary>
        private int _maxItems;

        /// <summary>
        /// When set, a newly added contact stays at the end of the list instead of the list being
        /// re-sorted by description and Id.
        /// </summary>
        public bool ContactsSortedManually;

        private RaClientAddressBookItem _selectedContact;
        public RaClientAddressBookItem SelectedContact
        {
            get { return _selectedContact; }
            set { _selectedContact = value; OnPropertyChanged("SelectedContact"); }
        }

        /// <summary>
        /// Detached copy handed to the edit control. It is copied back into the list only when the
        /// edit is confirmed, so a cancelled edit leaves the list unchanged.
        /// </summary>
        private RaClientAddressBookItem _editableContact;
        public RaClientAddressBookItem EditableContact
        {
            get { return _editableContact; }
            set { _editableContact = value; OnPropertyChanged("EditableContact"); }
        }

        public ICommand AddContactCommand { get; protected set; }

        public ICommand EditContactCommand { get; protected set; }

        public ICommand DeleteContactCommand { get; protected set; }

        public ICommand SaveToFileCommand { get; protected set; }

        public ICommand ReadFromFileCommand { get; protected set; }


        /// <summary>
        /// These overrides configure the dialog frame: OK, which is the default button, and Cancel
        /// are shown, Apply is hidden, and the window is fixed size and not full screen.
        /// </summary>
        public override string Title
        {
            get { return Resources.strAddressBookTitle; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string OkButtonText
        {
            get { return Resources.btnOk_NoShortcut_Text; }
        }

        public override bool OkButtonIsDefault
        {
            get { return true; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string CancelButtonText
        {
            get { return Resources.btnCancel_NoShortcut_Text; }
        }

        public override Visibility ApplyButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override ResizeMode ResizeMode
        {
            get { return ResizeMode.NoResize; }
        }

        public override bool IsFullScreen
        {
            get { return false; }
        }

        /// <summary>
        /// True while the list matches what was last applied to the configuration. Delete, import
        /// and completed edits clear it, Apply sets it, and Cancel asks before discarding when it
        /// is false.
        /// </summary>
        public bool _saved = true;

        public AddressBookControlVM()
        {
            // The list is loaded in the constructor, so ContactsCollection and _maxItems are set
            // before any command can run or OnLoaded picks a default selection.
            ControlMargin = new Thickness(5);

            InitContacts(RaConfig.Instance.ClientConfig.ServersAddressBook);

            //Command for add new contact to the Address Book list
            AddContactCommand = new CustomCommand(
                parameter => AddContact());

            //Command for edit the Address Book contact
            EditContactCommand = new CustomCommand(
                parameter => EditContact((RaClientAddressBookItem)parameter));

            //Command for delete the Address Book contact
            DeleteContactCommand = new CustomCommand(
                parameter => DeleteContact((RaClientAddressBookItem)parameter));

            SaveToFileCommand = new CustomCommand(
                parameter => SaveToFile());

            ReadFromFileCommand = new CustomCommand(
                parameter => ReadFromFile());

            // OK and Cancel are routed through this class so that both can run Apply before the
            // dialog closes.
            OkButtonCommand = new CustomCommand(OnOkButton);
            CancelButtonCommand = new CustomCommand(OnCancelButton);
        }

        /// <summary>
        /// Used when this control is shown in its own window, where the outer dialog margin is
        /// removed.
        /// </summary>
        public void SetModalDialogMode()
        {
            DialogMargin = new Thickness(0);
        }

        /// <summary>
        /// A failed Apply keeps the dialog open. On success the selected Id is stored in InitialId
        /// before closing with a true result.
        /// </summary>
        private void OnOkButton(object emptyObject)
        {
            try
            {
                if (!Apply())
                { return; }

                if (SelectedContact != null)
                { InitialId = SelectedContact.Id; }

                DialogResult = true;
                CloseDialog();
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.OnOkButton", exc); }
        }

        private void OnCancelButton(object emptyObject)
        {
            try
            {
                // With nothing unsaved the dialog closes at once. Otherwise a Yes answer applies
                // before closing and stays open if Apply fails, while No closes and drops the
                // changes held in the list.
                if (_saved)
                { CloseDialog(); }
                else
                {
                    MessageBoxParameters mbParams = new MessageBoxParameters
                    {
                        Caption = Title,
                        MessageText = Resources.strAddressBookNotSaved,
                        MessageBoxButton = MessageBoxButton.YesNo,
                        MessageBoxImage = MessageBoxImage.Question
                    };

                    mbParams.ActionOnClose = o =>
                    {
                        if (mbParams.MessageBoxResult == MessageBoxResult.Yes)
                        {
                            if (!Apply())
                            { return; }
                        }
                        CloseDialog();
                    };

                    ShowMessageBox(mbParams);
                }
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.OnCancelButton", exc); }
        }

        /// <summary>
        /// When hosted inside another view model, closing is signalled through OnClosed; otherwise
        /// the owning window, if any, is closed directly.
        /// </summary>
        private void CloseDialog()
        {
            if (OwnerWindowVM != null)
            { OnClosed(); }
            else
            { OwnerWindow?.Close(); }
        }

        private void InitContacts(RaClientAddressBook source)
        {
            ContactsCollection = ReadContacts(source);
        }

        /// <summary>
        /// Copies each source item into a fresh object, so the list shares no instances with the
        /// configuration. The count check runs after each add: with MaxItems 3 and five stored
        /// items, three are copied; with MaxItems 0, cnt never equals it and every item is copied.
        /// An exception mid-loop is logged, and the items copied so far are still returned sorted.
        /// </summary>
        private ObservableCollection<RaClientAddressBookItem> ReadContacts(RaClientAddressBook source)
        {
            List<RaClientAddressBookItem> contacts = new List<RaClientAddressBookItem>();

            try
            {
                _maxItems = source.MaxItems;

                int cnt = 0;

                foreach (RaClientAddressBookItem item in source.Items)
                {
                    RaClientAddressBookItem newItem = new RaClientAddressBookItem();
                    item.Copy(newItem);
                    contacts.Add(newItem);

                    cnt++;
                    if (cnt == _maxItems)
                    { break; }
                }
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.ReadContacts", exc); }

            return SortedContacts(contacts);
        }

        /// <summary>
        /// Builds a new collection ordered by item description, with Id breaking ties, rather than
        /// sorting in place; callers assign the result to ContactsCollection.
        /// </summary>
        private ObservableCollection<RaClientAddressBookItem> SortedContacts(IEnumerable<RaClientAddressBookItem> contacts)
        {
            return new ObservableCollection<RaClientAddressBookItem>(
                contacts.OrderBy(item => item.GetDescription(true)).ThenBy(item => item.Id));
        }

        /// <summary>
        /// The optional arguments prefill a new contact and reuse the computer name as its initial
        /// contact name; with none given, the editor starts on a blank item. Nothing is added to
        /// the list until EditCompleted runs.
        /// </summary>
        private void AddContact(string id = null, string computerName = null)
        {
            if (!CanAdd(true))
            { return; }

            RaClientAddressBookItem item = new RaClientAddressBookItem{Id = id, ComputerName = computerName, ContactName = computerName};
            EditableContact = item;

            StartEdit(true);
        }

        private bool CanAdd(bool withMessage)
        {
            try
            {
                // A limit of zero or less means unlimited. With a limit of 10, a list of 9 allows
                // adding and a list of 10 does not.
                bool result = _maxItems <= 0 || ContactsCollection.Count < _maxItems;  
            
                if (!result && withMessage)
                {
                    // The non-Pro message also receives the Pro limit as a second format
                    // argument.
                    string message = RaLicense.Instance.IsProMode 
                            ? string.Format(Resources.strMaximumAvailableContacts_Pro, _maxItems) 
                            : string.Format(Resources.strMaximumAvailableContacts, _maxItems, RaLicensedConfig.ProAddressBookMaxItems);

                    ShowMessageBox(new MessageBoxParameters{Caption = Title, 
                                                                  MessageText = message, MessageBoxButton = MessageBoxButton.OK, 
                                                                  MessageBoxImage = MessageBoxImage.Information});
                }
                return result;
            }
            catch (Exception exc)
            {
                // Any failure counts as no room, so callers do not add after an error.
                Logger.Error("AddressBookControlVM.CanAdd", exc);
                return false;
            }
        }

        /// <summary>
        /// The editor works on a copy. EditCompleted copies it back into SelectedContact rather
        /// than into item, so the change lands on item only when item is the current selection.
        /// </summary>
        private void EditContact(RaClientAddressBookItem item)
        {
            if (item == null)
            { return; }

            EditableContact = new RaClientAddressBookItem();
            item.Copy(EditableContact);

            StartEdit(false);
        }

        /// <summary>
        /// addButEdit is true for an add and false for an edit. It reaches EditCompleted through
        /// the Closed handler, which calls EditCompleted only when the edit control closes with
        /// DialogResult true.
        /// </summary>
        private void StartEdit(bool addButEdit)
        {
            try
            {
                EditAddressBokItemControl uc = new EditAddressBokItemControl();
                EditAddressBookControlVM editVM = (EditAddressBookControlVM)uc.DataContext;

                editVM.Item = EditableContact;

                editVM.Closed += (sender, args) =>
                {
                    if (editVM.DialogResult.HasValue && editVM.DialogResult.Value)
                    { EditCompleted(addButEdit); }
                };

                // An owner view model that hosts modal controls shows the editor as an overlay,
                // and this method returns at once. Otherwise the editor gets its own window
                // centered on the owner, and ShowDialog blocks until it closes.
                if (OwnerWindowVM is IModalControls behindControls)
                {
                    behindControls.ModalControls.Show(new ModalControlItem{UserControl = uc});
                }
                else
                {
                    editVM.SetModalDialogMode();

                    BaseDialog editDialog = new BaseDialog
                    {
                        UserControl = uc,
                        Owner = OwnerWindow,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                    };
                
                    editDialog.ShowDialog();
                }

            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.StartEdit", exc); }
        }

        private void EditCompleted(bool addButEdit)
        {
            try
            {
                bool saved = false;

                // An edit overwrites the selected item in place. An add looks up the new Id
                // case-insensitively, so "PC1" and "pc1" count as the same contact.
                if (!addButEdit)
                { EditableContact.Copy(SelectedContact); }
                else
                {
                    RaClientAddressBookItem foundItem = 
                           ContactsCollection.FirstOrDefault(item => item.Id.Equals(EditableContact.Id, StringComparison.CurrentCultureIgnoreCase));

                    if (foundItem == null)
                    {
                        ContactsCollection.Add(EditableContact);
                        // Sorting produces a new collection, so selecting the new item after the
                        // replacement keeps the selection pointing into the current list.
                        if (!ContactsSortedManually)
                        { ContactsCollection = SortedContacts(ContactsCollection); }
                        SelectedContact = EditableContact;
                    }
                    else
                    {
                        MessageBoxParameters mbParams = new MessageBoxParameters
                        {
                            Caption = Title, MessageText = Resources.strAddressBookItemAlreadyExists,
                            MessageBoxButton = MessageBoxButton.OKCancel, MessageBoxImage = MessageBoxImage.Exclamation
                        };

                        mbParams.ActionOnClose = o =>
                        {
                            // OK overwrites the existing contact with the entered values; Cancel
                            // leaves the list as it was and sets the local saved flag.
                            if (mbParams.MessageBoxResult == MessageBoxResult.OK)
                            { EditableContact.Copy(foundItem); }
                            else
                            { saved = true; }
                        };

                        // The prompt is shown after a 250 ms delay and invoked through
                        // WpfHelper.InvokeMethod, so it appears after this method has returned and
                        // its answer arrives later still.
                        Task.Delay(250).ContinueWith(t=>WpfHelper.InvokeMethod(()=>ShowMessageBox(mbParams), false));
                    }

                }

                // saved is still false when this runs, because the duplicate prompt answers later,
                // so any confirmed add or edit leaves _saved false.
                _saved &= saved;
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.EditCompleted", exc); }
        }

        public void DeleteContact(RaClientAddressBookItem item)
        {
            if (item == null)
            { return; }

            try
            {
                // Deletion waits for a Yes to a confirmation that shows the contact Id. After
                // removal, the first remaining contact becomes selected when there is one, and the
                // list is marked unsaved; the configuration changes only on Apply.
                MessageBoxParameters mbParams = new MessageBoxParameters
                {
                    Caption = Title,
                    MessageText = string.Format(Resources.strDoYouWantToDeleteAddressBookItem, item.Id),
                    MessageBoxButton = MessageBoxButton.YesNo,
                    MessageBoxImage = MessageBoxImage.Question
                };

                mbParams.ActionOnClose = o =>
                {
                    if (mbParams.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        ContactsCollection.Remove(item);

                        if (ContactsCollection.Count > 0)
                        { SelectedContact = ContactsCollection[0]; }

                        _saved = false;
                    }
                };

                ShowMessageBox(mbParams);
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.DeleteContact", exc); }
        }

        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // Default selection runs 250 ms after loading through WpfHelper.InvokeMethod, so it
            // happens after OnLoaded has returned rather than during the load event.
            Task.Delay(250).ContinueWith(t => WpfHelper.InvokeMethod(SetDefaultSelectedContact, false));
        }

        private void SetDefaultSelectedContact()
        {
            if (ContactsCollection == null)
            { return; }

            try
            {
                // With no InitialId, the first contact is selected. An InitialId found
                // case-insensitively is selected. One not in the list opens the add editor,
                // prefilled with that Id and, when the servers list has a server with that Id, its
                // computer name. If the list is already full, nothing happens and no message is
                // shown.
                if (string.IsNullOrEmpty(InitialId))
                {
                    if (ContactsCollection.Count > 0)
                    { SelectedContact = ContactsCollection[0]; }
                }
                else
                {
                    RaClientAddressBookItem foundItem = 
                        ContactsCollection.FirstOrDefault(item => item.Id.Equals(InitialId, StringComparison.CurrentCultureIgnoreCase));

                    if (foundItem != null)
                    { SelectedContact = foundItem; }
                    else
                    {
                        if (!CanAdd(false))
                        { return; }

                        string computerName = null;

                        RaClientServerItem activeServer = RaConfig.Instance.ClientConfig.ServersList.GetItem(InitialId);
                        if (activeServer != null)
                        { computerName = activeServer.ComputerName; }

                        AddContact(InitialId, computerName);
                    }
                }
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.SetDefaultSelectedContact", exc); }
        }

        /// <summary>
        /// Writes the list back into the configured address book and saves the configuration. In
        /// Pro mode, or when the counts differ or any listed Id is missing from the stored book,
        /// the stored items are cleared and rebuilt from copies in list order. Otherwise the stored
        /// items are updated in place and keep their stored order. If anything throws, the error is
        /// logged and false is returned, which keeps the dialog open for OK and Cancel.
        /// </summary>
        private bool Apply()
        {
            try
            {
                RaClientAddressBook target = RaConfig.Instance.ClientConfig.ServersAddressBook;
                
                bool move = RaLicense.Instance.IsProMode; //allow move at any case, if Pro

                if (!move)
                {
                    // A fresh sorted copy of the stored book, used only to compare counts and Ids;
                    // it is capped by the stored MaxItems just like the dialog list.
                    ObservableCollection<RaClientAddressBookItem> sourceCollection = ReadContacts(target);

                    if (ContactsCollection.Count != sourceCollection.Count)
                    { move = true; }
                    else
                    {
                        foreach (RaClientAddressBookItem actualItem in ContactsCollection)
                        {
                            RaClientAddressBookItem foundItem = 
                                    sourceCollection.FirstOrDefault(item => item.Id.Equals(actualItem.Id, StringComparison.CurrentCultureIgnoreCase));

                            if (foundItem == null) // no like in source
                            {
                                move = true;
                                break;
                            }

                            // Values are copied into the stored item found by Id, not into the
                            // comparison copy. A missing Id may be found only after earlier items
                            // were copied, but the rebuild below then replaces all of them anyway.
                            actualItem.Copy(target.GetItem(actualItem.Id));
                        }
                    }
                }

                if (move)
                {
                    target.Items.Clear();

                    foreach (RaClientAddressBookItem item in ContactsCollection)
                    {
                        RaClientAddressBookItem newItem = new RaClientAddressBookItem();
                        item.Copy(newItem);
                        target.Add(newItem, true);
                    }
                }

                // The configuration is saved on both paths, even when no item changed.
                RaConfig.Instance.Save();

                _saved = true;
                return true;
            }
            catch (Exception exc)
            {
                Logger.Error("AddressBookControlVM.Apply", exc);
                return false;
            }
        }

        /// <summary>
        /// Exports the stored address book rather than the list itself; Apply runs first so the
        /// file reflects the list. The default name is the prefix plus the local computer name with
        /// characters invalid in file names replaced, and the dialog starts in the user's Documents
        /// folder.
        /// </summary>
        private void SaveToFile()
        {
            try
            {
                string defFileName = Resources.strAddressBookFilePrefix
                                        + FileSystemHelper.ReplaceInvalidFileCharacters(RaConfig.Instance.GetComputerName());

                CommonDialogParameters dialogParameters = new CommonDialogParameters();
                dialogParameters.HWndOwner = Handle;
                dialogParameters.DialogTitle = Resources.SaveAddressBookFileDialog_Title;
                dialogParameters.DefFileName = defFileName;
                dialogParameters.DefExt = "xml";
                dialogParameters.Filter = AddressBookFileFilter;
                dialogParameters.Flags = WinApiDialogs.SaveFileDialogDefaultFlags();
                dialogParameters.InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Personal);

                if (WinApiDialogs.SaveFileDialog(dialogParameters))
                {
                    Apply();

                    // The book is written as indented UTF-8 XML by XmlSerializer, the same type
                    // the import reads back.
                    XmlTextWriter textWriter = new XmlTextWriter(dialogParameters.FirstSelectedFullFileName, Encoding.UTF8);
                    textWriter.Formatting = System.Xml.Formatting.Indented;
                    XmlSerializer serializer = new XmlSerializer(typeof(RaClientAddressBook));
                    serializer.Serialize(textWriter, RaConfig.Instance.ClientConfig.ServersAddressBook);
                    textWriter.Close();

                    // Migration processing runs on the finished file, with the flag true.
                    RaConfig.ExecuteMigrationProcessing(true, dialogParameters.FirstSelectedFullFileName);
                }
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.SaveToFile", exc); }
        }

        /// <summary>
        /// Migration processing runs on the chosen file, with the flag false, before the file is
        /// deserialized. A file with no items only shows a warning and leaves the list as it was.
        /// Otherwise the list is replaced and trimmed to the file's MaxItems, which also becomes
        /// the new add limit. The first contact is then selected and the list is marked unsaved;
        /// the configuration changes only on Apply.
        /// </summary>
        private void ReadFromFile()
        {
            try
            {
                CommonDialogParameters dialogParameters = new CommonDialogParameters();
                dialogParameters.HWndOwner = Handle;
                dialogParameters.DialogTitle = Resources.ReadAddressBookFileDialog_Title;
                dialogParameters.Filter = AddressBookFileFilter;
                dialogParameters.Flags = WinApiDialogs.OpenFileDialogDefaultFlags();
                dialogParameters.InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Personal);

                if (WinApiDialogs.OpenFileDialog(dialogParameters))
                {
                    RaConfig.ExecuteMigrationProcessing(false, dialogParameters.FirstSelectedFullFileName);

                    XmlSerializer serializer = new XmlSerializer(typeof(RaClientAddressBook));

                    try
                    {
                        using (System.IO.FileStream fileStream = System.IO.File.OpenRead(dialogParameters.FirstSelectedFullFileName))
                        {
                            RaClientAddressBook addressBook = (RaClientAddressBook)serializer.Deserialize(fileStream);

                            if (addressBook.Items.Count == 0)
                            {
                                ShowMessageBox(new MessageBoxParameters
                                               {OwnerWindow = OwnerWindow, MessageText = Resources.strEmptyFileOnReadAddressBook, 
                                                   MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning});
                            }
                            else
                            {
                                InitContacts(addressBook);

                                if (ContactsCollection.Count > 0)
                                { SelectedContact = ContactsCollection[0]; }

                                _saved = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A read or deserialization error shows a warning and is rethrown, so the
                        // outer handler logs it. The list is unchanged when deserialization fails.
                        ShowMessageBox(new MessageBoxParameters
                                       {OwnerWindow = OwnerWindow, MessageText = Resources.strErrorOnReadAddressBook, 
                                        MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning});
                        throw;
                    }
                }
            }
            catch (Exception exc)
            { Logger.Error("AddressBookControlVM.ReadFromFile", exc); }
        }

        /// <summary>
        /// Dialog filter built from a resource pattern with the file name prefix filled in, shared
        /// by export and import.
        /// </summary>
        private string AddressBookFileFilter
        { get { return string.Format(Resources.AddressBookFileDialog_Filter, Resources.strAddressBookFilePrefix); } }
    }

    #endregion AddressBookControlVM
}
