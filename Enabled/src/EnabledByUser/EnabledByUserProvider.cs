/*
 * Looks up and persists per-volume user choices kept under the Volumes value of the Ignored
 * setting. A caller gets a volume entry from GetVolumeSettings, and every later change to that
 * entry fires Volume_PropertyChanged, which reloads the stored model, merges the change and writes
 * it back. Loading always goes through UpdateToLatestVersion and hooks change handlers on the
 * model and each volume. Stored data changes only in response to property changes and never on a
 * read.
 */
using Settings;
using System;
using System.IO;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using System.Linq;
using System.ComponentModel;

namespace Enabled.EnabledByUser;

public static class EnabledByUserProvider
{
    public static EnabledByUserVolumeModel GetVolumeSettings (string volumePath)
    {


        // An empty path gets a default entry that is neither stored nor hooked, so changes to it
        // are never saved.
        if (string.IsNullOrEmpty (volumePath))
        {
            _logger.Warn ("Empty volume path provided to GetVolumeSettings");
            return new EnabledByUserVolumeModel ();
        }

        // Lookup by path ignores case and trailing backslashes.
        string normalizedPath = GetNormalizedPath (volumePath);

        // Get or create the overall model
        var enabledByUserModel = GetEnabledByUserModel ();

        // Find or create the volume
        var volumeSettings = enabledByUserModel.Volumes.FirstOrDefault(v => GetNormalizedPath(v.Path) == normalizedPath);

        // A new entry is added only to this in-memory copy; adding to the collection raises
        // nothing, so nothing is saved until one of the entry's properties changes.
        if (volumeSettings == null)
        {
            volumeSettings = new EnabledByUserVolumeModel ()
            {
                Path = volumePath,
                Ignore = false,
                OverwriteEnabledByStorage = false
            };
            enabledByUserModel.Volumes.Add (volumeSettings);

            // Hook up property change handler for the new volume
            volumeSettings.PropertyChanged += Volume_PropertyChanged;
        }

        return volumeSettings;
    }

    /// <summary>
    /// Reads the stored model, upgrades it and subscribes the provider's handlers; a null stored
    /// value gives an empty latest-version model. Any exception is logged and yields an empty model
    /// with no model-level handler.
    /// </summary>
    private static EnabledByUserModel GetEnabledByUserModel ()
    {
        try
        {
            var enabledByUserModel = SettingProvider.Instance
                .GetSetting("Ignored")
                .GetValue<EnabledByUserModel>("Volumes");

            if (enabledByUserModel == null)
            {
                enabledByUserModel = new EnabledByUserModel (string.Empty);
            }

            enabledByUserModel = UpdateToLatestVersion(enabledByUserModel);

            // Hook up property change handlers
            enabledByUserModel.PropertyChanged += EnabledByUserModel_PropertyChanged;

            foreach (var volume in enabledByUserModel.Volumes)
            {
                volume.PropertyChanged += Volume_PropertyChanged;
            }

            return enabledByUserModel;
        }
        catch (Exception ex)
        {
            _logger.Error ($"An exception occurred in GetEnabledByUserModel. Message: {ex.Message}");
            return new EnabledByUserModel (string.Empty);
        }
    }

    /// <summary>
    /// Trims trailing backslashes and uppercases invariantly, so d:\ and D: both give D:; null or
    /// empty gives an empty string.
    /// </summary>
    private static string GetNormalizedPath (string path)
    {
        if (string.IsNullOrEmpty (path))
            return string.Empty;
        // Normalize the path to ensure consistent comparison

        return path.TrimEnd ('\\').ToUpperInvariant ();
    }

    /// <summary>
    /// Merges one changed volume into a freshly loaded copy of the stored model and saves it,
    /// matching on the exact Path string rather than the normalized form. The cases are checked in
    /// this order: a missing entry is added whatever its flags; an entry with both flags false is
    /// removed, so defaults are not stored; otherwise both flags are copied. Example: setting
    /// Ignore to true on a new D: entry adds and saves it, and setting it back to false then
    /// removes it.
    /// </summary>
    private static void Volume_PropertyChanged (object sender, PropertyChangedEventArgs e)
    {
        if (sender is not EnabledByUserVolumeModel volume)
            return;

        {
            _logger.Info($"Volume property changed: {e.PropertyName}, Volume: {volume.Path}");

            // Get the latest model from settings to avoid concurrency issues
            var latestModel = GetEnabledByUserModel();

            // Find the volume in the latest model
            var existingVolume = latestModel.Volumes.Where(v => v.Path == volume.Path).FirstOrDefault();

            // If we aren't setting anything, then we don't need it stored and we'll restore to defaults
            if (existingVolume == null)
            {
                // Volume not found in the latest model - add it
                latestModel.Volumes.Add (volume);
            }
            else if (!volume.Ignore && !volume.OverwriteEnabledByStorage)
            {
                
                    latestModel.Volumes.Remove (existingVolume);

                    // Unhook events to prevent memory leaks
                    existingVolume.PropertyChanged -= Volume_PropertyChanged;
            }
            else
            {
                // Update the existing volume with new values; unhooked first, or each assignment
                // would re-enter this handler
                existingVolume.PropertyChanged -= Volume_PropertyChanged;
                existingVolume.Ignore = volume.Ignore;
                existingVolume.OverwriteEnabledByStorage = volume.OverwriteEnabledByStorage;
            }

            // Save to settings provider
            SaveEnabledByUserModel (latestModel);
        }
    }

    /// <summary>
    /// A null model is skipped; save failures are logged and swallowed, so the caller never sees
    /// them.
    /// </summary>
    private static void SaveEnabledByUserModel (EnabledByUserModel modelToSave)
    {
        if (modelToSave == null)
            return;

        try
        {
            SettingProvider.Instance
                .GetSetting("Ignored")
                .SetValue<EnabledByUserModel>(modelToSave, "Volumes");

            _logger.Info ("Saved EnabledByUserModel to registry");
        }
        catch (Exception ex)
        {
            _logger.Error ($"Failed to save EnabledByUserModel: {ex.Message}");
        }
    }


    /// <summary>
    /// Runs when the model's Volumes collection is replaced; it logs the new value through
    /// reflection and saves the whole model.
    /// </summary>
    private static void EnabledByUserModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
    {
        var model = sender as EnabledByUserModel;
        if (model == null || string.IsNullOrEmpty (e.PropertyName))
            return;

        // Use reflection to get the property value
        var propertyInfo = model.GetType().GetProperty(e.PropertyName);

        if (propertyInfo != null)
        {
            var value = propertyInfo.GetValue (model);

            _logger.Info ($"Property changed: {e.PropertyName}, New value: {value}");
        }

        // Save the model to persist changes
        SaveEnabledByUserModel (model);
    }

    /// <summary>
    /// Convert a potentially outdated model into the latest version
    /// </summary>
    /// <param name="modelToUpdate"></param>
    /// <returns></returns>
    private static EnabledByUserModel UpdateToLatestVersion(EnabledByUserModel modelToUpdate)
    {
        if (modelToUpdate == null)
        {
            return new EnabledByUserModel(string.Empty);
        }

        // Always builds a new latest-version model and copies the volume references into it; a
        // stored version below 1 yields an empty list.
        int originalVersion = modelToUpdate.Version;
        var returnModel = new EnabledByUserModel(string.Empty); //At this time, they share the same shape. This could change in the future

        if (originalVersion >= 1)
        {
            if (modelToUpdate.Volumes != null)
            {
                foreach (var vol in modelToUpdate.Volumes)
                {
                    returnModel.Volumes.Add(vol);
                }
            }
        }

        return returnModel;
    }

    private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
}
