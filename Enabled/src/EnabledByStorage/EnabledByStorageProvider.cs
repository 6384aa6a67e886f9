/*
 * Loads and saves the settings file kept in a fixed folder at the root of each volume.
 * GetEnabledByStorageModel parses the JSON and upgrades it to the latest model, and only then
 * subscribes to PropertyChanged, so loading never writes the file. From then on, every change to
 * the returned model rewrites the whole file. Read and write errors are logged and either replaced
 * by defaults or ignored, so callers always get a model.
 */
using System;
using System.IO;
using System.Reflection;
using Enabled.Json;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Enabled.EnabledByStorage
{
    public static class EnabledByStorageProvider
    {
        public static Json.EnabledByStorageModel GetEnabledByStorageModel(string rootPath)
        {
            Json.EnabledByStorageModel enabledByStorageModel = null;
            var enabledByStoragePath = Path.Combine(rootPath, "Ixveno Settings", "IxvenoEnabled.json");

            try
            {
                if (File.Exists(enabledByStoragePath))
                {
                    var jText = File.ReadAllText(enabledByStoragePath);

                    //Deserialize to determine the version first
                    var jObject = JObject.Parse(jText);
                    // RootPath is not serialized, so it is restored here after the upgrade.
                    enabledByStorageModel = UpdateToLatestVersion(jObject);
                    enabledByStorageModel.RootPath = rootPath;
                }
                else
                {
                    // With no file yet, a default model is returned; the file itself is created
                    // only when the model first changes.
                    enabledByStorageModel = new Json.EnabledByStorageModel(rootPath);
                }
            }
            catch (Exception ex)
            {
                _logger.Error ($"An exception occurred in GetEnabledByStorageModel. Message: {ex.Message}");
                // A corrupt or unreadable file is replaced by defaults, and the next change
                // overwrites it.
                enabledByStorageModel = new EnabledByStorageModel (rootPath);
            }

            // Hook up property change handler
            enabledByStorageModel.PropertyChanged += EnabledByStorageModel_PropertyChanged;

            return enabledByStorageModel;
        }

        private static void SaveEnabledByStorageModel(Json.EnabledByStorageModel modelToSave)
        {
            try
            {
                // Writes the whole model as indented JSON; Version goes through VersionConverter
                // as a string such as 26.2.0, and RootPath is left out.
                string directoryPath = Path.Combine(modelToSave.RootPath, "Ixveno Settings");
                string configPath = Path.Combine(modelToSave.RootPath, "Ixveno Settings", "IxvenoEnabled.json");

                // Serialize the model to JSON with formatting
                string jsonContent = JsonConvert.SerializeObject (modelToSave, Formatting.Indented);

                // Ensure directory exists
                if (!Directory.Exists (directoryPath))
                {
                    Directory.CreateDirectory (directoryPath);
                }

                // Write to file
                using (FileStream stream = new FileStream (configPath, FileMode.OpenOrCreate))
                {
                    using (TextWriter writer = new StreamWriter (stream))
                    {
                        writer.WriteLine (jsonContent);
                        //Make sure in cases where the payload is shortened in size, we aren't
                        // leaving old data at the end of the files contents
                        stream.SetLength (stream.Position);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error ($"Failed to save EnabledByStorageMode model: {ex.Message}");
            }
        }

        /// <summary>
        /// Fires for Ignore and for any change inside Workspaces, and each event rewrites the full
        /// file.
        /// </summary>
        private static void EnabledByStorageModel_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var model = sender as EnabledByStorageModel;
            if (model == null || string.IsNullOrEmpty (e.PropertyName))
                return;

            // Use reflection to get the property value
            var propertyInfo = model.GetType ().GetProperty (e.PropertyName);
            if (propertyInfo != null)
            {
                var value = propertyInfo.GetValue (model);
                _logger.Info ($"Property changed: {e.PropertyName}");
            }

            // Save the model to persist changes
            SaveEnabledByStorageModel (model);
        }

        /// <summary>
        /// Convert a potentially outdated model into the latest version
        /// </summary>
        /// <param name="jObject"></param>
        /// <returns></returns>
        private static Json.EnabledByStorageModel UpdateToLatestVersion(JObject jObject)
        {
            // Reads the version before mapping the object so the upgrade can choose which fields
            // to keep; a missing version counts as 0.0.0.
            var versionToken = jObject["version"];
            var version = versionToken != null ? Version.Parse(versionToken.Value<string>()) : new Version(0, 0, 0);

            var outdatedModel = jObject.ToObject<Json.EnabledByStorageModel>();
            // The result always carries the latest version, 26.2.0, so the next save writes the
            // file in the current format.
            var modelToReturn = new EnabledByStorageModel (outdatedModel.RootPath);

            // Define version thresholds
            Version pluginV25_2 = new Version(25, 2, 0);

            // Fields are carried over only from 25.2.0 on: a 26.2.0 file keeps its flag and
            // workspaces, while a 25.1.0 file comes back with defaults. The save handler is not
            // attached yet, so these assignments write nothing.
            if (version >= pluginV25_2)
            {
                modelToReturn.Ignore = outdatedModel.Ignore;

                if (outdatedModel.Workspaces != null)
                {
                    modelToReturn.Workspaces = new(outdatedModel.Workspaces);
                }
            }

            return modelToReturn;
        }

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
