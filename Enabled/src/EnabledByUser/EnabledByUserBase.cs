/*
 * Holds the version number and on-disk location shared by the user-choice model; only the version
 * is written to JSON, and the root path never is.
 */
using System;
using Newtonsoft.Json;

namespace Enabled.EnabledByUser;

public class EnabledByUserBase
{
    /// <summary>
    /// Version of this EnabledByUser data model. Used for upgrading old data models to new ones with different structure.
    /// </summary>
    [JsonRequired, JsonProperty("Version")] public int Version { get; set; }

    /// <summary>
    /// Location of the file on the volume on disk
    /// </summary>
    [JsonIgnore] public string RootPath;

    public EnabledByUserBase(int version)
    {
        Version = version;
    }
}
