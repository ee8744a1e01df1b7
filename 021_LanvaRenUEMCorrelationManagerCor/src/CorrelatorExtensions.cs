namespace LanvaRen.UEM.CorrelationManager.Correlator
{
    using System;
    using Microsoft.Extensions.Configuration;

    /// <summary>
    /// Extensions methods for the <see cref="ICorrelator"/>
    /// </summary>
    public static class CorrelatorExtensions
    {
        /// <summary>
        /// Checks the config value for setting to throw on missing correlation id
        /// </summary>
        /// <param name="configuration">Traces the value from the configuration</param>
        /// <returns>Flag value for configuration setting</returns>
        /// <exception cref="ArgumentNullException">When the configuration passed is null</exception>
        public static bool ShouldThrowOnMissingCorrelationId(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            return configuration.GetValue<bool>(CorrelatorConstants.ThrowOnMissingCorrelationIdKey);
        }
    }
}
