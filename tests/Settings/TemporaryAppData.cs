using System.Runtime.CompilerServices;

namespace Ixveno.Tests.Settings;

/// <summary>
/// Before any test runs, points the user's application data at a new temporary folder: off
/// Windows, Environment.SpecialFolder.ApplicationData is $XDG_CONFIG_HOME. SettingProvider's
/// JSON store (and its AppDataPath) then live there, in Ixveno/Settings.json. Tests that use the
/// store join the "Settings store" collection, so they run one at a time.
/// </summary>
internal static class TemporaryAppData
{
    public const string Collection = "Settings store";

    [ModuleInitializer]
    internal static void Initialize() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("ixveno-tests-").FullName);
}
