/*
 * Declares how update UIs are created for a WebView2 data folder and how asynchronous work is run
 * on the UI thread.
 */
using System;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.UpdateController.Interfaces
{
    public interface IUpdateUIFactory
    {
        IUpdateUI CreateUpdateUIFactory(string windowsWebView2UserDataFolder);

        Task InvokeOnUIThreadAsync(Func<Task> func);
    }
}
