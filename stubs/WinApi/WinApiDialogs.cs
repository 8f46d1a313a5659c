// Stand-in for GalroLio.WinApi.WinApiDialogs, the app's wrapper of the Win32 common dialogs
// (GetOpenFileName, GetSaveFileName, ChooseColor), which is not in the sources. The Windows Forms
// dialogs do the same work, so this stand-in shows them with the parameters mapped.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GalroLio.WinApi
{
    public static class WinApiDialogs
    {
        [Flags]
        public enum OpenFileNameFlags : uint
        {
            OFN_OVERWRITEPROMPT = 0x2,
            OFN_HIDEREADONLY = 0x4,
            OFN_NOCHANGEDIR = 0x8,
            OFN_ALLOWMULTISELECT = 0x200,
            OFN_PATHMUSTEXIST = 0x800,
            OFN_FILEMUSTEXIST = 0x1000,
            OFN_EXPLORER = 0x80000
        }

        [Flags]
        public enum ChooseColorFlags : uint
        {
            CC_RGBINIT = 0x1,
            CC_FULLOPEN = 0x2,
            CC_ANYCOLOR = 0x100
        }

        /// <summary>
        /// What a file dialog is opened with (owner, title, file name and type, filter "text|*.ext|",
        /// folder) and what it gives back (the chosen files and their folder).
        /// </summary>
        public class CommonDialogParameters
        {
            public IntPtr HWndOwner { get; set; }
            public string DialogTitle { get; set; }
            public string DefFileName { get; set; }
            public string DefExt { get; set; }
            public string Filter { get; set; }
            public OpenFileNameFlags Flags { get; set; }
            public string InitialDir { get; set; }

            public List<string> SelectedFullFileNames { get; } = new List<string>();
            public string FirstSelectedFullFileName => SelectedFullFileNames.FirstOrDefault();
            public string SelectedDir => Path.GetDirectoryName(FirstSelectedFullFileName);
        }

        public static OpenFileNameFlags OpenFileDialogDefaultFlags() =>
            OpenFileNameFlags.OFN_EXPLORER | OpenFileNameFlags.OFN_FILEMUSTEXIST | OpenFileNameFlags.OFN_PATHMUSTEXIST | OpenFileNameFlags.OFN_HIDEREADONLY;

        public static OpenFileNameFlags SaveFileDialogDefaultFlags() =>
            OpenFileNameFlags.OFN_EXPLORER | OpenFileNameFlags.OFN_OVERWRITEPROMPT | OpenFileNameFlags.OFN_PATHMUSTEXIST | OpenFileNameFlags.OFN_HIDEREADONLY;

        public static bool OpenFileDialog(CommonDialogParameters parameters)
        {
            using var dialog = new OpenFileDialog
            {
                Multiselect = parameters.Flags.HasFlag(OpenFileNameFlags.OFN_ALLOWMULTISELECT),
                CheckFileExists = parameters.Flags.HasFlag(OpenFileNameFlags.OFN_FILEMUSTEXIST)
            };
            return Show(dialog, parameters);
        }

        public static bool SaveFileDialog(CommonDialogParameters parameters)
        {
            using var dialog = new SaveFileDialog
            {
                OverwritePrompt = parameters.Flags.HasFlag(OpenFileNameFlags.OFN_OVERWRITEPROMPT)
            };
            return Show(dialog, parameters);
        }

        /// <summary>
        /// color and customColors are COLORREFs (0x00BBGGRR), as the settings keep them.
        /// </summary>
        public static bool ChooseColorDialog(IntPtr owner, ChooseColorFlags flags, ref int color, ref int[] customColors)
        {
            using var dialog = new ColorDialog
            {
                AnyColor = flags.HasFlag(ChooseColorFlags.CC_ANYCOLOR),
                FullOpen = flags.HasFlag(ChooseColorFlags.CC_FULLOPEN),
                CustomColors = customColors ?? new int[16]
            };
            if (flags.HasFlag(ChooseColorFlags.CC_RGBINIT))
                dialog.Color = ColorTranslator.FromWin32(color);
            if (dialog.ShowDialog(Owner(owner)) != DialogResult.OK)
                return false;
            color = ColorTranslator.ToWin32(dialog.Color);
            customColors = dialog.CustomColors;
            return true;
        }

        private static bool Show(FileDialog dialog, CommonDialogParameters parameters)
        {
            dialog.Title = parameters.DialogTitle;
            dialog.FileName = parameters.DefFileName ?? string.Empty;
            dialog.DefaultExt = parameters.DefExt;
            // The Win32 form may end in a separator (or use NULs); Windows Forms wants neither.
            dialog.Filter = (parameters.Filter ?? string.Empty).Replace('\0', '|').Trim('|');
            dialog.InitialDirectory = parameters.InitialDir;
            dialog.CheckPathExists = parameters.Flags.HasFlag(OpenFileNameFlags.OFN_PATHMUSTEXIST);
            dialog.RestoreDirectory = parameters.Flags.HasFlag(OpenFileNameFlags.OFN_NOCHANGEDIR);
            if (dialog.ShowDialog(Owner(parameters.HWndOwner)) != DialogResult.OK)
                return false;
            parameters.SelectedFullFileNames.Clear();
            parameters.SelectedFullFileNames.AddRange(dialog.FileNames);
            return true;
        }

        private static IWin32Window Owner(IntPtr handle) => handle == IntPtr.Zero ? null : new WindowHandle(handle);

        private class WindowHandle : IWin32Window
        {
            public WindowHandle(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
