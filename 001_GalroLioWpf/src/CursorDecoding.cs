/*
 * Turns remote cursor descriptions into WPF cursors. Each request carries a cursor index and,
 * optionally, image bytes in either PNG or ICO form, depending on the format chosen at
 * construction. When bytes are present, DecodeToWpf builds a native cursor from them and stores it
 * under that index before looking the index up. Indexes below 14 replace one of the stock WPF
 * cursors; higher ones go into a dictionary. Native cursor handles made along the way are kept in
 * a list until Dispose destroys them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Input;
using GalroLio.Common.Screen;
using GalroLio.CommonHelpers;
using GalroLio.WinApi;
using Microsoft.Win32.SafeHandles;
using CursorInteropHelper=System.Windows.Interop.CursorInteropHelper;

namespace GalroLio.Wpf
{
    public class CursorDecoding : IDisposable
    {
        private const string ClsName = "CursorDecoding";
        /// <summary>
        /// Fourteen slots indexed by cursor number. Their order sets which stock cursor each index
        /// means, and a custom cursor sent for a low index overwrites its slot.
        /// </summary>
        private readonly List<Cursor> _netWpfCursors;
        /// <summary>
        /// Native cursor handles behind every cursor built here. They are wrapped without
        /// ownership, so only Dispose frees them.
        /// </summary>
        private readonly List<SafeFileHandle> _cursorHandlers = [];
        /// <summary>
        /// Cursors for indexes of 14 and above, keyed by index.
        /// </summary>
        private readonly Dictionary<int, Cursor> _customCursors = [];
        private readonly SourceFormat _sourceFormat;
        private bool _disposed;

        public enum SourceFormat
        {
            Icon,
            Png
        }

        public CursorDecoding(SourceFormat sourceFormat)
        {
            const int CursorsMax = 14;
            _netWpfCursors = new List<Cursor>(CursorsMax);
            // SetCount makes the list 14 long with empty entries, so the span below can fill each
            // slot by position.
            CollectionsMarshal.SetCount(_netWpfCursors, CursorsMax);
            Span<Cursor> span = CollectionsMarshal.AsSpan(_netWpfCursors);

            var cursorIndex = 0;
            span[cursorIndex] = Cursors.Arrow;

            cursorIndex++;
            span[cursorIndex] = Cursors.IBeam;

            cursorIndex++;
            span[cursorIndex] = Cursors.Wait;

            cursorIndex++;
            span[cursorIndex] = Cursors.Cross;

            cursorIndex++;
            span[cursorIndex] = Cursors.UpArrow;

            cursorIndex++;
            span[cursorIndex] = Cursors.SizeNWSE;

            cursorIndex++;
            span[cursorIndex] = Cursors.SizeNESW;

            cursorIndex++;
            span[cursorIndex] = Cursors.SizeWE;

            cursorIndex++;
            span[cursorIndex] = Cursors.SizeNS;

            cursorIndex++;
            span[cursorIndex] = Cursors.SizeAll;

            cursorIndex++;
            span[cursorIndex] = Cursors.No;

            cursorIndex++;
            span[cursorIndex] = Cursors.Hand;

            cursorIndex++;
            span[cursorIndex] = Cursors.AppStarting;

            cursorIndex++;
            span[cursorIndex] = Cursors.Help;

            _sourceFormat = sourceFormat;
        }

        public Cursor DecodeToWpf(CursorInfo cursorInfo)
        {
            // Any negative index falls back to the arrow in slot 0.
            if (cursorInfo.CursorIndex < 0)
            {
                return _netWpfCursors[0];
            }

            // A decode failure is only logged, so the lookup below still returns whatever the
            // index already held, or the arrow.
            if (cursorInfo.CustomData != null && cursorInfo.CustomData.Length > 0)
            {
                DecodeCustomCursor(cursorInfo);
            }

            return GetCursor(cursorInfo.CursorIndex);
        }

        private Cursor GetCursor(int index)
        {
            if (index < _netWpfCursors.Count)
            {
                return _netWpfCursors[index];
            }

            // An index that is neither stock nor decoded yet also gets the arrow.
            return _customCursors.TryGetValue(index, out var cursor) ? cursor : _netWpfCursors[0];
        }

        private void SetCursor(int index, Cursor cursor)
        {
            if (index < _netWpfCursors.Count)
            {
                _netWpfCursors[index] = cursor;
            }
            else
            {
                _customCursors[index] = cursor;
            }
        }

        private void DecodeCustomCursor(CursorInfo cursorInfo)
        {
            Cursor? cur = null;
            try
            {
                Point hotSpot;
                Bitmap bitmap;
                // PNG payloads end with two bytes, hotspot X then Y, so each coordinate is limited
                // to 0 to 255. Every byte before them is the image.
                if (_sourceFormat == SourceFormat.Png)
                {
                    // get hotspot
                    var x = cursorInfo.CustomData[cursorInfo.CustomData.Length - 2];
                    var y = cursorInfo.CustomData[cursorInfo.CustomData.Length - 1];
                    hotSpot = new Point(x, y);

                    var pngData = new byte[cursorInfo.CustomData.Length - 2];
                    Array.Copy(cursorInfo.CustomData, 0, pngData, 0, pngData.Length);
                    if (!ImagesHelper.IsPng(cursorInfo.CustomData))
                    {
                        Logger.Warn("CursorDecoding.DecodeCustomCursor invalid png data");
                        return;
                    }
                    
                    using MemoryStream ms = new(pngData);
                    var bitmapTmp = (Bitmap)Bitmap.FromStream(ms);

                    // "normalize" cursor size
                    if (bitmapTmp.Height <= 24)
                    {
                        bitmap = bitmapTmp;
                    }
                    else
                    {
                        // Images taller than 24 pixels are shrunk to 24 high, and the hotspot is
                        // scaled by the same factor. A 48x48 image with hotspot (10, 6) gives
                        // factor 2.0, a 24x24 bitmap and hotspot (5, 3).
                        var factor = bitmapTmp.Height / 24.0;
                        hotSpot = new Point((int)(hotSpot.X / factor), (int)(hotSpot.Y / factor));
                        Size newSize = new((int)(bitmapTmp.Width / factor), (int)(bitmapTmp.Height / factor));
                        bitmap = new Bitmap(newSize.Width, newSize.Height);
                        using Graphics g = Graphics.FromImage(bitmap);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(bitmapTmp, 0, 0, bitmap.Width, bitmap.Height);
                    }
                }
                else
                {
                    // In the ICO/CUR header, bytes 10 and 12 here are read as the low bytes of the
                    // first image's hotspot X and Y. Byte 2, the resource type, is then set to 1
                    // (icon) before the data is loaded with Icon. This edits the caller's array in
                    // place.
                    hotSpot = new Point(cursorInfo.CustomData[10], cursorInfo.CustomData[12]);
                    cursorInfo.CustomData[2] = 1;

                    using MemoryStream memoryStream = new(cursorInfo.CustomData);
                    var ico = new Icon(memoryStream);
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Drawing.Bitmap.FromHicon(nint)' is unsupported on: 'maccatalyst', 'macos'
                    bitmap = Bitmap.FromHicon(ico.Handle);
#pragma warning restore CA1416 // excluding macos which at this destinaton won't be called
                    // Runs the shared transparency correction on the converted bitmap, passing
                    // opaque black as its color.
                    new CorrectTransparency().Execute(bitmap, Color.FromArgb(255, 0, 0, 0));
                }

                // The index is updated only when a cursor was built, so a failure keeps the
                // previous cursor for that index.
                cur = CreateCursor(bitmap, hotSpot);
                if (cur != null)
                {
                    SetCursor(cursorInfo.CursorIndex, cur);
                }
            }
            catch (Exception e)
            {
                Logger.Error("CursorDecoding.DecodeCustomCursor", e);
            }
        }

        /// <summary>
        /// Builds a native cursor from a bitmap. GetIconInfo fills in a structure with the icon's
        /// mask and color bitmaps. The hotspot is written into it, and FIcon false makes
        /// CreateIconIndirect produce a cursor instead of an icon.
        /// </summary>
        private Cursor CreateCursor(Bitmap bitmap, Point hotSpot)
        {
            var iconInfo = new WinApiGraphics.IconInfo();

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Drawing.Bitmap.GetHicon()' is unsupported on: 'maccatalyst', 'macos'
            IntPtr iconHandle = bitmap.GetHicon();
            WinApiGraphics.GetIconInfo(iconHandle, out iconInfo);
#pragma warning restore CA1416 // excluding macos which at this destinaton won't be called

            iconInfo.XHotspot = hotSpot.X;
            iconInfo.YHotspot = hotSpot.Y;
            iconInfo.FIcon = false;

            IntPtr ptr = WinApiGraphics.CreateIconIndirect(ref iconInfo);
            // The cursor holds its own copies, so the icon and the bitmaps GetIconInfo made go now.
            DestroyIcon(iconHandle);
            DeleteObject(iconInfo.HbmMask);
            DeleteObject(iconInfo.HbmColor);
            // Passing false means disposing this wrapper does not close the handle. The handle is
            // recorded so Dispose can call DestroyCursor on it.
            SafeFileHandle handle = new(ptr, false);
            _cursorHandlers.Add(handle);

            // WPF uses the native handle directly, so it must stay valid for as long as this
            // Cursor is shown.
            Cursor? cursor = CursorInteropHelper.Create(handle);

            return cursor;
        }

        /// <summary>
        /// Does the reverse of decoding: saves the icon behind a native handle as ICO bytes, then
        /// writes the hotspot into their header. It returns null for a zero handle or an icon with
        /// zero width or height. It also returns null on a COMException, which is not logged, or on
        /// any other exception, which is logged.
        /// </summary>
        private byte[] GetCustomCursorData(IntPtr handle, Point hotSpot)
        {
            if (handle == IntPtr.Zero) return null;

            try
            {
#pragma warning disable CA1416 // supressed because it is only available in the Cloud.ra.Client.Windows variant and not in the others
                Icon icon = Icon.FromHandle(handle);
#pragma warning restore CA1416 // supressed because it is only available in the Cloud.ra.Client.Windows variant and not in the others
                if (icon.Width == 0 || icon.Height == 0)
                {
                    // safety against invalid data
                    return null;
                }

                byte[] data;
                using (MemoryStream memoryStream = new())
                {
                    icon.Save(memoryStream);
                    data = memoryStream.ToArray();
                }

                ImagesHelper.SetCursorHeader(data, hotSpot);

                return data;
            }
            catch (COMException)
            {
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.GetCustomCursorData", e);
            }

            return null;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyCursor(IntPtr hCursor);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Frees the native cursors. The WPF Cursor objects made from them should no longer be
        /// shown afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                // Each handle is destroyed explicitly, because the SafeFileHandle wrappers were
                // created without ownership and would not close it themselves.
                foreach (var safeFileHandle in _cursorHandlers)
                {
                    DestroyCursor(safeFileHandle.DangerousGetHandle());
                    safeFileHandle.Dispose();
                }

                _cursorHandlers.Clear();
            }
        }
    }
}
