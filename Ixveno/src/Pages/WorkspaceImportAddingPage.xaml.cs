/*
 * BasePage code-behind that also implements IWorkspaceImportWizardPage, declaring no members of
 * its own; the constructor only loads its XAML content.
 */
using System.Windows.Controls;
using Ixveno.WorkspaceImportWizard;

namespace Ixveno.Pages
{
    public partial class WorkspaceImportAddingPage : BasePage, IWorkspaceImportWizardPage
    {
        public WorkspaceImportAddingPage()
        {
            InitializeComponent();
        }
    }
}
