using System;
using System.Threading;
using System.Threading.Tasks;
using CliWrap;
using CliWrap.Buffered;

namespace FenleNex.Win.SharedDependencies.Utilities.CLI
{
    #region Helpers

    public static class CliHelper
    {
        public static async Task<bool> RunCliApp(string executablePath,  // The path to the CLI application's executable file.
            string? arguments,                                         // The arguments to pass to the application.
            string? workingDirectory,                                  // The working directory for the application.
            TimeSpan? timeout = null,                                  // Timeout (pass null for no timeout).
            Action<string>? logDebug = null,                           // Debug log callback to which log messages will be issued.
            Action<string>? logError = null,                           // Error log callback to which log messages will be issued.
            CancellationToken cancellationToken = default)             // Cancellation token.
        {
            // Create a cancellation token source for the command execution timeout.
            using var timeoutTokenSource = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : null;

            // Combine the timeout and main cancellation tokens into a single cancellation token for the CLI wrapper, if needed.
            using var linkedTokenSource = timeoutTokenSource is not null
                ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutTokenSource.Token)
                : null;

            // Without a timeout the caller's token is used directly, so no linked source is
            // created or disposed.
            var token = linkedTokenSource?.Token ?? cancellationToken;
            // Output and error lines are each passed to their callback one line at a time as they
            // arrive; a null callback simply drops those lines.
            var command = Cli.Wrap(executablePath)
                .WithArguments(arguments)
                .WithStandardOutputPipe(PipeTarget.ToDelegate(line => logDebug?.Invoke(line)))
                .WithStandardErrorPipe(PipeTarget.ToDelegate(line => logError?.Invoke(line)));

            // A null or empty folder leaves the working directory at CliWrap's default.
            if (!string.IsNullOrEmpty(workingDirectory))
                command = command.WithWorkingDirectory(workingDirectory);
            // Validation is off so a nonzero exit code comes back as false instead of throwing;
            // cancellation or timeout still throws an OperationCanceledException.
            command = command.WithValidation(CommandResultValidation.None);

            // Execute the command and await the result.
            var result = await command.ExecuteAsync(token);
            // Only exit code zero counts as success, whatever was written to standard error.
            return result.ExitCode == 0;
        }
    }

    #endregion

}
