/*
 * Creates sample handlers on demand by asking the service provider for the ISample registered
 * under the name of the requested sample type. A failed lookup is logged and returns null, so
 * callers must check the result.
 */
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.Samples
{
    /// <summary>
    /// Factory to instantiate corresponding sample classes
    /// </summary>
    public class SampleFactory : ISampleFactory
    {
        /// <summary>
        /// Construct an instance of sample factory 
        /// </summary>
        /// <param name="serviceProvider">Service provider to provide the different sample classes</param>
        /// <param name="logger">Sample factory logger</param>
        public SampleFactory(IServiceProvider serviceProvider, ILogger<SampleFactory> logger)
        {
            ServiceProvider = serviceProvider;
            Logger = logger;
        }

        private IServiceProvider ServiceProvider { get; }

        private ILogger<SampleFactory> Logger { get; }

        /// <inheritdoc />
        public ISample GetSampleInstance(SampleType sampleType)
        {
            try
            {
                // The key is the enum member's name as text, so a registration must use exactly
                // that name for its type to resolve.
                return ServiceProvider.GetService<ISample>(sampleType.ToString());
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Exception while creating instance of {SampleType}", sampleType.ToString());
            }
            // Reached only after a logged exception.
            return null;
        }
    }
}
