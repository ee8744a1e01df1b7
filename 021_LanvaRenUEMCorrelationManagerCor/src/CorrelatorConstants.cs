namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    /// <summary>
    /// Constants stored in the <see cref="ICorrelator"/> implementation
    /// </summary>
    public static class CorrelatorConstants
    {
        /// <summary>
        /// Define the Correlation Id header.
        /// </summary>
        public const string CorrelationIdHeader = "X-Correlation-ID";

        /// <summary>
        /// Key for ThrowOnMissingCorrelationId flag
        /// </summary>
        public const string ThrowOnMissingCorrelationIdKey = "ThrowOnMissingCorrelationId";
    }
}
