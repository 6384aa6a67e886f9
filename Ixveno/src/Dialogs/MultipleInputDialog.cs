/*
 * Builds a modal dialog from the fields and checkboxes queued by AddInput and AddCheckbox, then
 * runs it through ShowDialog and returns the entered strings. While the window is open, any field
 * property change recomputes whether all fields are valid and enables or disables OK. A field's
 * Confirmed event either closes the dialog or moves focus to the first invalid field. On OK the
 * result lists field values in order, then each checkbox as text; otherwise it is null. The field
 * list is set to null after one run, so each instance serves a single ShowDialog call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixveno.Helpers;

namespace Ixveno.Dialogs;

public partial class MultipleInputDialog : System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Stays null unless OK is clicked, which is how a cancelled or closed dialog reports null to
    /// the caller.
    /// </summary>
    private List<string> m_ReturnValues;

    private List<InputField> m_InputDetails;
    private List<InputCheckbox> m_checkBoxes;


    public MultipleInputDialog()
    {
        this.InitializeComponent();
        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        m_InputDetails = new List<InputField>();
        m_checkBoxes = new List<InputCheckbox>();
        InputFieldsControl.ItemsSource = m_InputDetails;
        InputCheckboxesControl.ItemsSource = m_checkBoxes;

        this.PreviewKeyDown += MultipleInputDialog_PreviewKeyDown;
    }

    private void MultipleInputDialog_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Marking PreviewKeyDown handled stops KeyDown for these keys, leaving confirm and cancel
        // to the fields' KeyUp handling. When a multi-line field exists, Enter passes through so
        // the box can take newlines.
        if (m_InputDetails.Any(input => input.NumberOfLines > 1))
            e.Handled = e.Key == Key.Escape;
        else
            e.Handled = e.Key == Key.Enter || e.Key == Key.Return || e.Key == Key.Escape;
    }

    private bool m_InputValid;

    public bool InputValid
    {
        get { return m_InputValid; }
        set
        {
            m_InputValid = value;
            NotifyPropertyChanged("InputValid");
        }
    }

    private string m_Title;

    public string Title
    {
        get { return m_Title; }
        set
        {
            m_Title = value;
            NotifyPropertyChanged("Title");
        }
    }

    private string m_Description;

    public string Description
    {
        get { return m_Description; }
        set
        {
            m_Description = value;
            NotifyPropertyChanged("Description");
        }
    }

    public List<string> ShowDialog(Window owner, string title, string description, MessageBoxButton buttons = MessageBoxButton.OKCancel)
    {
        return ShowDialog(owner, title, description, buttons, Localization.Localized.AlertOk, Localization.Localized.AlertCancel);
    }

    public List<string> ShowDialog(Window owner, string title, string description, string buttonOkText, string buttonCancelText)
    {
        return ShowDialog(owner, title, description, MessageBoxButton.OKCancel, buttonOkText, buttonCancelText);
    }

    private List<string> ShowDialog(DependencyObject owner, string title, string description, MessageBoxButton buttons, string buttonOkText, string buttonCancelText)
    {
        ButtonOk.Content = buttonOkText;
        ButtonCancel.Content = buttonCancelText;

        if (owner == null)
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        else
        {
            try
            {
                this.Owner = Window.GetWindow(owner);
            }
            catch (System.InvalidOperationException)
            {
                // Fall back to CenterScreen if the owner window can't be found
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        this.TitleBlock.Text = title;
        this.DescriptionBlock.Text = description;
        if (string.IsNullOrEmpty(description))
        {
            this.DescriptionBlock.Visibility = Visibility.Collapsed;
        }

        switch (buttons)
        {
            // OK-only hides Cancel. In both cases OK is the default button, and any other button
            // value is treated like OKCancel.
            case MessageBoxButton.OK:
                ButtonOk.IsDefault = true;
                ButtonCancel.Visibility = Visibility.Collapsed;

                break;
            case MessageBoxButton.OKCancel:
            default:
                ButtonOk.IsDefault = true;
                break;
        }

        m_ReturnValues = null;
        // Handlers are attached only for the duration of the modal ShowDialog call and are
        // detached after it returns.
        m_InputDetails.ForEach(inputField =>
        {
            inputField.PropertyChanged += InputField_PropertyChanged;
            inputField.Confirmed += InputField_Confirmed;
        });

        // Blocks until Button_Click or the window's own close ends the dialog.
        ShowDialog();

        m_InputDetails.ForEach(inputField =>
        {
            inputField.PropertyChanged -= InputField_PropertyChanged;
            inputField.Confirmed -= InputField_Confirmed;
        });

        this.m_InputDetails.Clear();
        this.m_InputDetails = null;
        return m_ReturnValues;
    }

    private void InputField_Confirmed(object sender, bool e)
    {
        if (e)
        {
            // A confirming Enter from one field succeeds only when every field is valid. Otherwise
            // focus jumps to the first invalid one, for example field 2 of 3 when only it fails.
            if (m_InputDetails.All(inputField => inputField.InputValid))
            {
                Button_Click(ButtonOk, new RoutedEventArgs());
            }
            else
            {
                m_InputDetails.First(inputField => !inputField.InputValid).Focus();
            }
        }
        else
        {
            Button_Click(ButtonCancel, new RoutedEventArgs());
        }
    }

    public MultipleInputDialog AddInput(int numberOfLines, string cueBanner = "", string defaultValue = "", ValidationRule validationRule = null, string validationHelpText = "", bool mandatory = true)
    {
        m_InputDetails.Add(new InputField(numberOfLines, cueBanner, defaultValue, validationRule, validationHelpText, mandatory));
        return this;
    }
    public MultipleInputDialog AddCheckbox(string header, bool defaultValue = false)
    {
        m_checkBoxes.Add(new InputCheckbox(header, defaultValue));
        return this;
    }

    private void InputField_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Runs on every property change of any field, including Focus notifications, and sets both
        // the bindable InputValid and the OK button.
        ButtonOk.IsEnabled = this.InputValid = m_InputDetails.All(inputField => inputField.InputValid);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (sender == ButtonOk)
        {
            m_ReturnValues = m_InputDetails.Select(input => input.Value).ToList();
            // Checkbox values follow all field values as bool.ToString text such as "True", so
            // callers index them after the fields.
            m_checkBoxes.ForEach(cb => { m_ReturnValues.Add(cb.Value.ToString()); });
        }
        this.Close();
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Focuses the first field with no default value and leaves focus unset when every field
        // has a default.
        var firstItem = m_InputDetails.FirstOrDefault(field => string.IsNullOrEmpty(field.DefaultValue));

        firstItem?.Focus();
    }
}
