/*
 * Exposes two mini-toolbar commands and a bindable ConnectionControlVM reference. The mute command
 * flips RaAudio.Instance.RecordedSoundOutEnabled each time it runs. The volume command passes its
 * command parameter and the RaAudio singleton to MainMenuVM.Instance.ShowVolumeControl.
 */
using System.ComponentModel;
using System.Reflection;
using GalroLio.Common;
using GalroLio.Wpf.Dialogs;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Meeting
{
    [Obfuscation]
    public class MiniToolBarVM : INotifyPropertyChanged
   {
      public CustomCommand ToggleSoundMuteCommand { get; protected set; }
      public CustomCommand ShowVolumeControlCommand { get; protected set; }

      protected virtual void OnPropertyChanged(string propertyName = null)
      {
          // Copying the event to a local before the null check means a handler removed between the
          // check and the call cannot turn the invocation into a null dereference.
          var handler = PropertyChanged;
          if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
      }

      public event PropertyChangedEventHandler PropertyChanged;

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

      public MiniToolBarVM()
      {
         ToggleSoundMuteCommand = new CustomCommand(owner => RaAudio.Instance.RecordedSoundOutEnabled = !RaAudio.Instance.RecordedSoundOutEnabled);
         ShowVolumeControlCommand = new CustomCommand(parameter => MainMenuVM.Instance.ShowVolumeControl(parameter, RaAudio.Instance));
      }
   }
}
