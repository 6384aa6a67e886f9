/*
 * Maps a boolean to Visible or Collapsed and back, with VisibleValue choosing which boolean means
 * Visible; because ProvideValue returns the converter itself, XAML can use it inline without
 * declaring a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenleNex.Win.SharedDependencies.UIComponents.Converters;

public class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
{
    public bool VisibleValue { get; set; }

    public BooleanToVisibilityConverter()
    {
        VisibleValue = true;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and any value that is not a bool count as false, so when VisibleValue is false they
        // yield Visible.
        bool boolean = false;

        if (value is bool)
        {
            boolean = (bool)value;
        }
        else if (value is bool?)
        {
            boolean = (value as bool?).HasValue ? (value as bool?).Value : false;
        }

        return boolean == VisibleValue ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Visibility)
        {
            // Hidden and Collapsed both map back to the opposite of VisibleValue.
            return ((Visibility)value == Visibility.Visible) ? VisibleValue : !VisibleValue;
        }

        return false;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
