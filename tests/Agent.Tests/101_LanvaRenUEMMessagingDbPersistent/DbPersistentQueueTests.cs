using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.MessagingDbPersistentQueue
{
    public class DbPersistentQueueTests
    {
        public sealed class TestMessage : IMessage
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; } = Guid.NewGuid();
            public DateTimeOffset Timestamp { get; set; }
            public Guid TenantUuid { get; set; }
            public string Text { get; set; }
        }

        private sealed class BareMessage : IMessageBase
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; }
            public DateTimeOffset Timestamp { get; set; }
        }

        /// <summary>In-memory persistence: one list per topic, one offset per topic and subscriber.</summary>
        private sealed class MemoryPersistence : IMessagePersistence<TestMessage>
        {
            private readonly ConcurrentDictionary<string, List<TestMessage>> topics = new ConcurrentDictionary<string, List<TestMessage>>();
            public readonly ConcurrentDictionary<string, long> Offsets = new ConcurrentDictionary<string, long>();
            public bool FailAdd { get; set; }
            public int FailFetches { get; set; }

            public void Add(string topicName, TestMessage message)
            {
                if (FailAdd) throw new InvalidOperationException("db down");
                var list = topics.GetOrAdd(topicName, _ => new List<TestMessage>());
                lock (list) list.Add(message);
            }

            public long FetchCurrentOffset(string topicName, string subscriberId) => Offsets.TryGetValue(topicName + "/" + subscriberId, out var o) ? o : 0;

            public TestMessage FetchNextMessage(string topicName, string subscriberId)
            {
                if (FailFetches > 0)
                {
                    FailFetches--;
                    throw new InvalidOperationException("db busy");
                }

                if (!topics.TryGetValue(topicName, out var list)) return null;
                var offset = FetchCurrentOffset(topicName, subscriberId);
                lock (list) return offset < list.Count ? list[(int)offset] : null;
            }

            public void IncrementOffsetCount(string topicName, string subscriberId) => Offsets.AddOrUpdate(topicName + "/" + subscriberId, 1, (_, o) => o + 1);
        }

        private sealed class CollectingObserver : IAsyncObserver<TestMessage>
        {
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
            public Func<TestMessage, bool> Fail = _ => false;
            public string ObservablePipelineIdTag => "test";

            public Task OnNextAsync(TestMessage value, CancellationToken token = default)
            {
                if (Fail(value)) throw new InvalidOperationException("cannot handle " + value.Text);
                Events.Add("next:" + value.Text);
                return Task.CompletedTask;
            }

            public Task OnErrorAsync(Exception error, CancellationToken token = default) { Events.Add("error"); return Task.CompletedTask; }
            public Task OnCompletedAsync(CancellationToken token = default) => Task.CompletedTask;

            public string Next() => Events.TryTake(out var e, TimeSpan.FromSeconds(10)) ? e : "timeout";
        }

        private static (IPublisher<TestMessage>, ISubscriber<TestMessage>, MemoryPersistence) CreateQueue()
        {
            var persistence = new MemoryPersistence();
            var operations = new QueueOperations<TestMessage>(persistence);
            var publisher = new PublisherFactory<TestMessage>("Topic", operations, NullLoggerFactory.Instance).GetPublisher();
            var subscriber = new SubscriberFactory<TestMessage>("Topic", "Group", TimeSpan.FromMilliseconds(10), operations, NullLoggerFactory.Instance).GetSubscriber();
            return (publisher, subscriber, persistence);
        }

        [Fact]
        public void PublishedMessages_ReachTheSubscriberInOrderAndAreCommitted()
        {
            var (publisher, subscriber, persistence) = CreateQueue();
            var observer = new CollectingObserver();

            publisher.Publish(new TestMessage { Text = "a" });
            publisher.PublishBulk(new[] { new TestMessage { Text = "b" }, new TestMessage { Text = "c" } });
            subscriber.Subscribe(observer);

            Assert.Equal("next:a", observer.Next());
            Assert.Equal("next:b", observer.Next());
            Assert.Equal("next:c", observer.Next());
            Assert.True(SpinWait.SpinUntil(() => persistence.FetchCurrentOffset("Topic", "Group") == 3, TimeSpan.FromSeconds(10)));
            subscriber.Dispose();
        }

        [Fact]
        public void FailingObserver_GetsTheErrorAndTheQueueMovesPastTheMessage()
        {
            var (publisher, subscriber, _) = CreateQueue();
            var observer = new CollectingObserver { Fail = m => m.Text == "bad" };

            publisher.PublishBulk(new[] { new TestMessage { Text = "bad" }, new TestMessage { Text = "good" } });
            subscriber.Subscribe(observer);

            Assert.Equal("error", observer.Next());
            Assert.Equal("next:good", observer.Next());
            subscriber.Dispose();
        }

        [Fact]
        public void FailedFetch_ReachesTheObserverAndTheMessageIsStillDelivered()
        {
            var (publisher, subscriber, persistence) = CreateQueue();
            var observer = new CollectingObserver();

            publisher.PublishBulk(new[] { new TestMessage { Text = "a" }, new TestMessage { Text = "b" } });
            persistence.FailFetches = 1;
            subscriber.Subscribe(observer);

            Assert.Equal("error", observer.Next());
            Assert.Equal("next:a", observer.Next());
            Assert.Equal("next:b", observer.Next());
            subscriber.Dispose();
        }

        [Fact]
        public void PublishFailures_AreWrappedAndBulkFailuresAggregated()
        {
            var (publisher, _, persistence) = CreateQueue();
            persistence.FailAdd = true;

            var single = Assert.Throws<PublishException>(() => publisher.Publish(new TestMessage()));
            Assert.IsType<InvalidOperationException>(single.InnerException);
            var bulk = Assert.Throws<AggregateException>(() => publisher.PublishBulk(new[] { new TestMessage(), new TestMessage() }));
            Assert.Equal(2, bulk.InnerExceptions.Count);
            Assert.All(bulk.InnerExceptions, e => Assert.IsType<PublishException>(e));
        }

        [Fact]
        public void Factories_RejectBareMessageTypesAndSubscriberRejectsNullObserver()
        {
            var operations = new QueueOperations<TestMessage>(new MemoryPersistence());
            Assert.Throws<ArgumentException>(() => new PublisherFactory<BareMessage>("Topic", null, NullLoggerFactory.Instance));
            Assert.Throws<ArgumentException>(() => new SubscriberFactory<BareMessage>("Topic", "Group", TimeSpan.Zero, null, NullLoggerFactory.Instance));

            var subscriber = new SubscriberFactory<TestMessage>("Topic", "Group", TimeSpan.Zero, operations, NullLoggerFactory.Instance).GetSubscriber();
            Assert.Throws<SubscribeException>(() => subscriber.Subscribe((IObserver<TestMessage>)null));
        }
    }
}
