using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// View model of MessageBoxControl. OK answers OK or Yes, Cancel answers Cancel or No, Button1
    /// runs its own command and closes; the answer goes back into the parameters before their
    /// ActionOnClose runs.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class MessageBoxVM : DialogWindowVM
    {
        private readonly MessageBoxParameters _parameters;
        private readonly bool _hasYesNo;
        private DispatcherTimer _countdownTimer;
        private int _secondsLeft;

        public MessageBoxVM(MessageBoxParameters parameters)
        {
            _parameters = parameters;
            _hasYesNo = parameters.MessageBoxButton is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel;
            Title = parameters.Caption ?? Common.RaConfigStatic.ProductDisplayName;
            OkButtonText = parameters.OkText ?? (_hasYesNo ? Properties.Resources.btnYes_Text : Properties.Resources.btnOk_Text);
            CancelButtonText = parameters.CancelText ?? (_hasYesNo ? Properties.Resources.btnNo_Text : Properties.Resources.btnCancel_Text);
            BottomPanelVisibility = Visibility.Visible;
            OkButtonVisibility = Visibility.Visible;
            CancelButtonVisibility = parameters.MessageBoxButton == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;
            DoNotShowInFutureText = parameters.DoNotShowInFutureText;
            if (parameters.Button1 != null)
            {
                ExtraButtonText = parameters.Button1.Text;
                ExtraButtonVisibility = Visibility.Visible;
                ExtraButtonCommand = new CustomCommand(p =>
                {
                    parameters.Button1.Command?.Execute(p);
                    Answer(MessageBoxResult.None);
                });
            }

            OkButtonCommand = new CustomCommand(p => Answer(_hasYesNo ? MessageBoxResult.Yes : MessageBoxResult.OK));
            CancelButtonCommand = new CustomCommand(p => Answer(_hasYesNo ? MessageBoxResult.No : MessageBoxResult.Cancel));
            Closed += (s, e) =>
            {
                _countdownTimer?.Stop();
                _parameters.DoNotShowInFuture = DoNotShowInFuture;
                _parameters.ActionOnClose?.Invoke(_parameters);
            };
        }

        public string MessageText => _parameters.MessageText;

        public MessageBoxResult MessageBoxResult => _parameters.MessageBoxResult;

        public override bool OkButtonIsDefault => _parameters.OkButtonIsDefault;

        public override ResizeMode ResizeMode => ResizeMode.NoResize;

        public bool DontUseOkButtonStyle => _parameters.DontUseOkButtonStyle;

        public bool CancelButtonIsCancel => _parameters.CancelButtonIsCancel;

        public bool SysCloseButtonIsVisible => _parameters.SysCloseButtonIsVisible;

        /// <summary>
        /// The named image of BaseDialog.ResourceDictionary, else the system icon of the kind.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if (!string.IsNullOrEmpty(_parameters.ImageName))
                    return BaseDialog.ResourceDictionary?[_parameters.ImageName] as ImageSource;
                Icon icon = _parameters.MessageBoxImage switch
                {
                    MessageBoxImage.Error => SystemIcons.Error,
                    MessageBoxImage.Warning => SystemIcons.Warning,
                    MessageBoxImage.Information => SystemIcons.Information,
                    MessageBoxImage.Question => SystemIcons.Question,
                    _ => null
                };
                return icon == null ? null : WpfHelper.IconToImageSource(icon);
            }
        }

        public Visibility ImageVisibility => Image == null ? Visibility.Collapsed : Visibility.Visible;

        public string CountdownText => _parameters.AutoCompleteCountdownIsVisible && !string.IsNullOrEmpty(_parameters.AutoCompleteCountdownFormat)
            ? string.Format(_parameters.AutoCompleteCountdownFormat, _secondsLeft) : null;

        protected override int AutoCompleteMs => _parameters.AutoCompleteMs;

        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            if (AutoCompleteMs <= 0 || !_parameters.AutoCompleteCountdownIsVisible)
                return;
            _secondsLeft = (AutoCompleteMs + 999) / 1000;
            OnPropertyChanged(nameof(CountdownText));
            _countdownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _countdownTimer.Tick += (s, a) =>
            {
                _secondsLeft = Math.Max(0, _secondsLeft - 1);
                OnPropertyChanged(nameof(CountdownText));
            };
            _countdownTimer.Start();
        }

        protected override void AutoComplete()
        {
            _parameters.AutoCompleteFired = true;
            Answer(MessageBoxResult.OK);
        }

        private void Answer(MessageBoxResult result)
        {
            _parameters.MessageBoxResult = result;
            CloseDialog(result is MessageBoxResult.OK or MessageBoxResult.Yes);
        }
    }
}
