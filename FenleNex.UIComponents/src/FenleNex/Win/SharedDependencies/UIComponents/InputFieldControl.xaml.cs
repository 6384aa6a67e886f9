/*
 * Displays an InputField set as DataContext. It copies the model's settings into the text box,
 * writes typed text back into Value, and shows a red border and help text only when the input is
 * invalid and the user has left the box. _isPristine stays true while the box has focus, so errors
 * stay hidden during typing. The model's PropertyChanged drives later updates: InputValid redraws
 * the error state, and Focus moves keyboard focus to the box.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public partial class InputFieldControl : UserControl
{
    private Brush _validationBorderBrush;
    private bool _isPristine = true;

    public InputFieldControl()
    {
        InitializeComponent();
        // Keeps the brush set in XAML for error display, then hides the border until input is
        // found invalid.
        _validationBorderBrush = ValidationBorder.BorderBrush;
        ValidationBorder.BorderBrush = Brushes.Transparent;
        DataContextChanged += InputField_DataContextChanged;
        txtInput.GotKeyboardFocus += TxtInput_GotKeyboardFocus;
        txtInput.LostKeyboardFocus += TxtInput_LostKeyboardFocus;
    }

    void TxtInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Leaving the box ends the pristine state, so the border now shows exactly when the input
        // is invalid. The help text also stays hidden when it is empty.
        _isPristine = false;
        ValidationBorder.BorderBrush = (DataContext as InputField).InputValid || _isPristine? Brushes.Transparent : _validationBorderBrush;
        ValidationHelpText.Visibility = (DataContext as InputField).InputValid || _isPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Hidden : Visibility.Visible;
    }

    void TxtInput_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        // Re-entering the box hides any error, valid or not, until focus leaves again.
        _isPristine = true;
        ValidationBorder.BorderBrush = (DataContext as InputField).InputValid || _isPristine ? Brushes.Transparent : _validationBorderBrush;
        ValidationHelpText.Visibility = (DataContext as InputField).InputValid || _isPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Hidden : Visibility.Visible;
    }

    private void InputField_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is InputField)
        {
            var inputField = DataContext as InputField;
            inputField.PropertyChanged += InputDetails_PropertyChanged;
            // Assigning DefaultValue runs validation. Because the handler is subscribed first, the
            // InputValid change reaches it, but the error stays hidden because the control is
            // still pristine.
            inputField.Value = inputField.DefaultValue;
            txtInput.PlaceHolder = inputField.CueBanner;
            txtInput.Text = inputField.DefaultValue;
            ValidationHelpText.Text = inputField.ValidationHelpText;
            // Places the caret after the prefilled text.
            txtInput.CaretIndex = txtInput.Text.Length;
            // Equal minimum and maximum lines fix the box's height. Only a multi-line field takes
            // Enter as a newline.
            txtInput.MinLines = inputField.NumberOfLines;
            txtInput.MaxLines = inputField.NumberOfLines;
            if (inputField.NumberOfLines > 1)
                txtInput.AcceptsReturn = true;
        }
    }

    private void InputDetails_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "InputValid")
        {
            ValidationBorder.BorderBrush = (sender as InputField).InputValid || _isPristine? Brushes.Transparent : _validationBorderBrush;
            ValidationHelpText.Visibility = (sender as InputField).InputValid || _isPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Hidden : Visibility.Visible;
        }
        else if (e.PropertyName == "Focus")
        {
            Keyboard.Focus(txtInput); 
        }
    }

    /// <summary>
    /// These handlers cast DataContext to InputField, so they assume one is set.
    /// </summary>
    private void TxtInput_KeyUp(object sender, KeyEventArgs e)
    {
        (DataContext as InputField).Value = txtInput.Text;
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            // Enter confirms only a single-line field whose input is valid. Pressing it on an
            // invalid field does nothing.
            if ((DataContext as InputField).NumberOfLines == 1 && (DataContext as InputField).InputValid)
            {
                (DataContext as InputField).Confirm(true);
            }
        }
        else if (e.Key == Key.Escape)
        {
            (DataContext as InputField).Confirm(false);
        }
        // The event is left unhandled, so other handlers further along the route still receive it.
        e.Handled = false;
    }

    /// <summary>
    /// Keeps Value in step with every text change, not only with key-ups.
    /// </summary>
    private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
    {
        (DataContext as InputField).Value = txtInput.Text;
    }
}
