/*
 * Implements IWorkspaceImportWizardPage on a BasePage without adding members; its constructor only
 * builds the XAML-defined content.
 */
using System.Windows.Controls;
using Ixveno.WorkspaceImportWizard;

namespace Ixveno.Pages
{
    public partial class WorkspaceImportListPage : BasePage, IWorkspaceImportWizardPage
    {
        public WorkspaceImportListPage()
        {
            InitializeComponent();
        }
    }
}
