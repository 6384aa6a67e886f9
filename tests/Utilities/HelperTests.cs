using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.Json;
using FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;
using Newtonsoft.Json;

namespace Ixveno.Tests.Utilities;

public class HelperTests
{
    [Fact]
    public void InTellsWhetherTheValueIsInTheSet()
    {
        Assert.True(DayOfWeek.Monday.In(DayOfWeek.Sunday, DayOfWeek.Monday));
        Assert.False(CollectionHelper.In(DayOfWeek.Monday, DayOfWeek.Sunday));
        Assert.False(CollectionHelper.In(DayOfWeek.Monday));
    }

    [Fact]
    public void OSVersionIsWindows10OrLaterOnlyOnWindows()
    {
        // Elsewhere the platform key is unknown, so toasts (WIN10 and later) are never tried.
        Assert.Equal(OperatingSystem.IsWindows(), OSVersionInfo.GetOSVersion() >= OSVersion.WIN10);
    }

    [Fact]
    public void JsonConvertersTakeOnlyTheirOwnType()
    {
        var value = new { Flag = true, Version = new Version(2, 1), Path = @"a\b c" };
        Assert.Equal("{\"Flag\":true,\"Version\":\"2.1\",\"Path\":\"a\\\\b c\"}", JsonConvert.SerializeObject(value, new VersionToStringConverter()));
        Assert.Equal("{\"Flag\":true,\"Path\":\"/a/b c\"}", JsonConvert.SerializeObject(new { value.Flag, value.Path }, new PathToUriConverter()));
        Assert.Equal("{\"Flag\":true,\"Path\":\"a%5Cb+c\"}", JsonConvert.SerializeObject(new { value.Flag, value.Path }, new StringToUrlEncodedConverter()));
    }
}
