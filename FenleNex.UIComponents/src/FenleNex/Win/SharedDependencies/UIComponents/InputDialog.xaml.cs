/*
 * Shows a modal prompt for one text value and returns the entered string, or null when it is
 * cancelled or closed. A static ShowDialog clears the shared result, builds the dialog through a
 * chain of constructors, blocks in Window.ShowDialog, and returns what Button_Click stored. The
 * parameterless constructor runs InitializeComponent first, then the content and buttons are set,
 * then any custom captions. Validation runs on load and on each text change, key-up and focus
 * change. It enables OK only for valid input and shows the error only after the box loses focus.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public partial class InputDialog : Window
{
    public bool InputValid 
    {
        get => _inputValid; 
        set {
            _inputValid = value;
            NotifyPropertyChanged(nameof(InputValid));
        } 
    }
    public string Title
    {
        get { return m_Title; }
        set { m_Title = value; NotifyPropertyChanged(nameof(Title)); }
    }
    public string Description 
    {
        get { return m_Description; }
        set { m_Description = value; NotifyPropertyChanged(nameof(Description)); }
    }

    /// <summary>
    /// This path always uses OKCancel and replaces the default captions once the chained
    /// constructor has finished.
    /// </summary>
    private InputDialog(Window owner, string title, string description, string buttonOkText, string buttonCancelText, ValidationRule validationRule = null, string validationHelpText = "", string defaultValue = "", string cueBanner = "", Func<string, string> replaceFunc = null) : 
        this(owner, title, description, validationRule, validationHelpText, defaultValue, cueBanner, replaceFunc, MessageBoxButton.OKCancel)
    {
        ButtonOk.Content = buttonOkText;
        ButtonCancel.Content = buttonCancelText;
    }

    private InputDialog(Window owner, string title, string description = "", ValidationRule validationRule = null, string validationHelpText = "", string defaultValue = "", string cueBanner = "", Func<string, string> replaceFunc = null, MessageBoxButton buttons = MessageBoxButton.OKCancel) : this()
    {
        if (owner == null)
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        else
        {
            // If WPF refuses the given window as owner, the dialog centres on the screen instead.
            try
            {
                Owner = owner;
            }
            catch (System.InvalidOperationException) 
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        TitleBlock.Text = title;
        DescriptionBlock.Text = description;
        txtInput.Text = defaultValue;
        _messageBoxButton = buttons;
        _validationRule = validationRule;
        ValidationHelpText.Text = validationHelpText;
        txtInput.PlaceHolder = cueBanner;
        txtInput.CaretIndex = txtInput.Text.Length;
        _replaceFunc = replaceFunc;

        if (string.IsNullOrEmpty(description))
            DescriptionBlock.Visibility = Visibility.Collapsed;
        // Both cases make OK the default button. The OK-only case also hides Cancel, and
        // _messageBoxButton then makes Escape and an invalid Enter do nothing.
        switch (buttons)
        {
            case MessageBoxButton.OK:
                ButtonOk.IsDefault = true;
                ButtonCancel.Visibility= Visibility.Collapsed;
                break;
            case MessageBoxButton.OKCancel:
            default:
                ButtonOk.IsDefault = true;
                break;
        }
    }

    public InputDialog()
    {
        InitializeComponent();
        // The default is to centre on the owner; the chained constructor switches to screen
        // centring when there is no usable owner.
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        _validationBorderBrush = ValidationBorder.BorderBrush;
        txtInput.Focus();
        txtInput.GotKeyboardFocus += TxtInput_GotKeyboardFocus;
        txtInput.LostKeyboardFocus += TxtInput_LostKeyboardFocus;
    }
    
    private bool _isPristine = true;

    private void TxtInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _isPristine = false;
        ValidateInput(txtInput.Text);
    }

    void TxtInput_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        _isPristine = true;
        ValidateInput(txtInput.Text);
    }
    
    public static string ShowDialog(Window owner, string title, string description, string buttonOkText, string buttonCancelText, ValidationRule validationRule = null, string validationHelpText = "", string defaultValue = "", string cueBanner = "", Func<string, string> replaceFunc = null)
	{
        // Clearing the result first makes a cancel or window close return null rather than an
        // earlier answer. The result and dialog fields are static, so all dialogs share them.
        _returnValue = null;
        // Window.GetWindow resolves the window that contains the owner.
        _inputDialog = new InputDialog(owner == null ? null : Window.GetWindow(owner), title, description, buttonOkText, buttonCancelText, validationRule, validationHelpText, defaultValue, cueBanner, replaceFunc);
        _inputDialog.ShowDialog();
        return _returnValue;
	}

    public static string ShowDialog(DependencyObject owner, string title, string description = "", System.Windows.Controls.ValidationRule validationRule = null, string validationHelpText = "", string defaultValue = "", string cueBanner = "", Func<string, string> replaceFunc = null, MessageBoxButton buttons = MessageBoxButton.OKCancel)
	{
        _returnValue = null;
        _inputDialog = new InputDialog(owner == null ? null : Window.GetWindow(owner), title, description, validationRule, validationHelpText, defaultValue, cueBanner, replaceFunc, buttons);
        _inputDialog.ShowDialog();
        return _returnValue;
	}

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Only OK stores the text; Cancel leaves the result null.
        if (sender == ButtonOk)
        {
            _returnValue = txtInput.Text;
        }
        // When the static reference is unset, the handler closes this instance instead.
        if (_inputDialog == null)
            _inputDialog = this;
        _inputDialog.Close();
        _inputDialog = null;
    }

    private static InputDialog _inputDialog;
    private static string _returnValue;
    private static MessageBoxButton _messageBoxButton;
    private ValidationRule _validationRule;
    private Func<string, string> _replaceFunc;
    bool _inputValid;
    /// <summary>
    /// The field is static, but every constructor copies it again from that instance's XAML border.
    /// </summary>
    private static Brush _validationBorderBrush;

    private string m_Title;
    private string m_Description;

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void TxtInput_KeyUp(object sender, KeyEventArgs e)
    {
        var valid = false;

        if (_replaceFunc != null)
        {
            // Keeps the caret in place across the rewrite. For example, if "1234" is formatted to
            // "12-34" with the caret at the end (4), the caret moves to the new end (5); otherwise
            // it keeps its old index.
            var index = txtInput.SelectionStart; ;
            var atEnd = index == txtInput.Text.Length;
            txtInput.Text = _replaceFunc(txtInput.Text);
            txtInput.SelectionStart = atEnd ? txtInput.Text.Length : index;
        }

        valid = ValidateInput(txtInput.Text);

        // A valid Enter accepts. An invalid Enter cancels the dialog, which then returns null,
        // unless only OK is shown, in which case the dialog stays open.
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            if (valid)
            {
                Button_Click(ButtonOk, new RoutedEventArgs());
            }
            else if (_messageBoxButton == MessageBoxButton.OKCancel)
            {
                Button_Click(ButtonCancel, new RoutedEventArgs());
            }
        } 
        if (e.Key == Key.Escape && _messageBoxButton == MessageBoxButton.OKCancel)
        {
            Button_Click(ButtonCancel, new RoutedEventArgs());
        }
    }

    private bool ValidateInput(string input)
    {
        // Without a rule, only empty input is invalid. A rule's result replaces that check, and
        // InputValid is updated only when a rule exists.
        var valid = !string.IsNullOrEmpty(input);
        if (_validationRule != null) 
        {
            valid = _validationRule.Validate(input, null).IsValid;
            InputValid = valid;
        }
        // While the box is pristine, the border and help text stay hidden even for invalid input.
        ValidationBorder.BorderBrush = valid || _isPristine ? Brushes.Transparent : _validationBorderBrush;
        ValidationHelpText.Visibility = valid || _isPristine? Visibility.Hidden : Visibility.Visible;
        // OK is disabled by invalid input even while the error display is hidden.
        ButtonOk.IsEnabled = valid;
        return valid;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The first check disables OK at once for an invalid default value, without showing an
        // error yet.
        ValidateInput(txtInput.Text);
    }

    private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
    {
        ValidateInput(txtInput.Text);
    }
}
