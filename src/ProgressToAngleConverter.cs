/*
 * Maps a ProgressBar value to a sweep angle in degrees for a circular progress display. It takes
 * the value and the bar itself so it can read the bar's range.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValteLio
{
    public class ProgressToAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: with Minimum 0, Maximum 100 and value 25, the result is 359.999 × 0.25 =
            // 89.99975; a full bar yields just under 360.
            double data = (double)values[0];

            ProgressBar targetControl = values[1] as ProgressBar;

            // Convert from index 0 to 360 float
            return (359.999 * (data / (targetControl.Maximum - targetControl.Minimum)));
        }

        /// <summary>
        /// One-way binding only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, 
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
