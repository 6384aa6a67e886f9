/*
 * Shows the up-to-date message bound to WPFUpdateUI and closes itself through that object when OK
 * is clicked.
 */
using log4net;
using log4net.Config;
using NetSparkleUpdater;
using System.Windows;
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UpdateController.UI.WPF
{
    /// <summary>
    /// Interaction logic for UpToDateDialog.xaml
    /// </summary>
    public partial class UpToDateDialog : Window
    {
        public UpToDateDialog()
        {
            InitializeComponent();
        }

        #region Private methods

        /// <summary>
        /// ShowUpdateDialog sets DataContext before showing this window, so the cast finds the
        /// WPFUpdateUI.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WPFUpdateUI).CloseUpToDateDialog();
        }

        #endregion Private methods
    }
}
