using System.Net;
using System.Net.Sockets;

namespace Ixveno.Tests;

/// <summary>
/// A free port of this machine's loopback address, for the servers the tests start.
/// </summary>
internal static class Loopback
{
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
