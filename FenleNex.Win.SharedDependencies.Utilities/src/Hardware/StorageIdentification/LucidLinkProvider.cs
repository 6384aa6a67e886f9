/*
 * Decides whether a rooted, non-UNC path sits on a LucidLink mount and, if so, resolves a storage
 * identity for it. OS evidence from an ILucidLinkOsEvidence gates both CanIdentify and
 * IdentifyAsync. IdentifyAsync then runs each ILucidLinkCli through IdentifyWithCliAsync, which
 * turns CLI failures into non-identified results, parses the output into instances, picks one with
 * SelectBestMatch against the path and kernel mount, and builds a StorageIdentity from it. The
 * evidence source and CLI list are fixed at construction, so calls share no other state.
 */
using System.IO;
using FenleNex.Win.SharedDependencies.Infrastructure.Utilities;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Identifies LucidLink filespace mounts by matching the OS mount evidence for a path
/// against the filespaces reported by LucidLink's own CLI.
///
/// Each configured CLI is asked in turn and the first one that identifies the filespace wins.
/// Otherwise the first Unreachable result is returned, then the first result that carries a
/// detail, then the first other result.
/// </summary>
internal sealed class LucidLinkProvider : IStorageIdentityProvider
{
    /// <summary>
    /// Constructor for DI — CLI variants are registered as additional services and
    /// resolved via IEnumerable&lt;T&gt;.
    /// </summary>
    public LucidLinkProvider(ILucidLinkOsEvidence? osEvidence = null, IEnumerable<ILucidLinkCli>? clis = null)
    {
        _osEvidence = osEvidence ?? new DefaultLucidLinkOsEvidence();
        // A null list falls back to a single LucidLinkCliStatus, but an empty enumerable stays
        // empty; IdentifyAsync then runs no CLI and returns its final fallback result.
        _clis = clis?.ToList() ?? new List<ILucidLinkCli> { new LucidLinkCliStatus() };
    }

    private readonly ILucidLinkOsEvidence _osEvidence;
    private readonly IReadOnlyList<ILucidLinkCli> _clis;

    /// <summary>
    /// Blank, UNC (either slash style) and relative paths are rejected here before the OS evidence
    /// is consulted. IdentifyAsync does not repeat these checks and relies only on the evidence
    /// lookup.
    /// </summary>
    public bool CanIdentify(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || IsUnc(path) || !Path.IsPathRooted(path))
            return false;

        return _osEvidence.TryGetEvidence(path, out _);
    }

    public async Task<StorageIdentityResult> IdentifyAsync(string path, CancellationToken ct)
    {
        // The lookup is repeated rather than cached, so a path whose mount vanished after
        // CanIdentify still yields NotApplicable with Confidence None.
        if (!_osEvidence.TryGetEvidence(path, out var osEvidence))
        {
            return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null,
                new Dictionary<string, string> { ["Confidence"] = "None", ["Path"] = path });
        }

        // Priority slots for non-identified results; each keeps only the first result of its kind
        // through ??=.
        StorageIdentityResult? firstUnreachable = null;
        StorageIdentityResult? firstWithDetail = null;
        StorageIdentityResult? firstOther = null;

        // First CLI that resolves wins
        foreach (var cli in _clis)
        {
            var result = await IdentifyWithCliAsync(path, osEvidence, cli, ct).ConfigureAwait(false);
            if (result.Outcome == IdentificationOutcome.Identified)
                return result;

            // Unreachable results go only into their own slot, so they never count as "other" or
            // "with detail".
            if (result.Outcome == IdentificationOutcome.Unreachable)
            {
                firstUnreachable ??= result;
                continue;
            }

            // Example: CLI A returns NotApplicable with no Detail, then CLI B returns
            // NotApplicable with a Detail. firstOther holds A and firstWithDetail holds B, so B is
            // returned.
            firstOther ??= result;
            if (!string.IsNullOrWhiteSpace(result.Detail))
                firstWithDetail ??= result;
        }

        // Every loop pass either returns or fills firstUnreachable or firstOther, so the built
        // result here is reached only when no CLIs are configured.
        return firstUnreachable ?? firstWithDetail ?? firstOther ?? new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null,
            new Dictionary<string, string>
            {
                ["Confidence"] = osEvidence.AuthoritativeAlone ? "High" : "Low",
                ["LucidLinkSource"] = osEvidence.Source,
                ["MountPath"] = osEvidence.MountPath ?? "",
                ["Mode"] = osEvidence.Mode ?? "unknown",
                ["CliStatus"] = "unreachable",
                ["Guidance"] = "LucidLink CLI could not be reached. The LucidLink control daemon may be down.",
            });
    }

    /// <summary>
    /// Returns null when Fsuid normalizes to empty. Norm maps null, "" and "-" to "" and trims
    /// anything else.
    /// </summary>
    private static StorageIdentity? BuildIdentity(LucidLinkInstance instance, string source)
    {
        static string Norm(string? value)
        {
            return value switch
            {
                null => "",
                string { Length: 0 } => "",
                { } s when s == "-" => "",
                _ => value.Trim()
            };
        }
        var fsuid = Norm(instance.Fsuid);

        if (string.IsNullOrWhiteSpace(fsuid))
            return null;

        // Only RemoteSid carries the identifier. Scope and confidence are both derived from fsuid
        // with a null second argument.
        return new StorageIdentity
        {
            Source = source,
            DomainId = null,
            UserId = null,
            FilespaceId = null,
            KernelConfigId = null,
            RemoteSid = fsuid,
            IdentityScope = StorageIdentity.DetermineScope(fsuid, null),
            Confidence = LucidLinkVolumeMetadataResolver.ClassifyConfidence(fsuid, null),
        };
    }

    // ── CLI path ────────────────────────────────────────────────────────────

    private static async Task<StorageIdentityResult> IdentifyWithCliAsync(
        string path, LucidLinkOsEvidence osEvidence, ILucidLinkCli cli, CancellationToken ct)
    {
        // One dictionary collects evidence along every exit. Confidence stays None unless the
        // ambiguous branch sets it or identity evidence overwrites it.
        var evidence = new Dictionary<string, string>
        {
            ["Confidence"] = "None",
            ["KernelMount"] = osEvidence.MountPath ?? "",
            ["Mode"] = osEvidence.Mode ?? "unknown",
        };

        var status = await cli.RunAsync(ct).ConfigureAwait(false);

        // Outcomes not listed here fall through to parsing. Only Missing and Failed add
        // ManualCommand. Only Nonzero with unparseable output is Unreachable; every other listed
        // case is NotApplicable.
        switch (status.Outcome)
        {
            case LucidLinkCliOutcome.Missing:
                evidence["ManualCommand"] = cli.ManualCommand;
                return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);

            case LucidLinkCliOutcome.Failed:
                evidence["CliError"] = "failed to launch (no access / access denied)";
                evidence["ManualCommand"] = cli.ManualCommand;
                return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);

            case LucidLinkCliOutcome.Timeout:
                evidence["CliError"] = "timed out (status query did not respond)";
                return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);

            case LucidLinkCliOutcome.ProcessLimit:
                // The CLI's own Detail takes precedence over the fixed message.
                evidence["CliError"] = status.Detail ?? "ENOMEM · process/thread limit (-1329)";
                return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);

            case LucidLinkCliOutcome.Nonzero:
                // Example: exit code 2, Detail null, OutputUnparseable true gives "exit 2:
                // unparseable" and an Unreachable result.
                evidence["CliError"] = $"exit {status.ExitCode}: {status.Detail ?? (status.OutputUnparseable ? "unparseable" : "?")}";
                return new StorageIdentityResult(
                    status.OutputUnparseable ? IdentificationOutcome.Unreachable : IdentificationOutcome.NotApplicable,
                    null, null, evidence);
        }

        // Output is assumed non-null for every outcome that reaches this point.
        var instances = LucidLinkCliParser.Parse(status.Output!).ToList();
        evidence["InstanceCount"] = instances.Count.ToString();

        // Zero instances is reported as Unreachable, which IdentifyAsync ranks above NotApplicable
        // results from other CLIs.
        if (instances.Count == 0)
        {
            evidence["CliError"] = "no filespaces reported";
            return new StorageIdentityResult(IdentificationOutcome.Unreachable, null, null, evidence);
        }

        // SelectBestMatch needs the OS mount as its second anchor, so a missing mount path stops
        // here.
        if (string.IsNullOrWhiteSpace(osEvidence.MountPath))
        {
            evidence["CliError"] = "no OS mount path to match against";
            return new StorageIdentityResult(IdentificationOutcome.Unreachable, null, null, evidence);
        }

        var matched = SelectBestMatch(path, osEvidence.MountPath, instances, out var ambiguous);

        if (ambiguous)
        {
            // Two filespaces overlap the same path — can't legitimately identify, don't guess.
            evidence["Confidence"] = osEvidence.AuthoritativeAlone ? "High" : "Low";
            evidence["CliError"] = "ambiguous mount match (>1 filespace overlaps this path)";
            return new StorageIdentityResult(IdentificationOutcome.Unreachable, null, null, evidence);
        }

        if (matched == null)
        {
            evidence["CliError"] = "no instance matched the kernel mount";
            return new StorageIdentityResult(IdentificationOutcome.Unreachable, null, null, evidence);
        }

        evidence["MatchedInstance"] = matched.InstanceId;
        evidence["DriveMapping"] = $"{matched.DriveLetter}↔{matched.MountPath}";

        var identity = BuildIdentity(matched, osEvidence.Source);
        // The instance matched but gave no usable identifier, so this is NotApplicable rather than
        // Unreachable.
        if (identity == null)
        {
            evidence["CliError"] = $"matched {matched.InstanceId} but it reported no filespace identifiers";
            return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);
        }

        // Identity evidence overwrites keys of the same name, including Confidence.
        foreach (var p in identity.Evidence)
            evidence[p.Key] = p.Value;

        return new StorageIdentityResult(IdentificationOutcome.Identified, identity, null, evidence);
    }

    // The instance whose reported mount-path equals OR canonically contains this path
    // (or the OS mount), longest match wins. Returns null if none; sets ambiguous if >1
    // ties at the best length.
    private static LucidLinkInstance? SelectBestMatch(
        string path, string kernelMount, IReadOnlyList<LucidLinkInstance> instances, out bool ambiguous)
    {
        // Both sides are normalized so comparisons ignore slash direction, trailing separators and
        // case; "x:/Fs/" becomes "X:\FS".
        var normalizedPath = NormalizePath(path);
        var normalizedOsMount = NormalizePath(kernelMount);

        // An instance qualifies when the path lies under its mount or the OS mount lies under or
        // equals it. Example: for path X:\FS\DOCS\A, mounts X:\FS (length 5) and X:\FS\DOCS
        // (length 10) both qualify, and length 10 sorts first.
        var candidates = instances
            .Where(i => !string.IsNullOrWhiteSpace(i.MountPath))
            .Select(i => new { Instance = i, Mount = NormalizePath(i.MountPath) })
            .Where(c => IsPrefix(normalizedPath, c.Mount) ||
                IsPrefix(normalizedOsMount, c.Mount) ||
                string.Equals(normalizedOsMount, c.Mount, StringComparison.OrdinalIgnoreCase))
            .Select(c => new { c.Instance, c.Mount.Length })
            .OrderByDescending(c => c.Length)
            .ToList();

        if (candidates.Count == 0)
        {
            ambiguous = false;
            return null;
        }

        // A tie happens when, for example, two instances report the same normalized mount. Neither
        // is chosen.
        var bestLength = candidates[0].Length;
        var tied = candidates.Where(c => c.Length == bestLength).Select(c => c.Instance).ToList();
        if (tied.Count > 1)
        {
            ambiguous = true;
            return null;
        }

        ambiguous = false;
        return tied[0];
    }

    /// <summary>
    /// A match needs a separator boundary: "X:\FS" contains "X:\FS\A" but not "X:\FSX". Equal
    /// strings also count.
    /// </summary>
    private static bool IsPrefix(string path, string prefix)
    {
        if (path.Equals(prefix, StringComparison.OrdinalIgnoreCase))
            return true;

        return path.StartsWith(prefix + "\\", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsUnc(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        // Both "\\server" and "//server" forms are treated as UNC.
        if (path.StartsWith(@"\\", StringComparison.Ordinal))
            return true;

        return path.StartsWith("//", StringComparison.Ordinal);
    }

    private static string NormalizePath(string path)
    {
        // TrimEnd removes every trailing backslash, so the drive root "X:\" becomes "X:", and
        // IsPrefix then still matches "X:\..." paths through its added separator.
        return path.Replace('/', '\\').TrimEnd('\\').ToUpperInvariant();
    }
}
