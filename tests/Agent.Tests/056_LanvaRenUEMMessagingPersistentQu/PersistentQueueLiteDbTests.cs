using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LanvaRen.UEM.Messaging.PersistentQueueLiteDB;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Agent.Tests.MessagingPersistentQueueLiteDB
{
    public sealed class PersistentQueueLiteDbTests : IDisposable
    {
        public sealed class QueueMessage : IMessage
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; } = Guid.NewGuid();
            public DateTimeOffset Timestamp { get; set; }
            public Guid TenantUuid { get; set; }
            public string Text { get; set; }
        }

        private sealed class Config : IConfigurePersistentQueueLiteDb
        {
            private readonly string path;
            public Config(string path) { this.path = path; }
            public string GetDbPath() => path;
            public string GetDbPassword() => "secret";
        }

        private sealed class Observer : IAsyncObserver<QueueMessage>
        {
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
            public string ObservablePipelineIdTag => "test";
            public Task OnNextAsync(QueueMessage value, CancellationToken token = default) { Received.Add(value.Text); return Task.CompletedTask; }
            public Task OnErrorAsync(Exception error, CancellationToken token = default) { Received.Add("error:" + error.Message); return Task.CompletedTask; }
            public Task OnCompletedAsync(CancellationToken token = default) => Task.CompletedTask;
            public string Next() => Received.TryTake(out var text, TimeSpan.FromSeconds(10)) ? text : "timeout";
        }

        private readonly string dbPath = Path.Combine(Path.GetTempPath(), "pq-" + Guid.NewGuid().ToString("N"), "UEM.PersistentQueue.Data.litedb");

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(dbPath), true);

        // Registered as the agent's DSM part registers its queues.
        private ServiceProvider CreateProvider()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<IConfigurePersistentQueueLiteDb>(new Config(dbPath));
            services.AddPersistentQueueLiteDb();
            services.AddTransient<IQueueOperations<QueueMessage>, QueueOperations<QueueMessage>>();
            services.AddTransient<IMessagePersistence<QueueMessage>, MessagePersistence<QueueMessage>>();
            return services.BuildServiceProvider();
        }

        private static IPublisher<QueueMessage> Publisher(IServiceProvider sp) =>
            new PublisherFactory<QueueMessage>("Queue", sp.GetService<IQueueOperations<QueueMessage>>(), sp.GetService<ILoggerFactory>()).GetPublisher();

        private static ISubscriber<QueueMessage> Subscriber(IServiceProvider sp, string group) =>
            new SubscriberFactory<QueueMessage>("Queue", group, TimeSpan.FromMilliseconds(20), sp.GetService<IQueueOperations<QueueMessage>>(), sp.GetService<ILoggerFactory>()).GetSubscriber();

        [Fact]
        public void PublishedMessages_ArePersistedInTheDatabaseFileAndDeliveredAfterRestart()
        {
            using (var sp = CreateProvider())
            {
                Publisher(sp).PublishBulk(new[] { new QueueMessage { Text = "first" }, new QueueMessage { Text = "second" } });
            }

            Assert.True(File.Exists(dbPath));

            using (var sp = CreateProvider())
            {
                var observer = new Observer();
                var subscriber = Subscriber(sp, "DSM");
                subscriber.Subscribe(observer);

                Assert.Equal("first", observer.Next());
                Assert.Equal("second", observer.Next());
                var persistence = sp.GetService<IMessagePersistence<QueueMessage>>();
                Assert.True(SpinWait.SpinUntil(() => persistence.FetchCurrentOffset("Queue", "DSM") == 2, TimeSpan.FromSeconds(10)));
                subscriber.Dispose();
            }
        }

        [Fact]
        public void Offsets_AreKeptPerSubscriberAndContinueAcrossRestart()
        {
            using (var sp = CreateProvider())
            {
                var publisher = Publisher(sp);
                var persistence = sp.GetService<IMessagePersistence<QueueMessage>>();
                publisher.Publish(new QueueMessage { Text = "one" });
                publisher.Publish(new QueueMessage { Text = "two" });

                Assert.Equal("one", persistence.FetchNextMessage("Queue", "A").Text);
                persistence.IncrementOffsetCount("Queue", "A");
                Assert.Equal("two", persistence.FetchNextMessage("Queue", "A").Text);
                Assert.Equal("one", persistence.FetchNextMessage("queue", "B").Text);
            }

            using (var sp = CreateProvider())
            {
                var persistence = sp.GetService<IMessagePersistence<QueueMessage>>();
                Assert.Equal(1, persistence.FetchCurrentOffset("Queue", "A"));
                Assert.Equal("two", persistence.FetchNextMessage("Queue", "A").Text);
                persistence.IncrementOffsetCount("Queue", "A");
                Assert.Null(persistence.FetchNextMessage("Queue", "A"));
            }
        }

        [Fact]
        public void Cleanup_DeletesOldMessagesAllSubscribersHaveRead_AndNumberingGoesOn()
        {
            using (var sp = CreateProvider())
            {
                var messages = sp.GetService<IBaseRepository<Message>>();
                var persistence = sp.GetService<IMessagePersistence<QueueMessage>>();
                var old = DateTime.UtcNow.AddDays(-2);
                for (var offset = 1; offset <= 3; offset++)
                {
                    messages.Insert(new Message { Uuid = Guid.NewGuid(), TopicName = "Queue", Offset = offset, CreatedOn = old, Data = "{\"Text\":\"old" + offset + "\"}" });
                }

                // The subscriber has read the first two messages only.
                Assert.Equal("old1", persistence.FetchNextMessage("Queue", "DSM").Text);
                persistence.IncrementOffsetCount("Queue", "DSM");
                persistence.IncrementOffsetCount("Queue", "DSM");

                sp.GetService<ICleanupMessages>().Clean();

                Assert.Equal(new long[] { 3 }, messages.Get().Select(m => m.Offset).ToArray());
                Assert.Equal("old3", persistence.FetchNextMessage("Queue", "DSM").Text);

                persistence.IncrementOffsetCount("Queue", "DSM");
                sp.GetService<ICleanupMessages>().Clean();
                Assert.Empty(messages.Get());

                // With every message gone, a new one is numbered after the subscriber's offset.
                Publisher(sp).Publish(new QueueMessage { Text = "new" });
                Assert.Equal(4, messages.Get().Single().Offset);
                Assert.Equal("new", persistence.FetchNextMessage("Queue", "DSM").Text);
            }
        }
    }
}
