namespace VELVEREN.Win32.Utilities.EventAggregator
{
    using System;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    /// <summary>
    /// Event aggregator class
    /// </summary>
    public class EventAggregator : IEventAggregator, IDisposable
    {
        private readonly Subject<object> subject = new Subject<object>();
        private bool disposed;

        /// <summary>
        /// Event Subscriber method
        /// </summary>
        /// <typeparam name="TEvent">TEvent generic</typeparam>
        /// <returns>IObservable TEvent</returns>
        public IObservable<TEvent> GetEvent<TEvent>()
        {
            return this.subject.OfType<TEvent>().AsObservable().ObserveOn(System.Reactive.Concurrency.Scheduler.Default);
        }

        /// <summary>
        /// Event Publish method
        /// </summary>
        /// <typeparam name="TEvent">TEvent generic</typeparam>
        /// <param name="sampleEvent">TEVent sample</param>
        public void Publish<TEvent>(TEvent sampleEvent)
        {
            this.subject.OnNext(sampleEvent);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Dispose with param
        /// </summary>
        /// <param name="disposing">disposing param</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.subject.Dispose();

            this.disposed = true;
        }
    }
}
