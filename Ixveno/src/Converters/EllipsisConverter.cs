using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixveno.Converters;

/// <summary>
/// This class adds an ellipsis (...) to a string. With Position Middle, strings longer than the
/// ConverterParameter are shortened in the middle.
/// USAGE:
/// Text="{Binding SomeString,Converter={converters:EllipsisConverter Position=Middle},ConverterParameter=10}"
/// ConverterParameter is the max string length until it gets cut off
/// </summary>
public class EllipsisConverter : MarkupExtension, IValueConverter
{
    public EllipsisConverter()
    {
        Position = EllipsisPosition.Right;
    }

    public EllipsisPosition Position { get; set; }

    public enum EllipsisPosition
    {
        Left,
        Right,
        Middle
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string stringValue = value as string;
        switch (Position)
        {
            case EllipsisPosition.Middle:
                if (stringValue != null && parameter != null)
                {
                    var length = System.Convert.ToInt32(parameter);
                    if (stringValue.Length > length)
                    {
                        return stringValue.Substring(0, ((length + 3) / 2) - 3) + "..." + stringValue.Substring(
                            stringValue.Length - ((length + 3) / 2) + 3);

                    }
                    else
                    {
                        return value;
                    }

                }
                else
                {
                    return value;
                }
            case EllipsisPosition.Left:
                return "..." + stringValue;
            default:
                return stringValue + "...";
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
