/*
 * Builds the baseline V1 sample message only when the baseline helper reports that baselines
 * cannot be applied without a user session; otherwise an empty message is returned and V1 is
 * skipped. The baseline data comes from the sample client, is serialized to JSON and encoded as
 * UTF-8, then prefixed with the 18-byte generic header, and a SHA-256 hash is attached.
 */
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.Baseline;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Utilities.HashValidator;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Baseline
{
    public class BaselineSample : IBaselineSample, IInterrogatorSample
    {
        private readonly ISampleClient sampleClient;
        private readonly IHashValidator hashValidator;
        private readonly ILogger<BaselineSample> logger;
        private readonly IBaselineHelper baselineHelper;

        public BaselineSample(IBaselineHelper baselineHelper, IHashValidator hashValidator, ILogger<BaselineSample> logger, ISampleClient sampleClient)
        {
            this.sampleClient = sampleClient;
            this.baselineHelper = baselineHelper;
            this.hashValidator = hashValidator;
            this.logger = logger;
        }

        public object SampleObject { get; set; }

        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // Defaults are an empty body and an empty hash, which is what both skip paths hand
            // back.
            SampleMessageEntity sampleMessage = new()
            {
                SampleMessage = Array.Empty<byte>(),
                MessageHash = string.Empty
            };
            if(await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false))
            {
                logger.LogDebug("Baseline V2 Sample is enabled, hence Baseline V1 sample is getting skipped");
                return sampleMessage;
            }
            var sample = await GetBaselineSampleMessageAsync();
            // An empty body is returned without a header and with an empty hash.
            if (sample.Length == 0)
            {
                sampleMessage.SampleMessage = sample;
                return sampleMessage;
            }
            sampleMessage.SampleMessage = Utility.AddHeaderToSample(sample.ToList(), InterrogatorEnumerations.BaselineReportSample);
            // The hash covers the JSON body only, not the header that was prefixed to it.
            sampleMessage.MessageHash = hashValidator.GenerateHash(Core.Model.HashAlgorithm.Sha256, sample);
            return sampleMessage;
        }

        private async Task<byte[]> GetBaselineSampleMessageAsync()
        {
            var sampleRaw = await sampleClient.GetBaselineSampleAsync().ConfigureAwait(false);
            // A null response, a null baseline list and an empty list all mean there is nothing to
            // send.
            if ((sampleRaw?.Baselines?.Count ?? 0) == 0)
            {
                return Array.Empty<byte>();
            }

            var json = "{ }";
            if (sampleRaw != null)
            {
                json = JsonConvert.SerializeObject(sampleRaw);
            }
            // The whole serialized sample is written to the debug log.
            logger.LogDebug("{json}", json);
            return Encoding.UTF8.GetBytes(json);
        }
    }
}
