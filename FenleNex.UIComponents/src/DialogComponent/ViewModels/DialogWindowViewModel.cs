/*
 * Holds the title and icon that DialogWindow's title bar binds to, both set once by the
 * constructor.
 */
using System.Windows.Media.Imaging;

namespace DialogComponent.ViewModels
{
    /// <summary>
    /// Raises no change notification, so later changes to DialogTitle or DialogIcon are not shown
    /// in an already bound title bar.
    /// </summary>
    public class DialogWindowViewModel
    {
        private string _dialogTitle;
        private BitmapImage _dialogIcon;

        public DialogWindowViewModel(string dialogTitle, BitmapImage dialogIcon)
        {
            DialogTitle = dialogTitle;
            DialogIcon = dialogIcon;
        }

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                _dialogTitle = value;
            }
        }
        public BitmapImage DialogIcon
        {
            get { return _dialogIcon; }
            set
            {
                _dialogIcon = value;
            }
        }
    }
}
