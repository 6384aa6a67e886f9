/*
 * Code-behind that loads the control's markup and adds a Command dependency property, null by
 * default, so callers can attach an ICommand through binding.
 */
using System.Windows;
using System.Windows.Input;

namespace Ixveno.Controls;

public partial class ClosePopup
{
    public ClosePopup()
    {
        InitializeComponent();
    }


    public ICommand Command
    {
        get { return (ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register("Command", typeof(ICommand), typeof(ClosePopup),
            new PropertyMetadata(null));
}
