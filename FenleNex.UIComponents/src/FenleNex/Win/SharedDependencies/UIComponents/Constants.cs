/*
 * Declares choices for alert dialogs: how an alert button is styled, and whether an opt-out lasts
 * for the session only or is saved permanently.
 */
using System.Windows;
using System.ComponentModel.Design;

namespace FenleNex.Win.SharedDependencies.UIComponents;

public enum AlertButtonStyle
{
    /// <summary>
    /// Primary button (default) - accent color background with white text.
    /// </summary>
    Primary,
    
    /// <summary>
    /// Secondary button - transparent background with border and default text.
    /// </summary>
    Secondary
}

public enum AlertOptOutType
{
    /// <summary>
    /// Permanently save opt-out preference to AppSettings/Registry.
    /// </summary>
    Permanent,
    
    /// <summary>
    /// Session-only opt-out - preference is stored in memory only, will reset on app restart.
    /// </summary>
    Session
}
