/*
 * Builds the tooltip for the screen chosen for sharing. When a single window is shared it shows
 * that window's title, and otherwise it shows a formatted monitor label. Any value that is not a
 * SelectApplicationControlVM gives an empty string.
 */
using GalroLio.Common;
using GalroLio.Wpf.ViewModel;
using System;
using System.Windows.Data;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public class ToolTipSelectedScreenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var viewModel = value as SelectApplicationControlVM;
            if (viewModel == null)
            {
                return string.Empty;
            }

            if (viewModel.ShareEntireScreen == false)
            {
                // Assumes a window is selected whenever entire-screen sharing is off, since
                // SelectedWindow is dereferenced without a check.
                return viewModel.SelectedWindow.Title;
            }

            // Entire-screen sharing with no chosen monitor yields no tooltip text.
            if (viewModel.SelectedMonitor == null)
            {
                return string.Empty;
            }

            // Index is zero-based and the user sees one-based numbers, so Index 0 shows "1"; the
            // entries of several monitors (negative indexes) show the "multiple" text.
            var monitorNumber = viewModel.SelectedMonitor.Index >= 0 ? (viewModel.SelectedMonitor.Index + 1).ToString() : Properties.Resources.strMultiple;
            // The label is passed as the only format argument, so Index 2 is inserted as "3".
            return string.Format(Properties.Resources.tooltipSelectMonitorToShare, monitorNumber);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
