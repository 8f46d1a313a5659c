/*
 * Backs the dialog for editing one address-book entry held in Item. OK validates first: it checks
 * the Id and, when encryption is required, the Base64 RSA public key. On failure it shows an error
 * box and keeps the dialog open. The key can be pasted from the clipboard or read from a file
 * chosen in the open-file dialog. Both OK and Cancel close through OnClosed when an owner view
 * model is set, and otherwise close the owner window directly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using TorbeRo.Shared.WPF;

using GalroLio.CommonHelpers;
using GalroLio.Common;
using GalroLio.WinApi;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public class EditAddressBookControlVM : DialogWindowVM
    {
        private const string ClsName = "EditAddressBookControlVM";

        private RaClientAddressBookItem _item;

        public ICommand PastePublicKeyFromClipboardCommand { get; set; }
        public ICommand ReadPublicKeyFromFileCommand { get; set; }
        public EditAddressBookControlVM()
        {
            ControlMargin = new Thickness(12);

            PastePublicKeyFromClipboardCommand = new CustomCommand(PastePublicKeyFromClipboard);
            ReadPublicKeyFromFileCommand = new CustomCommand(ReadPublicKeyFromFile);

            OkButtonCommand = new CustomCommand(
                (parameter) =>
                {
                    if (!Validate())
                    {
                        return;
                    }

                    DialogResult = true;
                    CloseDialog();
                });

            CancelButtonCommand = new CustomCommand(
                (parameter) =>
                {
                    CloseDialog();
                });
        }

        /// <summary>
        /// Removes the outer margin when the control is shown embedded as a modal dialog.
        /// </summary>
        public void SetModalDialogMode()
        {
            DialogMargin = new Thickness(0);
        }

        public RaClientAddressBookItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        /// <summary>
        /// Requires Item to be set. Only the first failing check is reported, and the key is
        /// checked only when IsEncryptionRequired is true.
        /// </summary>
        private bool Validate()
        {
            if (!RaServerConfig.IsValidId(_item.Id, out var errorMessage))
            {
                ShowMessageBox(new MessageBoxParameters
                {
                    Caption = Title, 
                    MessageText = errorMessage, 
                    MessageBoxButton = MessageBoxButton.OK, 
                    MessageBoxImage = MessageBoxImage.Error
                });
                return false;
            }

            if (_item.IsEncryptionRequired)
            {
                if (!RsaEncryption.ValidateBase64(_item.RsaPublicKeyBase64, out errorMessage))
                {
                    ShowMessageBox(new MessageBoxParameters
                    {
                        Caption = Title, 
                        MessageText = errorMessage,
                        MessageBoxButton = MessageBoxButton.OK, 
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the whole key with the clipboard text. Unlike ReadPublicKeyFromFile, errors
        /// here are logged and then rethrown to the caller.
        /// </summary>
        private void PastePublicKeyFromClipboard(object o)
        {
            try
            {
                WinApiClipboard.GetText(out var s);
                Item.RsaPublicKeyBase64 = s;
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".PastePublicKeyFromClipboard", e);
                throw;
            }
        }

        /// <summary>
        /// Opens the file dialog on the desktop folder, with the filter text formatted with the
        /// product name. On confirmation, the entire file content replaces the key; it is checked
        /// only later, by Validate.
        /// </summary>
        private void ReadPublicKeyFromFile(object o)
        {
            try
            {
                var cmdParams = new WinApiDialogs.CommonDialogParameters
                {
                    HWndOwner = Handle,
                    Flags = WinApiDialogs.OpenFileDialogDefaultFlags(),
                    Filter = string.Format(Resources.strReadPublicKeyFromFileFilterString, RaConfigStatic.ProductDisplayName),
                    InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Desktop)
                };

                var result = WinApiDialogs.OpenFileDialog(cmdParams);
                if (result)
                {
                    Item.RsaPublicKeyBase64 = File.ReadAllText(cmdParams.FirstSelectedFullFileName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".ReadPublicKeyFromFile", e);
            }
        }

        /// <summary>
        /// DialogResult is set by the OK path before this runs; Cancel leaves it unset.
        /// </summary>
        private void CloseDialog()
        {
            if (OwnerWindowVM != null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow?.Close();
            }
        }

        public override string Title => "Edit Remote Computer properties";
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override bool OkButtonIsDefault => true;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override ResizeMode ResizeMode => ResizeMode.NoResize;
    }
}
