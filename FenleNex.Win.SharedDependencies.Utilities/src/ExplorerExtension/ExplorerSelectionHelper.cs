using log4net;
using Shell32;
using SHDocVw;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;

namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension
{
    public class ExplorerSelectionHelper
    {
        #region Variables

        /// <summary>
        /// implements the logging mechanisam for this class
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// holds the selected paths temporarily until all of them have been collected
        /// </summary>
        private List<string> _selectedPathsTemp;

        /// <summary>
        /// is used to check whether all selected file paths have been retrieved
        /// </summary>
        private int _counter = 0;

        /// <summary>
        /// timer that collectss selected paths until all paths have been enqueued in the _selectedPathsTemp array after which
        /// an event is raised that contains a path list of all selected paths. This is required due to the fact that the
        /// DownloadComplete event is raised multiple times if multiple objects are selected
        /// </summary>
        private Timer _timer;

        #endregion Variables

        #region Events

        /// <summary>
        /// deletegate/event that is raised when paths have been selected in windows explorer
        /// </summary>
        public event EventHandler<ExplorerSelectionHelperEventArgs> PathsSelected;

        /// <summary>
        /// delegate/event that is raised when the action of the selection path changed event failed
        /// </summary>
        public event EventHandler SelectionFailed;

        #endregion Events

        #region Constructor

        /// <summary>
        /// creates the helper and prepares the timer that collects the selected paths
        /// </summary>
        public ExplorerSelectionHelper()
        {
            _selectedPathsTemp = new List<string>();
            // The interval only sets the tick length; the waiting time comes from this interval
            // times the tick limit in OnTimerElapsed.
            _timer = new Timer(10);
            _timer.Elapsed += OnTimerElapsed;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// enqueues a selected path and restarts the collection of further selected paths
        /// </summary>
        /// <param name="path">the selected path</param>
        public void AddSelectedPath(string path)
        {
            // The list is locked against the timer thread, so a path that arrives while a batch
            // is processed waits and then starts the next batch instead of being cleared with it.
            lock (_selectedPathsTemp)
            {
                _selectedPathsTemp.Add(path);
                // Resetting the tick count restarts the quiet period, so every new path delays
                // processing until no further path arrives for the whole window.
                _counter = 0;
                _timer.Start();
            }
        }

        /// <summary>
        /// processes the collected paths once no further path has been enqueued for a while
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_selectedPathsTemp)
            {
                _counter++;
                // The timer ticks every 10 ms, so more than 50 ticks without a new path means about
                // half a second of quiet, e.g. 51 × 10 ms = 510 ms, before the collected paths are
                // processed. A tick raised before the timer stopped finds the list empty and does
                // nothing.
                if (_counter > 50 && _selectedPathsTemp.Count > 0)
                {
                    // The timer is stopped before processing so that a collected batch is processed
                    // once, not again on the next tick.
                    _timer.Stop();
                    ProcessSelectedPaths();
                }
            }
        }

        /// <summary>
        /// raises the PathsSelected event with all collected paths
        /// </summary>
        private void ProcessSelectedPaths()
        {
            try
            {
                if (_selectedPathsTemp.Count == 1)
                {
                    // A drive root such as "C:\" equals its own path root and is reported as it
                    // is, without asking the explorer windows.
                    if (_selectedPathsTemp[0] == Path.GetPathRoot(_selectedPathsTemp[0]))
                    {
                        OnPathsSelected(new ExplorerSelectionHelperEventArgs(_selectedPathsTemp.ToArray()));
                    }
                    else
                    {
                        List<string> selectedItems = GetListOfSelectedItemsInWindowsExplorer(_selectedPathsTemp[0]);

                        // A single file or folder with no matching window selection, e.g. on the
                        // desktop, is reported as it is; otherwise the window's selection replaces
                        // the single path.
                        if (selectedItems.Count == 0)
                        {
                            OnPathsSelected(new ExplorerSelectionHelperEventArgs(_selectedPathsTemp.ToArray()));
                        }
                        else
                        {
                            OnPathsSelected(new ExplorerSelectionHelperEventArgs(selectedItems.ToArray()));
                        }
                    }
                }
                else
                {
                    OnPathsSelected(new ExplorerSelectionHelperEventArgs(_selectedPathsTemp.ToArray()));
                }
            }
            catch (MultipleWindowsOpenException)
            {
                // When windows disagree about the selection, the collected paths are the only
                // consistent answer, so they are reported instead.
                OnPathsSelected(new ExplorerSelectionHelperEventArgs(_selectedPathsTemp.ToArray()));
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported through SelectionFailed instead of a
                // PathsSelected event for this batch.
                _logger.Error(ex);
                OnSelectionFailed();
            }
            finally
            {
                // The list is emptied in every case so the next batch starts empty, even after an
                // exception.
                _selectedPathsTemp.Clear();
            }
        }

        /// <summary>
        /// returns the items selected in the explorer window that shows the given path as selected
        /// </summary>
        /// <param name="path">the selected path</param>
        /// <returns>the selected items of the matching explorer window</returns>
        private List<string> GetListOfSelectedItemsInWindowsExplorer(string path)
        {
            List<string> selectedItemsInWindows = new List<string>();

            try
            {
                // The parent folder of the path is compared with the folder of each window's first
                // selected item.
                string directory = Path.GetDirectoryName(path);

                foreach (InternetExplorer window in new ShellWindows())
                {
                    List<string> selectedItems = new List<string>();

                    try
                    {
                        FolderItems folderItems = ((IShellFolderViewDual2)window.Document).SelectedItems();
                        foreach (FolderItem folderItem in folderItems)
                        {
                            selectedItems.Add(folderItem.Path);
                        }
                    }
                    catch (Exception)
                    {
                        // windows without a folder view have no selected items
                    }

                    // Only windows whose selection lies in the same folder as the given path are
                    // compared; windows without a selection are skipped.
                    if (selectedItems.Count == 0 || Path.GetDirectoryName(selectedItems[0]) != directory)
                    {
                        continue;
                    }

                    // a selection of up to 100 items raises one event per item and therefore can't be the source of a single path
                    if (selectedItems.Count > 1 && selectedItems.Count < 101)
                    {
                        continue;
                    }

                    // The window must contain the notified path, otherwise its selection belongs
                    // to a different action.
                    if (!selectedItems.Contains(path))
                    {
                        continue;
                    }

                    // The first matching window sets the result; every later match must hold the
                    // same items, or the windows are treated as ambiguous.
                    if (selectedItemsInWindows.Count == 0)
                    {
                        selectedItemsInWindows.AddRange(selectedItems);
                    }
                    else if (selectedItemsInWindows.Count != selectedItems.Count
                        || selectedItemsInWindows.Intersect(selectedItems).Count() != selectedItems.Count)
                    {
                        // This exception leaves the method and is handled by ProcessSelectedPaths,
                        // which falls back to the collected paths.
                        throw new MultipleWindowsOpenException();
                    }
                }
            }
            catch (COMException)
            {
                // the explorer windows could not be enumerated
            }

            return selectedItemsInWindows;
        }

        /// <summary>
        /// raises the PathsSelected event
        /// </summary>
        protected virtual void OnPathsSelected(ExplorerSelectionHelperEventArgs e)
        {
            PathsSelected?.Invoke(this, e);
        }

        /// <summary>
        /// raises the SelectionFailed event
        /// </summary>
        protected virtual void OnSelectionFailed()
        {
            SelectionFailed?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods
    }
}
