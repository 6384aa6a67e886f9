/*
 * Gathers diagnostics into one zip for support. SaveLogsForSupport asks where to save,
 * SaveLogsArchive fills the archive from two data folders, and the result is then shown in the
 * file browser. The zip holds top-level *.log* files from both folders, *.json* files from the
 * application folder, and the current session's in-memory log4net events. Per-file and session-log
 * failures are logged and skipped; other errors leave SaveLogsArchive and are logged by
 * SaveLogsForSupport without rethrowing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Ixveno.Dialogs;
using Settings;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using Localized = Localization.Localized;

namespace Ixveno.Controls
{
    public static class CollectLogsHelper
    {
        /// <summary>
        /// The logger name resolves to "Ixveno.CollectLogsHelper" through reflection on the
        /// declaring type.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger("Ixveno." + MethodBase.GetCurrentMethod().DeclaringType.Name);

        public static void SaveLogsForSupport()
        {
            try
            {
                // Suggests the desktop and a file name stamped with today's date in yyyyMMdd form.
                var savePath = WpfDialogs.SaveFileDialog(Localized.SaveSessionloggingDialogTitle,
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
                    System.Windows.Application.Current?.Dispatcher,
                    $"{"Ixveno"} Logs - {DateTime.Now:yyyyMMdd}.zip");

                // Null when the user cancelled the dialog.
                if (savePath == null)
                {
                    return;
                }
                SaveLogsArchive(savePath, SettingProvider.Instance.AppDataPath, SettingProvider.Instance.ServiceDataPath);
                // Reached only after the archive was written, so the browser points at the new
                // zip.
                FileFolderHelper.ShowItemsInNativeFileBrowser(new[] { savePath });
            }
            catch (Exception e)
            {
                // Only the message is logged, and the caller sees no failure.
                _logger.Error("Exception collecting logs for support: " + e.Message);
            }
        }

        /// <summary>
        /// Zips the program's and the service's logs, the workspace files and this session's log.
        /// </summary>
        public static void SaveLogsArchive(string savePath, string appDataPath, string serviceDataPath)
        {
            // ZipFile.Open in Create mode fails on an existing file, so an overwrite confirmed in
            // the dialog needs the old file removed first.
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
            using (var archive = ZipFile.Open(savePath, ZipArchiveMode.Create))
            {
                // Order matters: the session log is written as a temporary .log file into
                // appDataPath, so it must come after this scan or it would be zipped twice.
                AddPersistentLogsToArchive(appDataPath, archive);
                AddPersistentLogsToArchive(serviceDataPath, archive);
                AddWorkspacesConfigurationFilesToArchive(appDataPath, archive);
                AddSessionLogToArchive(appDataPath, archive);
            }
        }

        private static void AddPersistentLogsToArchive(string logLocation, ZipArchive archive)
        {
            var logDirectoryInfo = new DirectoryInfo(logLocation);
            // The pattern also matches rolled names such as app.log.1. Entries use the bare name,
            // so same-named files from both folders become duplicate entries. A missing folder
            // throws here, outside the per-file catch.
            foreach (var file in logDirectoryInfo.EnumerateFiles("*.log*", SearchOption.TopDirectoryOnly))
            {
                try
                {

                    ZipFileExtensions.CreateEntryFromFile(archive, file.FullName, file.Name);

                }
                catch (Exception e)
                {
                    _logger.Error("Exception saving persistent logs: " + e.Message);
                }
            }
        }

        private static void AddWorkspacesConfigurationFilesToArchive(string logLocation, ZipArchive archive)
        {
            var logDirectoryInfo = new DirectoryInfo(logLocation);
            foreach (var file in logDirectoryInfo.EnumerateFiles("*.json*", SearchOption.TopDirectoryOnly))
            {
                try
                {

                    ZipFileExtensions.CreateEntryFromFile(archive, file.FullName, file.Name);

                }
                catch (Exception e)
                {
                    _logger.Error("Exception saving workspaces configuration files: " + e.Message);
                }
            }
        }

        private static void AddSessionLogToArchive(string logLocation, ZipArchive archive)
        {
            // If no appender has this name, or it is not a MemoryAppender, no session log is
            // added.
            var memoryAppender =
                LogManager.GetRepository().GetAppenders().Where(appender => appender.Name.Equals("MemoryAppender")).FirstOrDefault() as
                    MemoryAppender;

            if (memoryAppender != null)
            {
                try
                {
                    var sessionLogFileName = $"{"Ixveno"}_SessionLog_{DateTime.Now:yyyyMMdd}.log";
                    var sessionLogPath = Path.Combine(logLocation, sessionLogFileName);

                    var loggingEvents = memoryAppender.GetEvents();

                    // Disposing both streams flushes and closes the temporary file before the zip
                    // reads it.
                    using (var fileStream = new FileStream(sessionLogPath, FileMode.Create))
                    {
                        using (var writerStream = new StreamWriter(fileStream))
                        {
                            foreach (var loggingEvent in loggingEvents)
                            {
                                memoryAppender.Layout.Format(writerStream, loggingEvent);
                            }
                        }
                    }
                    ZipFileExtensions.CreateEntryFromFile(archive, sessionLogPath, sessionLogFileName);
                    new FileInfo(sessionLogPath).Delete();
                }
                catch (Exception e)
                {
                    _logger.Error("Exception saving session logging: " + e.Message);
                }
            }
        }

    }
}
