namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    /// <summary>
    /// Type convergence for Correlator provider.
    /// </summary>
    public interface ICorrelatorProvider
    {
        /// <summary>
        /// Gets or sets the correlator.
        /// </summary>
        ICorrelator Correlator { get; set; }
    }
}
