using System;

namespace Intel.Ccs.Client.Discovery
{
    /// <summary>
    /// Stores the collected device's discovery information.
    /// </summary>
    public class Discovery
    {
        /// <summary>
        /// Stores the AMT collected discovery data.   
        /// </summary>
        public AmtResult Amt { get; }

        internal Discovery(AmtResult amt)
        {
            Amt = amt ?? throw new ArgumentNullException(nameof(amt));
        }
    }
}
