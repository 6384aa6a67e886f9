/*
 * Draws twelve rectangles in a turning circle whose size and fill come from three dependency
 * properties. The properties default to 20 by 20 and a grey brush. The XAML binds the grid's
 * size and each rectangle's fill to these properties by element name. Each property is flagged
 * AffectsRender, so changing it forces a re-render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    /// <summary>
    /// Interaction logic for Spinner.xaml
    /// </summary>
    public partial class Spinner : UserControl
    {
        /// <summary>
        /// Opaque grey, so a spinner whose caller sets no colour is still seen.
        /// </summary>
        private static Color m_DefaultValueColor = Colors.Gray;


        #region --[ Dependency Properties ]--
        /// <summary>
        /// Width in whole device-independent units, bound to the grid's Width. The default is 20.
        /// </summary>
        public static readonly DependencyProperty SpinnerWidthProperty = DependencyProperty.RegisterAttached("SpinnerWidth", typeof(int), typeof(Spinner), new FrameworkPropertyMetadata(20, FrameworkPropertyMetadataOptions.AffectsRender, OnSpinnerWidthChanged));

        private static void OnSpinnerWidthChanged(DependencyObject spinner, DependencyPropertyChangedEventArgs eventArgs)
        {
            (spinner as Spinner).SpinnerWidth = (int)eventArgs.NewValue;
        }

        public int SpinnerWidth
        {
            get { return (int)GetValue(SpinnerWidthProperty); }
            set { SetValue(SpinnerWidthProperty, value); }
        }

        /// <summary>
        /// Height counterpart of SpinnerWidth. It also defaults to 20 and is bound to the grid's
        /// Height.
        /// </summary>
        public static readonly DependencyProperty SpinnerHeightProperty = DependencyProperty.RegisterAttached("SpinnerHeight", typeof(int), typeof(Spinner), new FrameworkPropertyMetadata(20, FrameworkPropertyMetadataOptions.AffectsRender, OnSpinnerHeightChanged));

        private static void OnSpinnerHeightChanged(DependencyObject spinner, DependencyPropertyChangedEventArgs eventArgs)
        {
            (spinner as Spinner).SpinnerHeight = (int)eventArgs.NewValue;
        }

        public int SpinnerHeight
        {
            get { return (int)GetValue(SpinnerHeightProperty); }
            set { SetValue(SpinnerHeightProperty, value); }
        }

        /// <summary>
        /// A single default brush instance built from the grey color above. It is used as
        /// the Fill of all twelve rectangles.
        /// </summary>
        public static readonly DependencyProperty SpinnerColorProperty = DependencyProperty.RegisterAttached("SpinnerColor", typeof(SolidColorBrush), typeof(Spinner), new FrameworkPropertyMetadata(new SolidColorBrush(m_DefaultValueColor), FrameworkPropertyMetadataOptions.AffectsRender, OnSpinnerColorChanged));

        private static void OnSpinnerColorChanged(DependencyObject spinner, DependencyPropertyChangedEventArgs eventArgs)
        {
            (spinner as Spinner).SpinnerColor = (SolidColorBrush)eventArgs.NewValue;
        }

        public SolidColorBrush SpinnerColor
        {
            get { return (SolidColorBrush)GetValue(SpinnerColorProperty); }
            set { SetValue(SpinnerColorProperty, value); }
        }
        #endregion

        public Spinner()
        {
            InitializeComponent();
        }
    }
}
