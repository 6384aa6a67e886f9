/*
 * Builds a view for a registered view-model type, gives it a view model and shows it in a
 * borderless DialogWindow with a title and icon, either modal or modeless. Registration fills two
 * static maps that every instance shares, so a type must be registered before any show call uses
 * it. Each show passes the service itself as the last view-model constructor argument. That lets
 * the view model set DialogCallbackResult, which a close handler then hands to the caller's
 * callback. The most recent window is kept in _dialog or _window and exposed through Dialog and
 * Window.
 */
using DialogComponent.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DialogComponent
{
    public class DialogServiceComponent: IDialogServiceComponent
    {
        /// <summary>
        /// Written by view models through DialogCallbackResult and read by close handlers; it is
        /// cleared when a dialog with a callback is shown, so a callback gets only what its own
        /// dialog set, or null.
        /// </summary>
        private object _callbackResult;
        private DialogWindow _dialog;
        private Window _window;

        /// <summary>
        /// Maps view-model type to view type; static, so a registration made through one instance
        /// is seen by all.
        /// </summary>
        private static Dictionary<Type, Type> _mappings = new Dictionary<Type, Type>();
        /// <summary>
        /// Holds ready-made view models that are reused on every show instead of constructing a new
        /// one; their owner disposes them, not a closing window.
        /// </summary>
        private static Dictionary<Type, object> _singletonMappings = new Dictionary<Type, object>();

        public void RegisterDialog<TView, TViewModel>()
        {
            // The first registration for a view-model type wins; later ones with a different view
            // are ignored without error.
            if (!_mappings.ContainsKey(typeof(TViewModel)))
            {
                _mappings.Add(typeof(TViewModel), typeof(TView));
            }
        }
        public void RegisterViewModelAsSingleton<TViewModel>(TViewModel instance)
        {
            // As with views, the first instance registered for a type is kept and later ones are
            // ignored.
            if (!_singletonMappings.ContainsKey(typeof(TViewModel)))
            {
                _singletonMappings.Add(typeof(TViewModel), instance);
            }
        }
        public void Show<TViewModel>(string dialogTitle, BitmapImage dialogIcon, Window owner, bool showAsDialog = false, Action<object> callback = null, params object[] args)
        {
            // Throws KeyNotFoundException if TViewModel was never registered.
            Type viewType = _mappings[typeof(TViewModel)];

            // The service is always the last constructor argument, e.g. args {42} become {42,
            // service}, so the view model needs a constructor taking the caller's args followed by
            // this service.
            args = args.Concat(new object[] { this }).ToArray();

            // The view type needs a public parameterless constructor and must be a UserControl,
            // since DialogWindow casts its content to one.
            object view = Activator.CreateInstance(viewType);

            object contentVM = _singletonMappings.ContainsKey(typeof(TViewModel))
                ? _singletonMappings[typeof(TViewModel)]
                : Activator.CreateInstance(typeof(TViewModel), args);

            ((FrameworkElement)view).DataContext = contentVM;
            
            DialogWindowViewModel dialogVM = new DialogWindowViewModel(dialogTitle, dialogIcon);
            _dialog = new DialogWindow(view)
            {
                DataContext = dialogVM,
                WindowStyle = WindowStyle.None
            };

            // Modal with an owner: WPF centres it on the owner. Modeless with an owner: Owner is
            // left unset and the window is placed above the owner once loaded. No owner: centred
            // on screen.
            if (owner != null && showAsDialog)
            {
                _dialog.Owner = owner;
                _dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else if (owner != null)
            {
                _dialog.Loaded += (s, e) => FenleNex.Win.SharedDependencies.UIComponents.Components.Helpers.DialogHelper
                    .CenterDialogAboveWindow(_dialog, owner!);
            }
            else
            {
                _dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (callback != null)
            {
                _callbackResult = null;
                // Declared before assignment so the lambda can unsubscribe itself after the single
                // Closed event.
                EventHandler closeEventHandler = null;
                closeEventHandler = (s, e) =>
                {
                    callback(_callbackResult);
                    _dialog.Closed -= closeEventHandler;
                };
                _dialog.Closed += closeEventHandler;
            }
            else
            {
                // The view model is disposed on close only in this branch, when no callback was
                // given, and only when it is not a registered singleton.
                _dialog.Closed += (s, e) =>
                {
                    if(contentVM is IDisposable && !_singletonMappings.ContainsKey(typeof(TViewModel)))
                        ((IDisposable)contentVM).Dispose();
                };
            }

            // ShowDialog blocks until the window closes, so the callback has already run when Show
            // returns; Show itself returns at once.
            if(showAsDialog)
                _dialog.ShowDialog();
            else
            {
                // Makes DialogWindow's DialogResult setter close the window instead of setting a
                // result, which WPF allows only on modal windows.
                _dialog.IsDialog = false;
                _dialog.Show();
            }
        }
        /// <summary>
        /// Always modal; callback must not be null because it is invoked on close without a check.
        /// </summary>
        public void ShowDialog<TViewModel>(Action<object> callback, string dialogTitle, BitmapImage dialogIcon, Window owner, params object[] args)
        {
            Type viewType = _mappings[typeof(TViewModel)];

            args = args.Concat(new object[] { this }).ToArray();

            object view = Activator.CreateInstance(viewType);

            object viewModel = _singletonMappings.ContainsKey(typeof(TViewModel))
                ? _singletonMappings[typeof(TViewModel)]
                : Activator.CreateInstance(typeof(TViewModel), args);

            ((FrameworkElement)view).DataContext = viewModel;

            DialogWindowViewModel dialogVM = new DialogWindowViewModel(dialogTitle, dialogIcon);
            _dialog = new DialogWindow(view)
            {
                DataContext = dialogVM,
                WindowStyle = WindowStyle.None
            };
            
            if (owner != null)
            {
                _dialog.Owner = owner;
                _dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                _dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            
            _callbackResult = null;
            EventHandler closeEventHandler = null;
            closeEventHandler = (s, e) =>
            {
                callback(_callbackResult);
                _dialog.Closed -= closeEventHandler;
            };
            _dialog.Closed += closeEventHandler;
            
            _dialog.ShowDialog();
        }
        /// <summary>
        /// Modeless variant that keeps its window in _window and disposes the view model on close
        /// unless it is a registered singleton; with an owner it is owned and starts centred on it.
        /// </summary>
        public void ShowWindow<TViewModel>(string dialogTitle, BitmapImage dialogIcon, Window owner, params object[] args)
        {
            Type viewType = _mappings[typeof(TViewModel)];

            args = args.Concat(new object[] { this }).ToArray();

            object view = Activator.CreateInstance(viewType);

            object contentVM = _singletonMappings.ContainsKey(typeof(TViewModel))
                ? _singletonMappings[typeof(TViewModel)]
                : Activator.CreateInstance(typeof(TViewModel), args);

            ((FrameworkElement)view).DataContext = contentVM;

            DialogWindowViewModel dialogVM = new DialogWindowViewModel(dialogTitle, dialogIcon);
            _window = new DialogWindow(view)
            {
                DataContext = dialogVM,
                WindowStyle = WindowStyle.None
            };

            if (owner != null)
            {
                _window.Owner = owner;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            _window.Closed += (s, e) =>
            {
                if (contentVM is IDisposable && !_singletonMappings.ContainsKey(typeof(TViewModel)))
                    ((IDisposable)contentVM).Dispose();
            };
            _window.Show();
        }

        /// <summary>
        /// Set by the view model before it closes the window to pass a value to the callback.
        /// </summary>
        public object DialogCallbackResult
        {
            get { return _callbackResult; }
            set { _callbackResult = value; }
        }
        /// <summary>
        /// Last window created by Show or ShowDialog; replaced on each call.
        /// </summary>
        public DialogWindow Dialog
        {
            get { return _dialog; }
        }
        public Window Window
        {
            get { return _window; }
        }
    }
}
