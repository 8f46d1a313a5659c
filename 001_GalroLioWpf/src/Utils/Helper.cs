/*
 * Static helpers for WPF windows and input. CreateArabWin builds and shows a 400×400 window with a
 * right-to-left text block. Once the window has a native handle, it ORs the right-aligned and
 * RTL-reading bits into the window's extended style through NativeWin. NativeWin wraps the user32
 * window-long calls and picks the 32-bit or 64-bit entry point by pointer size. It turns a zero
 * result with a nonzero last error into a Win32Exception. The remaining helpers do a delayed
 * select-all on a TextBox, test for held Ctrl or Shift, and type-test a window for
 * IResizeWindowWP.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace GalroLio.Wpf.Utils
{
    public class Helper
    {
        private const string ClsName = "Helper"; 

        public static void CreateArabWin()
        {
            var win = new Window();
            win.Width = 400;
            win.Height = 400;

            var tb = new TextBlock()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "If the shell language is Hebrew, Arabic, or another language that supports reading-order alignment, "
                        + "the window text is displayed using right-to-left reading-order properties. "
                        + "For other languages, the style is ignored.",
                FlowDirection = System.Windows.FlowDirection.RightToLeft,
                TextWrapping = TextWrapping.Wrap
            };
            win.Content = tb;

            // Loaded is used because WindowInteropHelper.Handle stays IntPtr.Zero until the native
            // window exists, and it does exist by the time Loaded fires after Show.
            win.Loaded += (sender, e) =>
            {
                var window = sender as Window;
                var wndHelper = new WindowInteropHelper(window);

                // Change the extended window style to include right-aligned, right-to-left reading order styles.
                int exStyle = (int)NativeWin.GetWindowLong(wndHelper.Handle, (int)NativeWin.GetWindowLongFields.GWL_EXSTYLE);
                // ORing into the existing value keeps every extended bit already set and only adds
                // 0x1000 | 0x2000 = 0x3000.
                NativeWin.SetWindowLong(wndHelper.Handle, (int)NativeWin.GetWindowLongFields.GWL_EXSTYLE,
                    exStyle | (int)(NativeWin.ExtendedWindowStyles.WS_EX_RIGHT | NativeWin.ExtendedWindowStyles.WS_EX_RTLREADING));
            };

            // Show is modeless, so the method returns right away and the style change happens
            // later, when Loaded fires.
            win.Show();
        }

        public static bool IsResizeWindowWP(Window wnd)
        {
            return wnd is IResizeWindowWP;
        }

        public static class NativeWin
        {
            [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "GetWindowLong")]
            public static extern System.IntPtr GetWindowLong(System.IntPtr hWnd, int nIndex);


            [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
            private static extern System.IntPtr IntSetWindowLongPtr(nint hWnd, int nIndex, IntPtr dwNewLong);

            [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
            private static extern int IntSetWindowLong(nint hWnd, int nIndex, int dwNewLong);

            [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", EntryPoint = "SetLastError")]
            private static extern void SetLastError(int dwErrorCode);

            /// <summary>
            /// Clears the last error, calls the entry point that matches the process bitness, and
            /// returns the previous value. It throws only when both the result is zero and an error
            /// code was recorded.
            /// </summary>
            public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
            {
                // The API does not reset the last error on success, so without this a stale code
                // could combine with a legitimately zero previous value and raise a false
                // exception.
                SetLastError(0);

                IntPtr result;
                int error;
                // A pointer size of 4 means a 32-bit process, where user32 exports only
                // SetWindowLong; SetWindowLongPtr exists there only as a header macro.
                if (IntPtr.Size == 4)
                {
                    // use SetWindowLong
                    int tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                    // The error is read immediately after the call, which SetLastError = true on
                    // the import makes possible, before any other call can overwrite it.
                    error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    result = new IntPtr(tempResult);
                }
                else
                {
                    // use SetWindowLongPtr
                    result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                    error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                }

                // A zero result with error 0 just means the previous value was zero, so both
                // conditions are needed before throwing.
                if ((result == IntPtr.Zero) && (error != 0))
                {
                    throw new System.ComponentModel.Win32Exception(error);
                }

                return result;
            }

            /// <summary>
            /// Goes through ToInt64 and then truncates unchecked to the low 32 bits, so
            /// 0x1_0000_3000 becomes 0x3000, and a small negative value such as -20 stays -20.
            /// </summary>
            private static int IntPtrToInt32(IntPtr intPtr)
            {
                return unchecked((int)intPtr.ToInt64());
            }

            public enum GetWindowLongFields
            {
                GWL_EXSTYLE = (-20),
            }

            [Flags]
            public enum ExtendedWindowStyles
            {
                WS_EX_TOOLWINDOW = 0x00000080,
                WS_EX_RTLREADING = 0x00002000,
                WS_EX_RIGHT = 0x00001000,
            }
        }

        /// <summary>
        /// Must be called on the UI thread, because FromCurrentSynchronizationContext captures that
        /// thread's context and throws when there is none. The 100 ms sleep runs on the thread
        /// pool, then SelectAll runs back on the UI thread. This is fire-and-forget, so nothing
        /// awaits or observes exceptions.
        /// </summary>
        public static void SelectAll(System.Windows.Controls.TextBox control)
        {
            var uiContext = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(100);
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
                .ContinueWith(p =>
                    {
                        control.SelectAll();
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, uiContext);
        }

        /// <summary>
        /// Each check masks out one modifier, so extra modifiers do not matter; for example,
        /// Ctrl+Alt still returns true.
        /// </summary>
        public static bool IsCtrlOrShiftDown()
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                return true;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                return true;
            }

            return false;
        }
    }
}
