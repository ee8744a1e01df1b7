using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace VELVEREN.Win32.BaselineGPO.SampleReporter
{
    /// <summary>
    /// Collects the V2 baseline sample (installation and compliance of each baseline) and posts it
    /// to the device samples endpoint. With checkForHash, a sample equal to the last one sent is not
    /// sent again.
    /// </summary>
    public class BaselineSampleV2Reporter : IBaselineSampleV2Reporter
    {
        private const string SampleHashSettingKey = "BaselineSampleV2Hash";

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            }
        };

        private readonly ISampleClient sampleClient;
        private readonly IBaselineHelper baselineHelper;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<BaselineSampleV2Reporter> logger;

        public BaselineSampleV2Reporter(ISampleClient sampleClient, IBaselineHelper baselineHelper,
            IAgentSettingsProvider agentSettingsProvider, IHelper helper, IUnifiedHandler unifiedHandler,
            IUemSecureRestClient restClient, ILogger<BaselineSampleV2Reporter> logger)
        {
            this.sampleClient = sampleClient;
            this.baselineHelper = baselineHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task SendBaselineSamples(string source, bool checkForHash = false)
        {
            try
            {
                var activeUserSession = await baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
                var payload = await sampleClient.GetBaselineSampleV2Async(activeUserSession).ConfigureAwait(false);
                var hash = payload.ComputeHash();
                if (checkForHash)
                {
                    var lastSentHash = (await agentSettingsProvider.GetSettingsAsync(SampleHashSettingKey).ConfigureAwait(false))?.Value;
                    if (string.Equals(hash, lastSentHash, StringComparison.Ordinal))
                    {
                        logger.LogDebug("Baseline V2 sample from {Source} unchanged since the last one sent; not sent.", source);
                        return;
                    }
                }

                var deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                var collection = new InterrogatorCollection { DeviceType = "WIN_RT" };
                collection.Add(new BaselineV2Sample
                {
                    // Both models carry the same wire names, so the payload's baselines are read
                    // into the sample's model as they are.
                    Baselines = JsonConvert.DeserializeObject<List<BaselineModel>>(JsonConvert.SerializeObject(payload.Baselines))
                });

                var json = JsonConvert.SerializeObject(collection, SerializerSettings);
                logger.LogDebug("Baseline V2 sample from {Source}: {Payload}", source, json);
                var url = $"https://{helper.GetServerName()}" + string.Format("/devicesgateway/device-samples/v1/devices/{0}", deviceUuid);
                using (var response = await restClient.PostAsByteArrayAsync(url, Encoding.UTF8.GetBytes(json)).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        logger.LogError("Sending baseline V2 sample from {Source} failed with {StatusCode}.", source, response.StatusCode);
                        return;
                    }
                }

                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel { Key = SampleHashSettingKey, Value = hash }).ConfigureAwait(false);
                logger.LogDebug("Baseline V2 sample from {Source} sent.", source);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send baseline V2 sample from {Source}.", source);
            }
        }
    }
}
