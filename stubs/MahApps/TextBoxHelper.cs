// Stand-in for MahApps.Metro's TextBoxHelper (not served here): only SetWatermark, which the program's
// InputFieldControl calls. The cue text is drawn over the empty text box and goes once text is
// typed. See the README, stand-ins.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TextBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null, OnWatermarkChanged));

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox textBox)
            {
                return;
            }
            if (textBox.IsLoaded)
            {
                AddWatermark(textBox);
            }
            else
            {
                textBox.Loaded += (_, _) => AddWatermark(textBox);
            }
        }

        private static void AddWatermark(TextBox textBox)
        {
            var layer = AdornerLayer.GetAdornerLayer(textBox);
            if (layer == null)
            {
                return;
            }
            var adorner = layer.GetAdorners(textBox)?.OfType<WatermarkAdorner>().FirstOrDefault();
            if (adorner == null)
            {
                adorner = new WatermarkAdorner(textBox);
                layer.Add(adorner);
                textBox.TextChanged += (_, _) => adorner.InvalidateVisual();
            }
            adorner.InvalidateVisual();
        }

        private sealed class WatermarkAdorner : Adorner
        {
            private readonly TextBox _textBox;

            public WatermarkAdorner(TextBox textBox) : base(textBox)
            {
                _textBox = textBox;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var watermark = (string)_textBox.GetValue(WatermarkProperty);
                if (!string.IsNullOrEmpty(_textBox.Text) || string.IsNullOrEmpty(watermark))
                {
                    return;
                }
                var text = new FormattedText(watermark, CultureInfo.CurrentCulture, _textBox.FlowDirection,
                    new Typeface(_textBox.FontFamily, _textBox.FontStyle, _textBox.FontWeight, _textBox.FontStretch),
                    _textBox.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(_textBox).PixelsPerDip);
                var left = _textBox.BorderThickness.Left + _textBox.Padding.Left + 2;
                var top = _textBox.BorderThickness.Top + _textBox.Padding.Top + 1;
                drawingContext.DrawText(text, new Point(left, top));
            }
        }
    }
}
