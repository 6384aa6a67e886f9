/*
 * Maps a boolean or nullable boolean to Visible or Collapsed. VisibleValue chooses which boolean
 * shows the element, so one class covers both normal and inverted use.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixveno.Converters;

public class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
{
    public BooleanToVisibilityConverter()
    {
        VisibleValue = true;
    }

    public bool VisibleValue { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and non-boolean values stay false, so with VisibleValue false they give Visible.
        bool isVisible = false;

        if (value is bool)
        {
            isVisible = (bool)value;
        }
        else if (value is bool?)
        {
            isVisible = (value as bool?).HasValue ? (value as bool?).Value : false;
        }

        return isVisible == VisibleValue ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Visibility)
        {
            return (Visibility)value == Visibility.Visible ? VisibleValue : !VisibleValue;
        }
        else return false;
    }

    /// <summary>
    /// Returns this instance rather than a shared one, so each markup use keeps its own
    /// VisibleValue.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
