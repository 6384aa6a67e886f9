using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;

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
}
