using System;
using System.Windows;
using System.Windows.Controls;
using GalroLio.Common;
using GalroLio.Server;
using GalroLio.Wpf.Controls.Invitations;
using GalroLio.Wpf.Controls.Meeting;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel.Invitations;
using GalroLio.Wpf.ViewModel.Meeting;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The invitation screens of the main window: it makes the generate and organise-meeting views,
    /// hands the engine's answers to them, keeps the invitations handed out in the settings, and asks
    /// the user about an invitation the engine resolved.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class InvitationsService
    {
        private const string ClsName = "InvitationsService";

        private readonly DialogWindowVM _owner;
        private ICoreServerControl _coreServer;
        private GenerateInvitationVM _generateInvitationVm;

        public InvitationsService(DialogWindowVM owner)
        {
            _owner = owner;
        }

        public OrganizeMeetingVM OrganizeMeetingVM { get; private set; }

        /// <summary>
        /// The engine the views generate and delete invitations with; set again at each server start.
        /// </summary>
        public ICoreServerControl CoreServer
        {
            get => _coreServer;
            set
            {
                _coreServer = value;
                OrganizeMeetingVM?.SetClient(value);
            }
        }

        /// <summary>
        /// A meeting's view (organise a meeting) or an invitation's (generate a link, which starts at once).
        /// </summary>
        public UserControl GetControlGenerateInvitation(InvitationType type)
        {
            if (type == InvitationType.Meeting || type == InvitationType.MeetingPerpetual)
            {
                var meetingControl = new OrganizeMeetingControl();
                OrganizeMeetingVM = (OrganizeMeetingVM)meetingControl.DataContext;
                OrganizeMeetingVM.SetClient(_coreServer);
                return meetingControl;
            }
            var control = new GenerateInvitationControl();
            _generateInvitationVm = (GenerateInvitationVM)control.DataContext;
            _generateInvitationVm.SetClient(_coreServer);
            return control;
        }

        /// <summary>
        /// A new invitation is kept in the settings and shown as its link; a refusal shows the error.
        /// </summary>
        public void OnGenerateInvitationResponse(bool result, Invitation invitation, string error)
        {
            WpfHelper.InvokeMethod(() =>
            {
                try
                {
                    GenerateInvitationVMBase vm = invitation != null && invitation.IsMeeting ? OrganizeMeetingVM : _generateInvitationVm;
                    if (vm == null)
                        return;
                    if (!result)
                    {
                        vm.InvitationLink = string.Empty;
                        vm.ShowErrorMessage(error);
                        return;
                    }
                    RaConfig.Instance.ServerConfig.LastInvitationsList.Add(invitation);
                    RaConfig.Instance.Save();
                    vm.InvitationLink = invitation.Link;
                    vm.Invitation = invitation;
                }
                catch (Exception e)
                {
                    Logger.Error(ClsName + ".OnGenerateInvitationResponse", e);
                }
            });
        }

        /// <summary>
        /// An invitation this app is to use, resolved by the engine. True: it is used here (connect to
        /// its server, or, inverted, let its server connect to this machine); false: refused, with
        /// refuseMessage for its server. One typed here is used as it is; one that came from outside
        /// is confirmed by the user first.
        /// </summary>
        public bool OnResolveInvitationResponse(bool result, InvitationDirection direction, DateTime? startDate, DateTime? endDate,
            SioErrorCode errorCode, string errorText, out bool connectToServer, out string refuseMessageCallerString)
        {
            connectToServer = false;
            refuseMessageCallerString = null;
            var isMeeting = StartWithInvitation.Instance.Type == InvitationType.Meeting || StartWithInvitation.Instance.Type == InvitationType.MeetingPerpetual;
            string error = null;
            if (!result)
                error = isMeeting ? Resources.strMeetingInvitationIdNotRecognized : Resources.strInvitationIdNotRecognized;
            else if (startDate.HasValue && startDate.Value > DateTime.Now)
                error = isMeeting ? Resources.strMeetingInvitationIsNotValidUntil : Resources.strInvitationIsNotValidUntil;
            else if (endDate.HasValue && endDate.Value < DateTime.Now)
                error = isMeeting ? Resources.strMeetingInvitationIsExpired : Resources.strInvitationIsExpired;
            if (error != null)
            {
                Logger.Error($"{ClsName}.OnResolveInvitationResponse: {errorCode} {errorText}");
                ShowMessage(string.IsNullOrEmpty(errorText) ? error : error + Environment.NewLine + errorText, MessageBoxImage.Error);
                return false;
            }
            var inverted = direction == InvitationDirection.Inverted;
            if (StartWithInvitation.Instance.Mode == StartWithParameter.StartMode.Client)
            {
                connectToServer = !inverted;
                return true;
            }
            var confirmed = false;
            var connect = false;
            string refusal = null;
            WpfHelper.InvokeMethod(() => confirmed = Confirm(isMeeting, inverted, out connect, out refusal));
            connectToServer = connect;
            refuseMessageCallerString = refusal;
            return confirmed;
        }

        private bool Confirm(bool isMeeting, bool inverted, out bool connectToServer, out string refusalMessage)
        {
            var systemInfo = StartWithInvitation.Instance.ServerSystemInfo ?? new RaSystemInfo();
            UserControl control;
            if (isMeeting)
            {
                control = new ConfirmMeetingInvitationControl();
                ((ConfirmMeetingInvitationVM)control.DataContext).SystemInfo = systemInfo;
            }
            else if (inverted)
            {
                control = new ConfirmRevertedInvitationControl();
                ((ConfirmRevertedInvitationVM)control.DataContext).MainMessage =
                    string.Format(Resources.strInvitationFrom, systemInfo.ComputerName) + Environment.NewLine + Resources.strDoYouAcceptInvitation;
            }
            else
            {
                control = new ConfirmInvitationControl();
                ((ConfirmInvitationVM)control.DataContext).SystemInfo = systemInfo;
            }
            var result = new BaseDialog { UserControl = control, Owner = _owner?.OwnerWindow }.ShowDialog() == true;
            refusalMessage = (control.DataContext as ConfirmRevertedInvitationVM)?.EnterRefusalMessage.RefusalMessage;
            // Accepting a direct invitation connects to its server unless the user chose to be
            // connected to instead.
            connectToServer = result && !inverted && (!(control.DataContext is ConfirmInvitationVM direct) || direct.ConnectToRemoteComputer);
            return result;
        }

        /// <summary>
        /// The invited side refused this machine's invitation.
        /// </summary>
        public void OnInvitationRefusal(string computerName, string refusalMessage)
        {
            var text = string.IsNullOrEmpty(computerName) ? Resources.strRemoteUserRefusedConnection : $"{computerName}: {Resources.strRemoteUserRefusedConnection}";
            ShowMessage(string.IsNullOrEmpty(refusalMessage) ? text : text + Environment.NewLine + refusalMessage, MessageBoxImage.Information);
        }

        private void ShowMessage(string text, MessageBoxImage image)
        {
            WpfHelper.InvokeMethod(() => _owner?.ShowMessageBox(new MessageBoxParameters
            {
                MessageText = text,
                MessageBoxButton = MessageBoxButton.OK,
                MessageBoxImage = image
            }));
        }
    }
}
