/*
 * Dialog view model for entering an invitation ID or, in meeting mode, a meeting ID or remote
 * server ID. SetParameters must run before OK is usable. It sets the mode, title and error text,
 * and builds the OK command, which parses the entry into the given StartWithParameter and closes
 * only on success. Every InvitationLink assignment passes through the mode's validator.
 * LoadLinkFromClipboard can prefill the field, and for a server ID it asks whether to connect at
 * once.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.Utils;
using GalroLio.WinApi;
using TorbeRo.Shared.WPF;
using TorbeRo.Shared;
using TextBox = System.Windows.Controls.TextBox;


namespace GalroLio.Wpf.ViewModel.Invitations
{
    [System.Reflection.Obfuscation]
    public class EnterInvitationVM : DialogWindowVM
    {
        private const string ClsName = nameof(EnterInvitationVM);

        public enum EnterInvitationVMMode
		{
			Invitation,
			Meeting
		}
		/// <summary>
		/// Validation, clipboard filtering and the server-ID check all read this field.
		/// </summary>
		private EnterInvitationVMMode _mode = EnterInvitationVMMode.Invitation;

		private string _invitationLink;
		public string InvitationLink
        {
            get { return _invitationLink; }
            set
            {
                _invitationLink = ValidateInvitationLink(value);
                OnPropertyChanged("InvitationLink");
            }
        }

        /// <summary>
        /// True only in meeting mode when the text is not a meeting ID but is a valid server ID.
        /// The meeting-ID check comes first, so text that passes both checks gives false.
        /// </summary>
        public bool InvitationLinkPointsToRemoteServerId
        {
            get
            {
                if (_mode != EnterInvitationVMMode.Meeting)
                    return false;
                if (Invitation.IsMeetingId(InvitationLink))
                    return false;
                if (RaServerConfig.IsValidId(InvitationLink))
                {
                    return true;
                }
                return false;
            }
        }
        
        public StartWithParameter _startWithParameter;
        /// <summary>
        /// The validator's return value replaces what was typed. Every mode other than Meeting uses
        /// the invitation-ID validator.
        /// </summary>
        private string ValidateInvitationLink(string value)
        {
			if (_mode != EnterInvitationVMMode.Meeting)
			{
				return Invitation.ValidateInvitationId(value);
			}
			else
			{
				return Invitation.ValidateMeetingId(value);
			}
        }

        public override Visibility BottomPanelVisibility
        {
            get{return Visibility.Visible;}
        }

        public override Visibility OkButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public override Visibility CancelButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        private string _errorMessage = Resources.strInvitationLinkIsInvalid;
		/// <summary>
		/// Only Cancel is wired here, so the OK command does not exist until SetParameters runs.
		/// </summary>
		public EnterInvitationVM()
        {
            CancelButtonCommand = new CustomCommand(parameter =>
            {
                DialogResult = false;
                if (OwnerWindowVM != null)
                {
                    OnClosed();
                }
            });
        }

		/// <summary>
		/// Clears the clipboard opt-out so a reused dialog can offer clipboard content again. In
		/// Invitation mode the OK button text is left unchanged.
		/// </summary>
		public void SetParameters(StartWithParameter startWithParameter, EnterInvitationVMMode mode)
		{
            _ignoreClipboardServerId = false;
            _mode = mode;
			switch (mode)
			{
                case EnterInvitationVMMode.Invitation:
                {
                    Title = Resources.strEnterInvitationID_Title;
                    break;
                }
                case EnterInvitationVMMode.Meeting:
                {
                    Title = Resources.mnuJoinMeeting_Header;
                    OkButtonText = Resources.btnJoin_Text;
                    _errorMessage = Resources.strMeetingInvitationIdIsInvalid;
                    break;
                }
            }
			_startWithParameter = startWithParameter;
			// The lambda captures the mode argument, so the command keeps the mode that was in
			// effect when it was built.
			OkButtonCommand = new CustomCommand(parameter =>
            {
                _startWithParameter.InitFromString(InvitationLink);
                // Both defined modes pass this test, so the supplied parameter must be a
                // StartWithInvitation for the cast. Its Type becomes Meeting or Peer.
                if ((mode == EnterInvitationVMMode.Meeting) || (mode == EnterInvitationVMMode.Invitation))
                {
					((StartWithInvitation)_startWithParameter).Type = (mode == EnterInvitationVMMode.Meeting) ? InvitationType.Meeting : InvitationType.Peer;
                }
				_startWithParameter.Mode = StartWithParameter.StartMode.Client;
                // If InitFromString did not accept the text, an error box is shown and the dialog
                // stays open for correction.
                if (!_startWithParameter.Initialized)
                {
                    ShowMessageBox(new MessageBoxParameters
                        { MessageText = _errorMessage, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Error });
                    return;
                }

                DialogResult = true;
                if (OwnerWindowVM != null)
                {
                    OnClosed();
                }
            });
		}

        private bool _ignoreClipboardServerId = false;

        /// <summary>
        /// Prefills only when the field is empty and the user has not declined a server-ID prompt.
        /// dstTextBox must be a TextBox, or the cast fails and the error is logged.
        /// </summary>
        public void LoadLinkFromClipboard(object dstTextBox)
        {
            try
            {
                if (!string.IsNullOrEmpty(InvitationLink))
                {
                    return;
                }

                if (_ignoreClipboardServerId)
                {
                    return;
                }
               
                // The clipboard text is reduced to an ID taken from a link. It is then dropped
                // unless it fits the mode: an invitation ID for Invitation, or a meeting ID or
                // server ID for Meeting.
                WinApiClipboard.GetText(out var clipboardText, true);
                switch (_mode)
                {
                    case EnterInvitationVMMode.Invitation:
                    {
                        clipboardText = Invitation.ExtractIdFromLink(clipboardText);
                        if (!Invitation.IsInvitationId(clipboardText))
                        {
                            clipboardText = null;
                        }

                        break;
                    }
                    case EnterInvitationVMMode.Meeting:
                    {
                        clipboardText = Invitation.ExtractIdFromLink(clipboardText);
                        if (!Invitation.IsMeetingId(clipboardText) && !RaServerConfig.IsValidId(clipboardText))
                        {
                            clipboardText = null;
                        }

                        break;
                    }
                }

                if (string.IsNullOrEmpty(clipboardText))
                {
                    return;
                }

                if (InvitationLink == clipboardText)
                {
                    return;
                }


                Helper.SelectAll((TextBox) dstTextBox);
                if (_mode == EnterInvitationVMMode.Invitation)
                {
                    InvitationLink = clipboardText;
                }
                if (_mode == EnterInvitationVMMode.Meeting)
                {
                    // A meeting ID that is not a server ID is filled in directly. A server ID is
                    // not written to the field here and leads to a prompt instead.
                    if (!RaServerConfig.IsValidId(clipboardText))
                    {
                        InvitationLink = clipboardText;
                        return;
                    }
                       
                    // The question appears 200 ms later. It is built inside WpfHelper.InvokeMethod
                    // because the continuation is not guaranteed to run on the UI thread.
                    Task.Delay(200).ContinueWith(t =>
                        WpfHelper.InvokeMethod(() =>
                        {
                            var mbParams = new MessageBoxParameters
                            {
                                MessageText = "Connect to the remote computer '" + clipboardText + "'?",
                                Caption = Title,
                                MessageBoxButton = MessageBoxButton.YesNo,
                                MessageBoxImage = MessageBoxImage.Question
                            };
                            mbParams.ActionOnClose = parameter =>
                            {
                                // Any answer other than Yes clears the field and sets the opt-out,
                                // so later calls return early until SetParameters runs.
                                if (mbParams.MessageBoxResult != MessageBoxResult.Yes)
                                {
                                    InvitationLink = string.Empty;
                                    _ignoreClipboardServerId = true;
                                    return;
                                }
                                // On Yes, the server ID goes straight into the backing field,
                                // bypassing ValidateMeetingId, and the result is true. The OK
                                // command's parsing does not run on this path.
                                DialogResult = true;
                                if (OwnerWindowVM != null)
                                {
                                    _invitationLink = clipboardText;
                                    OnClosed();
                                }
                            };
                            ShowMessageBox(
                                mbParams);
                        }, false));
                }
            }
            catch (Exception e)
            {
                // Errors, including a failed TextBox cast, are logged under the class and method
                // name and are not rethrown.
                Logger.Error(ClsName + ".LoadLinkFromClipboard", e);
            }
        }
    }
}
