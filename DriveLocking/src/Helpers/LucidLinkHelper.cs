using log4net;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using CliWrap;
using CliWrap.Buffered;


namespace DriveLocking.Helpers
{
    public static partial class LucidLinkHelper
    {
        public static ILog _logger = LogManager.GetLogger("Ixveno." + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        private static TimeSpan _timeout = TimeSpan.FromSeconds(10);

        private static async Task<string> GetVersionAsync(string cliCommand)
        {
            var (success, exitCode, output) = await ExecuteCommandWithTimeoutAsync(true, cliCommand, "--version");
            if (!success)
            {
                _logger.Error("Couldn't get lucid version");
                return null;
            }

            var split = output.Split(':');

            return split[1].Trim();
        }

        /// <summary>
        ///     Tries to parse LucidLink version string into a System.Version object
        ///     Example input: "1.39.5, Build 835155"
        /// </summary>
        private static Version TryParseVersion(string versionString)
        {
            try
            {
                var parts = versionString.Split(',');
                var versionPart = parts[0].Trim();

                var versionNumbers = versionPart.Split('.');
                if (versionNumbers.Length < 2)
                    return null;

                var major = int.Parse(versionNumbers[0]);
                var minor = int.Parse(versionNumbers[1]);
                var patch = versionNumbers.Length > 2 ? int.Parse(versionNumbers[2]) : 0;
                var build = 0;

                if (parts.Length > 1)
                {
                    var buildMatch = Regex.Match(parts[1].Trim(), @"Build\s+(\d+)", RegexOptions.IgnoreCase);
                    if (buildMatch.Success)
                    {
                        build = int.Parse(buildMatch.Groups[1].Value);
                    }
                }

                return new Version(major, minor, patch, build);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Runs the CLI with its arguments, stopped after the timeout; a failure to start, a
        ///     timeout or a nonzero exit code gives success false.
        /// </summary>
        private static async Task<(bool success, int exitCode, string output)> ExecuteCommandWithTimeoutAsync(bool logOutput, string cliCommand, string arguments)
        {
            try
            {
                using var timeout = new CancellationTokenSource(_timeout);
                var result = await Cli.Wrap(cliCommand)
                    .WithArguments(arguments)
                    .WithValidation(CommandResultValidation.None)
                    .ExecuteBufferedAsync(timeout.Token);
                if (logOutput)
                {
                    _logger.Debug($"{cliCommand} {arguments}: {result.StandardOutput.Trim()}");
                }
                return (result.ExitCode == 0, result.ExitCode, result.StandardOutput);
            }
            catch (Exception e)
            {
                _logger.Error($"Exception running {cliCommand} {arguments}. Message: {e.Message}");
                return (false, -1, string.Empty);
            }
        }

        public static async Task<bool> IsFilespaceAllowed(string cliCommand, string driveLetter, Version maxAllowerVersion)
        {
            // Get lucid version
            var version = await GetVersionAsync(cliCommand);

            if (string.IsNullOrEmpty(version))
            {
                _logger.Error($"Failed to retrieve LucidLink version for drive {driveLetter}");
                return false;
            }

            var filespaceVersion = TryParseVersion(version);

            if (filespaceVersion == null)
            {
                _logger.Error($"Failed to parse LucidLink version for drive {driveLetter}");
                return false;
            }

            var notRestrictedByLicense = LicenseController.Instance?.LicenseInformation?.DaysWithUpdates != -1;
            // The version is allowed
            var versionIsAllowed = filespaceVersion <= maxAllowerVersion;

            // Atleast one condition is true, the filespace is allowed
            return notRestrictedByLicense || versionIsAllowed;
        }
    }
}
