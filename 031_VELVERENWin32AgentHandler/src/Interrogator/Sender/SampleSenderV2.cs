using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Sends a V2 sample: the ISample registered under the sample type's name builds and posts
    /// it. A type with no registered sample sends nothing and gives false.
    /// </summary>
    public class SampleSenderV2 : ISampleSenderV2
    {
        private readonly ISampleFactory sampleFactory;
        private readonly ILogger<SampleSenderV2> logger;

        public SampleSenderV2(ISampleFactory sampleFactory, ILogger<SampleSenderV2> logger)
        {
            this.sampleFactory = sampleFactory;
            this.logger = logger;
        }

        public async Task<bool> SendSampleAsync(SampleType sampleType)
        {
            var sample = sampleFactory.GetSampleInstance(sampleType);
            if (sample == null)
            {
                logger.LogWarning("No sample is registered for sample type {sampleType}.", sampleType);
                return false;
            }

            logger.LogDebug("Sending sample : {sampleType}", sampleType);
            return await sample.SendSampleAsync().ConfigureAwait(false);
        }
    }
}
