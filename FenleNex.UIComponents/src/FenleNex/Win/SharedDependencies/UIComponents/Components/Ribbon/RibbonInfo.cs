/*
 * Holds what the ribbon view model reads to pick its notice: release type and running version,
 * licence flag and text, trial state and days left, and the count of pending updates. The defaults
 * describe a licensed release build with nothing to show.
 */
using System;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon;

public class RibbonInfo
{
    public Version RunningVersion { get; set; }
    public RibbonReleaseType RibbonReleaseType { get; set; } = RibbonReleaseType.RELEASE;
    public string BetaOverrideText { get; set; }
    public bool Licensed { get; set; } = true;
    public string UnlicensedText { get; set; }
    public bool Trial { get; set; }
    /// <summary>
    /// Read only when Trial is true: 0 shows the expired text, 1 shows the one-day text, and any
    /// other value is shown as a number.
    /// </summary>
    public int NumberOfDaysLeftInTrial { get; set; }
    public int NumberOfUpdates { get; set; }

    public RibbonInfo() { }
    public RibbonInfo(Version runningVersion, RibbonReleaseType ribbonReleaseType)
    {
        RunningVersion = runningVersion;
        RibbonReleaseType = ribbonReleaseType;
    }

    public RibbonInfo(Version runningVersion, RibbonReleaseType ribbonReleaseType, string betaOverrideText, bool licensed, string unlicensedText, bool trial, int numberOfDaysLeftInTrial, int numberOfUpdates)
    {
        RunningVersion = runningVersion;
        RibbonReleaseType = ribbonReleaseType;
        BetaOverrideText = betaOverrideText;
        Licensed = licensed;
        UnlicensedText = unlicensedText;
        Trial = trial;
        NumberOfDaysLeftInTrial = numberOfDaysLeftInTrial;
        NumberOfUpdates = numberOfUpdates;
    }
}
