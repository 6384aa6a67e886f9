/*
 * Measures strings as rendered WPF text in a normal-style typeface of the given family and size,
 * then returns the largest width or height plus a fixed adjustment, for sizing elements to fit
 * their longest or tallest label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FenleNex.Win.SharedDependencies.Utilities.Font;

public static class FontHelper
{
    public static double GetMaxTextWidth(FontFamily fontFamily, int fontSize, IEnumerable<string> buttonText, int adj)
    {
        // A null or empty sequence gives 0 without adding adj, because Max throws on an empty
        // sequence.
        if (buttonText is null || buttonText.Count() == 0)
        {
            return 0;
        }

        // For example, widths 40 and 55 with adj 10 give 65; adj is added once to the maximum, not
        // to each string.
        return buttonText.Max(s => new FormattedText(
            s,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
            fontSize,
            Brushes.Black,
            new NumberSubstitution(),
            TextFormattingMode.Ideal).Width) + adj;
    }

    public static double GetMaxTextHeight(FontFamily fontFamily, int fontSize, IEnumerable<string> buttonText, int adj)
    {
        if (buttonText is null || buttonText.Count() == 0)
        {
            return 0;
        }

        return buttonText.Max(s => new FormattedText(
            s,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
            fontSize,
            Brushes.Black,
            new NumberSubstitution(),
            TextFormattingMode.Ideal).Height) + adj;
    }
}
