using FenleNex.Win.SharedDependencies.Utilities.Messenger;

namespace Ixveno.Tests.Utilities;

public class MessengerTests
{
    // The bus is static: each test uses its own message types.
    private record SubscribeMessage(int Value);
    private record ResendMessage(int Value);

    [Fact]
    public void SubscriberGetsSentMessagesUntilItUnsubscribes()
    {
        var received = new List<object>();
        var subscriber = new object();
        var other = new List<object>();
        Messenger.Subscribe<SubscribeMessage>(subscriber, received.Add);
        Messenger.Subscribe<SubscribeMessage>(new object(), other.Add);

        Messenger.Send(new SubscribeMessage(1));
        Messenger.Unsubscribe<SubscribeMessage>(subscriber);
        Messenger.Send(new SubscribeMessage(2));

        Assert.Equal(new object[] { new SubscribeMessage(1) }, received);
        Assert.Equal(2, other.Count);
    }

    [Fact]
    public void ResendLatestReplaysTheLastSentMessageToANewSubscriber()
    {
        var before = new List<object>();
        Messenger.Subscribe<ResendMessage>(new object(), before.Add, resendLatest: true);
        Assert.Empty(before);

        Messenger.Send(new ResendMessage(1));
        Messenger.Send(new ResendMessage(2));
        var late = new List<object>();
        var notAsked = new List<object>();
        Messenger.Subscribe<ResendMessage>(new object(), late.Add, resendLatest: true);
        Messenger.Subscribe<ResendMessage>(new object(), notAsked.Add);

        Assert.Equal(new object[] { new ResendMessage(2) }, late);
        Assert.Empty(notAsked);
    }
}
