namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    using VELVEREN.Win32.Unified.Handlers;
    using Core.Business;
    using Core.Model;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Agent.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Sample;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

    /// <summary>
    /// Builds the interrogator message: the ready-message header, then the bytes of each sample
    /// handler in turn. The header holds the message token in bytes 0-15, the sample type in bytes
    /// 16-17, the payload length in bytes 18-21 and the device UDID (ASCII) from byte 28 on; the
    /// sender copies the UDID in before the message is built.
    /// </summary>
    public class SampleSenderBusiness : ISampleSenderBusiness
    {
        private const int TokenLength = 16;
        private const int UdidOffset = 28;
        private const int UdidLength = 32;
        private const string OemUpdateProfileType = "com.lanvaren.winrt.oem";
        private const string CredentialProfileInProgressKey = "CredentialProfileInProgress";

        private readonly IUnifiedHandler unifiedHandler;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger logger;

        public SampleSenderBusiness(IUnifiedHandler unifiedHandler,
            IProfileGroupBusiness profileGroupBusiness,
            IAgentSettingBusiness agentSettingBusiness,
            IRestClient restClient,
            IHelper helper,
            ILogger<SampleSenderBusiness> logger)
            : this(unifiedHandler, profileGroupBusiness, agentSettingBusiness, restClient, helper, (ILogger)logger)
        {
        }

        protected SampleSenderBusiness(IUnifiedHandler unifiedHandler,
            IProfileGroupBusiness profileGroupBusiness,
            IAgentSettingBusiness agentSettingBusiness,
            IRestClient restClient,
            IHelper helper,
            ILogger logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.profileGroupBusiness = profileGroupBusiness;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
            ReadyMessageBytes = new byte[UdidOffset + UdidLength];
        }

        public byte[] ReadyMessageBytes { get; set; }

        public byte[] ReadyMessageToken { get; set; }

        public Task<bool> CheckIfOemUpdateProfileExistsInDatabaseAsync()
        {
            return CheckIfProfileExistsInDatabaseAsync(OemUpdateProfileType);
        }

        public async Task<bool> CheckIfProfileExistsInDatabaseAsync(string profileIdentifier)
        {
            var profileGroups = await profileGroupBusiness.SelectProfileGroupsByTypeAsync(profileIdentifier).ConfigureAwait(false);
            return profileGroups != null && profileGroups.Length > 0;
        }

        public async Task<byte[]> GetDeviceUdidAsync()
        {
            var udid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            return Encoding.ASCII.GetBytes(udid ?? string.Empty);
        }

        public virtual Task<SampleResponseEntity> GetSampleMessageWithHeaderBytesAsync(IInterrogatorSample sampleHandler, SampleType sampleType)
        {
            return GetSampleMessageWithHeaderBytesAsync(new List<IInterrogatorSample> { sampleHandler }, sampleType);
        }

        /// <summary>
        /// A handler that returns no bytes adds nothing; when none of them returns bytes the
        /// response carries a null message, which the sender treats as nothing to send.
        /// </summary>
        public async Task<SampleResponseEntity> GetSampleMessageWithHeaderBytesAsync(List<IInterrogatorSample> sampleHandlerList, SampleType sampleType,
            object sampleJobObject = null)
        {
            var payload = new List<byte>();
            var hashes = new List<string>();
            var jobObjects = new List<object>();
            foreach (var sampleHandler in sampleHandlerList)
            {
                sampleHandler.SampleObject = sampleJobObject ?? sampleHandler.SampleObject;
                var sample = await sampleHandler.PrepareSamplesAsync().ConfigureAwait(false);
                if (sample?.SampleMessage == null || sample.SampleMessage.Length == 0)
                {
                    logger.LogDebug("No sample bytes from {handler} for {sampleType}.", sampleHandler.GetType().Name, sampleType);
                    continue;
                }
                payload.AddRange(sample.SampleMessage);
                if (!string.IsNullOrEmpty(sample.MessageHash))
                {
                    hashes.Add(sample.MessageHash);
                }
                if (sample.SampleJobObject != null)
                {
                    jobObjects.Add(sample.SampleJobObject);
                }
            }

            var response = new SampleResponseEntity
            {
                MessageHash = string.Join(string.Empty, hashes),
                SampleResponseJobObject = jobObjects
            };
            if (payload.Count == 0)
            {
                return response;
            }

            var token = ReadyMessageToken ?? Guid.NewGuid().ToByteArray();
            Array.Copy(token, 0, ReadyMessageBytes, 0, Math.Min(TokenLength, token.Length));
            BitConverter.GetBytes((short)sampleType).CopyTo(ReadyMessageBytes, TokenLength);
            BitConverter.GetBytes(payload.Count).CopyTo(ReadyMessageBytes, TokenLength + 2);
            response.SampleMessage = ReadyMessageBytes.Concat(payload).ToArray();
            return response;
        }

        public async Task<bool> IsCredentialProfileInProgressAsync()
        {
            var setting = await agentSettingBusiness.GetSettingsAsync(CredentialProfileInProgressKey).ConfigureAwait(false);
            var inProgress = bool.TryParse(setting?.Value, out var value) && value;
            if (inProgress)
            {
                logger.LogDebug("Sample sending held: a credential profile is being installed.");
            }
            return inProgress;
        }
    }
}
