using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// A window of one more remote monitor (all monitors in separate windows): it draws that monitor and
    /// sends its input through the main viewer window's session.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class RemoteDesktopSubWindowVM : RemoteDesktopWindowVMBase
    {
        private const string ClsName = nameof(RemoteDesktopSubWindowVM);
        private readonly IRemoteDesktopWindowInternal _main;

        public RemoteDesktopSubWindowVM(IRemoteDesktopWindowInternal main, int monitorIndex) : base(ClsName)
        {
            _main = main;
            MonitorIndex = monitorIndex;
            ToggleScreenResolutionCommand = new TorbeRo.Shared.WPF.CustomCommand(_main.ToggleScreenResolution);
            ToggleMonitorViewCommand = new TorbeRo.Shared.WPF.CustomCommand(o => _main.ToggleMonitorWindow(MonitorIndex));
            CloseWindowCommand = new TorbeRo.Shared.WPF.CustomCommand(o => OwnerWindow?.Hide());
        }

        public int MonitorIndex { get; }

        public void SetTitle() => Title = $"{_main.GetTitleBase()} - {ActiveMonitorTitle()}";

        public override void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            OnLoaded((System.Windows.Window)sender, this);
            IsControlEnabled = _main.GetIsControlEnabled();
            SetTitle();
        }

        public override void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnClosing();
        }

        protected override OutgoingConnection OutgoingConnection => _main.GetOutgoingConnection();

        protected override void OnKeyboardEvent(List<KeyboardBriefInput> keyboardBriefInputs) =>
            _main.GetEventsHandler()?.OnKeyboardEvent(keyboardBriefInputs);

        protected override void OnMouseEvent(int monitorIndex, List<MouseBriefInput> mouseBriefInputs) =>
            _main.GetEventsHandler()?.OnMouseEvent(monitorIndex, mouseBriefInputs);

        public override void OnFilesDropEvent(int monitorIndex, WinApiCommon.PointApi mousePoint, string filesInfo) =>
            _main.GetEventsHandler()?.OnFilesDropEvent(monitorIndex, mousePoint, filesInfo);

        protected override int ActiveMonitorIndex() => MonitorIndex;

        protected override bool GetIsOneMonitorPerWindow() => true;

        protected override ObservableCollection<MonitorParameters> Monitors => _main.GetMonitors();

        protected override void OnSecureDesktopUpdated(bool newValue)
        {
        }

        protected override void OnSetImage(int monitorIndex)
        {
        }

        protected override bool MonitorIndexMatches(int monitorIndex) => monitorIndex == MonitorIndex;

        protected override int BackgroundColorConfigValue
        {
            get => RaConfig.Instance.PersonalizationConfig.RdwBackColor;
            set => RaConfig.Instance.PersonalizationConfig.RdwBackColor = value;
        }

        protected override void OnSystemClose() => OwnerWindow?.Hide();
    }
}
