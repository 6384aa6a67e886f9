/*
 * Keeps the log list pinned to its newest line while the user stays at the bottom. It follows the
 * view model's log collection across DataContext changes, tracks from scrolling whether the view
 * sits at the end, and queues a scroll to the end on each change.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FenleNex.Win.SharedDependencies.UIComponents.Components.LogViewer.ViewModels;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.LogViewer.Views;

public partial class LogViewerView : UserControl
{
    private bool _autoScroll = true;

    public LogViewerView()
    {
        InitializeComponent();
        DataContextChanged += LogViewerView_DataContextChanged;
    }

    private void LogViewerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is LogViewerViewModel oldViewModel)
        {
            oldViewModel.LogTextList.CollectionChanged -= LogTextList_CollectionChanged;
        }

        if (e.NewValue is LogViewerViewModel newViewModel)
        {
            newViewModel.LogTextList.CollectionChanged += LogTextList_CollectionChanged;
            LogViewScrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            LogViewScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        }
    }

    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Scroll events caused by content growth are ignored, so growth cannot clear the flag;
        // being within one pixel of the bottom counts as being at the end.
        if (e.ExtentHeightChange == 0)
        {
            _autoScroll = Math.Abs(LogViewScrollViewer.VerticalOffset - LogViewScrollViewer.ScrollableHeight) < 1;
        }
    }

    private void LogTextList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_autoScroll)
        {
            // The scroll is queued at Render priority rather than run inline, so it happens after
            // this change notification finishes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LogViewScrollViewer.ScrollToEnd();
            }), DispatcherPriority.Render);
        }
    }
}
