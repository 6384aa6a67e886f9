/*
 * Holds the version and root path of the per-volume settings file model. The version is required
 * in JSON and stored as a string through VersionConverter; the root path is never serialized.
 */
using System;
using Newtonsoft.Json;

namespace Enabled.Json;

public class EnabledByStorageBase
{
    /// <summary>
    ///     Version of this EnabledByStorage data model. Used for upgrading old data models to new ones with different structure.
    /// </summary>
    [JsonRequired]
    [JsonProperty("version")]
    [JsonConverter(typeof(VersionConverter))]
    public Version Version;

    /// <summary>
    ///     Location of the file on the volume on disk
    /// </summary>
    [JsonIgnore] public string RootPath;

    public EnabledByStorageBase(Version version)
    {
        Version = version;
    }
}
