using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The main window's control (mainControl): the three connection modes of ConnectionControlVM
    /// and the modal controls shown over them.
    /// </summary>
    public partial class ConnectionControl : UserControl
    {
        private readonly ConnectionControlVM _vm;

        public ConnectionControl()
        {
            InitializeComponent();
            _vm = (ConnectionControlVM)DataContext;
            _vm.PropertyChanged += OnVmPropertyChanged;
            ShowMode();
        }

        private void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ConnectionControlVM.ConnectionMode))
                Dispatcher.Invoke(ShowMode);
        }

        private void ShowMode()
        {
            panelControlRemoteComputer.Visibility = _vm.ConnectionMode == ConnectionMode.ControlRemoteComputer ? Visibility.Visible : Visibility.Collapsed;
            panelAllowRemoteControl.Visibility = _vm.ConnectionMode == ConnectionMode.AllowRemoteControl ? Visibility.Visible : Visibility.Collapsed;
            panelOrganizeMeeting.Visibility = _vm.ConnectionMode == ConnectionMode.Meetings ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            var mode = sender == buttonControlRemoteComputer ? ConnectionMode.ControlRemoteComputer
                : sender == buttonAllowRemoteControl ? ConnectionMode.AllowRemoteControl
                : ConnectionMode.Meetings;
            _vm.SetConnectionMode(mode);
        }

        private void ConnectButton_OnClick(object sender, RoutedEventArgs e) => _vm.Connect();
    }
}
