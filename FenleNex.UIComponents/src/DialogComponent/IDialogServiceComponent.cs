/*
 * Declares the contract for showing views as dialogs or windows by view-model type. A view is
 * registered against its view model, and a callback or the DialogCallbackResult property returns a
 * result.
 */
using FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DialogComponent;

public interface IDialogServiceComponent
{
    /// <summary>
    /// The args are passed on to the dialog unchanged; showAsDialog and callback are optional here,
    /// while ShowDialog requires the callback.
    /// </summary>
    void Show<TViewModel>(string dialogTitle, BitmapImage dialogIcon, Window owner, bool showAsDialog = false, Action<object>? callback = null, params object[] args);
    void ShowDialog<TViewModel>(Action<object> callback, string dialogTitle, BitmapImage dialogIcon, Window owner, params object[] args);

    void ShowWindow<TViewModel>(string dialogTitle, BitmapImage dialogIcon, Window owner, params object[] args);

    /// <summary>
    /// Links a view type to a view-model type, so the generic show methods can find the view from
    /// the view-model type.
    /// </summary>
    void RegisterDialog<TView, TViewModel>();
    DialogWindow Dialog { get; }
    object? DialogCallbackResult { get; set; }
}
