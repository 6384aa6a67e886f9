/*
 * Modal alert window with a logo, title, description, optional opt-out box and up to four buttons.
 * ShowDialog and ShowCustomDialog build it on the UI dispatcher and block until it closes,
 * returning the clicked button's result, while the Show overloads queue it and return at once. The
 * buttons can be a standard message-box set, labelled buttons that each run an action, or labelled
 * buttons that each map to an integer. Text starting with md: is rendered with simple style tags.
 * InputCheckbox is a small bindable header/value pair.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Ixveno.Dialogs
{
	public partial class AlertDialog : Window
	{
		/// <summary>
		/// Static state shared by every alert: the window currently open and the last recorded
		/// result, which the static show methods read after ShowDialog returns.
		/// </summary>
		private static AlertDialog? m_AlertDialog;
		private static int m_Result;

		/// <summary>
		/// Per-button actions or per-button return values, indexed by the button's Tag, 0 to 3;
		/// which one is filled depends on the constructor used.
		/// </summary>
		private Action[]? m_Actions;
		private int[]? m_ReturnValues;

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Callback run on any button click while the opt-out box is checked.
		/// </summary>
		private Action? m_AlertOptOut;

		private void NotifyPropertyChanged([CallerMemberName] string? propertyName = "")
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged.
		/// </summary>
		public string Title { get => m_Title; set { m_Title = value; NotifyPropertyChanged(); } }
		private string m_Title;

		public string Description { get => m_Description; set { m_Description = value; NotifyPropertyChanged(); } }
		private string m_Description;

		/// <summary>
		/// Standard-button constructor; runs the private constructor first, then sets owner, texts,
		/// opt-out box and which fixed buttons show. alertOptOut.Item1 picks the session-only
		/// opt-out label and Item2 is the callback.
		/// </summary>
		public AlertDialog(Window? owner, string title, string description, MessageBoxButton buttons, Tuple<bool, Action>? alertOptOut = null) : this()
		{

			if (owner is null)
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
			else
			{
				// Setting Owner throws InvalidOperationException in some cases, such as an owner
				// window not yet shown; the dialog then centres on the screen instead.
				try
				{
					Owner = owner;
				}
				catch (InvalidOperationException)
				{
					WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}
			}

            // Text beginning with md: is parsed for inline style tags; anything else is shown as
            // plain text.
            if (title.StartsWith("md:"))
				ProcessMarkDownText(TitleBlock, title);
			else
				TitleBlock.Text = title;

            if (description.StartsWith("md:"))
                ProcessMarkDownText(DescriptionBlock, description);

            else
				DescriptionBlock.Text = description;

			if (alertOptOut is not null)
			{
				AlertOptOut.Content = alertOptOut.Item1
					? Localization.Localized.AlertDialogOptOutSession
					: Localization.Localized.AlertDialogOptOut;
				m_AlertOptOut = alertOptOut.Item2;

				AlertOptOut.Visibility = Visibility.Visible;
			}
			else
				AlertOptOut.Visibility = Visibility.Collapsed;

			// Focus goes to the least committal button of each set: Cancel for OKCancel and
			// YesNoCancel, No for YesNo.
			switch (buttons)
			{
				case MessageBoxButton.OK:
					{
						ButtonYes.Visibility = Visibility.Collapsed;
						ButtonNo.Visibility = Visibility.Collapsed;
						ButtonCancel.Visibility = Visibility.Collapsed;

						ButtonOk.Focus();
						break;
					}
				case MessageBoxButton.OKCancel:
					{
						ButtonYes.Visibility = Visibility.Collapsed;
						ButtonNo.Visibility = Visibility.Collapsed;

						ButtonCancel.Focus();
						break;
					}
				case MessageBoxButton.YesNoCancel:
					{
						ButtonOk.Visibility = Visibility.Collapsed;
						ButtonCancel.Focus();
						break;
					}
				case MessageBoxButton.YesNo:
					{
						ButtonOk.Visibility = Visibility.Collapsed;
						ButtonCancel.Visibility = Visibility.Collapsed;

						ButtonNo.Focus();
						break;
					}
			}
		}

		/// <summary>
		/// Action-button constructor; each tuple is (label, takes focus, action), and more than
		/// four throws NotImplementedException. All buttons start hidden, then tuples fill the OK,
		/// Cancel, Yes and No slots in order, whatever their labels. For example, [("Retry", true,
		/// r), ("Close", false, c)] puts a focused Retry in the OK slot and Close in the Cancel
		/// slot. If several tuples ask for focus, the last one wins, since each Focus call moves
		/// it. A null or empty array leaves every button hidden.
		/// </summary>
		public AlertDialog(Window? owner, string title, string description, Tuple<string, bool, Action>[]? buttons, Tuple<bool, Action>? alertOptOut = null) : this()
		{
			if (buttons is not null)
				if (buttons.Length > 4)
					throw new NotImplementedException();

			if (owner is null)
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
			else
			{
				try
				{
					Owner = owner;
				}
				catch (InvalidOperationException)
				{
					WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}
			}

            if (title.StartsWith("md:"))
				ProcessMarkDownText(TitleBlock, title);
			else
				TitleBlock.Text = title;

            if (description.StartsWith("md:"))
				ProcessMarkDownText(DescriptionBlock, description);
			else
				DescriptionBlock.Text = description;

			if (alertOptOut is not null)
			{
				AlertOptOut.Content = alertOptOut.Item1 
					? Localization.Localized.AlertDialogOptOutSession
					: Localization.Localized.AlertDialogOptOut;
				m_AlertOptOut = alertOptOut.Item2;

				AlertOptOut.Visibility = Visibility.Visible;
			}
			else
				AlertOptOut.Visibility = Visibility.Collapsed;

			ButtonOk.Visibility = Visibility.Collapsed;
			ButtonCancel.Visibility = Visibility.Collapsed;
			ButtonYes.Visibility = Visibility.Collapsed;
			ButtonNo.Visibility = Visibility.Collapsed;

			if (buttons?.Length > 0)
			{
				// Stored in tuple order, so index i matches the button whose Tag is i.
				m_Actions = buttons.Select(b => b.Item3).ToArray();
				ButtonOk.Visibility = Visibility.Visible;

				ButtonOk.Content = buttons[0].Item1;
				if (buttons[0].Item2 )
					ButtonOk.Focus();
			}

			if (buttons?.Length > 1)
			{
				ButtonCancel.Visibility = Visibility.Visible;
				ButtonCancel.Content = buttons[1].Item1;
				if (buttons[1].Item2)
					ButtonCancel.Focus();
			}

			if (buttons?.Length > 2)
			{
				ButtonYes.Visibility = Visibility.Visible;
				ButtonYes.Content = buttons[2].Item1;
				if (buttons[2].Item2)
					ButtonYes.Focus();
            }

            if (buttons?.Length > 3)
            {
                ButtonNo.Visibility = Visibility.Visible;
                ButtonNo.Content = buttons[3].Item1;
                if (buttons[3].Item2)
                    ButtonNo.Focus();
            }
        }

        //CustomDialog Constructor
        public AlertDialog(Window? owner, string title, string description, Tuple<string, bool, int>[]? buttons, Tuple<bool, Action>? alertOptOut = null) : this()
        {
            // Integer-result constructor, laid out like the action-button one; each tuple's third
            // item is what ShowCustomDialog returns for that button. For example, with [("Keep",
            // false, 10), ("Discard", true, 20)], clicking Discard (Tag 1) yields 20.
            if (buttons is not null)
                if (buttons.Length > 4)
                    throw new NotImplementedException();

            if (owner is null)
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            else
            {
                try
                {
                    Owner = owner;
                }
                catch (InvalidOperationException)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }

            if (title.StartsWith("md:"))
                ProcessMarkDownText(TitleBlock, title);
            else
                TitleBlock.Text = title;

            if (description.StartsWith("md:"))
                ProcessMarkDownText(DescriptionBlock, description);
            else
                DescriptionBlock.Text = description;

            if (alertOptOut is not null)
            {
                AlertOptOut.Content = alertOptOut.Item1
                    ? Localization.Localized.AlertDialogOptOutSession
                    : Localization.Localized.AlertDialogOptOut;
                m_AlertOptOut = alertOptOut.Item2;

                AlertOptOut.Visibility = Visibility.Visible;
            }
            else
                AlertOptOut.Visibility = Visibility.Collapsed;

            ButtonOk.Visibility = Visibility.Collapsed;
            ButtonCancel.Visibility = Visibility.Collapsed;
            ButtonYes.Visibility = Visibility.Collapsed;
            ButtonNo.Visibility = Visibility.Collapsed;

            if (buttons?.Length > 0)
            {
                m_ReturnValues = buttons.Select(b => b.Item3).ToArray();
                ButtonOk.Visibility = Visibility.Visible;

                ButtonOk.Content = buttons[0].Item1;
                if (buttons[0].Item2)
                    ButtonOk.Focus();
            }

            if (buttons?.Length > 1)
            {
                ButtonCancel.Visibility = Visibility.Visible;
                ButtonCancel.Content = buttons[1].Item1;
                if (buttons[1].Item2)
                    ButtonCancel.Focus();
            }

            if (buttons?.Length > 2)
            {
                ButtonYes.Visibility = Visibility.Visible;
                ButtonYes.Content = buttons[2].Item1;
                if (buttons[2].Item2)
                    ButtonYes.Focus();
            }

            if (buttons?.Length > 3)
            {
                ButtonNo.Visibility = Visibility.Visible;
                ButtonNo.Content = buttons[3].Item1;
                if (buttons[3].Item2)
                    ButtonNo.Focus();
            }
        }

        /// <summary>
        /// Every public constructor runs this first. It loads the XAML so the named elements exist,
        /// then tags the buttons 0 to 3 in slot order so a click can find its action or value by
        /// index.
        /// </summary>
        private AlertDialog()
		{
			InitializeComponent();
			ButtonOk.Tag = 0;
			ButtonCancel.Tag = 1;
			ButtonYes.Tag = 2;
			ButtonNo.Tag = 3;
			m_Actions = null;
			// Default placement; the public constructors switch to CenterScreen when there is no
			// usable owner.
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Logo.Source = UIDefines.AppLogo;
		}

		/// <summary>
		/// Dispatcher.Invoke runs the lambda synchronously on the UI thread, so callers on any
		/// thread block until the dialog closes. The stored int is then cast back to
		/// MessageBoxResult. Without a running Application nothing is shown and Cancel is returned.
		/// </summary>
		public static MessageBoxResult ShowDialog(DependencyObject? owner, string title, string description, MessageBoxButton buttons, Tuple<bool, Action>? alertOptOut = null)
		{
			return Application.Current is not null 
				? (MessageBoxResult)Application.Current.Dispatcher.Invoke(new Func<int>(() =>
					{
						// Window.GetWindow resolves any element to the window containing it, which
						// becomes the owner. Closed with its title bar's button, the dialog gives Cancel.
						m_Result = (int)MessageBoxResult.Cancel;
						m_AlertDialog = new AlertDialog(
							owner is not null 
								? Window.GetWindow(owner)
								: null, 
						title, 
						description, 
						buttons, 
						alertOptOut);
						m_AlertDialog.ShowDialog();
						return m_Result;
					}))

				: MessageBoxResult.Cancel;

		}

		/// <summary>
		/// Same flow as ShowDialog for integer-result buttons; returns the clicked button's
		/// integer, or -1 without a running Application.
		/// </summary>
		public static int ShowCustomDialog(DependencyObject? owner, string title, string description, Tuple<string, bool, int>[]? buttons, Tuple<bool, Action>? alertOptOut = null)
		{
			return Application.Current is not null
				? Application.Current.Dispatcher.Invoke(new Func<int>(() =>
				{
					// Closed with its title bar's button, the dialog gives -1.
					m_Result = -1;
					m_AlertDialog = new AlertDialog(
						owner is not null
							? Window.GetWindow(owner)
							: null,
					title,
					description,
					buttons,
					alertOptOut);
					m_AlertDialog.ShowDialog();
					return m_Result;
				}))

				: -1;

		}

		/// <summary>
		/// BeginInvoke queues the dialog and returns at once, so the caller gets no result.
		/// </summary>
		public static void Show(DependencyObject? owner, string title, string description, MessageBoxButton buttons, Tuple<bool, Action>? alertOptOut = null)
		{
			Application.Current?.Dispatcher.BeginInvoke(() =>
			{
				m_AlertDialog = new AlertDialog(
						owner is not null
							? Window.GetWindow(owner)
							: null,
				title,
				description,
				buttons,
				alertOptOut);
				m_AlertDialog.ShowDialog();
			});
		}

		/// <summary>
		/// Fire-and-forget variant for action buttons; the caller learns the choice only through
		/// the action each button runs.
		/// </summary>
		public static void Show(DependencyObject? owner, string title, string description, Tuple<string, bool, Action>[]? buttons = null, Tuple<bool, Action>? alertOptOut = null)
		{
			Application.Current?.Dispatcher.BeginInvoke(() =>
				{
					m_AlertDialog = new AlertDialog(
							owner is not null
								? Window.GetWindow(owner)
								: null,
					title,
					description,
					buttons,
					alertOptOut);
					m_AlertDialog.ShowDialog();
				});
        }

        /// <summary>
        /// Shared handler for all four buttons. It runs the button's action, runs the opt-out
        /// callback if the box is checked, records the result, then closes the window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_Actions is not null)
                if ((int)(sender as Button)!.Tag <= m_Actions.Length)
                {
                    (m_Actions[(int)(sender as Button)!.Tag])?.Invoke();
                }

            // IsChecked is a nullable bool, so the callback runs only when it is true, whichever
            // button was clicked.
            if (m_AlertOptOut is not null)
				if (AlertOptOut.IsChecked.HasValue)
					if (AlertOptOut.IsChecked.Value)
						m_AlertOptOut();

            // Integer-result dialogs look up this button's Tag; otherwise the result follows the
            // slot, so a relabelled second action button still records Cancel.
            if (m_ReturnValues is not null)
                m_Result = m_ReturnValues[(int)(sender as Button)!.Tag];

            else if (sender == ButtonOk)
            {
                m_Result = (int)MessageBoxResult.OK;
            }
            else if (sender == ButtonYes)
            {
                m_Result = (int)MessageBoxResult.Yes;
            }
            else if (sender == ButtonNo)
            {
                m_Result = (int)MessageBoxResult.No;
            }
            else if (sender == ButtonCancel)
            {
                m_Result = (int)MessageBoxResult.Cancel;
            }
            else
            {
                m_Result = (int)MessageBoxResult.None;
            }

            // Closes the recorded dialog, falling back to this window when none is recorded, then
            // clears the shared reference.
            if (m_AlertDialog is null)
                m_AlertDialog = this;
            m_AlertDialog.Close();
			m_AlertDialog = null;

		}

		/// <summary>
		/// Renders the text after md: as inlines. Plain characters collect in str. An opening tag
		/// flushes str as a plain run, the text up to the next copy of that tag becomes one styled
		/// Run, and i jumps to the closing tag's last character. Tags do not nest. For example,
		/// "md:Hi *bold*there*bold*!" gives "Hi ", a bold "there", then "!".
		/// </summary>
		private void ProcessMarkDownText(TextBlock textBlock, string text)
		{
			textBlock.Text = string.Empty;
			text = text.Remove(0, 3);
			var str = string.Empty;
			for (int i = 0; i < text.Length; i++)
			{
				if (i+6 < text.Length-1 && text[i..(i+6)] == "*bold*")
				{
					textBlock.Inlines.Add(str);
					str = string.Empty;
					if (text.IndexOf("*bold*", (i + 6)) > -1)
					{
						textBlock.Inlines.Add(new Run(text[(i + 6)..text.IndexOf("*bold*", (i + 6))]) { FontWeight = FontWeights.Bold });
						// In the example the closing tag starts at 14, so i becomes 19 and the
						// loop's i++ resumes at "!" at index 20.
						i = text.IndexOf("*bold*", (i + 6)) + 5;
					}
				}
				else if(i + 8 < text.Length - 1 && text[i..(i + 8)] == "*italic*")
                {
                    textBlock.Inlines.Add(str);
                    str = string.Empty;
                    if (text.IndexOf("*italic*", (i + 8)) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text[(i + 8)..text.IndexOf("*italic*", (i + 8))]) { FontStyle = FontStyles.Italic });
                        i = text.IndexOf("*italic*", (i + 8)) + 7;
                    }
                }
                else if (i + 11 < text.Length - 1 && text[i..(i + 11)] == "*underline*")
                {
                    textBlock.Inlines.Add(str);
                    str = string.Empty;
                    if (text.IndexOf("*underline*", (i + 11)) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text[(i + 11)..text.IndexOf("*underline*", (i + 11))]) { TextDecorations = TextDecorations.Underline });
                        i = text.IndexOf("*underline*", (i + 11)) + 10;
                    }
                }
                else if (i + 15 < text.Length - 1 && text[i..(i + 15)] == "*strikethrough*")
                {
                    textBlock.Inlines.Add(str);
                    str = string.Empty;
                    if (text.IndexOf("*strikethrough*", (i + 15)) > -1)
                    {
                        textBlock.Inlines.Add(new Run(text[(i + 15)..text.IndexOf("*strikethrough*", (i + 15))]) { TextDecorations = TextDecorations.Strikethrough });
                        i = text.IndexOf("*strikethrough*", (i + 15)) + 14;
                    }
                }

                else
					str += text[i];
			}

			// Flushes plain text left after the last tag.
			if (str.Length > 0)
				textBlock.Inlines.Add(str);
		}
	}

	/// <summary>
	/// Bindable header and bool value; both setters raise PropertyChanged only when the value
	/// actually changes.
	/// </summary>
	public class InputCheckbox : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] string? PropertyName = "")
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
		}

		public string Header { get => this.m_Header; set { if (value != this.m_Header) { this.m_Header = value; NotifyPropertyChanged(); } } }
		private string m_Header;

		public bool Value { get => this.m_Value; set { if (value != this.m_Value) { this.m_Value = value; NotifyPropertyChanged(); } } }
		private bool m_Value;

		public InputCheckbox(string header, bool defaultValue)
		{
			Header = header;
			Value = defaultValue;
		}
	}
}
