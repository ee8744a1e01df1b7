namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    using System.Threading;

    /// <summary>
    /// Implementation of the <see cref="ICorrelatorProvider"/> for the .NetCore correlator
    /// </summary>
    public class CorrelatorProvider : ICorrelatorProvider
    {
        /// <summary>
        /// Internal correlator data
        /// </summary>
        private static readonly AsyncLocal<ICorrelator> CorrelatorData = new AsyncLocal<ICorrelator>();

        /// <summary>
        /// Gets or sets the correlator.
        /// </summary>
        public ICorrelator Correlator
        {
            get
            {
                if (CorrelatorData.Value == null)
                {
                    CorrelatorData.Value = new Correlator();
                }

                return CorrelatorData.Value;
            }

            set
            { 
                CorrelatorData.Value = value; 
            }
        }
    }
}
