/*
 * View model for a dialog about banned login attempts, reading its unlock time and ban state from
 * the shared RaConfig LoginAttempts object. The constructor wires the OK and Cancel buttons and
 * subscribes to LoginAttempts updates. Each path ends in CloseCommand: OK closes with a true
 * result, while Cancel and a lifted ban close with false. CloseCommand removes the subscription,
 * stores the result, then closes the owner window or raises OnClosed when there is none.
 */
using System;
using System.Windows;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class LoginAttemptsInfoControlVM : DialogWindowVM
    {
        private const string ClsName = "LoginAttemptsInfoControlVM";
        private bool _resetPin = false;
        private bool _resetId = false;

        public LoginAttemptsInfoControlVM()
        {
            OkButtonCommand = new CustomCommand(OkCommand);
            CancelButtonCommand = new CustomCommand(CancelCommand);
            // This subscription is removed only in CloseCommand, so until the dialog closes the
            // shared LoginAttempts object keeps this view model reachable.
            RaConfig.Instance.ServerConfig.Password.LoginAttempts.OnUpdateEventHandler +=
                OnLoginAttemptsUpdate;
        }

        public string UnlockTime
        {
            get
            {
                // Computed on each read from the shared config, not stored; no code here raises
                // PropertyChanged for UnlockTime.
                return RaConfig.Instance.ServerConfig.Password.LoginAttempts.GetUnlockTimeFormatted();
            }
        }

        public bool ResetPin
        {
            get { return _resetPin; }
            set
            {
                _resetPin = value;
                OnPropertyChanged("ResetPin");
            }
        }
        public bool ResetId
        {
            get { return _resetId; }
            set
            {
                _resetId = value;
                OnPropertyChanged("ResetId");
            }
        }

        /// <summary>
        /// Runs on every LoginAttempts update, but closes only once AreBanned reports false;
        /// updates while the ban is still active leave the dialog open.
        /// </summary>
        private void OnLoginAttemptsUpdate(object sender, EventArgs e)
        {
            if (RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned() == false)
            {
                // The close is routed through WpfHelper.InvokeMethod instead of being called
                // directly.
                WpfHelper.InvokeMethod(() => CloseCommand(false), false);
            }
        }

        private void OkCommand(object emptyObject)
        {
            CloseCommand(true);
        }

        private void CancelCommand(object emptyObject)
        {
            CloseCommand(false);
        }

        private void CloseCommand(bool dialogResult)
        {
            // Removed before closing so that a later update does not reach CloseCommand a second
            // time after the dialog is gone.
            RaConfig.Instance.ServerConfig.Password.LoginAttempts.OnUpdateEventHandler -=
                OnLoginAttemptsUpdate;

            DialogResult = dialogResult;
            // Without an owner window, the close is signalled through OnClosed.
            if (OwnerWindow == null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow.Close();
            }
        }

        public override string Title
        {
            get { return Resources.LoginAttemptsInfoDialog_Title; }
        }
        public override Visibility BottomPanelVisibility { get { return Visibility.Visible; } }
        public override Visibility OkButtonVisibility { get { return Visibility.Visible; } }
        /// <summary>
        /// The OK button is labelled for unblocking connections and closes with DialogResult true.
        /// </summary>
        public override string OkButtonText { get { return Resources.btnUnblockConnections_Text; } }
        public override Visibility CancelButtonVisibility { get { return Visibility.Visible; } }
    }
}
