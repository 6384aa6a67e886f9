using Enabled.EnabledByStorage;
using Enabled.Json;

namespace Ixveno.Tests.Enabled;

/// <summary>
/// A temporary folder stands for the volume's root.
/// </summary>
public class EnabledByStorageTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("ixveno-volume-").FullName;
    private string FilePath => Path.Combine(_root, "Ixveno Settings", "IxvenoEnabled.json");

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void NoFileGivesDefaultsAndWritesNothing()
    {
        var model = EnabledByStorageProvider.GetEnabledByStorageModel(_root);

        Assert.Equal(new Version(26, 2, 0), model.Version);
        Assert.False(model.Ignore);
        Assert.Empty(model.Workspaces);
        Assert.False(File.Exists(FilePath));
    }

    [Fact]
    public void EveryChangeRewritesTheFile()
    {
        var model = EnabledByStorageProvider.GetEnabledByStorageModel(_root);

        model.Ignore = true;
        Assert.Contains("\"ignore\": true", File.ReadAllText(FilePath));

        model.Workspaces.Add(new EnabledByStorageWorkspaceModel("Projects/Alpha", null, "Cutting", false));
        Assert.Contains("Projects/Alpha", File.ReadAllText(FilePath));

        model.Workspaces[0].Disabled = true;
        var reloaded = EnabledByStorageProvider.GetEnabledByStorageModel(_root);
        Assert.True(reloaded.Ignore);
        var workspace = Assert.Single(reloaded.Workspaces);
        Assert.Equal(("Projects/Alpha", "Cutting", true), (workspace.Path, workspace.Group, workspace.Disabled));
        Assert.Equal(_root, reloaded.RootPath);
    }

    [Theory]
    [InlineData("{\"version\": \"25.1.0\", \"ignore\": true, \"workspaces\": []}")]
    [InlineData("{\"ignore\": true}")]
    [InlineData("{ not json")]
    public void OldMissingVersionOrCorruptFileGivesDefaults(string content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, content);

        var model = EnabledByStorageProvider.GetEnabledByStorageModel(_root);

        Assert.False(model.Ignore);
        Assert.Equal(new Version(26, 2, 0), model.Version);
    }

    [Fact]
    public void CurrentVersionKeepsItsContent()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, "{\"version\": \"25.2.0\", \"ignore\": true, \"workspaces\": [{\"path\": \"A\", \"group\": \"G\", \"disabled\": true}]}");

        var model = EnabledByStorageProvider.GetEnabledByStorageModel(_root);

        Assert.True(model.Ignore);
        Assert.Equal("A", Assert.Single(model.Workspaces).Path);
        Assert.Equal(new Version(26, 2, 0), model.Version);
    }
}
