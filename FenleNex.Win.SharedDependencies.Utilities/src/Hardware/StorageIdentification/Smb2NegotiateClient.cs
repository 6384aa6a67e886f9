/*
 * Probes a host for its SMB2 server GUID by sending one SMB2 NEGOTIATE request over TCP and
 * reading back only enough of the reply to extract it. NegotiateAsync connects, writes the packet
 * built by CreateNegotiateRequest, reads the 4-byte session prefix and then 88 bytes through
 * ReadExactAsync, and passes those to ParseServerGuid. A timeout, socket or I/O failure, short
 * read or unexpected reply gives NotApplicable; only a cancel of the caller's own token
 * propagates.
 */
using System.Buffers.Binary;
using System.Net.Sockets;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

// Minimal SMB2-only negotiate probe.
internal sealed class Smb2NegotiateClient
{
    private const int DefaultSmbPort = 445;
    /// <summary>
    /// The 64-byte SMB2 header plus the first 24 bytes of the negotiate response body, which end
    /// right after the 16-byte ServerGuid at offset 72.
    /// </summary>
    private const int MinimumNegotiateResponseLength = 88;
    /// <summary>
    /// One budget for the whole exchange, from connect through the final read, not for each step.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(2);

    private readonly int _port;

    public Smb2NegotiateClient(int port = DefaultSmbPort)
    {
        _port = port;
    }

    public async Task<Smb2NegotiateResult> NegotiateAsync(string server, CancellationToken ct)
    {
        // Linked so that either the caller's token or the two-second timer cancels every awaited
        // step below.
        using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeoutCts.CancelAfter(DefaultTimeout);

        try
        {
            using var client = new TcpClient();
            await client.ConnectAsync(server, _port, timeoutCts.Token).ConfigureAwait(false);

            await using var stream = client.GetStream();

            var request = CreateNegotiateRequest();
            await stream.WriteAsync(request, timeoutCts.Token).ConfigureAwait(false);

            var header = await ReadExactAsync(stream, 4, timeoutCts.Token).ConfigureAwait(false);
            if (header == null)
            {
                return Smb2NegotiateResult.NotApplicable();
            }

            // Byte 0 must be zero, marking a session message, and bytes 1 to 3 give a big-endian
            // 24-bit length of the message that follows.
            var messageLength = header[1] << 16 | header[2] << 8 | header[3];
            if (header[0] != 0 || messageLength < MinimumNegotiateResponseLength)
            {
                return Smb2NegotiateResult.NotApplicable();
            }

            // Only the first 88 bytes are read; the rest of the reply stays unread and is dropped
            // when the connection is disposed.
            var response = await ReadExactAsync(stream, MinimumNegotiateResponseLength, timeoutCts.Token).ConfigureAwait(false);
            if (response == null)
            {
                return Smb2NegotiateResult.NotApplicable();
            }

            var serverGuid = ParseServerGuid(response);
            return serverGuid.HasValue
                ? Smb2NegotiateResult.Identified(serverGuid.Value)
                : Smb2NegotiateResult.NotApplicable();
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            // The when filter routes only a cancel from the timeout here; a cancel of the caller's
            // token is rethrown.
            return Smb2NegotiateResult.NotApplicable();
        }
        catch (SocketException)
        {
            return Smb2NegotiateResult.NotApplicable();
        }
        catch (IOException)
        {
            return Smb2NegotiateResult.NotApplicable();
        }
    }

    private static byte[] CreateNegotiateRequest()
    {
        ushort[] dialects = { 0x0202, 0x0210, 0x0300, 0x0302 };
        // A 64-byte header plus a 36-byte fixed body plus two bytes per dialect: 100 + 4 * 2 =
        // 108, so the packet is 112 bytes.
        var messageLength = 100 + dialects.Length * 2;

        var packet = new byte[4 + messageLength];
        packet[0] = 0;
        packet[1] = (byte)((messageLength >> 16) & 0xFF);
        packet[2] = (byte)((messageLength >> 8) & 0xFF);
        packet[3] = (byte)(messageLength & 0xFF);

        var header = packet.AsSpan(4);
        header[0] = 0xFE;
        header[1] = (byte)'S';
        header[2] = (byte)'M';
        header[3] = (byte)'B';
        BinaryPrimitives.WriteUInt16LittleEndian(header.Slice(4, 2), 64);
        // Command 0 is NEGOTIATE, and the next field asks for one credit.
        BinaryPrimitives.WriteUInt16LittleEndian(header.Slice(12, 2), 0);
        BinaryPrimitives.WriteUInt16LittleEndian(header.Slice(14, 2), 1);

        var body = header.Slice(64);
        BinaryPrimitives.WriteUInt16LittleEndian(body.Slice(0, 2), 36);
        BinaryPrimitives.WriteUInt16LittleEndian(body.Slice(2, 2), (ushort)dialects.Length);
        // A SecurityMode of 1 means signing is enabled.
        BinaryPrimitives.WriteUInt16LittleEndian(body.Slice(4, 2), 1);

        var clientGuid = Guid.NewGuid();
        clientGuid.TryWriteBytes(body.Slice(12, 16));

        // The dialect list follows the 36-byte fixed body, at packet offset 4 + 64 + 36 = 104.
        var dialectOffset = 36;
        for (var i = 0; i < dialects.Length; i++)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(body.Slice(dialectOffset + i * 2, 2), dialects[i]);
        }

        return packet;
    }

    private static Guid? ParseServerGuid(byte[] response)
    {
        if (response.Length < MinimumNegotiateResponseLength)
        {
            return null;
        }

        if (response[0] != 0xFE || response[1] != (byte)'S' || response[2] != (byte)'M' || response[3] != (byte)'B')
        {
            return null;
        }

        // Only a negotiate response is accepted.
        if (BinaryPrimitives.ReadUInt16LittleEndian(response.AsSpan(12, 2)) != 0)
        {
            return null;
        }

        // A negotiate response body starts with a StructureSize of 65.
        if (BinaryPrimitives.ReadUInt16LittleEndian(response.AsSpan(64, 2)) != 65)
        {
            return null;
        }

        // ServerGuid sits at body offset 8, after the 64-byte header.
        var guidBytes = response.AsSpan(72, 16).ToArray();
        return new Guid(guidBytes);
    }

    private static async Task<byte[]> ReadExactAsync(NetworkStream stream, int length, CancellationToken ct)
    {
        var buffer = new byte[length];
        var offset = 0;

        while (offset < length)
        {
            var read = await stream.ReadAsync(buffer.AsMemory(offset, length - offset), ct).ConfigureAwait(false);
            // Zero means the peer closed early; null lets the caller treat a truncated reply as
            // not applicable.
            if (read == 0)
            {
                return null;
            }

            offset += read;
        }

        return buffer;
    }
}
