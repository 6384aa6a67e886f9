/*
 * Shows a modal window that collects several text entries and checkboxes and returns what was
 * entered as a list of strings. Callers chain AddInput and AddCheckbox, then call a ShowDialog
 * overload. Both lists are bound as ItemsSource in the constructor, so every item must be added
 * before the window is shown. While the window is open, each field's change and confirm events set
 * whether OK is enabled and can close the window. Afterwards the handlers are detached and the
 * field list is cleared and dropped, so one instance serves a single showing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    public partial class MultipleInputDialog : Window
    {
        /// <summary>
        /// Stays null unless OK closes the window, so cancelling or closing from the title bar
        /// returns null.
        /// </summary>
        private List<string> _returnValues;
        private List<InputField> _inputDetails;
        private List<InputCheckbox> _checkBoxes;


        /// <summary>
        /// Set together with ButtonOk.IsEnabled and true only while every field reports InputValid.
        /// </summary>
        private bool _inputValid = false;
        public bool InputValid
        {
            get { return _inputValid; }
            set { _inputValid = value; NotifyPropertyChanged(); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged(); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; NotifyPropertyChanged(); }
        }

        public MultipleInputDialog()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _inputDetails = new List<InputField>();
            _checkBoxes = new List<InputCheckbox>();

            InputFieldsControl.ItemsSource = _inputDetails;
            InputCheckboxesControl.ItemsSource = _checkBoxes;

            PreviewKeyDown += MultipleInputDialog_PreviewKeyDown;
        }

        /// <summary>
        /// Marks Escape, and also Enter unless a field has more than one line, as handled before
        /// focused controls or default-button handling see it. Multi-line fields therefore still
        /// receive Enter.
        /// </summary>
        private void MultipleInputDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_inputDetails.Any(input => input.NumberOfLines > 1))
                e.Handled = e.Key == Key.Escape;
            else
                e.Handled = (e.Key == Key.Enter || e.Key == Key.Return || e.Key == Key.Escape);
        }


        public List<string> ShowDialog(Window owner, string title, string description, MessageBoxButton buttons = MessageBoxButton.OKCancel)
        {
            return ShowDialog(owner, title, description, buttons, Localized.AlertOk, Localized.AlertCancel);
        }

        public List<string> ShowDialog(Window owner, string title, string description, string buttonOkText, string buttonCancelText)
        {
            return ShowDialog(owner, title, description, MessageBoxButton.OKCancel, buttonOkText, buttonCancelText);
        }

        /// <summary>
        /// Core overload. Both public overloads fill in default button texts or default buttons and
        /// end up here.
        /// </summary>
        List<string> ShowDialog(DependencyObject owner, string title, string description, MessageBoxButton buttons, string buttonOkText, string buttonCancelText)
        {
            ButtonOk.Content = buttonOkText;
            ButtonCancel.Content = buttonCancelText;

            if (owner == null)
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            else
            {
                try
                {
                    // If the owner can't be assigned, the window falls back to centering on screen
                    // instead of failing.
                    Owner = Window.GetWindow(owner);
                }
                catch (System.InvalidOperationException)
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
            }


            this.TitleBlock.Text = title;
            this.DescriptionBlock.Text = description;

            if (string.IsNullOrEmpty(description))
            {
                DescriptionBlock.Visibility = Visibility.Collapsed;
            }

            // MessageBoxButton.OK hides Cancel. Every other value, including YesNo, keeps both
            // buttons with OK as the default.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    ButtonOk.IsDefault = true;
                    ButtonCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                default:
                    ButtonOk.IsDefault = true;
                    break;
            }

            // Reset so that only an OK press during this showing produces a list.
            _returnValues = null;

            _inputDetails.ForEach(inputField =>
            {
                inputField.PropertyChanged += InputField_PropertyChanged;
                inputField.Confirmed += InputField_Confirmed;
            });


            // Blocks until Close runs, so the lines below run only after the user has finished.
            ShowDialog();


            _inputDetails.ForEach(inputField =>
            {
                inputField.PropertyChanged -= InputField_PropertyChanged;
                inputField.Confirmed -= InputField_Confirmed;
            });

            // After this, _inputDetails is null, and AddInput or a further ShowDialog on this
            // instance would have no list to use.
            _inputDetails.Clear();
            _inputDetails = null;

            return _returnValues;
        }

        /// <summary>
        /// A confirm of true accepts only when all fields are valid and otherwise moves focus to
        /// the first invalid field. A confirm of false acts like Cancel.
        /// </summary>
        private void InputField_Confirmed(object sender, bool e)
        {
            if (e)
            {
                if (_inputDetails.All(inputField => inputField.InputValid))
                    Button_Click(ButtonOk, new RoutedEventArgs());
                else
                {
                    _inputDetails.First(inputField => !inputField.InputValid).Focus();
                }
            }
            else
            {
                Button_Click(ButtonCancel, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Returns the dialog itself so that calls can be chained. The validation arguments and the
        /// mandatory flag go straight to the new InputField.
        /// </summary>
        public MultipleInputDialog AddInput(
            int numberOfLines,
            string cueBanner = "",
            string defaultValue = "",
            ValidationRule validationRule = null,
            string validationHelpText = "",
            bool mandatory = true
            )
        {
            _inputDetails.Add(new InputField(numberOfLines, cueBanner, defaultValue, validationRule, validationHelpText, mandatory));
            return this;
        }

        public MultipleInputDialog AddCheckbox(string header, bool defaultValue = false)
        {
            _checkBoxes.Add(new InputCheckbox(header, defaultValue));
            return this;
        }

        /// <summary>
        /// Any property change on any field recomputes validity across all fields, not just the
        /// sender.
        /// </summary>
        private void InputField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ButtonOk.IsEnabled = this.InputValid = _inputDetails.All(inputField => inputField.InputValid);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == ButtonOk)
            {
                // Text values come first, in the order they were added, then the checkboxes as
                // bool strings. For example, fields "a" and "b" plus one ticked box give ["a",
                // "b", "True"].
                _returnValues = _inputDetails.Select(input => input.Value).ToList();
                _checkBoxes.ForEach(cb => _returnValues.Add(cb.Value.ToString()));
            }

            this.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Focuses the first field that has no default value. If every field has one, focus is left
        /// where WPF puts it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var firstEmptyField = _inputDetails.FirstOrDefault(field => string.IsNullOrEmpty(field.DefaultValue));
            if (firstEmptyField != null)
            {
                firstEmptyField.Focus();
            }
        }
    }
}
