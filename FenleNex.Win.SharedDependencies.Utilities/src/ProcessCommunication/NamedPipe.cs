using System.IO.Pipes;
using System.Reflection;
using FenleNex.Win.SharedDependencies.Utilities.NamedPipes;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.ProcessCommunication;

/// <summary>
/// A one-way request pipe between processes: Start listens under the name and raises OnRequest
/// with each message; the static Send connects, writes one message and closes. A message is the
/// JSON of T, ended by the sender closing its side, so the pipe runs in byte mode (on Linux and
/// macOS named pipes are Unix domain sockets, which have no message mode).
/// </summary>
public class NamedPipe<T> : PipeBase
{
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    private readonly string _name;

    public event Action<T> OnRequest;

    public NamedPipe(string name)
    {
        _name = name;
    }

    /// <summary>
    /// Listens in the background, one client at a time, for as long as the process runs.
    /// </summary>
    public void Start()
    {
        Task.Run(ListenAsync);
    }

    /// <summary>
    /// Throws TimeoutException when no listener accepts within Timeout.
    /// </summary>
    public static void Send(string name, T message)
    {
        using var client = new NamedPipeClientStream(".", name, PipeDirection.Out);
        client.Connect(Timeout);
        var bytes = new NamedPipe<T>(name).ToBytes(message);
        client.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// The next listener is opened before a connected one is read and closed, so a client that
    /// connects meanwhile waits for it instead of being dropped. A request that cannot be read or
    /// handled is logged and the next one is awaited; a pipe that cannot be opened (the name taken
    /// by another listener) ends the listening.
    /// </summary>
    private async Task ListenAsync()
    {
        try
        {
            var server = OpenServer();
            while (true)
            {
                await server.WaitForConnectionAsync();
                using var connected = server;
                server = OpenServer();
                try
                {
                    using var memoryStream = new MemoryStream();
                    await connected.CopyToAsync(memoryStream);
                    OnRequest?.Invoke(ToObject<T>(memoryStream.ToArray()));
                }
                catch (Exception ex)
                {
                    m_Logger.Error($"Request on pipe '{_name}' failed", ex);
                }
            }
        }
        catch (Exception ex)
        {
            m_Logger.Error($"Pipe '{_name}' stopped listening", ex);
        }
    }

    private NamedPipeServerStream OpenServer()
    {
        return new NamedPipeServerStream(_name, PipeDirection.In, 2, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
    }
}
