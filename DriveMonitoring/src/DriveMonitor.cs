/*
 * Watches Windows logical disks through WMI and raises events when a drive appears, disappears, or
 * changes its volume label or free space, and can also list the disks present now. Callers reach
 * the single instance through Instance, subscribe to the events, then call Start, which creates
 * two polling watchers; Stop unsubscribes and disposes them. Both watcher callbacks run under one
 * shared lock, so events from them are raised one at a time. ScanMountedDrives works apart from
 * the watchers and queries the disks once on a thread-pool thread.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;

namespace DriveMonitoring
{
    public sealed class DriveMonitor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

        /// <summary>
        /// Holds the instance created on the first read of Instance; the constructor is private, so
        /// other code cannot create more.
        /// </summary>
        private static DriveMonitor _driveMonitor = null!;
        /// <summary>
        /// Null until Start creates the watcher, which is why Stop checks both watcher fields for
        /// null before stopping them.
        /// </summary>
        private ManagementEventWatcher _mediaConnectWatcher = null!;
        private ManagementEventWatcher _mediaChangeWatcher = null!;

        /// <summary>
        /// The connect watcher passes existingDrive as false; a missing label, serial number or
        /// provider arrives as an empty string.
        /// </summary>
        public delegate void DriveAddedEventHandler(object sender, string driveLetter, string? volumeLabel, DriveType type, long totalSize, long totalFreeSpace, string? serialNumber, string? providerName, bool existingDrive);
        public event DriveAddedEventHandler DriveAdded = null!;

        public delegate void DriveChangedEventHandler(object sender, string driveLetter, string volumeLabel, DriveType type, long totalSize, long totalFreeSpace, string serialNumber, string providerName);
        public event DriveChangedEventHandler DriveChanged = null!;

        public delegate void DriveRemovedEventHandler(object sender, string driveLetter);
        public event DriveRemovedEventHandler DriveRemoved = null!;

        /// <summary>
        /// Set only after both watchers have started, so Start skips setup while it is true, and
        /// Stop clears it.
        /// </summary>
        private bool _isMediaWatchersRunning = false;
        public static DriveMonitor Instance
        {
            get
            {
                if (_driveMonitor == null)
                {
                    _driveMonitor = new DriveMonitor();
                }

                return _driveMonitor;
            }
        }

        /// <summary>
        /// Shared by both watcher callbacks despite its name, so a connect event and a change event
        /// are never handled at the same time.
        /// </summary>
        private readonly object _mediaChangeWatcher_EventArrivedLock = new object();

        private DriveMonitor()
        {
            _isMediaWatchersRunning = false;
        }

        public void Start()
        {
            try
            {
                // Repeated calls while running do nothing, so no duplicate watchers or
                // subscriptions are created.
                if (_isMediaWatchersRunning == false)
                {
                    _logger.Debug("MediaConnectWatcher Started");
                    // __InstanceOperationEvent is the base of creation, deletion and modification
                    // events, and WITHIN 1 makes WMI poll every second; the handler picks the kind
                    // from the event's class name.
                    _mediaConnectWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceOperationEvent WITHIN 1 WHERE TargetInstance ISA \"Win32_LogicalDisk\"");
                    _mediaConnectWatcher.EventArrived += new EventArrivedEventHandler(_mediaConnectWatcher_EventArrived);
                    _mediaConnectWatcher.Start();

                    _logger.Debug("MediaChangeWatcher Started");
                    // Polls every five seconds and fires only when a disk's volume label or free
                    // space differs from its previous snapshot, for example after a file is
                    // written or the drive is renamed.
                    _mediaChangeWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceModificationEvent WITHIN 5 WHERE TargetInstance ISA \"Win32_LogicalDisk\" AND (PreviousInstance.VolumeName != TargetInstance.VolumeName OR PreviousInstance.FreeSpace != TargetInstance.FreeSpace)");
                    _mediaChangeWatcher.EventArrived += new EventArrivedEventHandler(_mediaChangeWatcher_EventArrived);
                    _mediaChangeWatcher.Start();

                    _isMediaWatchersRunning = true;
                }
            }
            catch (Exception ex)
            {
                // If setup fails the flag stays false, so the next Start runs the whole setup
                // again.
                _logger.Error("Error in starting MediaWatchers: " + ex.Message);
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        public void Stop()
        {
            try
            {
                if (_mediaConnectWatcher != null)
                {
                    // A new delegate for the same method and target compares equal, so this
                    // removes the subscription made in Start.
                    _mediaConnectWatcher.EventArrived -= new EventArrivedEventHandler(_mediaConnectWatcher_EventArrived);
                    _mediaConnectWatcher.Stop();
                    _mediaConnectWatcher.Dispose();
                }

                if (_mediaChangeWatcher != null)
                {
                    _mediaChangeWatcher.EventArrived -= new EventArrivedEventHandler(_mediaChangeWatcher_EventArrived);
                    _mediaChangeWatcher.Stop();
                    _mediaChangeWatcher.Dispose();
                }

                // The fields keep their disposed watchers; a later Start replaces them with new
                // ones.
                _isMediaWatchersRunning = false;
            }
            catch (Exception ex)
            {
                _logger.Error("Error in disposing MediaWatchers: " + ex.Message);
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        public async Task<List<DriveInfo>> ScanMountedDrives()
        {
            // WMI queries block, so the scan runs on a thread-pool thread and the caller awaits
            // the finished list.
            return await Task.Run(() =>
            {
                var drives = new List<DriveInfo>();
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
                var results = searcher.Get();
                foreach (ManagementObject result in results)
                {
                    // A disk whose properties fail to read is logged and left out, so one bad
                    // entry does not abort the scan.
                    try
                    {
                        // Convert.ToInt64 turns a null Size or FreeSpace into 0, as for a drive
                        // with no media; a null Name throws and skips that disk.
                        var drive = new DriveInfo()
                        {
                            Name = result.Properties["Name"].Value.ToString(),
                            VolumeName = result.Properties["VolumeName"].Value?.ToString() ?? string.Empty,
                            DriveType = (DriveType)Convert.ToInt32(result.Properties["DriveType"].Value),
                            Size = Convert.ToInt64(result.Properties["Size"].Value),
                            FreeSpace = Convert.ToInt64(result.Properties["FreeSpace"].Value),
                            VolumeSerialNumber = result.Properties["VolumeSerialNumber"].Value?.ToString() ?? string.Empty,
                            ProviderName = result.Properties["ProviderName"].Value?.ToString() ?? string.Empty,
                            IsMounted = true
                        };

                        drives.Add(drive);

                        _logger.Debug("Drive added: " + drive.Name);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Exception in ScanMountedDrives. Message: " + ex.Message);
                    }
                }
                
                return drives;
            });
        }

        private void _mediaConnectWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (_mediaChangeWatcher_EventArrivedLock)
            {
                var newEvent = e.NewEvent;
                // TargetInstance is the Win32_LogicalDisk snapshot the event is about.
                var targetDrive = (ManagementBaseObject)newEvent["TargetInstance"];

                // Modification events also arrive here through the base-class query and match
                // neither branch, leaving changes to the other watcher.
                var eventType = newEvent.ClassPath.ClassName;

                if (eventType == "__InstanceCreationEvent")
                {
                    try
                    {
                        // Reading the properties and running the subscribers share one try, so an
                        // exception from either drops the event and skips the debug log without
                        // any report.
                        DriveAdded?.Invoke(
                            this,
                            targetDrive.Properties["Name"].Value.ToString()!,
                            targetDrive.Properties["VolumeName"].Value?.ToString() ?? string.Empty,
                            (DriveType)Convert.ToInt32(targetDrive.Properties["DriveType"].Value),
                            Convert.ToInt64(targetDrive.Properties["Size"].Value),
                            Convert.ToInt64(targetDrive.Properties["FreeSpace"].Value),
                            targetDrive.Properties["VolumeSerialNumber"].Value?.ToString() ?? string.Empty,
                            targetDrive.Properties["ProviderName"].Value?.ToString() ?? string.Empty,
                            false
                        );

                        _logger.Debug("Drive added: " + targetDrive.Properties["Name"].Value.ToString());
                    }
                    catch
                    {
                    }
                }
                else if (eventType == "__InstanceDeletionEvent")
                {
                    // Only Name is read, and this branch has no try, so an exception from a
                    // subscriber leaves the callback.
                    DriveRemoved?.Invoke(this, targetDrive.Properties["Name"].Value.ToString()!);

                    _logger.Debug("Drive removed: " + targetDrive.Properties["Name"].Value.ToString());
                }
            }
        }

        private void _mediaChangeWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (_mediaChangeWatcher_EventArrivedLock)
            {
                var targetDrive = (ManagementBaseObject)e.NewEvent["TargetInstance"];

                try
                {
                    // Subscribers get the same conversions as DriveAdded: empty strings for
                    // missing text and 0 for missing sizes.
                    DriveChanged?.Invoke(
                        this,
                        targetDrive.Properties["Name"].Value.ToString()!,
                        targetDrive.Properties["VolumeName"].Value?.ToString() ?? string.Empty,
                        (DriveType)Convert.ToInt32(targetDrive.Properties["DriveType"].Value),
                        Convert.ToInt64(targetDrive.Properties["Size"].Value),
                        Convert.ToInt64(targetDrive.Properties["FreeSpace"].Value),
                        targetDrive.Properties["VolumeSerialNumber"].Value?.ToString() ?? string.Empty,
                        targetDrive.Properties["ProviderName"].Value?.ToString() ?? string.Empty
                    );
                }
                catch
                {
                    // Any exception while reading properties or inside a DriveChanged subscriber
                    // is reported as a removal of that drive instead.
                    DriveRemoved?.Invoke(this, targetDrive.Properties["Name"].Value.ToString()!);

                    _logger.Debug("Drive removed: " + targetDrive.Properties["Name"].Value.ToString());
                }
            }
        }
    }
}
