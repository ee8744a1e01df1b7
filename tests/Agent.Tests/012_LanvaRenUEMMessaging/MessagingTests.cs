using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.Messaging;
using Xunit;

namespace Agent.Tests.LanvaRenUEMMessaging
{
    public class MessagingTests
    {
        private sealed class TenantMessage : IMessage
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; }
            public DateTimeOffset Timestamp { get; set; }
            public Guid TenantUuid { get; set; }
        }

        private sealed class NonTenantMessage : INonTenantMessage
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; }
            public DateTimeOffset Timestamp { get; set; }
        }

        private sealed class BareMessage : IMessageBase
        {
            public Guid CorrelationId { get; set; }
            public Guid Id { get; set; }
            public DateTimeOffset Timestamp { get; set; }
        }

        private sealed class RecordingObserver : IAsyncObserver<int>
        {
            public readonly List<string> Calls = new List<string>();
            public string ObservablePipelineIdTag => "test";
            public Task OnNextAsync(int value, CancellationToken token = default) { Calls.Add("next:" + value); return Task.CompletedTask; }
            public Task OnErrorAsync(Exception error, CancellationToken token = default) { Calls.Add("error:" + error.Message); return Task.CompletedTask; }
            public Task OnCompletedAsync(CancellationToken token = default) { Calls.Add("completed"); return Task.CompletedTask; }
        }

        [Fact]
        public void ValidateMessageType_AcceptsTenantAndNonTenantMessages_RejectsBareBase()
        {
            MessageTypeValidator.ValidateMessageType<TenantMessage>();
            MessageTypeValidator.ValidateMessageType<NonTenantMessage>();
            var ex = Assert.Throws<ArgumentException>(() => MessageTypeValidator.ValidateMessageType<BareMessage>());
            Assert.Contains(nameof(BareMessage), ex.Message);
        }

        [Fact]
        public void AsyncObserverWrapper_ForwardsNotificationsInOrder()
        {
            var inner = new RecordingObserver();
            IObserver<int> wrapper = new AsyncObserverWrapper<int>(inner, CancellationToken.None);

            wrapper.OnNext(1);
            wrapper.OnNext(2);
            wrapper.OnError(new InvalidOperationException("boom"));
            wrapper.OnCompleted();

            Assert.Equal(new[] { "next:1", "next:2", "error:boom", "completed" }, inner.Calls);
        }

        [Fact]
        public void AsyncObserverWrapper_DropsNotificationsOnceCancelled()
        {
            var inner = new RecordingObserver();
            var cts = new CancellationTokenSource();
            cts.Cancel();
            IObserver<int> wrapper = new AsyncObserverWrapper<int>(inner, cts.Token);

            wrapper.OnNext(1);
            wrapper.OnCompleted();

            Assert.Empty(inner.Calls);
        }

        [Fact]
        public async Task OnceDisposables_RunTheirActionOnlyOnce()
        {
            var syncCount = 0;
            var once = new OnceDisposable(() => syncCount++);
            once.Dispose();
            once.Dispose();

            var asyncCount = 0;
            var asyncOnce = new AsyncOnceDisposable(() => { asyncCount++; return Task.CompletedTask; });
            await asyncOnce.DisposeAsync();
            await asyncOnce.DisposeAsync();

            Assert.Equal(1, syncCount);
            Assert.Equal(1, asyncCount);
            Assert.Throws<ArgumentNullException>(() => new AsyncOnceDisposable((Func<Task>)null));
        }

        [Fact]
        public void SubscribeException_FullConstructorCarriesRecordDetails()
        {
            var inner = new Exception("inner");
            var ex = new SubscribeException(typeof(TenantMessage), "payload", new byte[] { 1 }, new byte[] { 2 }, "bad", inner, "topic", 3, 42L);

            Assert.Same(inner, ex.InnerException);
            Assert.Contains(typeof(TenantMessage).FullName, ex.Message);
            Assert.Equal(typeof(TenantMessage), ex.Data["message_type"]);
            Assert.Equal("payload", ex.Data["message"]);
            Assert.Equal("bad", ex.Data["failure_reason"]);
            Assert.Equal("topic", ex.Data["message_topic"]);
            Assert.Equal(3, ex.Data["message_partition"]);
            Assert.Equal(42L, ex.Data["message_offset"]);
            Assert.Equal(typeof(TenantMessage), new PublishException(typeof(TenantMessage), inner).Data["message_type"]);
        }
    }
}
