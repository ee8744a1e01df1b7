/*
 * Adds correlation and B3 tracing headers to each outgoing HTTP request, using values from the
 * ambient correlator, then passes the request to the next handler. A new span id is made for every
 * call. The sampled flag is taken from the stored correlation data and defaults to "0", but a
 * random 1-in-100 draw can force it to "1".
 */
using LanvaRen.UEM.CorrelationManager.Correlator;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.CorrelationManager.DelegatingHandler
{
    public class CorrelatorDelegatingHandler : System.Net.Http.DelegatingHandler
    {
        private readonly ICorrelatorProvider correlatorProvider;

        public CorrelatorDelegatingHandler(ICorrelatorProvider correlator)
        {
            this.correlatorProvider = correlator;
        }

        public CorrelatorDelegatingHandler(HttpMessageHandler innerHandler, ICorrelatorProvider correlator) : base(innerHandler)
        {
            this.correlatorProvider = correlator;
        }

        /// <summary>
        /// Each thread gets its own Random, because one shared Random instance is not safe for
        /// concurrent use.
        /// </summary>
        private static readonly ThreadLocal<Random> Rnd = new ThreadLocal<Random>(() => new Random());

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Set a correlation id
            if (!request.Headers.Contains("X-Correlation-ID"))
            {
                request.Headers.TryAddWithoutValidation(
                    "X-Correlation-ID", this.correlatorProvider.Correlator.CorrelationId.ToString());
            }

            bool parentExists = false;
            string traceId = this.correlatorProvider.Correlator.TraceId;
            string parentSpanId = string.Empty;
            string sampled = "0";

            // The stored span id counts as a parent only when the stored trace id equals the
            // correlator's current trace id. Otherwise no parentspanid header is sent.
            if (this.correlatorProvider.Correlator.CorrelationData.TryGetValue("x-b3-traceid", out string currentTraceId) && currentTraceId == traceId)
            {
                parentExists = true;
            }

            if (this.correlatorProvider.Correlator.CorrelationData.TryGetValue("x-b3-spanid", out string currentSpanId))
            {
                parentSpanId = currentSpanId;
            }

            if (this.correlatorProvider.Correlator.CorrelationData.TryGetValue("x-b3-sampled", out string currentSampled))
            {
                sampled = currentSampled;
            }

            // Force sampling with a 1% chance
            if (Rnd.Value.Next(100) == 0) sampled = "1";

            request.Headers.Add("x-b3-traceid", traceId);
            // Eight bytes of a new Guid are read as an unsigned 64-bit number and written as
            // lowercase hex without leading zeros. The id can therefore be shorter than 16
            // characters.
            request.Headers.Add("x-b3-spanid", BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0).ToString("x"));
            request.Headers.Add("x-b3-sampled", sampled);

            if (parentExists)
                request.Headers.Add("x-b3-parentspanid", parentSpanId);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
