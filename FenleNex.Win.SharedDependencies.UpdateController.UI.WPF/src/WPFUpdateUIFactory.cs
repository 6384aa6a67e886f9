/*
 * Builds WPF update UIs that all share the application name, logo and the dispatcher captured at
 * construction, and runs work on that UI thread. Each CreateUpdateUIFactory call returns a new
 * WPFUpdateUI with its own dialog.
 */
using FenleNex.Win.SharedDependencies.UpdateController.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FenleNex.Win.SharedDependencies.UpdateController.UI.WPF
{
    public class WPFUpdateUIFactory : IUpdateUIFactory
    {
        #region Attributes
        private readonly string _applicationName;
        private readonly BitmapImage _applicationLogo;
        private System.Windows.Threading.Dispatcher _dispatcher;
        #endregion Attributes

        #region Constructor
        public WPFUpdateUIFactory(string applicationName, BitmapImage applicationLogo)
        {
            _applicationName = applicationName;
            _applicationLogo = applicationLogo;
            // Application.Current must already exist when the factory is constructed, because its
            // dispatcher is captured once here.
            _dispatcher = Application.Current.Dispatcher;
        }
        #endregion Constructor

        #region Public methods

        public IUpdateUI CreateUpdateUIFactory(string windowsWebView2UserDataFolder)
        {
            // A new instance on every call, so no dialog state carries over between calls.
            return new WPFUpdateUI(_applicationName, _applicationLogo, _dispatcher, windowsWebView2UserDataFolder);
        }

        public async Task InvokeOnUIThreadAsync(Func<Task> action)
        {
            // Queues the action on the captured UI dispatcher and waits for the task it returns.
            await await _dispatcher.InvokeAsync(action);
        }
        #endregion Public methods
    }
}
