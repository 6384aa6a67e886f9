/*
 * Defines the code-behind halves of a set of WPF user controls, where most constructors only load
 * their markup. The two group-name views also handle Loaded to put keyboard focus in
 * GroupNameInput once shown, and the rename view additionally selects the field's text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixveno.Views
{
    public partial class NoContent : UserControl
    {
        public NoContent()
        {
            // InitializeComponent is the generated method that loads the control's XAML and
            // connects named elements, so it must run before any named element such as
            // GroupNameInput is touched.
            InitializeComponent();
        }
    }

    public partial class LicenseError : UserControl
    {
        public LicenseError()
        {
            InitializeComponent();
        }
    }

    public partial class DeactivateLicense : UserControl
    {
        public DeactivateLicense()
        {
            InitializeComponent();
        }
    }

    public partial class IncompatibleVersion : UserControl
    {
        public IncompatibleVersion()
        {
            InitializeComponent();
        }
    }

    public partial class InvalidLicenseInfo : UserControl
    {
        public InvalidLicenseInfo()
        {
            InitializeComponent();
        }
    }

    public partial class RenameWorkspaceGroupView : UserControl
    {
        public RenameWorkspaceGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is set on Loaded rather than in the constructor because an element not yet in a
        /// loaded visual tree cannot take keyboard focus.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(GroupNameInput);
            // Selecting the existing text lets the first keystroke replace the whole name instead
            // of appending to it.
            GroupNameInput.SelectAll();
        }
    }

    public partial class CreateWorkspaceGroupView : UserControl
    {
        public CreateWorkspaceGroupView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unlike the rename view, only focus is set; any text in the field stays unselected.
            Keyboard.Focus(GroupNameInput);
        }
    }

    public partial class RemoveWorkspaceGroupView : UserControl
    {
        public RemoveWorkspaceGroupView()
        {
            InitializeComponent();
        }
    }

    public partial class ExpiredProjectLicense : UserControl
    {
        public ExpiredProjectLicense()
        {
            InitializeComponent();
        }
    }

    public partial class NoActivationsLeft : UserControl
    {
        public NoActivationsLeft()
        {
            InitializeComponent();
        }
    }

    public partial class MissingMediaComposer : UserControl
    {
        public MissingMediaComposer()
        {
            InitializeComponent();
        }
    }

    public partial class LicenseProcessing : UserControl
    {
        public LicenseProcessing()
        {
            InitializeComponent();
        }
    }

    public partial class Licensed : UserControl
    {
        public Licensed()
        {
            InitializeComponent();
        }
    }

    public partial class PaidUpdate : UserControl
    {
        public PaidUpdate()
        {
            InitializeComponent();
        }
    }

    public partial class BinLockingError : UserControl
    {
        public BinLockingError()
        {
            InitializeComponent();
        }
    }

    public partial class BinLockingNoVolumes : UserControl
    {
        public BinLockingNoVolumes()
        {
            InitializeComponent();
        }
    }
}
