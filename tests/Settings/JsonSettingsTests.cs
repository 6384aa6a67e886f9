using System.ComponentModel;
using FenleNex.Win.SharedDependencies.Utilities.Settings;

namespace Ixveno.Tests.Settings;

[Collection(TemporaryAppData.Collection)]
public class JsonSettingsTests
{
    [Fact]
    public void EveryValueKindReadsBackFromTheFile()
    {
        var store = JsonSettings.Instance();
        store.Initialize("Ixveno");
        foreach (var name in new[] { "Kind.Bool", "Kind.Int", "Kind.Enum", "Kind.String", "Kind.Bytes", "Kind.Json", "Kind.Object" })
        {
            store.AddSupportedSetting(name, null);
        }

        store.SetValue("Kind.Bool", true);
        store.SetValue("Kind.Int", 42);
        store.SetValue("Kind.Enum", DayOfWeek.Friday);
        store.SetValue("Kind.String", "M");
        store.SetValue("Kind.Bytes", new byte[] { 1, 2, 255 });
        store.SetValue("Kind.Json", "{\"Version\":1}");
        store.SetValue("Kind.Object", new List<int> { 3, 4 });

        // Another app name switches the file; coming back loads this one again.
        store.Initialize("IxvenoOther");
        store.Initialize("Ixveno");

        Assert.True(store.GetValue<bool>("Kind.Bool"));
        Assert.Equal(42, store.GetValue<int>("Kind.Int"));
        Assert.Equal(DayOfWeek.Friday, store.GetValue<DayOfWeek>("Kind.Enum"));
        Assert.Equal("M", store.GetValue<string>("Kind.String"));
        Assert.Equal(new byte[] { 1, 2, 255 }, store.GetValue<byte[]>("Kind.Bytes"));
        Assert.Equal("{\"Version\":1}", store.GetValue<string>("Kind.Json"));
        Assert.Equal(new List<int> { 3, 4 }, store.GetValue<List<int>>("Kind.Object"));
    }

    [Fact]
    public void DeleteRaisesPropertyChangedAndReadsTheFirstDefault()
    {
        var store = JsonSettings.Instance();
        store.Initialize("Ixveno");
        store.AddSupportedSetting("Notified", 5, true, null);
        store.AddSupportedSetting("Notified", 9, true, null);
        var changed = new List<string>();
        PropertyChangedEventHandler handler = (_, e) => changed.Add(e.PropertyName);
        store.PropertyChanged += handler;

        store.SetValue("Notified", 7);
        Assert.Equal(7, store.GetValue<int>("Notified"));
        store.DeleteValue("Notified");
        store.PropertyChanged -= handler;

        Assert.Equal(5, store.GetValue<int>("Notified"));
        Assert.Equal(new[] { "Notified", "Notified" }, changed);
    }
}
