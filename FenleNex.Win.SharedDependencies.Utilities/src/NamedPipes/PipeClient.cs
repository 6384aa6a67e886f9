/*
 * Sends and receives JSON-serialized objects over a named pipe on the local machine, acting as the
 * client side. The caller constructs it with a pipe name and then calls Connect or ConnectAsync.
 * Connecting waits up to Timeout milliseconds for the server, switches reads to message mode, and
 * sends the messageType string as the first message. After that, SendMessage and ReceiveMessage
 * exchange one object per pipe message. Close releases the stream.
 */
using System.IO.Pipes;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.NamedPipes;

public class PipeClient : PipeBase {
    private readonly NamedPipeClientStream _client;

    public PipeClient(string pipeName) {
        _client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
    }

    public void SendMessage<T>(T message) {
        var bytes = ToBytes(message);
        _client.Write(bytes, 0, bytes.Length);
    }
    public T ReceiveMessage<T>() {
        var bytes = ReadBytes(_client);
        return ToObject<T>(bytes);
    }
    // does the same but async
    public async Task SendMessageAsync<T>(T message) {
        // The pipe write itself is synchronous; Task.Run only moves it off the caller's thread so
        // the awaiting caller is not blocked.
        await Task.Run(() => {
            var bytes = ToBytes(message);
            _client.Write(bytes, 0, bytes.Length);
        });
    }
    // does the same but async
    public async Task<T> ReceiveMessageAsync<T>() {
        var bytes = await Task.Run(() => ReadBytes(_client));
        return ToObject<T>(bytes);
    }

    // first setup client
    public void Connect(string messageType) {
        // ReadMode can be set only on a connected pipe, so the mode switch must come after this
        // call succeeds.
        _client.Connect(PipeClient.Timeout);

        // set the read mode
        _client.ReadMode = PipeTransmissionMode.Message;

        // start communicating
        SendMessage(messageType);
    }
    // does the same but async
    public async Task ConnectAsync(string messageType) {
        await _client.ConnectAsync(PipeClient.Timeout);

        // set the read mode
        _client.ReadMode = PipeTransmissionMode.Message;
        await SendMessageAsync(messageType);
    }
    public void Close() => DisposePipe(_client);
}
