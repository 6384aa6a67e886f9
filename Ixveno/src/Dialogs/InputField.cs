/*
 * Holds the state of one text input in the dialog: its settings, the current value and whether
 * that value passes validation. Setting Value reruns validation and then notifies Value;
 * InputValid raises its own change only when the result flips. Confirm and Focus carry no logic of
 * their own and only raise events for listeners to act on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Ixveno.Dialogs;

public class InputField : System.ComponentModel.INotifyPropertyChanged
{
    public int NumberOfLines;
    public bool Mandatory;
    public string CueBanner;
    public string DefaultValue;
    public ValidationRule ValidationRule;
    public string ValidationHelpText;

    public event EventHandler<bool> Confirmed;

    private string m_Value;

    public string Value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            ValidateInput(); NotifyPropertyChanged("Value");
        }
    }

    private bool m_InputValid;

    public bool InputValid
    {
        get { return m_InputValid; }
        set
        {
            if (value != m_InputValid)
            {
                m_InputValid = value;
                NotifyPropertyChanged("InputValid");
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
        this.Mandatory = mandatory;
    }

    private void ValidateInput()
    {
        // Empty input is valid only when the field is optional. A rule can then only turn valid
        // into invalid, and it receives a null culture.
        bool inputValid = !string.IsNullOrEmpty(m_Value) || !Mandatory;
        if (ValidationRule != null)
        {
            inputValid = inputValid && ValidationRule.Validate(m_Value, null).IsValid;
        }

        InputValid = inputValid;
    }

    public void Confirm(bool confirmed)
    {
        Confirmed?.Invoke(this, confirmed);
    }

    public void Focus()
    {
        // Focus is sent as a pseudo property name on PropertyChanged, so listeners must check for
        // the "Focus" name to react.
        this.NotifyPropertyChanged("Focus");
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

}
