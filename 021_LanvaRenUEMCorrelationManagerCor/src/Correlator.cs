namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Default implementation for <see cref="ICorrelator"/>.
    /// </summary>
    public class Correlator : ICorrelator
    {
        /// <summary>
        /// Gets or sets the correlation data.
        /// </summary>
        public IDictionary<string, string> CorrelationData { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Creates an instance of <see cref="Correlator"/>.
        /// </summary>
        public Correlator()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="Correlator"/>.
        /// </summary>
        public Correlator(Guid correlationId)
        {
            this.CorrelationId = correlationId;
        }

        /// <summary>
        /// Creates an instance of <see cref="Correlator"/>.
        /// </summary>
        public Correlator(IDictionary<string, string> correlationData)
        {
            this.CorrelationData = correlationData ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the correlation identifier.
        /// </summary>
        public Guid CorrelationId
        {
            get
            {
                if (this.CorrelationData.TryGetValue(CorrelatorConstants.CorrelationIdHeader, out string correlationId)
                    && Guid.TryParse(correlationId, out Guid result))
                {
                    return result;
                }
                else
                {
                    Guid value = Guid.NewGuid();
                    this.CorrelationId = value;
                    return value;
                }
            }

            set
            {
                this.CorrelationData[CorrelatorConstants.CorrelationIdHeader] = value.ToString();
            }
        }

        /// <summary>
        /// Gets the normalized correlation Id which equals the <see cref="CorrelationId"/> without the dashes.
        /// </summary>
        public string TraceId => this.CorrelationId.ToString().Replace("-", string.Empty);
    }
}
