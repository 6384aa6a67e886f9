/*
 * Holds a single string in a Freezable so that it can be declared in XAML and used as a binding
 * source or target.
 */
using System.Windows;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    public class ValueHolder : Freezable
    {
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Value.
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value",
            typeof(string),
            typeof(ValueHolder),
            new PropertyMetadata(OnValuePropertyChanged));


        /// <summary>
        /// Converts the new value with ToString; a null assigned to Value stays null.
        /// </summary>
        static void OnValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ValueHolder).Value = args.NewValue?.ToString();
        }

        /// <summary>
        /// Freezable needs this factory to create new instances when it clones or freezes.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ValueHolder();
        }
    }
}
