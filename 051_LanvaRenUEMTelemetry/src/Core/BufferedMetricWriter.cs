/*
 * Queues formatted metric strings and forwards each one to an IMetricsCollectorClient. The queue
 * is drained by a one-shot timer that re-arms itself after every drain, and also by an add that
 * finds 1000 or more entries waiting, by Flush and by Dispose. A drain may run on the timer thread
 * and on a caller's thread at once; the ConcurrentQueue hands each entry to only one of them. A
 * failed send is reported through TelemetryBuilder.ReportError, and the drain carries on with the
 * next entry.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using LanvaRen.UEM.Telemetry;

namespace LanvaRen.UEM.Telemetry.Core
{
    internal sealed class BufferedMetricWriter : IBufferedMetricWriter, IDisposable, IFlushable
    {
        /// <summary>
        /// Checked before the enqueue, so the add that finds 1000 waiting entries sends them all on
        /// the caller's thread before adding its own.
        /// </summary>
        private const int MaxBufferSize = 1000;
        private readonly ConcurrentQueue<string> buffer = new();
        private readonly Timer flushTimer;
        private readonly IMetricsCollectorClient metricsCollectorClient;
        private bool disposed;

        internal BufferedMetricWriter(ClientConfig clientConfig, IMetricsCollectorClient metricsCollectorClient)
        {
            this.metricsCollectorClient = metricsCollectorClient ?? throw new ArgumentNullException(nameof(metricsCollectorClient));

            // A period of -1 makes the timer fire once; DoFlushAll sets the next due time, so each
            // drain picks a new jittered delay.
            this.flushTimer = new Timer(this.DoFlushAll, null, GetJitteredFlushInterval(), -1);
        }

        public void AddToBuffer(string metricData)
        {
            if (this.ShouldFlush())
            {
                this.DoFlushAll(null);
            }

            this.buffer.Enqueue(metricData);
        }

        public void Flush()
        {
            this.DoFlushAll(null);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// With n from 0 to 99, an even n is added and an odd n is subtracted: n = 42 gives 542 ms
        /// and n = 37 gives 463 ms, so delays fall between 401 and 598 ms.
        /// </summary>
        private static int GetJitteredFlushInterval()
        {
            // stagger our flush timer around 0.5 seconds
            var n = RandomEx.Shared.Next(100);
            var r = n % 2 == 0 ? 1 : -1;
            return 500 + (n * r);
        }

        private void DoFlushAll(object stateInfo)
        {
            // Loops until the queue is empty, so entries enqueued while the drain runs are also
            // sent in the same pass.
            while (this.buffer.TryDequeue(out string result))
            {
                try
                {
                    this.metricsCollectorClient.Send(result);
                }
                catch (Exception ex)
                {
                    TelemetryBuilder.ReportError(this, ex);
                }
            }

            // register reset interval unless the timer has already been released
            try
            {
                // Change keeps the period at -1, so the timer stays one-shot and is re-armed only
                // here.
                this.flushTimer.Change(GetJitteredFlushInterval(), -1);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private bool ShouldFlush()
        {
            return this.buffer.Count >= MaxBufferSize;
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The final drain runs before the timer is released, so queued entries are
                    // still sent; a timer callback that runs afterwards reaches the swallowed
                    // ObjectDisposedException.
                    this.DoFlushAll(null);
                    this.flushTimer.Dispose();
                }

                this.disposed = true;
            }
        }
    }
}
