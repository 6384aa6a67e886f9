/*
 * Renders a local page to a PDF with a WebView2 controller that is attached to a message-only
 * window, so nothing is shown on screen. Each request takes the semaphore, then runs on one
 * long-lived STA thread that pumps a WPF dispatcher. There it stores its URL, file name and
 * settings in static fields and starts navigation. The navigation and web-message handlers then
 * continue the work, and the caller's await finishes only when _taskCompletionSource gets a result
 * or an exception. Because all of this state is shared, requests must run strictly one after
 * another.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Threading;
using log4net;
using Microsoft.Web.WebView2.Core;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;

namespace FenleNex.Win.SharedDependencies.Utilities.PDF
{
    public static class PdfPrinter
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Allows one request at a time, since every request reads and writes the same static
        /// fields.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1); // Ensure thread-safe usage
        private static string _url;
        private static string _fileName;
        private static CoreWebView2Controller _browserController;
        private const int HWND_MESSAGE = -3;
        /// <summary>
        /// Completed by the event handlers rather than by the caller, and replaced with a new
        /// instance before each navigation.
        /// </summary>
        private static TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Holds the web messages that are still outstanding, compared without regard to case;
        /// entries are removed as they arrive.
        /// </summary>
        private static HashSet<string> _messagesToWaitFor = null;
        private static TaskCompletionSource<bool> _messagesReceivedCompletionSource = null;
        private static PdfPrintSettings _printSettings = null;

        private static Thread _staThread;
        private static TaskScheduler _staTaskScheduler;
        private static readonly object _staThreadLock = new object();
        private static readonly string _callingAppName = AppSettingsHelper.GetCallingAppNameWithFenleNex();

        /// <summary>
        /// The semaphore is held from before the STA work is scheduled until its task finishes. It
        /// is released in the finally block even when navigation fails and the awaited task throws.
        /// </summary>
        public static async Task<bool> CreatePDFOrAcquireSemaphoreAsync(string url, string fileName, PdfPrintSettings settings, string cachePath = null, params string[] waitForMessages)
        {
            await _semaphore.WaitAsync();

            try
            {
                return await RunOnSTAThreadAsync(async () =>
                {
                    _url = EncodeUrl(url);
                    _fileName = fileName;
                    _printSettings = settings;

                    // Initialize CoreWebView2 for headless rendering
                    await InitializeWebView2Async(cachePath, waitForMessages);

                    // Navigate to the provided URL
                    _taskCompletionSource = new TaskCompletionSource<bool>();
                    _browserController.CoreWebView2.Navigate(_url);

                    return await _taskCompletionSource.Task;
                });
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Only the part before the first '?' is passed to FileFolderHelper. The query is added
        /// back unchanged, so "C:\out\page.html?id=5" becomes the file URI of the path plus
        /// "?id=5".
        /// </summary>
        private static string EncodeUrl(string url)
        {
            var queryIndex = url.IndexOf('?');
            var path = queryIndex >= 0 ? url.Substring(0, queryIndex) : url;
            var query = queryIndex >= 0 ? url.Substring(queryIndex + 1) : string.Empty;
            var fileUri = FileFolderHelper.ConvertToFileUriString(path);

            if (string.IsNullOrEmpty(query))
            {
                return fileUri;
            }

            return fileUri + "?" + query;
        }

        /// <summary>
        /// The lock and the liveness check make every caller share one thread. A new thread is
        /// started only if none exists yet or the previous one has ended.
        /// </summary>
        private static void EnsureSTAThread()
        {
            lock (_staThreadLock)
            {
                if (_staThread != null && _staThread.IsAlive) return;

                var tcs = new TaskCompletionSource<TaskScheduler>();
                var readyEvent = new ManualResetEventSlim(false);
                // WebView2 needs an STA thread with a message pump. Dispatcher.Run blocks here and
                // serves as that pump for all later work.
                _staThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(
                        new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                    var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    tcs.SetResult(scheduler);
                    readyEvent.Set();
                    Dispatcher.Run();
                });
                _staThread.SetApartmentState(ApartmentState.STA);
                _staThread.IsBackground = true;
                _staThread.Start();
                // Waiting on the event guarantees that the scheduler has been captured before it
                // is read and used below.
                readyEvent.Wait();
                _staTaskScheduler = tcs.Task.Result;
            }
        }

        private static Task RunOnSTAThreadAsync(Func<Task> func)
        {
            EnsureSTAThread();
            // StartNew with a delegate that returns a Task yields a nested task. Unwrap makes the
            // returned task finish only when the inner async work finishes.
            return Task.Factory.StartNew(func, CancellationToken.None,
                TaskCreationOptions.None, _staTaskScheduler).Unwrap();
        }

        private static Task<T> RunOnSTAThreadAsync<T>(Func<Task<T>> func)
        {
            EnsureSTAThread();
            return Task.Factory.StartNew(func, CancellationToken.None,
                TaskCreationOptions.None, _staTaskScheduler).Unwrap();
        }

        private static async Task InitializeWebView2Async(string cachePath, params string[] waitForMessages)
        {
            // The controller is created once and reused. The handlers are attached only at
            // creation, and cachePath has an effect only on the first call.
            if (_browserController == null)
            {
                var hwnd = new IntPtr(HWND_MESSAGE);
                string userDataFolder = null;

                if (cachePath != null)
                {
                    Directory.CreateDirectory(cachePath);

                    userDataFolder = cachePath;
                }

                // Passing null as the first argument makes WebView2 use the installed runtime. A
                // null userDataFolder leaves the choice of user data folder to WebView2.
                var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);

                _browserController = await environment.CreateCoreWebView2ControllerAsync(hwnd);
                _browserController.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                _browserController.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            }

            // These fields are set again on every call, to null when it names no messages, so a
            // request whose navigation failed leaves no wait behind for the next one. The finally
            // block in GeneratePdfAsync sets them back to null.
            if (waitForMessages != null && waitForMessages.Length != 0)
            {
                _messagesToWaitFor = new HashSet<string>(waitForMessages, StringComparer.OrdinalIgnoreCase);
                _messagesReceivedCompletionSource = new TaskCompletionSource<bool>();
            }
            else
            {
                _messagesToWaitFor = null;
                _messagesReceivedCompletionSource = null;
            }
        }

        /// <summary>
        /// Because this handler is async void, any result reaches the caller only through
        /// _taskCompletionSource. A failed navigation sets an exception on it, so the caller's
        /// await throws.
        /// </summary>
        private static async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                if (_messagesToWaitFor != null && _messagesToWaitFor.Count > 0)
                {
                    // Printing waits until the page has posted every message it was asked to wait
                    // for.
                    if (await _messagesReceivedCompletionSource.Task)
                    {
                        await GeneratePdfAsync();
                    }
                    else
                    {
                        _taskCompletionSource.SetResult(false);
                    }
                }
                else
                {
                    await GeneratePdfAsync();
                }
            }
            else
            {
                var message = $"Error generating PDF. NavigationCompleted exited with bad status: '{e.WebErrorStatus}'.";

                _logger.Error(message);

                _taskCompletionSource.SetException(new Exception(message));
            }
        }

        private static void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string message = null;

            try
            {
                // The names passed in waitForMessages must be in their JSON form, quotes included,
                // to match the value here.
                message = e.WebMessageAsJson; // json results have quotes

                // A message that is not in the set, or that has already arrived, is ignored. The
                // completion source is set only when the last outstanding message is removed.
                if (_messagesToWaitFor.Remove(message))
                {
                    if (_messagesToWaitFor.Count > 0)
                    {
                        return;
                    }
                    // All messages received
                    _messagesReceivedCompletionSource.SetResult(true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here, so they do not complete the caller's task.
                _logger.Error($"Error handling web message '{message}'.", ex);
            }
        }

        private static async Task GeneratePdfAsync()
        {
            try
            {
                var directory = Path.GetDirectoryName(_fileName);

                // A file name with no directory part gives an empty directory, which is the current
                // one and is not created.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory)) Directory.CreateDirectory(directory);

                CoreWebView2PrintSettings printSettings = null;

                if (_printSettings != null)
                {
                    printSettings = _browserController.CoreWebView2.Environment.CreatePrintSettings();

                    _printSettings.ApplyTo(printSettings);
                }

                // Generate the PDF
                var success = await _browserController.CoreWebView2.PrintToPdfAsync(_fileName, printSettings);

                // The result is true only when WebView2 reports success and the file can also be
                // found on disk.
                if (success && File.Exists(_fileName))
                {
                    _taskCompletionSource.SetResult(true);
                }
                else
                {
                    _taskCompletionSource.SetResult(false);
                }
            }
            catch (Exception ex)
            {
                // A failure here is handed to the caller's await, since the async void handler
                // that called this method would otherwise lose it and leave the caller waiting.
                _logger.Error("Error generating PDF.", ex);

                _taskCompletionSource.TrySetException(ex);
            }
            finally
            {
                // Cleanup
                _url = null;
                // Resetting the per-request state means the next request does not inherit the
                // previous request's messages or print settings.
                _fileName = null;
                _messagesToWaitFor = null;
                _messagesReceivedCompletionSource = null;
                _printSettings = null;
            }
        }
    }
}
