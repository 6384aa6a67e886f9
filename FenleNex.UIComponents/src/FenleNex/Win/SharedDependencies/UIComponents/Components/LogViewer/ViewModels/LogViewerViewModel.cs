/*
 * Tails a text log file into a bindable list of lines and a joined text string for a WPF view. The
 * constructor reads a per-user line limit from the registry and adds status lines when the file or
 * its folder is missing. It then starts LoadAndWatchLogFile, which either waits for the file to be
 * created or reads it from the start and watches it for size and write changes. Change events are
 * debounced by a one-shot timer. Each read resumes, under a lock, at the byte offset saved by the
 * previous read, so only appended lines are added. On the dispatcher, new lines are appended, the
 * list is trimmed and LogText is rebuilt.
 */
using System.Text;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using DialogComponent;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Helpers;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO.Compression;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.LogViewer.ViewModels;

public class LogViewerViewModel : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Cache of LogTextList joined by newlines; UpdateLogTextFromList rebuilds it in full, and
    /// LogText returns it.
    /// </summary>
    private readonly StringBuilder _logText = new();
    private readonly int _maxLogLines;
    /// <summary>
    /// Number of newest lines kept after a trim; it is half the limit, so with the default 50000 a
    /// trim leaves 25000 lines and another 25000 must arrive before the next trim.
    /// </summary>
    private readonly int _tailLines;
    private const int DefaultMaxLogLines = 50000;

    private const string RegistrySettingName = "LogViewerMaxLines";
    private const string RegistryKeyPath = @"Software\";
    private string _logFilePath;
    private FileSystemWatcher? _watcher;
    private Visibility _logTextVisibility;
    private RangeObservableCollection<string> _logTextList;
    /// <summary>
    /// Serialises reads so two overlapping updates never seek from, or move, _lastFilePosition at
    /// the same time.
    /// </summary>
    private readonly object _fileLock = new();
    /// <summary>
    /// Byte offset just past the last data read; an initial update resets it to 0 so the whole file
    /// is read again.
    /// </summary>
    private long _lastFilePosition;
    /// <summary>
    /// One-shot timer that is replaced on every change event, so only the last event in a burst
    /// leads to a read.
    /// </summary>
    private Timer? _debounceTimer;

    public ICommand LogViewerLoaded { get; set; } = null!;

    public event PropertyChangedEventHandler? PropertyChanged;

    #region Methods

    public LogViewerViewModel(string appName, string logFilePath, DialogServiceComponent dialogService)
    {
        try
        {
            _logFilePath = logFilePath;
            // Falls back to 50000 when the app name is empty, the value is missing or not a
            // positive integer, or the registry read throws.
            _maxLogLines = GetMaxLinesFromRegistry(appName);
            _tailLines = _maxLogLines / 2;
            // Set through the property so that LogText is rebuilt and bindings are notified.
            LogTextList = new RangeObservableCollection<string>();
            LogTextVisibility = Visibility.Visible;
            
            // Show initial status message if file doesn't exist
            if (!File.Exists(_logFilePath))
            {
                // These status lines stay at the top, because the later file reads only append
                // after them.
                string? directory = Path.GetDirectoryName(_logFilePath);
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                {
                    LogTextList.Add("Directory does not exist: " + (directory ?? "(null)"));
                    LogTextList.Add("File: " + Path.GetFileName(_logFilePath));
                }
                else
                {
                    LogTextList.Add("Log file does not exist yet: " + Path.GetFileName(_logFilePath));
                    LogTextList.Add("Watching directory: " + directory);
                    LogTextList.Add("Waiting for log file to be created...");
                }
            }
            
            // Not awaited, so the constructor returns while the first read continues in the
            // background.
            LoadAndWatchLogFile();
        }
        catch (Exception ex)
        {
            // Replacing the list through the setter drops any status lines and rebuilds LogText
            // from the error details.
            LogTextList = new RangeObservableCollection<string>
            {
                "Error initializing log viewer:",
                $"{ex.GetType().Name}: {ex.Message}",
                $"File: {logFilePath}"
            };
        }
    }

    /// <summary>
    /// Gets the max log lines setting from the Windows Registry.
    /// Path: HKEY_CURRENT_USER\Software\{appName}\LogViewerMaxLines
    /// </summary>
    private static int GetMaxLinesFromRegistry(string appName)
    {
        try
        {
            if (!string.IsNullOrEmpty(appName))
            {
                // Reading the value's text and parsing it accepts both a numeric value and a
                // numeric string; a missing value yields the null default.
                var value = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\"
                    + RegistryKeyPath + appName, RegistrySettingName, null);
                if (value != null && int.TryParse(value.ToString(), out int parsed) && parsed > 0)
                {
                    return parsed;
                }
            }
        }
        catch (Exception)
        {
            // Silently ignore registry read errors
        }

        return DefaultMaxLogLines;
    }

    private async Task LoadAndWatchLogFile()
    {
        // If file doesn't exist yet, wait for it to be created
        if (!File.Exists(_logFilePath))
        {
            // Start watching the directory to detect when file is created
            string? directory = Path.GetDirectoryName(_logFilePath);
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
            {
                try
                {
                    // Watches only for creation of the one file name in its directory;
                    // OnLogFileCreated later reuses this same watcher for changes.
                    _watcher = new FileSystemWatcher
                    {
                        Path = directory,
                        Filter = Path.GetFileName(_logFilePath),
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.CreationTime
                    };
                    
                    _watcher.Created += OnLogFileCreated;
                    _watcher.Error += OnLogError;
                    _watcher.EnableRaisingEvents = true;
                }
                catch (Exception)
                {
                    // Status messages already show the path, so no need for "File not found"
                }
            }
            // If the directory is missing, nothing is watched and the view keeps showing the
            // status lines.
            return;
        }

        // File exists, read it
        await UpdateLogText(true);

        // From here on, only size and last-write changes to this one file trigger reads.
        _watcher = new FileSystemWatcher
        {
            Path = Path.GetDirectoryName(_logFilePath)!,
            Filter = Path.GetFileName(_logFilePath),
            NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite
        };

        _watcher.Changed += OnLogChanged;
        _watcher.Error += OnLogError;
        _watcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Waits 100 ms, then switches the existing watcher from creation events to change events by
    /// swapping the handler and the filter. It then reads the file from offset 0.
    /// </summary>
    private async void OnLogFileCreated(object source, FileSystemEventArgs e)
    {
        // File was created, wait a brief moment for the file to be fully written
        await Task.Delay(100);
        
        // Now load the file and set up the file watcher
        if (_watcher != null)
        {
            // Stop watching for creation, start watching for changes
            _watcher.Created -= OnLogFileCreated;
            _watcher.Changed += OnLogChanged;
            _watcher.NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite;
        }
        
        await UpdateLogText(true);
    }

    public string LogText
    {
        get { return _logText.ToString(); }
    }

    public Visibility LogTextVisibility
    {
        get { return _logTextVisibility; }
        set
        {
            _logTextVisibility = value;
            OnPropertyChanged(nameof(LogTextVisibility));
        }
    }

    public RangeObservableCollection<string> LogTextList
    {
        get { return _logTextList; }
        set
        {
            _logTextList = value;
            OnPropertyChanged(nameof(LogTextList));
            // Every replacement of the list also rebuilds the joined text.
            UpdateLogTextFromList();
        }
    }

    private void UpdateLogTextFromList()
    {
        _logText.Clear();
        if (_logTextList != null && _logTextList.Count > 0)
        {
            // For example, the lines "a" and "b" become "a", a newline, then "b", with no trailing
            // newline.
            _logText.AppendJoin(Environment.NewLine, _logTextList);
        }
        OnPropertyChanged(nameof(LogText));
    }

    private async Task UpdateLogText(bool initialUpdate = false)
    {
        // Runs the file I/O on a thread-pool thread, keeping it off the UI thread.
        await Task.Run(() =>
        {
            lock (_fileLock)
            {
                try
                {
                    // Check if file exists before trying to read it
                    // This handles timing issues where file deletion is detected but write operation is still in progress
                    if (!File.Exists(_logFilePath))
                    {
                        // File doesn't exist yet (might be recreating after deletion)
                        // Don't show error - just skip this update cycle
                        // The file watcher will trigger another update when file is recreated
                        return;
                    }
                    
                    // FileShare.ReadWrite lets the open succeed while the writing process still
                    // holds the file open for writing.
                    using (var fileStream = new FileStream(_logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // If this is the initial load, or the file was truncated or recreated
                        // shorter than the saved offset, reset the position
                        if (initialUpdate || _lastFilePosition > fileStream.Length)
                        {
                            _lastFilePosition = 0;
                        }

                        // Seek to where we left off
                        fileStream.Seek(_lastFilePosition, SeekOrigin.Begin);
                        
                        using (var reader = new StreamReader(fileStream, Encoding.UTF8, true, 8192))
                        {
                            var newLines = new List<string>();
                            string? line;
                            
                            // Read all new lines
                            while ((line = reader.ReadLine()) != null)
                            {
                                newLines.Add(line);
                            }
                            
                            // Update the last file position
                            _lastFilePosition = fileStream.Position;

                            // Only update UI if we have new lines
                            if (newLines.Count > 0)
                            {
                                // Collection changes must happen on the UI thread; this is queued
                                // at Background priority and can run after the lock is released.
                                // newLines is a fresh list on each read, so nothing else changes
                                // it.
                                Application.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    // Append new lines efficiently using AddRange
                                    LogTextList.AddRange(newLines);

                                    // Trim the log if it exceeds the maximum number of lines
                                    if (LogTextList.Count > _maxLogLines)
                                    {
                                        // Example: with a limit of 50000 and a tail of 25000, a
                                        // count of 50010 gives removeCount 25010, leaving the
                                        // newest 25000 lines.
                                        int removeCount = LogTextList.Count - _tailLines;
                                        LogTextList.RemoveRange(0, removeCount);
                                    }
                                    
                                    // Update the visible text
                                    UpdateLogTextFromList();
                                }, DispatcherPriority.Background);
                            }
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    // File was deleted between check and open - this is fine, just skip this update
                    // The file watcher will trigger another update when file is recreated
                    return;
                }
                catch (DirectoryNotFoundException)
                {
                    // Directory doesn't exist - skip this update silently
                    return;
                }
                catch (IOException)
                {
                    // File is locked or being written - skip this update silently
                    return;
                }
                catch (Exception)
                {
                    // Silently ignore other errors to prevent error messages from appearing
                    return;
                }
            }
        });
    }

    private void OnLogChanged(object source, FileSystemEventArgs e)
    {
        // Only content changes lead to a read; other change types are ignored.
        if (e.ChangeType != WatcherChangeTypes.Changed)
        {
            return;
        }

        // Restart the debounce timer
        _debounceTimer?.Dispose();
        // Fires once after 100 ms; Timeout.Infinite stops it from repeating. Disposing the
        // previous timer cancels a pending read, and the lock keeps an already running read from
        // overlapping a new one.
        _debounceTimer = new Timer(async _ =>
        {
            await UpdateLogText();
        }, null, 100, Timeout.Infinite);
    }

    private void OnLogError(object sender, ErrorEventArgs e)
    {

    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Dispose()
    {
        // Stops file events and any pending debounced read.
        _watcher?.Dispose();
        _debounceTimer?.Dispose();
    }

    #endregion
}

/// <summary>
/// ObservableCollection that supports bulk operations for better performance.
/// </summary>
public class RangeObservableCollection<T> : ObservableCollection<T>
{
    /// <summary>
    /// While true, per-item CollectionChanged events are dropped. Count and indexer property-change
    /// events still fire for each item.
    /// </summary>
    private bool _suppressNotification;

    public void AddRange(IEnumerable<T> items)
    {
        if (items == null || !items.Any())
        {
            return;
        }

        // Adds items one by one with notifications muted, then raises a single Reset so bound
        // views re-read the whole list once.
        _suppressNotification = true;
        
        foreach (var item in items)
        {
            Add(item);
        }
        
        _suppressNotification = false;
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void RemoveRange(int index, int count)
    {
        if (count <= 0)
        {
            return;
        }

        _suppressNotification = true;
        
        for (int i = 0; i < count; i++)
        {
            // Removing at the same index repeatedly works because later items shift down; for
            // example, RemoveRange(0, 3) on [a, b, c, d] leaves [d].
            RemoveAt(index);
        }
        
        _suppressNotification = false;
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (!_suppressNotification)
        {
            base.OnCollectionChanged(e);
        }
    }
}
