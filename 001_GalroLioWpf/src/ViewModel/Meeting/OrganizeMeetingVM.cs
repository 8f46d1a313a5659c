/*
 * Sets up the meeting invitation dialog by passing the Meeting type and dialog title to
 * GenerateInvitationVMBase. Cancel closes the owning window, or raises OnClosed when the view is
 * hosted inside another view model. The start time and invitation lifetime are seeded from the
 * current clock and the server configuration.
 */
using System;
using System.Linq;
using System.Reflection;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel.Options;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Meeting
{
   [Obfuscation]
   public class OrganizeMeetingVM : GenerateInvitationVMBase
   {
      private ConnectionControlVM _connectionControlVM;

      public ConnectionControlVM ConnectionControlVM
      {
         get { return _connectionControlVM; }
         set
         {
            _connectionControlVM = value;
            OnPropertyChanged("ConnectionControlVM");
         }
      }

      public OrganizeMeetingVM() : base(InvitationType.Meeting, Resources.MeetingInvitationLinkDialog_Title)
      {
         CancelButtonCommand = new CustomCommand(parameter =>
         {
            if (OwnerWindow != null)
            {
               OwnerWindow.Close();
            }
            else if (OwnerWindowVM != null)
            {
               OnClosed();
            }
         });
         // The start is one hour ahead, rounded up to a whole hour. For example, 14:20 becomes
         // 15:20 and then 16:00, while 14:00 becomes 15:00 and stays there.
         StartDateTime = RoundUp(DateTime.Now.AddHours(1), TimeSpan.FromHours(1));
         LifetimeStringValue = RaConfig.Instance.ServerConfig.InvitationLifetime.ToString();
         // First throws if no LifeTimesCollection item has the configured lifetime units.
         LifeTimeItem = OptionsVM.Instance.LifeTimesCollection.First(a => a.TimeUnit == RaConfig.Instance.ServerConfig.InvitationLifetimeUnits);
      }

      private DateTime RoundUp(DateTime dt, TimeSpan d)
      {
         // This is integer ceiling division on ticks: adding d.Ticks - 1 before dividing pushes
         // any remainder up to the next multiple, and the original DateTimeKind is kept.
         return new DateTime((dt.Ticks + d.Ticks - 1) / d.Ticks * d.Ticks, dt.Kind);
      }
   }
}
