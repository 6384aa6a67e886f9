/*
 * Defines release stages and display states for a ribbon.
 */
using System.Windows;
using System.ComponentModel.Design;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon;

public enum RibbonReleaseType
{
    /// <summary>
    /// Numeric values are fixed explicitly, so integer casts stay stable.
    /// </summary>
    ALPHA = 0,
    BETA = 1,
    RELEASE = 2
}

public enum RibbonState
{
    ALPHA,
    BETA,
    UNLICENSED,
    TRIAL,
    UPDATES,
    HIDDEN,
    /// <summary>
    /// The program's name for UPDATES.
    /// </summary>
    Available = UPDATES
}
