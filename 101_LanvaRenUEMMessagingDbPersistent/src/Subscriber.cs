/*
 * Turns polling of one topic into an observable stream for one subscriber id. Subscribe attaches
 * observers to shared message and error subjects. On the first call it starts a long-running
 * background loop that polls, pushes each message to the observers and then commits the offset.
 * Errors go to the error subject and the loop keeps running. Dispose cancels the loop and
 * completes the message stream.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    public sealed class Subscriber<TMessage> : ISubscriber<TMessage>
        where TMessage : IMessageBase
    {
        private readonly string topicName;

        private readonly IQueueOperations<TMessage> queueOperations;

        private readonly ILogger<Subscriber<TMessage>> logger;

        /// <summary>
        /// There is one source for the whole instance: cancelling it stops ConsumeLoop and Poll and
        /// makes later Subscribe calls fail.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>
        /// Shared by all observers, so every attached observer receives each message the loop
        /// delivers.
        /// </summary>
        private readonly Subject<TMessage> messageSubject = new Subject<TMessage>();

        /// <summary>
        /// Errors are pushed with OnNext, so an observer's OnError can be called many times while
        /// the loop keeps going.
        /// </summary>
        private readonly Subject<Exception> errorSubject = new Subject<Exception>();

        private readonly object lockObject = new object();

        /// <summary>
        /// Set inside the lock held by Subscribe. The background task clears it when ConsumeLoop
        /// exits through an exception, so a later Subscribe can start a new loop.
        /// </summary>
        private bool isSubscribed;

        private TimeSpan pollInterval;

        public Subscriber(string topicName, string consumerGroupName, TimeSpan pollInterval, IQueueOperations<TMessage> queueOperations, ILogger<Subscriber<TMessage>> logger)
        {
            if (string.IsNullOrEmpty(topicName)) throw new ArgumentNullException(nameof(topicName));
            if (string.IsNullOrEmpty(consumerGroupName)) throw new ArgumentNullException(nameof(consumerGroupName));

            this.topicName = topicName;
            // The consumer group name becomes the subscriber id passed to every poll and commit.
            this.Id = consumerGroupName;
            this.queueOperations = queueOperations;
            this.pollInterval = pollInterval;
            this.logger = logger;
        }

        public string Id { get; set; }

        public void Commit()
        {
            try
            {
                // Moves the offset by one for this topic and Id; any failure is wrapped together
                // with the message type.
                this.queueOperations.CommitOneMessage(this.topicName, this.Id);
            }
            catch (Exception ex)
            {
                throw new SubscribeException(typeof(TMessage), "Error while committing offset.", ex);
            }
        }

        public void Commit(TMessage message)
        {
            throw new NotSupportedException();
        }

        public Task CommitAsync(CancellationToken token = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task CommitAsync(TMessage message, CancellationToken token = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            try
            {
                // Cancelling stops the loop and Poll; any exception from Cancel, such as one from
                // a registered callback, is swallowed so that Dispose does not throw.
                if (this.cancellation.Token.CanBeCanceled)
                {
                    this.cancellation.Cancel();
                }
            }
            catch (Exception)
            {
            }
        }

        public IDisposable Subscribe(IObserver<TMessage> observer)
        {
            try
            {
                // The lock makes concurrent Subscribe calls attach observers and check
                // isSubscribed one at a time, so only one loop is started.
                lock (this.lockObject)
                {
                    if (observer == null)
                    {
                        throw new ArgumentNullException(nameof(observer));
                    }

                    this.logger.LogTrace("Subscribing Messages : {topicName}, {Id}", this.topicName, this.Id);

                    // A disposed subscriber refuses new observers; the resulting
                    // OperationCanceledException is wrapped like any other failure.
                    this.cancellation.Token.ThrowIfCancellationRequested();

                    // The first observer attaches before the loop starts; later observers join a
                    // running loop and see only messages delivered from then on.
                    this.messageSubject.Subscribe(observer.OnNext, observer.OnCompleted);
                    this.errorSubject.Subscribe(observer.OnError);

                    this.StartConsuming();
                    // The subscriber itself is returned, so disposing any subscription cancels the
                    // whole subscriber, not just that observer.
                    return this;
                }
            }
            catch (Exception ex)
            {
                throw new SubscribeException(typeof(TMessage), "Error while subscribing.", ex);
            }
        }

        public IDisposable Subscribe(IObserver<IReadOnlyList<TMessage>> observer, TimeSpan? interval = default(TimeSpan?), int? limit = default(int?))
        {
            throw new NotSupportedException();
        }

        public IDisposable Subscribe(IAsyncObserver<TMessage> observer)
        {
            try
            {
                if (observer == null)
                {
                    throw new ArgumentNullException(nameof(observer));
                }

                this.cancellation.Token.ThrowIfCancellationRequested();

                // A failure in the inner Subscribe is already a SubscribeException and is wrapped
                // a second time by the catch below.
                return this.Subscribe(new AsyncObserverWrapper<TMessage>(observer, this.cancellation.Token));
            }
            catch (Exception ex)
            {
                throw new SubscribeException(typeof(TMessage), "Error while subscribing.", ex);
            }
        }

        public IDisposable Subscribe(IAsyncObserver<IReadOnlyList<TMessage>> observer, TimeSpan? interval = default(TimeSpan?), int? limit = default(int?))
        {
            throw new NotSupportedException();
        }

        private void StartConsuming()
        {
            if (this.isSubscribed)
            {
                return;
            }

            this.isSubscribed = true;

            // LongRunning gives the loop its own thread, since Poll blocks that thread with
            // Thread.Sleep.
            Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        this.ConsumeLoop();
                    }
                    catch (Exception ex)
                    {
                        // ConsumeLoop catches its own errors, so this path is reached when code
                        // inside its catch blocks throws, for example an observer's OnError or
                        // OnCompleted; clearing the flag lets the next Subscribe restart polling.
                        this.isSubscribed = false;
                        this.errorSubject.OnNext(ex);
                    }
                },
                TaskCreationOptions.LongRunning);
        }

        private void ConsumeLoop()
        {
            while (!this.cancellation.IsCancellationRequested)
            {
                // The flag is true only while observers handle the message, which marks a failure
                // as coming from them rather than from Poll or Commit.
                bool pendingCommit = false;
                try
                {
                    this.logger.LogTrace("Consume Messages : {topicName}, {Id}", this.topicName, this.Id);
                    var message = this.queueOperations.Poll(this.topicName, this.Id, this.pollInterval, this.cancellation.Token);

                    if (message != null)
                    {
                        pendingCommit = true;
                        this.messageSubject.OnNext(message);
                        pendingCommit = false;
                        // If Commit itself throws, pendingCommit is already false and the commit
                        // is not retried, so the offset stays where it was.
                        this.Commit();
                        this.logger.LogTrace("Committed the message : {Id}, {TenantUuid}", message.Id, (message as IMessage)?.TenantUuid);
                    }
                    else
                    {
                        this.logger.LogTrace("Polling Empty message.");
                    }
                }
                catch (OperationCanceledException ex)
                {
                    this.logger.LogError(ex, "Operation Cancelled: {topicName}, {Id}", this.topicName, this.Id);
                    this.messageSubject.OnCompleted();
                    break;
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Error consuming message: {topicName}, {Id}", this.topicName, this.Id);
                    this.errorSubject.OnNext(ex);
                    // An observer failure still commits the message, so the offset moves past it;
                    // if that commit also fails, its error goes to the error subject too.
                    if (pendingCommit)
                    {
                        this.SafeCommit(this.errorSubject);
                    }
                }
            }
        }
    }
}
