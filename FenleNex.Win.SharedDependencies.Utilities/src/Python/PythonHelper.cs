/*
 * Static helper class whose only member is a log4net logger named through reflection.
 */
using System.Reflection;
using Microsoft.Win32;

namespace FenleNex.Win.SharedDependencies.Utilities.Python;

public static class PythonHelper
{
    private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);
}
