/*
 * Models one text field of a form: layout and validation settings as public fields, the current
 * text in Value, and its validity in InputValid. Each Value assignment validates first and then
 * notifies, so InputValid's notification comes before Value's. Confirm and Focus act on nothing
 * themselves; they signal a view through the Confirmed event and through a PropertyChanged named
 * Focus.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public class InputField : INotifyPropertyChanged
{
    public int NumberOfLines;
    public bool Mandatory;
    public string CueBanner;
    public string DefaultValue;
    public ValidationRule ValidationRule;
    public string ValidationHelpText;

    private string _value;
    private bool _inputValid;

    public event EventHandler<bool> Confirmed;

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public string Value
    {
        get => _value;
        set
        {
            // There is no equality check, so every assignment, even of the same text, validates
            // again and notifies.
            _value = value;
            ValidateInput();
            NotifyPropertyChanged(nameof(Value));
        }
    }
    public bool InputValid
    {
        get => _inputValid;
        set
        {
            if (value != _inputValid)
            {
                _inputValid = value;
                NotifyPropertyChanged(nameof(InputValid));
            }
        }
    }

    public InputField(int numberOfLines, string cueBanner, string defaultValue, ValidationRule validationRule, string validationHelpText, bool mandatory)
    {
        NumberOfLines = numberOfLines;
        CueBanner = cueBanner;
        DefaultValue = defaultValue;
        ValidationRule = validationRule;
        ValidationHelpText = validationHelpText;
        Mandatory = mandatory;
    }

    private void ValidateInput()
    {
        // Without a rule, the field is valid when it has text or is not mandatory.
        var inputValid = !string.IsNullOrEmpty(_value) || !Mandatory;
        // When a rule is set, its result replaces the mandatory check, so an empty mandatory field
        // counts as valid if the rule accepts empty text.
        if (ValidationRule != null)
            inputValid = ValidationRule.Validate(_value, null).IsValid;
        InputValid = inputValid;
    }

    public void Confirm(bool confirmed)
    {
        Confirmed?.Invoke(this, confirmed);
    }

    public void Focus()
    {
        // The property name is used only as a signal; InputFieldControl answers it by moving
        // keyboard focus into its text box.
        NotifyPropertyChanged(nameof(Focus));
    }
}
