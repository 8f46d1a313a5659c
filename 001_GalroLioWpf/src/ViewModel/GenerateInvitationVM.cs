/*
 * GenerateInvitationVM is the dialog view model for normal invitations. It adds an
 * advanced-settings toggle, a generate/delete tab switch and an ActiveInvitations list kept in
 * step with the server config's LastInvitationsList. The constructor seeds the lifetime fields
 * from the server config and fills the list from stored invitations. It then subscribes to
 * LinkGenerated, so each invitation the base class publishes is appended. Deleting removes the
 * entry from config, saves it, updates the list, asks the server to delete it and clears the shown
 * link if it was the deleted one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.Wpf.ViewModel.Options;
using GalroLio.Wpf.Properties;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class GenerateInvitationVM: GenerateInvitationVMBase
    {
        Visibility _advancedSettingsVisibility = Visibility.Collapsed;

        public Visibility AdvancedSettingsVisibility
        {
            get { return _advancedSettingsVisibility; }
            set { _advancedSettingsVisibility = value; OnPropertyChanged("AdvancedSettingsVisibility"); }
        }

        public CustomCommand ShowAdvancedSettingsCommand { get; private set; }        

        private TabMode _tabMode;
        public ObservableCollection<RaInvitationConfigInfo> ActiveInvitations { get; private set; }
        public ICommand DeleteInvitationCommand { get; set; }
        public GenerateInvitationVM() : base(InvitationType.Normal, Properties.Resources.InvitationLinkDialog_Title)
        {
            ShowAdvancedSettingsCommand = new CustomCommand(parameter =>
                AdvancedSettingsVisibility = ((AdvancedSettingsVisibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible));

            LifetimeStringValue = RaConfig.Instance.ServerConfig.InvitationLifetime.ToString();
            // First throws if no entry in LifeTimesCollection has the configured lifetime units,
            // so the options collection must contain that unit.
            LifeTimeItem = OptionsVM.Instance.LifeTimesCollection.First(a => a.TimeUnit == RaConfig.Instance.ServerConfig.InvitationLifetimeUnits);
            DeleteInvitationCommand = new CustomCommand(DeleteInvitationInternal);

            InitActiveInvitations();
            // The base Invitation setter raises this with the invitation as sender and only for
            // non-null values. The Contains check keeps the list free of duplicates when the same
            // invitation is published again.
            LinkGenerated += (sender, args) =>
                             {
                                 var newInvitation = RaConfig.Instance.ServerConfig.LastInvitationsList.GetItem((Invitation)sender);
                                 if (newInvitation != null && !ActiveInvitations.Contains(newInvitation))
                                 {
                                    ActiveInvitations.Add(newInvitation);
                                 }
                             };
        }

        public bool GenerateMode
        {
            get { return _tabMode == TabMode.modeGenerate; }
            set
            {
                // Assigning false leaves the mode unchanged; only true switches tabs. Both flags
                // are notified so that both radio-style bindings refresh.
                if (value)
                {
                    _tabMode = TabMode.modeGenerate;
                }                
                OnPropertyChanged("GenerateMode");
                OnPropertyChanged("DeleteMode");
                // BorderThickness is derived from GenerateMode, so it is re-notified here.
                OnPropertyChanged("BorderThickness");
            }
        }
        public bool DeleteMode
        {
            get { return _tabMode == TabMode.modeDelete; }
            set
            {
                if (value)
                {
                    _tabMode = TabMode.modeDelete;
                }
                OnPropertyChanged("GenerateMode");
                OnPropertyChanged("DeleteMode");
            }
        }
        /// <summary>
        /// The generate tab gets a right border only; the delete tab gets left and right borders.
        /// </summary>
        public Thickness BorderThickness { get { return GenerateMode ? new Thickness(0, 0, 1, 0) : new Thickness(1, 0, 1, 0); } }

        enum TabMode
        {
            modeGenerate,
            modeDelete
        }
        private void InitActiveInvitations()
        {
            ActiveInvitations = new ObservableCollection<RaInvitationConfigInfo>();
            foreach (var invitation in RaConfig.Instance.ServerConfig.LastInvitationsList.Items)
            {
                // Expired invitations and perpetual meeting invitations are left out of the list.
                if (!invitation.Expired && invitation.Type != InvitationType.MeetingPerpetual)
                    ActiveInvitations.Add(invitation);
            }
        }
        /// <summary>
        /// The parameter must be a RaInvitationConfigInfo, or the cast throws. The config entry is
        /// removed and saved before the UI list changes and before the server is told.
        /// </summary>
        public void DeleteInvitationInternal(object parameter)
        {
            var invitation = (RaInvitationConfigInfo)parameter;
            RaConfig.Instance.ServerConfig.LastInvitationsList.Remove(invitation);
            RaConfig.Instance.Save();

            ActiveInvitations.Remove(invitation);

            // The server is given a new Invitation built from the stored Id. The same object is
            // compared with the current Invitation to decide whether the displayed link belongs to
            // the deleted invitation.
            var inv = new Invitation(InvitationType.Normal, invitation.Id);
            DeleteInvitation(inv);

            if (Invitation != null && Invitation.Equals(inv))
            {
                // Clearing Invitation raises no LinkGenerated because the value is null. Setting
                // GenerateParametersActual to true here marks the now-empty link as current rather
                // than stale.
                Invitation = null;
                InvitationLink = null;
                GenerateParametersActual = true;
            }
        }

    }
}
