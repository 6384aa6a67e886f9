/*
 * Builds and shows a WPF alert window through a fluent chain: Create makes the dialog, the With…
 * methods fill in optional parts, and Show or ShowDialog runs it. Each button is an
 * AlertDialogButton in the Buttons collection, drawn by the window's item template; a click goes
 * to Button_Click, which runs the button's action and can store its return value, fire the opt-out
 * action and close the window. The timeout and the external close callback both close the window
 * on the dispatcher. The Closed handler cancels any pending timeout, so whichever way closes the
 * window first wins. Titles and descriptions that start with "md:" are turned into styled runs by
 * ProcessMarkDownText.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using FontStyle = System.Windows.FontStyle;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    public partial class AlertDialogButton : ObservableObject
    {
        /// <summary>
        /// Text and Style are generated as notifying properties, so the bound button updates if
        /// they change; the three public fields below are read only when the button is clicked.
        /// </summary>
        [ObservableProperty]
        private string _text;
        [ObservableProperty]
        private Style _style;
        public Action ActionOnClick;
        public bool CloseOnClick;
        public object ReturnValue;

    }

    public partial class AlertDialog : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Value that ShowDialog returns; it is set only by a closing button, so it stays null
        /// after a timeout, an external close or the window's own close box.
        /// </summary>
        private object _result;
        private Action _optOutAction;
        /// <summary>
        /// Stored by WithTimeout and applied only when the dialog is shown; a later call replaces
        /// an earlier one.
        /// </summary>
        private (TimeSpan duration, Action actionOnTimeout)? _timeout;
        /// <summary>
        /// Created per timeout run and cancelled in AlertDialog_Closed, so an already-closed dialog
        /// never runs the timeout action.
        /// </summary>
        private CancellationTokenSource _timeoutCancellationSource;

        private string _title;
        /// <summary>
        /// Writes into TitleBlock, not the window caption; an "md:" prefix switches to inline
        /// markup.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (_title.StartsWith("md:"))
                    ProcessMarkDownText(TitleBlock, _title);
                else
                    TitleBlock.Text = _title;
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                if (_description.StartsWith("md:"))
                    ProcessMarkDownText(DescriptionBlock, _description);
                else
                    DescriptionBlock.Text = _description;
            }
        }

        /// <summary>
        /// Reads and writes the control's visibility directly and raises no change notification.
        /// </summary>
        public bool AnimatedSpinnerVisible
        {
            get => AnimatedSpinner.Visibility == Visibility.Visible;
            set => AnimatedSpinner.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private BitmapImage _image;
        public BitmapImage Image
        {
            get => _image;
            set
            {
                _image = value;
                // Needed because the AlertImage Source is bound to Image through DataContext.
                NotifyPropertyChanged(nameof(Image));
            }
        }

        private ObservableCollection<AlertDialogButton> _buttons;
        public ObservableCollection<AlertDialogButton> Buttons
        {
            get => _buttons;
            set
            {
                _buttons = value;
                NotifyPropertyChanged(nameof(Buttons));
            }
        }

        /// <summary>
        /// InitializeComponent must run before the Title and Description setters, which write into
        /// the named text blocks; DataContext = this lets the XAML bind to Image and Buttons.
        /// </summary>
        private AlertDialog( string title, string description )
        {
            this.InitializeComponent();
            this.DataContext = this;

            this.Buttons = new ObservableCollection<AlertDialogButton>();
            this.Title = title;
            this.Description = description;

            this.Closed += AlertDialog_Closed;
        }

        /// <summary>
        /// Cancelling here makes the pending Task.Delay throw, so a dialog closed by a button or
        /// externally skips the timeout action.
        /// </summary>
        private void AlertDialog_Closed(object sender, EventArgs e)
        {
            this._timeoutCancellationSource?.Cancel();
            this._timeoutCancellationSource?.Dispose();
            this._timeoutCancellationSource = null;
            this.Closed -= AlertDialog_Closed;
        }

        public static AlertDialog Create(string title, string description)
        {
            return new AlertDialog( title, description );
        }

        /// <summary>
        /// A null owner, an element with no host window, or an owner WPF refuses (such as a window
        /// not yet shown, which throws InvalidOperationException) all fall back to centring on the
        /// screen.
        /// </summary>
        public AlertDialog WithOwner(DependencyObject owner)
        {
            var window = owner != null ? Window.GetWindow(owner) : null;
            if (window == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                try
                {
                    Owner = window;
                }
                catch (InvalidOperationException)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            return this;
        }

        public AlertDialog WithImage(BitmapImage image)
        {
            if (image != null)
            {
                this.Image = image;
                this.AlertImage.Visibility = Visibility.Visible;
            }
            return this;
        }

        public AlertDialog WithOptOut(AlertOptOutType optOutType, Action actionOnOptOut, string optOutTextOverride = null )
        {
            // Picks the override when it is non-empty, otherwise the session text for
            // AlertOptOutType.Session and the general text for any other type.
            this.AlertOptOut.Content = !String.IsNullOrEmpty( optOutTextOverride ) ? optOutTextOverride : optOutType == AlertOptOutType.Session ? Localized.AlertDialogOptOutSession : Localized.AlertDialogOptOut;
            _optOutAction = actionOnOptOut;
            this.AlertOptOut.Visibility = Visibility.Visible;
            return this;
        }


        public AlertDialog WithAnimatedSpinner()
        {
            this.AnimatedSpinner.Visibility = Visibility.Visible;
            return this;
        }

        /// <summary>
        /// A zero or negative duration, or a null action, is ignored later by ProcessTimeout.
        /// </summary>
        public AlertDialog WithTimeout(TimeSpan duration, Action actionOnTimeout)
        {
            _timeout = (duration, actionOnTimeout);
            return this;
        }

        public AlertDialog WithPrimaryButton(string text, Action actionOnClick = null, bool closeOnClick = true)
        {
            AddButton(AlertButtonStyle.Primary, text, actionOnClick, closeOnClick );
            return this;
        }

        public AlertDialog WithSecondaryButton(string text, Action actionOnClick = null, bool closeOnClick = true )
        {
            AddButton(AlertButtonStyle.Secondary, text, actionOnClick, closeOnClick );
            return this;
        }

        /// <summary>
        /// Such a button always closes and has no click action; its value becomes the ShowDialog
        /// result.
        /// </summary>
        public AlertDialog WithButtonWithReturnValue(AlertButtonStyle style, string text, object returnValue)
        {
            AddButton(style, text, null, true, returnValue );
            return this;
        }

        /// <summary>
        /// Hands the caller a close action that may be called from any thread; it is marshalled to
        /// the dispatcher and does nothing unless the window is loaded, so a call after closing, or
        /// before showing, has no effect.
        /// </summary>
        public AlertDialog WithExternalCloseCondition(Action<Action> setupAction)
        {
            if (setupAction != null)
            {
                Action exitAction = () =>
                {
                    Application.Current?.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.IsLoaded)
                        {
                            this.Close();
                        }
                    }, DispatcherPriority.Normal);
                };
            
                setupAction(exitAction);
            }

            return this;
        }

        /// <summary>
        /// Runs on every Show and ShowDialog, but the count check stops repeated calls from adding
        /// more than one OK button.
        /// </summary>
        private void AddDefaultButton()
        {
            if (Buttons.Count == 0)
                AddButton(AlertButtonStyle.Primary, Localized.AlertOk, null, true );
        }

        /// <summary>
        /// Primary gets the primary style; every other style value gets the secondary one.
        /// </summary>
        private void AddButton(AlertButtonStyle style, string text, Action actionOnClick, bool closeOnClick, object returnValue = null )
        {
            AlertDialogButton buttonDefinition = new AlertDialogButton()
            {
                Text = text,
                Style = style == AlertButtonStyle.Primary ? (Style)FindResource("ButtonPrimaryStyle") : (Style)FindResource("ButtonSecondaryStyle"),
                ActionOnClick = actionOnClick,
                CloseOnClick = closeOnClick,
                ReturnValue = returnValue
            };
            Buttons.Add(buttonDefinition);
        }

        /// <summary>
        /// The sender's DataContext is the AlertDialogButton, because each button is made from the
        /// item template. The click action runs first, even for buttons that do not close.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var buttonDefinition = (sender as Button).DataContext as AlertDialogButton;
            buttonDefinition.ActionOnClick?.Invoke();

            if (buttonDefinition.CloseOnClick)
            {
                _result = buttonDefinition.ReturnValue;

                //if button has an opt out action passed in, trigger this action if OptOt Checkbox is checked (Checkbox check is controlled by User)
                if( _optOutAction != null )
                {
                    // An indeterminate (null) checkbox counts as unchecked; the opt-out action
                    // runs only when a closing button is clicked, never on timeout or external
                    // close.
                    if( AlertOptOut.IsChecked.HasValue == true )
                    {
                        if( AlertOptOut.IsChecked.Value == true )
                        {
                            _optOutAction();
                        }
                    }
                }

                Close();
            }
        }

        /// <summary>
        /// Takes the place of Window.Show, so the default button and the timeout are set up. The
        /// work is queued; with no current Application nothing is shown.
        /// </summary>
        public void Show()
        {
            AddDefaultButton();
            Application.Current?.Dispatcher.BeginInvoke( () => 
            { 
                ProcessTimeout();
                base.Show();
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Invoke runs synchronously and base.ShowDialog blocks inside it, so _result is read only
        /// after the window has closed.
        /// </summary>
        public object ShowDialog()
        {
            AddDefaultButton();
            Application.Current?.Dispatcher.Invoke( () => 
            {
                ProcessTimeout();
                base.ShowDialog(); 
            }, DispatcherPriority.Normal);
            return _result;
        }

        /// <summary>
        /// The delay is queued at Background priority, so it starts after Normal-priority work such
        /// as showing the window. Its continuation resumes on the dispatcher, so the action and
        /// Close run on the UI thread.
        /// </summary>
        private void ProcessTimeout()
        {
            if (_timeout.HasValue && _timeout.Value.duration > TimeSpan.Zero && _timeout.Value.actionOnTimeout != null)
            {
                _timeoutCancellationSource = new CancellationTokenSource();
                var cancellationToken = _timeoutCancellationSource.Token;

                Application.Current?.Dispatcher.BeginInvoke(async () =>
                {
                    try
                    {
                        await Task.Delay(_timeout.Value.duration, cancellationToken);
                        
                        // Only execute if not cancelled (timeout wasn't aborted)
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            // The action runs before Close, so it sees the window still open.
                            _timeout.Value.actionOnTimeout();
                            this.Close();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Timeout was aborted - do nothing
                    }
                    catch (Exception)
                    {
                        // Handle any other exceptions silently to prevent app crashes, but still
                        // close the dialog as the timeout asks
                        this.Close();
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Tags are paired: the text between an opening tag and the next identical tag becomes one
        /// styled Run, and a tag without a partner stays literal text. Tags do not nest, so other
        /// tags inside a run stay as literal text. Example: "md:Hi *bold*there*bold*!" becomes
        /// "Hi ", then a bold "there" (found at 9, closing tag at 14, length 5), then "!".
        /// </summary>
        private void ProcessMarkDownText(TextBlock textBlock, String text)
        {
            //reset the text inside the TextBlock
            textBlock.Text = String.Empty;

            //remove the signature 'md:'
            text = text.Remove(0, 3);

            // Collects plain characters until a tag or the end of the text flushes them as one
            // inline.
            string normalText = String.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                //handle BOLD
                if (i + 6 < text.Length - 1 && text.Substring(i, 6) == "*bold*" && text.IndexOf("*bold*", i + 6) > -1)
                {
                    //add regular text (if there is any) before bold
                    textBlock.Inlines.Add(normalText);
                    normalText = String.Empty;

                    //to close BOLD you need to have another pair of bold tags, so check if thera a second bold tag
                    if (text.IndexOf("*bold*", i + 6) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text.Substring(i + 6, text.IndexOf("*bold*", i + 6) - i - 6)) { FontWeight = FontWeights.Bold });
                        // Moves i onto the last character of the closing tag, so the loop
                        // increment resumes just after it; for the example, 14 + 5 = 19 and the
                        // next character read is "!" at 20.
                        i = text.IndexOf("*bold*", i + 6) + 5;
                    }

                }
                //handle ITALIC
                else if (i + 8 < text.Length - 1 && text.Substring(i, 8) == "*italic*" && text.IndexOf("*italic*", i + 8) > -1)
                {
                    //add regular text (if there is any) before italic
                    textBlock.Inlines.Add(normalText);
                    normalText = String.Empty;

                    //to close ITALIC you need to have another pair of italic tag, so check if thera a second italic tag
                    if (text.IndexOf("*italic*", i + 8) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text.Substring(i + 8, text.IndexOf("*italic*", i + 8) - i - 8)) { FontStyle = FontStyles.Italic });
                        // Same jump as for bold, with 7 being the length of "*italic*" minus one.
                        i = text.IndexOf("*italic*", i + 8) + 7;
                    }

                }
                //handle UNDERLINE
                else if (i + 11 < text.Length - 1 && text.Substring(i, 11) == "*underline*" && text.IndexOf("*underline*", i + 11) > -1)
                {
                    //add regular text (if there is any) before underline
                    textBlock.Inlines.Add(normalText);
                    normalText = String.Empty;

                    //to close UNDERLINE you need to have another pair of underline tag, so check if thera a second underline tag
                    if (text.IndexOf("*underline*", i + 11) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text.Substring(i + 11, text.IndexOf("*underline*", i + 11) - i - 11)) { TextDecorations = TextDecorations.Underline });
                        // Same jump, with 10 being the length of "*underline*" minus one.
                        i = text.IndexOf("*underline*", i + 11) + 10;
                    }

                }
                //handle STRIKETHROUGH
                else if (i + 15 < text.Length - 1 && text.Substring(i, 15) == "*strikethrough*" && text.IndexOf("*strikethrough*", i + 15) > -1)
                {
                    //add regular text (if there is any) before strikethrough
                    textBlock.Inlines.Add(normalText);
                    normalText = String.Empty;

                    //to close STRIKETHROUGH you need to have another pair of strikethrough tag, so check if thera a second strikethrough tag
                    if (text.IndexOf("*strikethrough*", i + 15) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text.Substring(i + 15, text.IndexOf("*strikethrough*", i + 15) - i - 15)) { TextDecorations = TextDecorations.Strikethrough });
                        // Same jump, with 14 being the length of "*strikethrough*" minus one.
                        i = text.IndexOf("*strikethrough*", i + 15) + 14;
                    }

                }
                else
                {
                    normalText += text[i];
                }
            }
            // Flushes trailing plain text, which no tag would otherwise add.
            if (normalText.Length > 0)
                textBlock.Inlines.Add(normalText);
        }




        /// <summary>
        /// Window does not raise this itself; the Image and Buttons bindings depend on it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
