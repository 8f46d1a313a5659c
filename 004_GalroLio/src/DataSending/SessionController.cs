using System.Collections.Concurrent;
using GalroLio.Common;
using GalroLio.FileTransfer.Common;
using GalroLio.CommonHelpers;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using GalroLio.Log;
using GalroLio.CommonHelpers.ExtensionMethods;
using GalroLio.DirectConnection;
using Core;

namespace DataSending
{
    /// <summary>
    /// Host-side controller for one remote support session. Remote input is queued and drained by
    /// the base queue processor, and screen operations are started and stopped under m_lock.
    /// </summary>
    public class SessionController : ActiveQueueProcessor<InputMessage>, ISessionController, IInputState, IDisposable
    {
        private readonly object m_lock = new object();
        /// <summary>
        /// Volatile because input handlers, the queue thread and display events read it without
        /// taking m_lock.
        /// </summary>
        private volatile bool threadStarted = false;

        private const string Tag = "SdSessionControl";
        private readonly SessionEventSink m_impl;
        
        private DisplayConfigurator m_screenViewConfig;

        private readonly ScreenSession m_screenSession;
        private readonly VddController m_desktopScreenGrabber;
        private readonly SecureDesktopHost m_clipboardOperations;
        private DataSendProcessor m_imagesSender;
        private readonly bool m_isSdAgent;
        private readonly EventHandler m_displayChangedHandler;
        private readonly InputBlocker m_mouseInputBlock;

        SessionConfig m_screenConfigRequestParams = new();
        private bool m_disposed;

        public bool IsRunning => threadStarted;

        /// <summary>
        /// Every step runs in one try, so a failure leaves the later fields null and is only
        /// logged. Later calls then depend on their own null checks or their own catch blocks.
        /// </summary>
        public SessionController(bool isSdAgent, SessionEventSink impl)
            : base(0)
        {
            try
            {
                m_impl = impl;
                m_isSdAgent = isSdAgent;
                m_screenSession = new ScreenSession(m_isSdAgent);
                m_mouseInputBlock = new InputBlocker(new MouseInputHandler(MouseEventHandlerLocal), new KeyboardDataHandler(KeyboardEventHandlerLocal), m_isSdAgent ? null : new DragDropHandler(DragDropFilesEventHandlerLocal));
                // The blocker is started on Windows and in every non-agent build. An agent on
                // another OS keeps the blocker but never starts it.
                if (OperatingSystem.IsWindows() || !m_isSdAgent)
                {
                    m_mouseInputBlock?.Start(IntPtr.Zero);
                }
                m_desktopScreenGrabber = ServiceFactory.CreateMonitor();
                if (OperatingSystem.IsWindows())
                {
                    // The hook gets the monitor only through "as", so it receives null when the
                    // monitor does not implement IWindowsInputHook.
                    m_clipboardOperations = new WindowsInputHook(m_desktopScreenGrabber as IWindowsInputHook) { Callback = new WindowsInputHook.HookCallback(MouseEventHandlerLocal) };
                }
                // The delegate is kept in a field so the same instance can be removed later. A new
                // method-group conversion would not match the one that was added.
                m_displayChangedHandler = SystemEvents_DisplaySettingsChanged;
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.Ctor", exception);
            }

        }

        public string GetDisplayConfig()
        {
            // Passing null builds a throwaway configurator that reports the current layout and
            // never applies anything.
            DisplayConfigurator screenConfig = new DisplayConfigurator(null);
            screenConfig.RecreateConfig();
            screenConfig.RemoveUnknownMonitors();
            var currentConfig = screenConfig.ToString();
            SessionLog.Trace($"{Tag}.GetDisplayConfig returned {currentConfig}");
            return currentConfig;
        }
        
        /// <summary>
        /// The payload holds one flag. Null data means a normal start without file-transfer drop
        /// handling.
        /// </summary>
        public void StartSession(byte[] data)
        {
            try
            {
                var dropFileTransfer = false;
                if (data != null)
                {
                    var readData = new PayloadReader(data);
                    dropFileTransfer = readData.ReadBoolean();
                }

                SessionLog.Trace($"{Tag}.Start({dropFileTransfer})");
                StartThreads(dropFileTransfer);
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.Start", exception);
            }
        }

        /// <summary>
        /// With no payload, settings are cleared but resolutions are not restored. With a payload,
        /// clearing follows the restore flag.
        /// </summary>
        public void StopSession(byte[] data)
        {
            try
            {
                var dropFileTransfer = false;
                var restoreScreenSettings = false;
                var clearScreenSettings = true;
                if (data != null)
                {
                    var readData = new PayloadReader(data);
                    dropFileTransfer = readData.ReadBoolean();
                    restoreScreenSettings = readData.ReadBoolean();
                    clearScreenSettings = restoreScreenSettings;
                }
                
                SessionLog.Trace($"{Tag}.Stop({dropFileTransfer}, {restoreScreenSettings}, {clearScreenSettings})");
                StopScreenOperations(dropFileTransfer, restoreScreenSettings);
                if (clearScreenSettings)
                {
                    // Saved monitor arguments are dropped only when the capture exclusion actually
                    // reported that it was cleared.
                    CoreServices.GetCaptureService().ClearExcludeFromCapture(out bool cleared);
                    if (cleared)
                    {
                        DisplayConfigurator.ClearSavedMonitorArguments();
                    }
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.Stop", exception);
            }
        }

        private void StartScreenOperations(bool dropFileTransfer)
        {
            // SetSessionConfig must run first. It is the only place that creates
            // m_screenViewConfig.
            if (m_screenViewConfig == null)
            {
                SessionLog.Error($"{Tag}.StartScreenOperations: missing screen config");
                return;
            }
            try
            {
                lock (m_lock)
                {
                    // Set before the work starts so that input handlers and ProcessElement begin
                    // accepting events right away.
                    threadStarted = true;
                    // Opening the screen session runs in the background without being awaited. The
                    // sender below can start before the open has finished.
                    Task.Run(() =>
                    {
                        // During a file-transfer drop the session is reopened with its current
                        // state instead of being reset.
                        if (dropFileTransfer)
                        {
                            m_screenSession.Reopen(m_screenViewConfig);
                        }
                        else
                        {
                            m_screenSession.Reset();
                            m_screenSession.Open(m_screenViewConfig);
                        }
                    });
                    ApplyInputControlConfig();
                    CoreServices.GetBlackScreenService().Init();
                    if (!m_isSdAgent)
                    {
                        CoreServices.GetDisplayService().AddDisplaySettingsChangedHandler(m_displayChangedHandler);
                    }
                    m_imagesSender = new DataSendProcessor(this);
                    // Only the non-agent side passes the client transmit rectangle.
                    m_imagesSender.Start(true, m_screenConfigRequestParams.UseMultipleMonitors, m_screenViewConfig, m_isSdAgent ? null : m_screenConfigRequestParams.ClientTransmitRect, m_clipboardOperations);
                }
            }
            catch (Exception StartScreenOperationsException)
            {
                SessionLog.Error($"{Tag}.StartScreenOperations", StartScreenOperationsException);
            }
        }
        
        private void StopScreenOperations(bool dropFileTransfer, bool restoreResolution)
        {
            try
            {
                lock (m_lock)
                {
                    // This guard makes stop a no-op when nothing is running, which also lets
                    // StartThreads call it unconditionally.
                    if (!threadStarted)
                    {
                        return;
                    }
                    // Lowered under the lock and before the steps below, so it is lowered even when
                    // stopping throws, and a start that takes the lock next keeps its own flag.
                    threadStarted = false;
                    // A file-transfer drop keeps the display state, black screen and input lock in
                    // place so the session can be reopened with them.
                    if (!dropFileTransfer)
                    {
                        m_screenSession.SetActive(false);
                        if (restoreResolution)
                        {
                            m_screenViewConfig.RestoreMonitorsResolution();
                        }
                        m_desktopScreenGrabber.SetBlackScreen(false);
                        m_mouseInputBlock?.SetInputLocked(false);
                        // Clearing this means the next start needs a fresh SetSessionConfig.
                        m_screenViewConfig = null;
                    }
                    ((IScreenOperations)m_imagesSender).Stop();
                    if (!m_isSdAgent)
                    {
                        CoreServices.GetDisplayService().RemoveDisplaySettingsChangedHandler(m_displayChangedHandler);
                    }
                }
            }
            catch (Exception StopScreenOperationsException)
            {
                SessionLog.Error($"{Tag}.StopScreenOperations", StopScreenOperationsException);
            }
        }
        
        private void StartThreads(bool dropFileTransfer)
        {
            // Stop before start so a repeated start never runs two senders or registers the
            // display handler twice.
            StopScreenOperations(dropFileTransfer, false);
            StartScreenOperations(dropFileTransfer);
        }

        public bool IsActive()
        {
            return m_screenConfigRequestParams.AgentScreenshareSupported;
        }

        public bool CheckFrameReady(int reason)
        {
            return m_impl.PauseThreads(reason);
        }

        /// <summary>
        /// Always reports 1, whatever the sink does with the data.
        /// </summary>
        public int SendData(int cbType, byte[] cbData, int cbDataSize)
        {
            m_impl.SetClipboardData(cbType, cbData, cbDataSize);

            return 1;
        }

        public void NotifyRegionChanged(int socketNumber)
        {
            m_impl.CopyProtocolSocketsData(socketNumber);
        }

        public void UpdateState(InputEventData current, InputEventData previous)
        {
            m_impl.UpdateState(current);
        }

        public void SetMode(int mode)
        {
            m_impl.DropFileTransfer();
        }

        public void Reset()
        {
            m_impl.SwitchBetweenIdAndCtrlAltDelIfNeeded();
        }

        public bool ApplyVddConfig(bool nonDefaultResolutionsUsed, ScreenConfig screenConfig)
        {
            try
            {
                DisplayConfigurator screenConfigHelper = new(m_desktopScreenGrabber);
                return screenConfigHelper.ApplyVddConfig(nonDefaultResolutionsUsed, screenConfig.Vdd.Enabled, screenConfig.Vdd.ClientMonitors);
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.ApplyVddConfig", exception);
                return false;
            }
        }

        public void OnVddConfigApplied()
        {
            try
            {
                if (null != m_desktopScreenGrabber && m_desktopScreenGrabber.IsConnected)
                {
                    m_desktopScreenGrabber.Reset();
                }
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.OnVddConfigApplied", exception);
            }
        }

        public bool ApplySavedMonitorResolutions(ScreenConfig screenConfig)
        {
            try
            {
                DisplayConfigurator screenConfigHelper = new(m_desktopScreenGrabber);
                return screenConfigHelper.ApplyMonitorResoliutions(screenConfig);
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.ApplySavedMonitorResolutions", exception);
                return false;
            }
        }
        
        /// <summary>
        /// Read order must match the writer: short-prefixed config string, restart flag,
        /// config-only flag, then an int-prefixed screen config.
        /// </summary>
        public void SetSessionConfig(byte[] data)
        {
            try
            {
                var readDataParams = new PayloadReader(data);
                m_screenConfigRequestParams = ConfigSerializer<SessionConfig>.Deserialize(readDataParams.ReadString(typeof(short)), true);
                var restartThreads = readDataParams.ReadBoolean();
                var configOnly = readDataParams.ReadBoolean();
                var screenConfigToApply = ScreenConfig.FromString(readDataParams.ReadString(typeof(int)));

                // While a session is running, the existing configurator is reused so its saved
                // monitor state survives the change.
                if (!threadStarted || m_screenViewConfig == null)
                {
                    m_screenViewConfig = new DisplayConfigurator(m_desktopScreenGrabber);
                }

                m_screenViewConfig.ApplyConfig(screenConfigToApply, restartThreads, !m_isSdAgent, out var monitorsCountChanged);
                // Only an idle agent whose primary monitor is active compares sizes. A mismatch
                // with the real primary display triggers a sector rebuild in the background.
                if (!threadStarted && !restartThreads && m_isSdAgent && 
                    m_screenViewConfig.GetActiveMonitorIndexes().Contains(m_screenViewConfig.PrimaryMonitorIndex))
                {
                    var hostPrimaryScreenSize = new MonitorEnumerator().GetPrimaryMonitor().Rect.Size;
                    if (!hostPrimaryScreenSize.Equals(m_screenViewConfig.ActiveMonitorByIndex(m_screenViewConfig.PrimaryMonitorIndex).Size))
                    {
                        SessionLog.Trace($"{Tag}.SetSessionConfig: primary monitor size mismatch detected");
                        _ = Task.Run(ApplySavedResolutions);
                    }
                }

                // When idle, or when only the config was requested, the settings are stored and
                // nothing live is touched.
                if (!threadStarted || configOnly)
                {
                    return;
                }

                // A change in monitor count rebuilds the sectors. Otherwise the running sender and
                // input control are updated in place.
                if (monitorsCountChanged)
                {
                    m_impl.RecreateSectors();
                }
                else
                {
                    ((IScreenOperations)m_imagesSender).ApplyConfig(screenConfigToApply.DrawCursor);
                    ApplyInputControlConfig();
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.SetSessionConfig", exception);
            }
        }

        private void ApplySavedResolutions()
        {
            m_impl.RecreateSectors();
        }

        public void RefreshScreenCapture()
        {
            try
            {
                if (!m_screenConfigRequestParams.UseMultipleMonitors)// backward compatibility: single-screen viewer is used
                {
                    return;
                }
                if (threadStarted && m_imagesSender != null)
                {
                    m_imagesSender.OnActiveMonitorScreenResized();
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.SetSessionConfig", exception);
            }
        }

        /// <summary>
        /// Called from StartScreenOperations and SetSessionConfig, both of which require a non-null
        /// m_screenViewConfig.
        /// </summary>
        private void ApplyInputControlConfig()
        {
            try
            {
                m_desktopScreenGrabber.SetBlackScreen(m_screenViewConfig.InputControl.BlackScreen);
                m_mouseInputBlock?.SetInputLocked(m_screenViewConfig.InputControl.LockInput);
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.RefreshScreenInputControl", exception);
            }
        }

        public void OnMouseData(byte[] data)
        {
            try
            {
                var mouseData = new MouseInputData();
                mouseData.Deserialize(data);
                Enqueue(new InputMessage(mouseData));
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.OnMouseData", exception);
            }
        }

        public void OnKeyboardData(byte[] data)
        {
            try
            {
                var keyboardKeyPressed = new KeyboardInputData();
                keyboardKeyPressed.Deserialize(data);
                Enqueue(new InputMessage(keyboardKeyPressed));
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.OnKeyboardData", exception);
            }
        }
        
        /// <summary>
        /// Runs on the queue thread. Messages that arrive after a stop are dropped silently.
        /// </summary>
        protected override void ProcessElement(InputMessage element)
        {
            if (!threadStarted)
            {
                return;
            }
            // Each message carries exactly one payload, so mouse data is checked first and
            // keyboard data second.
            if (element.MouseData != null)
            {
                ((IScreenOperations)m_imagesSender)?.ProcessMouseMovedData(element.MouseData);
            }
            else if (element.KeyboardData != null)
            {
                ((IScreenOperations)m_imagesSender)?.ProcessKeyboardKeyPressed(element.KeyboardData);
            }
        }

        public void PasteWindowsPassword(byte[] passwordBytes)
        {
            try
            {
                if (threadStarted && m_imagesSender != null)
                {
                    // The password is read as a short-prefixed string.
                    var passwordData = new PayloadReader(passwordBytes);
                    ((IScreenOperations)m_imagesSender).PasteWindowsPassword(passwordData.ReadString(typeof(short)));
                }
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.PasteWindowsPassword", exception);
            }
        }

        private void MouseEventHandlerLocal(object sender, DataEventArgs e)
        {
            try
            {
                if (!threadStarted)
                {
                    return;
                }
                if (m_imagesSender != null)
                {
                    // None events are skipped so that empty events are never forwarded.
                    if (e.Data == MouseEventType.None)
                    {
                        return;
                    }
                    m_imagesSender.Forward(e.Data);
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.MouseEventHandlerLocal", exception);
            }
        }
        
        private void KeyboardEventHandlerLocal(object sender, KeyboardEventArgs e)
        {
            try
            {
                if (!threadStarted)
                {
                    return;
                }

                // While input is locked or the screen is black, local keys never trigger the
                // desktop switch.
                if (m_screenViewConfig.InputControl.LockInput)
                {
                    return;
                }
                if (m_screenViewConfig.InputControl.BlackScreen)
                {
                    return;
                }

                if (e.Payload.Alt)
                {
                    m_impl.SimulateDesktopScreenSwitch();
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.KeyboardEventHandlerLocal", exception);
            }
        }

        private void DragDropFilesEventHandlerLocal(object sender, DragDropFilesEventArgs e)
        {
            try
            {
                if (!threadStarted)
                {
                    return;
                }
                m_impl.ProcessFileTransferRequest(((FileListConverter)AppServices.GetFileListConverter()).Convert(e.FilePathsList));
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.DragDropFilesEventHandlerLocal", exception);
            }
        }

        /// <summary>
        /// This handler is ignored when no config is loaded or when
        /// DisplayConfigurator.IsDbRunning() reports true.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_screenViewConfig == null)
                {
                    return;
                }
                if (DisplayConfigurator.IsDbRunning())
                {
                    return;
                }
                m_desktopScreenGrabber.Reset();

                bool screenConfigChanged = false;
                var screen = new MonitorEnumerator();
                // Sectors are rebuilt when the monitor count changes, or when any active monitor
                // changes size or position.
                if (screen.MonitorsCount != m_screenViewConfig.MonitorsCount)
                {
                    screenConfigChanged = true;
                }
                else
                {
                    foreach (var activeMonitor in m_screenViewConfig.ActiveMonitors)
                    {
                        if (!activeMonitor.Size.Equals(screen.GetActiveMonitor(activeMonitor.Index).Rect.Size))
                        {
                            screenConfigChanged = true;
                            break;
                        }
                        if (!activeMonitor.ScreenRect.Equals(screen.GetActiveMonitor(activeMonitor.Index).Rect))
                        {
                            screenConfigChanged = true;
                            break;
                        }
                    }
                }
                if (screenConfigChanged)
                {
                    m_impl.RecreateSectors();
                }
            }
            catch (Exception exception)
            {

                SessionLog.Error($"{Tag}.SystemEvents_DisplaySettingsChanged", exception);
            }
        }
        
        public void RequestScreenRefresh()
        {
            if (!threadStarted)
            {
                return;
            }
            m_screenSession.SetActive(true);
        }

        public void Dispose()
        {
            // Dispose of unmanaged reesources
            DisposeCore(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls are ignored. The finalizer path skips Stop and the input blocker, but
        /// still shuts down the monitor and clears the capture exclusion.
        /// </summary>
        protected virtual void DisposeCore(bool disposing)
        {
            try
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
                // If disposing is true, dispose all managed resources.
                if (disposing)
                {
                    Stop();
                    m_mouseInputBlock?.Dispose();
                }
                m_desktopScreenGrabber.Shutdown();
                CoreServices.GetCaptureService().ClearExcludeFromCapture(out _);
            }
            catch (Exception exception)
            {
                SessionLog.Error($"{Tag}.Dispose", exception);
            }
        }

        ~SessionController()
        {
            DisposeCore(false);
        }
    }
}
