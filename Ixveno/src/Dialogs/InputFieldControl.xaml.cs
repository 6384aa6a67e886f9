/*
 * Code-behind that shows one InputField in a text box and copies typed text back into it. An
 * invalid field is marked with a border brush and help text. Both stay hidden while the box has
 * focus, since a focused box counts as pristine until it loses focus. Enter confirms a valid
 * single-line field, and Escape cancels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixveno.Dialogs;

public partial class InputFieldControl
{
    private Brush m_ValidationBorderBrush;
    /// <summary>
    /// Starts true so nothing is flagged before the user first leaves the box. Gaining focus sets
    /// it back to true and losing focus sets it to false.
    /// </summary>
    private bool m_IsPristine = true;

    public InputFieldControl()
    {
        this.InitializeComponent();
        // The brush from markup is kept as the error brush, and the border stays transparent until
        // validation fails.
        this.m_ValidationBorderBrush = this.ValidationBorder.BorderBrush;
        this.ValidationBorder.BorderBrush = Brushes.Transparent;
        this.DataContextChanged += this.InputField_DataContextChanged;
        this.txtInput.GotKeyboardFocus += this.TxtInput_GotKeyboardFocus;
        this.txtInput.LostKeyboardFocus += TxtInput_LostKeyboardFocus;
    }

    private void TxtInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        this.m_IsPristine = false;
        this.ValidationBorder.BorderBrush = (this.DataContext as InputField).InputValid || m_IsPristine ? Brushes.Transparent : m_ValidationBorderBrush;
        ValidationHelpText.Visibility = (this.DataContext as InputField).InputValid || m_IsPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Collapsed : Visibility.Visible;
    }

    private void TxtInput_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        this.m_IsPristine = true;
        this.ValidationBorder.BorderBrush = (this.DataContext as InputField).InputValid || m_IsPristine ? Brushes.Transparent : m_ValidationBorderBrush;
        ValidationHelpText.Visibility = (this.DataContext as InputField).InputValid || m_IsPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Collapsed : Visibility.Visible;
    }

    private void InputField_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (this.DataContext is InputField)
        {
            InputField i = this.DataContext as InputField;
            i.PropertyChanged += this.InputDetails_PropertyChanged;
            // The handler is attached first, so setting Value to the default runs validation and
            // the border update for the initial text.
            i.Value = i.DefaultValue;
            MahApps.Metro.Controls.TextBoxHelper.SetWatermark(this.txtInput, i.CueBanner);
            this.txtInput.Text = i.DefaultValue;
            this.ValidationHelpText.Text = i.ValidationHelpText;
            this.txtInput.CaretIndex = this.txtInput.Text.Length;
            this.txtInput.MinLines = i.NumberOfLines;
            this.txtInput.MaxLines = i.NumberOfLines;
            // Multi-line fields accept Return as a newline, which is why Enter confirms only
            // single-line fields below.
            if (i.NumberOfLines > 1)
            {
                this.txtInput.AcceptsReturn = true;
            }
        }
    }

    private void InputDetails_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "InputValid")
        {
            this.ValidationBorder.BorderBrush = (sender as InputField).InputValid || m_IsPristine ? Brushes.Transparent : m_ValidationBorderBrush;
            ValidationHelpText.Visibility = (sender as InputField).InputValid || m_IsPristine || string.IsNullOrEmpty(ValidationHelpText.Text) ? Visibility.Collapsed : Visibility.Visible;
        }
        else if (e.PropertyName == "Focus")
        {
            Keyboard.Focus(txtInput);
        }
    }

    private void TxtInput_KeyUp(object sender, KeyEventArgs e)
    {
        (this.DataContext as InputField).Value = txtInput.Text;
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            // Confirm(true) is sent only for valid single-line fields. The dialog checks all
            // fields again before it closes.
            if ((this.DataContext as InputField).NumberOfLines == 1 && (this.DataContext as InputField).InputValid)
            {
                (this.DataContext as InputField).Confirm(true);
            }
        }
        else if (e.Key == Key.Escape)
        {
            (this.DataContext as InputField).Confirm(false);
        }

        // Leaving the event unhandled lets it keep bubbling to parent elements.
        e.Handled = false;
    }

    private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
    {
        (this.DataContext as InputField).Value = txtInput.Text;
    }
}
