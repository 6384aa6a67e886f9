/*
 * BasePage code-behind also typed as IWorkspaceImportWizardPage, with no members of its own; the
 * constructor only calls InitializeComponent to build the XAML content.
 */
using System.Windows.Controls;
using Ixveno.WorkspaceImportWizard;

namespace Ixveno.Pages
{
    public partial class WorkspaceImportScanningPage : BasePage, IWorkspaceImportWizardPage
    {
        public WorkspaceImportScanningPage()
        {
            InitializeComponent();
        }
    }
}
