using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using FenleNex.SharedContracts.Generic;
using FenleNex.SharedLocal.Implementations;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Identifies a network (SMB) share by its <c>\\Server\Share</c> path, so two paths on the
/// same share on different machines produce the same identity, making them comparable
/// without a shared database.
/// <para>
/// When the path given isn't a UNC path itself, but sits on a drive letter mapped onto a
/// share (which is how most users actually refer to their network drives), that mapping is
/// resolved first so either form lands on the same share identity.
/// </para>
/// <para>
/// It connects to the share itself and reads its negotiated identity via
/// <see cref="Smb2NegotiateClient"/>, so an identity is only produced for a share that
/// actually answers. <c>UniqueNumber</c> is a <i>provisional</i> signal here, not a durable
/// one, and <c>Chain</c> is always <see cref="IdentityChain.Head"/> (just resolved, not
/// revalidated over time). No machine or tenant correlation is available at this point.
/// </para>
/// </summary>
internal sealed class SmbShareProvider : IStorageIdentityProvider
{
    /// <summary>
    /// The (overridable, for tests) connection that actually reaches the share.
    /// </summary>
    private readonly Smb2NegotiateClient _client;

    [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Unicode)]
    private static extern int WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);

    /// <param name="connect">
    /// The negotiation to use. <see langword="null"/> (the default) uses a real
    /// <see cref="Smb2NegotiateClient"/>; tests pass a fake so this provider can be
    /// exercised without a live share.
    /// </param>
    public SmbShareProvider(Smb2NegotiateClient? connect = null)
    {
        _client = connect ?? new Smb2NegotiateClient();
    }

    /// <summary>
    /// The parsed, named pieces of a UNC identity path. Carried privately from
    /// <see cref="TryParseUnc"/> to <see cref="IdentifyAsync"/>; not part of the public
    /// surface directly.
    /// </summary>
    /// <param name="MappedFrom">The local drive this share was reached through, or empty if the path was already UNC.</param>
    /// <param name="MountPath">The root of the local drive this share was reached through, or empty if the path was already UNC.</param>
    private sealed record SmbSharePath(string Server, string Share, string Unc, string MappedFrom, string MountPath);

    /// <summary>
    /// Whether the path lies on a share this provider can identify.
    /// </summary>
    internal static bool IsSmbPath(string? path)
    {
        return TryResolve(path, out _);
    }

    /// <inheritdoc />
    public async Task<StorageIdentityResult> IdentifyAsync(string path, CancellationToken ct = default)
    {
        if (!TryResolve(path, out SmbSharePath? parsed))
            return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null);

        SmbSharePath smbPath = parsed!;

        Dictionary<string, string> diagnostics = new()
        {
            ["Unc"] = smbPath.Unc,
            ["MappedFrom"] = smbPath.MappedFrom,
            ["MountPath"] = smbPath.MountPath
        };

        // The share is contacted before any identity is built, so a share that doesn't answer
        // gives the client's outcome and no identity.
        Smb2NegotiateResult response = await _client.Connect(smbPath.Server, smbPath.Share, ct).ConfigureAwait(false);
        // The diagnostics are still returned on failure, so callers can see which UNC path was
        // attempted.
        if (response.Outcome != IdentificationOutcome.Identified)
            return new StorageIdentityResult(response.Outcome, null, response.Detail, diagnostics);

        StorageIdentity identity = new(
            IdentityScope.SmbShare,
            smbPath.Unc,
            response.UniqueNumber,
            UniqueNumberIsDurable: false,
            Chain: IdentityChain.Head,
            RelatedEvidence:
            [
                new Fingerprint(StorageSignalKind.UncPath, smbPath.Unc, Participates: true),
                new Fingerprint(StorageSignalKind.ServerFingerprint, response.ServerFingerprint, Participates: false)
            ]);

        return new StorageIdentityResult(IdentificationOutcome.Identified, identity, response.Detail, diagnostics);
    }

    /// <summary>
    /// Resolves a path to its share, either directly as a UNC path or through a mapped drive.
    /// </summary>
    private static bool TryResolve(string? path, out SmbSharePath? share)
    {
        // A direct UNC path is tried first, which leaves MappedFrom and MountPath empty. Only if
        // that fails is the path checked for a drive letter mapped onto a share.
        if (TryParseUnc(path, string.Empty, null, out share))
            return true;

        return TryResolveMappedDrive(path, out share);
    }

    /// <summary>
    /// Splits a <c>\\Server\Share[\...]</c> path into its server and share.
    /// </summary>
    private static bool TryParseUnc(string? unc, string mappedFrom, string? mountPath, out SmbSharePath? share)
    {
        share = null;
        if (string.IsNullOrWhiteSpace(unc))
            return false;

        string trimmed = unc.Trim();
        if (!trimmed.StartsWith(@"\\", StringComparison.Ordinal))
            return false;

        // RemoveEmptyEntries drops the empty pieces before the server name, so parts[0] is the
        // server and parts[1] the share; anything after the share is ignored. For example,
        // \\srv\data\a\b gives \\srv\data.
        string[] parts = trimmed.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2)
            return false;

        string server = parts[0];
        string shareName = parts[1];
        // The identity is rebuilt from server and share alone, so every path under one share
        // yields the same Unc string. Case is kept as given, so \\SRV\data and \\srv\data stay
        // distinct here.
        share = new SmbSharePath(server, shareName, $@"\\{server}\{shareName}", mappedFrom, mountPath ?? string.Empty);
        return true;
    }

    /// <summary>
    /// Looks up the share a network drive letter is mapped onto.
    /// </summary>
    private static bool TryResolveMappedDrive(string? path, out SmbSharePath? share)
    {
        share = null;
        string? root = Path.GetPathRoot(path);
        if (string.IsNullOrWhiteSpace(root))
            return false;

        try
        {
            // Only drives Windows reports as network drives are looked up, so local roots never
            // reach the mpr.dll call.
            if (new DriveInfo(root).DriveType != DriveType.Network)
                return false;

            // WNetGetConnection takes the device name without a trailing separator, so "Z:\"
            // becomes "Z:", which is also what MappedFrom records.
            string localName = root.TrimEnd('\\');
            StringBuilder remoteName = new(1024);
            // The length is passed in as the buffer size in characters. Any nonzero result,
            // including a buffer too small for the remote name, is treated as "not a share".
            int length = remoteName.Capacity;
            if (WNetGetConnection(localName, remoteName, ref length) != 0)
                return false;

            return TryParseUnc(remoteName.ToString(), localName, root, out share);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
