/*
 * Hosts a single-client, message-mode named pipe. Callers construct it, call WaitForConnection,
 * exchange messages through the inherited byte conversion helpers, then Close.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.NamedPipes;

public class PipeServer : PipeBase
{
    private readonly System.IO.Pipes.NamedPipeServerStream _server;
    /// <summary>
    /// Changing Name later does not rename the pipe, which is fixed in the constructor.
    /// </summary>
    private string _name;

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    /// <summary>
    /// The first message a client sends after connecting (see WaitForConnection).
    /// </summary>
    public string MessageType { get; private set; }

    public PipeServer(string name)
    {
        _name = name;
        // Allows one server instance of this pipe name at a time.
        _server = new System.IO.Pipes.NamedPipeServerStream(name, System.IO.Pipes.PipeDirection.InOut, 1, System.IO.Pipes.PipeTransmissionMode.Message, System.IO.Pipes.PipeOptions.Asynchronous);
    }

    public void SendMessage<T>(T message)
    {
        var bytes = ToBytes(message);
        _server.Write(bytes, 0, bytes.Length);
    }

    public void Close()
    {
        DisposePipe(_server);
    }

    public void WaitForConnection()
    {
        _server.WaitForConnection();
        // Blocks until a client connects, then consumes its first message, so later ReceiveMessage
        // calls return the messages after it.
        MessageType = ReceiveMessage<string>();
    }

    public T ReceiveMessage<T>()
    {
        var bytes = ReadBytes(_server);
        return ToObject<T>(bytes);
    }
}
