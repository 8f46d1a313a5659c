using System.Reflection;
using GalroLio.Wpf.ViewModel.Invitations;

namespace GalroLio.Wpf.ViewModel.Meeting
{
   /// <summary>
   /// Adds nothing to ConfirmInvitationVMBase. It is a distinct type for meeting invitations.
   /// </summary>
   [Obfuscation]
   public class ConfirmMeetingInvitationVM : ConfirmInvitationVMBase
   {
   }
}
