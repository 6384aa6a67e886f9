using Newtonsoft.Json;
using System.IO.Pipes;
using System.Text;

namespace FenleNex.Win.SharedDependencies.Utilities.NamedPipes;

public abstract class PipeBase {
    /// <summary>
    /// Connect timeout in milliseconds, i.e. 10 seconds.
    /// </summary>
    public const int Timeout = 10000;
    /// <summary>
    /// Read chunk size; a 2500-byte message arrives as reads of 1024, 1024 and 452.
    /// </summary>
    protected const int Buffer = 1024;

    // convert object to bytes we can send through pipeclient/pipeserver
    protected byte[] ToBytes<T>(T obj) {
        var json = JsonConvert.SerializeObject(obj);
        return Encoding.Default.GetBytes(json);
    }
    // convert bytes recieved from pipeclient/pipeserver to object
    protected T ToObject<T>(byte[] bytes) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes))!;
    // read one whole message from the pipe
    protected byte[] ReadBytes(PipeStream pipe) {
        var buffer = new byte[PipeBase.Buffer];
        byte[] serializedObject;
        using (var memoryStream = new MemoryStream()) {
            do {
                // Loop until IsMessageComplete so a message longer than one buffer is joined
                // whole; this needs the pipe in message read mode.
                int bytesRead = pipe.Read(buffer, 0, buffer.Length);
                memoryStream.Write(buffer, 0, bytesRead);
            } while (!pipe.IsMessageComplete);

            serializedObject = memoryStream.ToArray();
        }
        return serializedObject;
    }
    protected void DisposePipe(PipeStream pipe) {
        pipe.Close();
        pipe.Dispose();
    }
}
