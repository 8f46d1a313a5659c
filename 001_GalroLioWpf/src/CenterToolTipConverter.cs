/*
 * Multi-value converter that computes the left offset that centers a tooltip over an element, from
 * the element's width in values[0] and the tooltip's width in values[1]. It returns NaN when any
 * input is unset or on any failure, which is logged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CenterToolTipConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns the difference between original size and new one, divided by 2
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) != null)
                    return Double.NaN;

                if (values[1] == DependencyProperty.UnsetValue)
                    return Double.NaN;

                var width = (double)values[0];
                var toolTipWidth = (double)values[1];

                // Element 200 and tooltip 120 give 100 - 60 = 40; a tooltip wider than the element
                // gives a negative offset.
                return width/2 - toolTipWidth/2;
            }
            catch (Exception x)
            {
                Logger.Error("Error on CenterToolTipConverter", x);
                return Double.NaN;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
