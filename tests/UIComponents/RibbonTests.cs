using FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon.ViewModels;

namespace Ixveno.Tests.UIComponents;

public class RibbonTests
{
    private static RibbonViewModel Initialize(RibbonInfo ribbonInfo)
    {
        var ribbon = new RibbonViewModel();
        ribbon.Initialize(ribbonInfo);
        return ribbon;
    }

    [Fact]
    public void LicensedReleaseShowsNothing()
    {
        var ribbon = Initialize(new RibbonInfo(new Version(2, 1, 0), RibbonReleaseType.RELEASE));

        Assert.Equal(RibbonState.HIDDEN, ribbon.RibbonState);
        Assert.False(ribbon.RibbonVisibility);
        Assert.True(ribbon.HideRibbon);
    }

    [Fact]
    public void BetaShowsItsVersionUnlessOverridden()
    {
        var ribbon = Initialize(new RibbonInfo(new Version(2, 1, 3, 7), RibbonReleaseType.BETA));
        Assert.Equal(RibbonState.BETA, ribbon.RibbonState);
        Assert.Equal("2.1.3 - β", ribbon.RibbonText);
        Assert.False(ribbon.HideRibbon);

        ribbon = Initialize(new RibbonInfo(new Version(2, 1, 3, 7), RibbonReleaseType.BETA) { BetaOverrideText = "Preview" });
        Assert.Equal("Preview", ribbon.RibbonText);
    }

    [Fact]
    public void UnlicensedShowsItsTextOverTheVersion()
    {
        var ribbon = Initialize(new RibbonInfo(new Version(2, 1, 0), RibbonReleaseType.ALPHA) { Licensed = false, UnlicensedText = "Not licensed" });

        Assert.Equal(RibbonState.UNLICENSED, ribbon.RibbonState);
        Assert.Equal("Not licensed", ribbon.RibbonText);
        Assert.True(ribbon.RibbonVisibility);
    }

    [Theory]
    [InlineData(0, "Trial expired.")]
    [InlineData(1, "1 day left in trial")]
    [InlineData(5, "5 days left in trial")]
    public void TrialShowsTheDaysLeft(int daysLeft, string expected)
    {
        var ribbon = Initialize(new RibbonInfo { Trial = true, NumberOfDaysLeftInTrial = daysLeft });

        Assert.Equal(RibbonState.TRIAL, ribbon.RibbonState);
        Assert.Equal(expected, ribbon.RibbonText);
        Assert.True(ribbon.RibbonVisibility);
    }

    [Fact]
    public void UpdatesOverrideTheTrialAndAClickReportsThem()
    {
        var ribbon = Initialize(new RibbonInfo { Trial = true, NumberOfDaysLeftInTrial = 5, NumberOfUpdates = 1 });
        Assert.Equal(RibbonState.Available, ribbon.RibbonState);
        Assert.Equal("An update is available.", ribbon.RibbonText);

        RibbonState? clicked = null;
        ribbon.ButtonClicked += state => clicked = state;
        ribbon.RibbonClickedCommand.Execute(null);
        Assert.Equal(RibbonState.Available, clicked);

        ribbon = Initialize(new RibbonInfo { NumberOfUpdates = 3 });
        Assert.StartsWith("3 ", ribbon.RibbonText);
    }
}
