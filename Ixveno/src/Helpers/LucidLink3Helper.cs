/*
 * Holds static settings for command-line client calls: the command name, a ten-second timeout, and
 * a logger.
 */
using System.Reflection;
using Localization;
using log4net;

namespace Ixveno.Helpers;

/// <summary>
/// Helper voor LucidLink 3.0 operaties via CLI
/// </summary>
public static class LucidLink3Helper
{
    /// <summary>
    /// Reflection resolves the logger name to "Ixveno.LucidLink3Helper", so the name follows the
    /// class if it is renamed.
    /// </summary>
    public static ILog _logger = LogManager.GetLogger($"Ixveno.{MethodBase.GetCurrentMethod()?.DeclaringType?.Name}");
    private const string LUCID3_CLI_COMMAND = "lucid3";
    private static TimeSpan _timeout = TimeSpan.FromSeconds(10);
}
