/*
 * Hosts the caller's UserControl in the content area of the borderless dialog shell and sizes the
 * window from that control's minimum size. The window closes on the ✕ button or the Enter key,
 * moves by its title row and resizes by the thumbs along its edges.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace DialogComponent
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : Window
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsDialog { get; set; } = true;

        public DialogWindow(object windowContent)
        {
            InitializeComponent();

            CustomComponent.Content = windowContent;
            // Adds the 30-pixel title row and the 20-pixel margins above and below, so a control
            // with MinHeight 300 gives 370. Width adds the two side margins, so MinWidth 400 gives
            // 440.
            this.Height = (CustomComponent.Content as UserControl).MinHeight + 70;
            this.MinHeight = (CustomComponent.Content as UserControl).MinHeight + 70;
            this.Width = (CustomComponent.Content as UserControl).MinWidth + 40;
            this.MinWidth = (CustomComponent.Content as UserControl).MinWidth + 40;
            (CustomComponent.Content as UserControl).Focus();
        }

        public void CloseDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any key release returns focus to the hosted control; Enter also closes the window,
        /// except in a text box that takes Enter as a new line.
        /// </summary>
        private void WindowKeyUpEvent(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is TextBoxBase { AcceptsReturn: true })
                return;

            (CustomComponent.Content as UserControl).Focus();

            if(e.Key == System.Windows.Input.Key.Enter)
                this.Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Each thumb moves the edges its name holds, never below the minimum size.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            string name = ((Thumb)sender).Name;
            if (name.Contains("Right"))
                Width = Math.Max(MinWidth, Width + e.HorizontalChange);
            if (name.Contains("Bottom"))
                Height = Math.Max(MinHeight, Height + e.VerticalChange);
            if (name.Contains("Left"))
            {
                double width = Math.Max(MinWidth, Width - e.HorizontalChange);
                Left += Width - width;
                Width = width;
            }
            if (name.Contains("Top"))
            {
                double height = Math.Max(MinHeight, Height - e.VerticalChange);
                Top += Height - height;
                Height = height;
            }
        }

        /// <summary>
        /// Hides Window.DialogResult, so only code holding a DialogWindow reference reaches it;
        /// when IsDialog is false, assigning any value closes the window instead.
        /// </summary>
        public new bool? DialogResult
        {
            get { return base.DialogResult; }
            set
            {
                if (IsDialog)
                    base.DialogResult = value;
                else
                    Close();
            }
        }
    }
}
