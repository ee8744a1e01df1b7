/*
 * Builds the time-window status sample. GetTimeWindowSampleAsync fetches statuses from the
 * time-window service and serializes them to UTF-8 JSON. PrepareSamplesAsync then wraps those
 * bytes with the sample header and a SHA-256 hash. No exceptions are caught here, so a failing
 * service call reaches the caller.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.TimeWindow
{
    using Agent.Entity;
    using Agent.Entity.Sample;
    using AgentHandler.Common;
    using LanvaRen.UEM.TimeWindow.Services;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System.Threading.Tasks;
    using System;
    using System.Text;
    using Utilities.HashValidator;
    using System.Linq;
    using VELVEREN.Win32.Utilities.Extensions;
    using Core.Model;

    public class TimeWindowSample : ITimeWindowSample
    {
        private readonly ITimeWindowService timeWindowService;
        private readonly ILogger<TimeWindowSample> logger;
        private readonly IHashValidator hashValidator;

        public TimeWindowSample(ITimeWindowService timeWindowService,
            IHashValidator hashValidator,
            ILogger<TimeWindowSample> logger)
        {
            this.timeWindowService = timeWindowService;
            this.hashValidator = hashValidator;
            this.logger = logger;
        }

        public object SampleObject { get; set; }

        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            var sampleMessage = new SampleMessageEntity();

            var timeWindowStatusSample = await GetTimeWindowSampleAsync();

            // With no statuses the message carries zero bytes and an empty hash, and no header is
            // added.
            if (timeWindowStatusSample.Length == 0)
            {
                sampleMessage.SampleMessage = timeWindowStatusSample;
                sampleMessage.MessageHash = string.Empty;
                return sampleMessage;
            }

            sampleMessage.SampleMessage = Utility.AddHeaderToSample(timeWindowStatusSample.ToList(), InterrogatorEnumerations.TimeWindowSample);
            // The hash covers only the raw JSON bytes, not the header prepended on the line above.
            sampleMessage.MessageHash = hashValidator.GenerateHash(HashAlgorithm.SHA256, timeWindowStatusSample);

            return sampleMessage;
        }

        private async Task<byte[]> GetTimeWindowSampleAsync()
        {
            var timeWindowStatus = await timeWindowService.GetTimeWindowStatusAsync();
            // A null list and an empty list both produce an empty array, which PrepareSamplesAsync
            // treats as nothing to report.
            if (timeWindowStatus == null || timeWindowStatus.Count == 0) 
            {
                return Array.Empty<byte>();
            }

            var timeWindowSampleJson = string.Empty;
            // Wrapping in TimeWindowSampleData puts the list under a "time_windows" key; default
            // Newtonsoft settings are used here, not the snake_case settings of the collection
            // sender.
            if (timeWindowStatus != null)
            {
                // Serializing with our Model
                timeWindowSampleJson = JsonConvert.SerializeObject(new TimeWindowSampleData { TimeWindows = timeWindowStatus });
            }

            logger.LogDebug("TimeWindow Sample data - {json}", timeWindowSampleJson);

            return Encoding.UTF8.GetBytes(timeWindowSampleJson);
        }
    }
}
