using FenleNex.Win.SharedDependencies.Utilities.ProcessCommunication;

namespace Ixveno.Tests.Utilities;

public class NamedPipeTests
{
    [Fact]
    public async Task SentRequestsReachTheListenerInOrder()
    {
        var name = "ixveno-test-" + Guid.NewGuid().ToString("N");
        var received = new List<string>();
        var done = new TaskCompletionSource();
        var pipe = new NamedPipe<string>(name);
        pipe.OnRequest += request =>
        {
            received.Add(request);
            if (received.Count == 2)
                done.SetResult();
        };
        pipe.Start();

        NamedPipe<string>.Send(name, "ixveno://show");
        NamedPipe<string>.Send(name, new string('x', 3000));

        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(new[] { "ixveno://show", new string('x', 3000) }, received);
    }

}
