/*
 * Holds the header, message, priority, optional image and optional click action of a notification
 * window. The image is looked up from BaseDialog.ResourceDictionary by name each time Image is
 * read. The cursor hint is derived from whether OpenCommand is set. Cancel closes OwnerWindow.
 */
using System.Reflection;
using System.Windows.Input;
using GalroLio.Wpf.Dialogs;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Notifications
{
   [Obfuscation]
   public class SimpleNotificationVM : DialogWindowVM
   {
      private string _header;

      public string Header
      {
         get { return _header; }
         set
         {
            _header = value;
            OnPropertyChanged("Header");
         }
      }

      private string _message;

      public string Message
      {
         get { return _message; }
         set
         {
            _message = value;
            OnPropertyChanged("Message");
         }
      }

      private NotificationWindowPriority _priority;

      public NotificationWindowPriority Priority
      {
         get { return _priority; }
         set
         {
            _priority = value;
            OnPropertyChanged("Priority");
         }
      }

      private string _imageName;

      public string ImageName
      {
         get { return _imageName; }
         set
         {
            _imageName = value;
            // Notifies "Image" rather than "ImageName" because views bind to the derived Image
            // property, which changes whenever the name does.
            OnPropertyChanged("Image");
         }
      }

      public object Image
      {
         get
         {
            if (_imageName == null)
               return null;
            // A null name yields no image; otherwise the name is used as a resource key on every
            // read.
            return BaseDialog.ResourceDictionary[_imageName];
         }
      }

      private ICommand _openCommand;

      public ICommand OpenCommand
      {
         get { return _openCommand; }
         set
         {
            _openCommand = value;
            OnPropertyChanged("OpenCommand");
            // OpenCommandCursor depends on OpenCommand, so its change is announced here as well.
            OnPropertyChanged("OpenCommandCursor");
         }
      }

      public string OpenCommandCursor
      {
         get
         {
            if(OpenCommand == null)
               return string.Empty;
            // The "Hand" cursor appears only when there is something to open; otherwise an empty
            // string is returned.
            return "Hand";
         }
      }

      private string _openCommandTooltip = string.Empty;

      public string OpenCommandTooltip
      {
         get { return _openCommandTooltip; }
         set
         {
            _openCommandTooltip = value;
            OnPropertyChanged("OpenCommandTooltip");
         }
      }

      public SimpleNotificationVM()
      {
         CancelButtonCommand = new CustomCommand(parameter => OwnerWindow.Close());
      }
   }
}
