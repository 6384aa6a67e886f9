// Stand-in for the Visual Studio SDK's DelegateCommand (not served here): the constructor that
// UpdateMediaComposerViewModel calls, an ICommand that runs an Action. See the README, stand-ins.
using System.Windows.Input;

namespace Microsoft.VisualStudio.PlatformUI
{
    public class DelegateCommand(Action execute) : ICommand
    {
        /// <summary>
        /// Never raised: the command can always run.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
