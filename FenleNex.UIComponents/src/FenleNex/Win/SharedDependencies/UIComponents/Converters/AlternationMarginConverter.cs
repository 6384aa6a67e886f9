/*
 * Turns an ItemsControl alternation index into a left margin, giving every item after index 0 an
 * offset equal to the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace FenleNex.Win.SharedDependencies.UIComponents.Converters
{
    public class AlternationMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, so the binding source has to be an integer such as
            // AlternationIndex.
            int Alternation = (int)value;
            double btnWidth = 0;
            if (parameter != null)
            {
                btnWidth = System.Convert.ToDouble(parameter);
            }

            // For example, index 1 with parameter "40" gives Thickness(40,0,0,0). Index 0, or no
            // parameter, gives a zero margin.
            if (Alternation > 0)
            {
                return new Thickness(btnWidth, 0, 0, 0);
            }
            else
            {
                return new Thickness(0);
            }
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
