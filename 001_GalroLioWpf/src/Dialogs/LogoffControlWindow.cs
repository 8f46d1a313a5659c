using System;
using System.Windows;
using System.Windows.Interop;

namespace GalroLio.Wpf.Dialogs
{
    /// <summary>
    /// An invisible window of its own that takes Windows' end-of-session query (WM_QUERYENDSESSION)
    /// and hands it to QueryEndSessionWndProc, so the main window's hidden state doesn't matter.
    /// </summary>
    public class LogoffControlWindow : Window
    {
        private const int WmQueryEndSession = 0x0011;

        public HwndSourceHook QueryEndSessionWndProc { get; set; }

        public LogoffControlWindow()
        {
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ShowActivated = false;
            Width = Height = 0;
            Left = Top = -10000;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmQueryEndSession && QueryEndSessionWndProc != null)
                return QueryEndSessionWndProc(hWnd, msg, wParam, lParam, ref handled);
            return IntPtr.Zero;
        }
    }
}
