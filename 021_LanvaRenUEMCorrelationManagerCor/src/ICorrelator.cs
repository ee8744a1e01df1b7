namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Provides the Correlator functionality.
    /// </summary>
    public interface ICorrelator
    {
        /// <summary>
        /// Gets or sets the correlation data.
        /// </summary>
        IDictionary<string, string> CorrelationData { get; set; }

        /// <summary>
        /// Gets or sets the correlation identifier.
        /// </summary>
        [IgnoreDataMember]
        Guid CorrelationId { get; set; }

        /// <summary>
        /// Gets the normalized correlation Id which equals the <see cref="CorrelationId"/> without the dashes.
        /// </summary>
        [IgnoreDataMember]
        string TraceId { get; }
    }
}
