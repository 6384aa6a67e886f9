using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixveno.Converters;

public abstract class BaseValueConverter<T> : MarkupExtension, IValueConverter where T : class, new()
{
    #region Variables

    //store the instance of the markup extension
    private static T mConverter;

    #endregion

    #region Methods

    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

    //return the instance of this converter (For STATIC Usage)
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return mConverter ?? (mConverter = new T());
    }

    #endregion
}
