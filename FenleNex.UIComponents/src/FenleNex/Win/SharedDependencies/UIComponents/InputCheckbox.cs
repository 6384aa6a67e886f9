/*
 * Holds a labelled boolean for a form and raises PropertyChanged only when the header or value
 * really changes, so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public class InputCheckbox : INotifyPropertyChanged
{
    private string _header;
    private bool _value;

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public string Header
    {
        get => _header;
        set
        {
            // Assigning the current value again is ignored, so no redundant change notification is
            // raised.
            if (value != _header)
            {
                _header = value;
                NotifyPropertyChanged(nameof(Header));
            }
        }
    }
    public bool Value
    {
        get => _value;
        set
        {
            if (value != _value)
            {
                _value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }
    }

    /// <summary>
    /// The constructor goes through the setters, but no listener can be attached yet, so these
    /// assignments notify no one.
    /// </summary>
    public InputCheckbox(string header, bool defaultValue)
    {
        Header = header;
        Value = defaultValue;
    }
}
