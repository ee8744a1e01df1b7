/*
 * Produces the Windows device status sample only when the "PersistenceStatusFeature" flag is on.
 * The persistence status processor appends bytes to a list, and any bytes it produced are wrapped
 * with the sample header. A disabled flag or an exception in the processor gives an empty message,
 * and no hash is set.
 */
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus
{
    using Agent.Entity;
    using Agent.Entity.Sample;

    public class WindowsDeviceStatusSample : IWindowsDeviceStatusSample
    {
        private readonly IPersistenceStatusProcessor persistenceStatusProcessor;
        private readonly ILogger<WindowsDeviceStatusSample> logger;
        private readonly IFeatureHelper featureHelper;

        public WindowsDeviceStatusSample(IPersistenceStatusProcessor persistenceStatusProcessor,
            IFeatureHelper featureHelper,
            ILogger<WindowsDeviceStatusSample> logger)
        {
            this.persistenceStatusProcessor = persistenceStatusProcessor;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        public object SampleObject { get; set; }

        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            var sampleMessage = new SampleMessageEntity();

            // The flag check sits outside the try, so an exception from the feature helper reaches
            // the caller.
            if (await featureHelper.IsFeatureEnabledAsync("PersistenceStatusFeature").ConfigureAwait(false))
            {
                var deviceStateSample = new List<byte>();

                try
                {
                    persistenceStatusProcessor.Process(deviceStateSample);

                    // If the processor adds nothing, SampleMessage keeps whatever value a new
                    // SampleMessageEntity starts with, instead of being set to an empty array as
                    // in the other branches.
                    if (deviceStateSample.Count > 0)
                    {
                        sampleMessage.SampleMessage = Utility.AddHeaderToSample(deviceStateSample, InterrogatorEnumerations.WindowsDeviceStatusSample);
                    }
                }
                catch (Exception ex)
                {
                    sampleMessage.SampleMessage = Array.Empty<byte>();
                    logger.LogError(ex, "Error creating windows device state sample");
                }
            }
            else
            {
                sampleMessage.SampleMessage = Array.Empty<byte>();
            }

            return sampleMessage;
        }
    }
}
