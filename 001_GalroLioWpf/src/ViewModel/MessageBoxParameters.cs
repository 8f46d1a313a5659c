using System;
using System.Windows;
using System.Windows.Input;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// What a message box shows, and, once it is closed, the answer (MessageBoxResult,
    /// DoNotShowInFuture, AutoCompleteFired). ActionOnClose runs after the answer is set.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class MessageBoxParameters
    {
        public string MessageText { get; set; }
        public string Caption { get; set; }
        public MessageBoxButton MessageBoxButton { get; set; } = MessageBoxButton.OK;
        public MessageBoxImage MessageBoxImage { get; set; } = MessageBoxImage.None;
        /// <summary>
        /// Key of an image in BaseDialog.ResourceDictionary, shown instead of MessageBoxImage's.
        /// </summary>
        public string ImageName { get; set; }
        public Window OwnerWindow { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public bool OkButtonIsDefault { get; set; } = true;
        public bool DontUseOkButtonStyle { get; set; }
        public bool CancelButtonIsCancel { get; set; } = true;
        public bool SysCloseButtonIsVisible { get; set; } = true;
        /// <summary>
        /// A further button beside OK and Cancel.
        /// </summary>
        public ButtonParameters Button1 { get; set; }
        public string DoNotShowInFutureText { get; set; }
        /// <summary>
        /// Milliseconds after which the box answers OK by itself; zero never.
        /// </summary>
        public int AutoCompleteMs { get; set; }
        public bool AutoCompleteCountdownIsVisible { get; set; }
        /// <summary>
        /// Countdown text with {0} for the seconds left.
        /// </summary>
        public string AutoCompleteCountdownFormat { get; set; }
        public Action<object> ActionOnClose { get; set; }

        public MessageBoxResult MessageBoxResult { get; set; } = MessageBoxResult.None;
        public bool DoNotShowInFuture { get; set; }
        public bool AutoCompleteFired { get; set; }
    }

    [System.Reflection.Obfuscation]
    public class ButtonParameters
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
    }

    /// <summary>
    /// Message box button and image names.
    /// </summary>
    public static class WpfCaption
    {
        public static class MsgBoxButtons
        {
            public const MessageBoxButton Ok = MessageBoxButton.OK;
            public const MessageBoxButton YesNo = MessageBoxButton.YesNo;
        }

        public static class MsgBoxImage
        {
            public const MessageBoxImage Error = MessageBoxImage.Error;
            public const MessageBoxImage Warning = MessageBoxImage.Warning;
            public const MessageBoxImage Information = MessageBoxImage.Information;
            public const MessageBoxImage Question = MessageBoxImage.Question;
        }
    }
}
