/*
 * Operation metric that records nothing, handed out as one shared instance. Tags are always empty,
 * the sample rate is 0, and tag calls return the same object so chained calls still work.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Telemetry.Core
{
    [ExcludeFromCodeCoverage]
    internal sealed class NullOperationMetric : IOperationMetric
    {
        private NullOperationMetric()
        {
        }

        public static NullOperationMetric Instance { get; } = new NullOperationMetric();

        /// <summary>
        /// Settable on the shared instance, so a name set by one caller is seen by all others.
        /// </summary>
        public string Name { get; set; }

        public double SampleRate => 0.0;

        public string Tags => string.Empty;

        public bool IsStarted { get; private set; }

        public IBaseMetric AddTag(string tagName, string value)
        {
            return this;
        }

        public IBaseMetric AddTags(IDictionary<string, string> tags)
        {
            return this;
        }

        public void Complete(bool successful, string additionalTags = null)
        {
        }

        public void Start()
        {
            // IsStarted lives on the singleton, so once any caller starts it, every holder sees
            // true from then on.
            this.IsStarted = true;
        }
    }
}
