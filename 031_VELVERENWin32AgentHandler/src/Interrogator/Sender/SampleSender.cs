/*
 * Sends collected samples from the device to the server. SendSampleAsync passes three gates in
 * order: the privacy setting, a credential profile in progress, and a logon session for the Agent
 * type. It then copies the device UDID into the business object's ready-message buffer and asks
 * the factory for the message bytes. The bytes are posted to the interrogator handler URL, and
 * follow-up actions run for job objects that the built message carries.
 * SendBitLockerRecoverySampleAsync takes its own path: it posts the disk encryption sample to a
 * dedicated endpoint and compares the recovery key returned with the agent's cached key. Both
 * paths report any failure as a false result rather than an exception.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.PrivacySetting;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Unified.Handlers;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Both send paths catch every exception and return a failure value, so callers never see the
    /// exception itself.
    /// </summary>
    public class SampleSender : ISampleSender
    {
        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly IHelper helper;
        private readonly ILogger<SampleSender> logger;
        private readonly IPrivacySetting privacySetting;
        private readonly IRestClient restClient;
        private readonly ISampleMessageFactory sampleMessageFactory;
        private readonly ISampleSenderBusiness sampleSenderBusiness;
        private readonly IUemSecureRestClient uemSecureRestClient;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IBitLockerEncryptionHelper bitLockerEncryptionHelper;
        /// <summary>
        /// Built in the constructor, then rebuilt from ServerName before each post in
        /// SendSampleAsync.
        /// </summary>
        private string interrogatorUrl;
        /// <summary>
        /// Cache behind ServerName; it stays null or blank until helper returns a non-blank value.
        /// </summary>
        private string serverName;

        public SampleSender(IHelper helper, IRestClient restClient,IUnifiedHandler unifiedHandler, ISampleSenderBusiness sampleSenderBusiness, IPrivacySetting privacySetting,
            IUemSecureRestClient uemSecureRestClient, IDiskEncryptionSample diskEncryptionSample, ISampleMessageFactory sampleMessageFactory,
            IBitLockerEncryptionHelper bitLockerEncryptionHelper, ILogger<SampleSender> logger)
        {
            this.helper = helper;
            this.restClient = restClient;
            this.uemSecureRestClient = uemSecureRestClient;
            this.unifiedHandler = unifiedHandler;
            this.sampleSenderBusiness = sampleSenderBusiness;
            // Reads ServerName, which calls helper, so helper must already be assigned by this
            // point. A blank server name yields a URL with an empty host, which is rebuilt before
            // posting.
            interrogatorUrl = "https://" + ServerName + "/DeviceServices/Interrogator/InterrogatorHandler.ashx";
            this.privacySetting = privacySetting;
            this.sampleMessageFactory = sampleMessageFactory;
            this.diskEncryptionSample = diskEncryptionSample;
            this.bitLockerEncryptionHelper = bitLockerEncryptionHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Fetches the server name lazily and caches it. A blank result is not kept: if helper
        /// returns blank at first and "h" later, the second read stores "h" and later reads reuse
        /// it.
        /// </summary>
        private string ServerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(serverName))
                {
                    serverName = helper.GetServerName();
                }
                return serverName;
            }
        }

        /// <summary>
        /// Returns true only when the post returns a usable body and the key parsed from that body
        /// matches the cached recovery key.
        /// </summary>
        public async Task<bool> SendBitLockerRecoverySampleAsync()
        {
            try
            {
                // Unlike ServerName, this asks helper for the server name on every call and does
                // not use the cache.
                var hostname = "https://" + helper.GetServerName();
                var deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                var diskEncryptionEndPoint = string.Format("{0}/deviceservices/DiskEncryption/v2/platform/{1}/uid/{2}/DiskEncryptionSample",
                    hostname, (int)unifiedHandler.GetPlatformType(), deviceUdid);
                logger.LogDebug("Saving Recovery Key Sample directly to DB using endpoint {diskEncryptionEndPoint}",diskEncryptionEndPoint);
                // The 16 bytes of a new GUID are stored on the shared business object before the
                // message is built, so this send gets a token of its own.
                sampleSenderBusiness.ReadyMessageToken = Guid.NewGuid().ToByteArray();
                // The sample type is set on the collector itself before the collector is passed
                // along with the same type.
                diskEncryptionSample.SampleType = SampleType.DiskEncryption;
                var content = (await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(diskEncryptionSample, SampleType.DiskEncryption)).SampleMessage;
                var response = await uemSecureRestClient.PostAsByteArrayAsync(diskEncryptionEndPoint, content).ConfigureAwait(false);
                // A null response becomes a null result, which the next check treats as a failure.
                var result = response != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
                // The body is compared against these status words as whole strings; a blank body
                // or an exact match with any of them counts as a failed save.
                if (string.IsNullOrWhiteSpace(result) || new[] { "Unauthorized", "Forbidden", "InternalServerError", "HttpError" }.Contains(result))
                {
                    logger.LogError("BitLocker Recovery Key sample save failed.Response {result}",result);
                    return false;
                }
                var recoveryKey = await bitLockerEncryptionHelper.GetRecoveryKeyFromCacheAsync().ConfigureAwait(false);
                logger.LogDebug("Fetch BitLocker recovery key from Agent DB Successful.");
                // The body is parsed as JSON and its RecoveryKey token is read. A missing token
                // becomes an empty string, which helper then parses into the form compared with
                // the cached key.
                var decryptedRecoveryKey = Convert.ToString(JObject.Parse(result).SelectToken("RecoveryKey")).Trim();
                var recoveryKeyFromCache = helper.ParseBitLockerRecoveryKey(decryptedRecoveryKey);
                // A blank parsed key fails before any comparison; otherwise the cached key must be
                // Equal to the parsed one.
                if (string.IsNullOrWhiteSpace(recoveryKeyFromCache) || !recoveryKey.Equals(recoveryKeyFromCache))
                {
                    logger.LogError("BitLocker recovery key in Agent DB and Server Does not match.");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Catches JSON parse errors, a null cached key and any failure from the calls
                // above, all reported the same way.
                logger.LogError(ex, "BitLocker Recovery Key sample save failed.");
                return false;
            }
        }

        /// <summary>
        /// Returns whether the post went through, together with the hash taken from the built
        /// message. The hash stays empty when a gate rejects the sample before the message is
        /// built.
        /// </summary>
        public async Task<(bool isSuccessful, string sampleHash)> SendSampleAsync(SampleType sampleType, object sampleJobObject = null)
        {
            string messageHash = string.Empty;
            try
            {
                logger.LogDebug("Sending Sample : {type}", sampleType);
                // Gate order: privacy first, then a credential profile in progress, then logon for
                // the Agent type. Each gate returns (false, empty hash) without building a
                // message.
                var privacyResult = await privacySetting.IsSettingEnabledAsync(sampleType).ConfigureAwait(false);
                if (privacyResult)
                {
                    logger.LogDebug("Sample sending discarded : Privacy settings are enabled");
                    return (false, messageHash);
                }
                if (await sampleSenderBusiness.IsCredentialProfileInProgressAsync())
                {
                    return (false, messageHash);
                }
                if (sampleType.Equals(SampleType.Agent) && !helper.IsLoggedOn())
                {
                    logger.LogWarning("Sample sending discarded: Baseline sample can be send only when there is a user logon session.");
                    return (false, messageHash);
                }
                // The log call fetches the UDID separately from the copy below, and the
                // null-conditional operators log a null length instead of failing. The copy writes
                // the UDID into the shared ready-message buffer from offset 28, and it must happen
                // before the factory builds the message.
                logger.LogInformation("Copying device UDID. Length: {Length}", (await sampleSenderBusiness?.GetDeviceUdidAsync())?.Length);
                (await sampleSenderBusiness.GetDeviceUdidAsync().ConfigureAwait(false)).CopyTo(sampleSenderBusiness.ReadyMessageBytes, 28);

                // Throws UnIdentifiedSampleTypeException for an unhandled type, which ends in the
                // catch block.
                var sampleMessage = await sampleMessageFactory.GetSampleMessageAsync(sampleType, sampleJobObject);
                messageHash = sampleMessage.MessageHash;
                var sampleMessageBytes = sampleMessage.SampleMessage;
                // Null or zero-length bytes skip the post but still return the entity's hash. The
                // factory returns this for BIOSA or UpdateDriverList when their profile is
                // missing.
                if (sampleMessageBytes == null || sampleMessageBytes.Length == 0)
                {
                    logger.LogInformation("Sample sending skipped for sample type - {sampleType}. Sample message is empty.",
                        sampleType);
                    return (false, messageHash);
                }

                // Rebuilt from ServerName, so a server name that was blank at construction is
                // picked up now.
                interrogatorUrl = "https://" + ServerName + "/DeviceServices/Interrogator/InterrogatorHandler.ashx";
                // Any exception from the post goes to the catch block; otherwise status is true.
                var status = await PostSampleToServerAsync(sampleMessageBytes).ConfigureAwait(false);                
                var jobActionTasks = new List<Task>();
                // Follow-up job actions run only after a successful post, and only when the
                // message carries at least one job object.
                if (status && sampleMessage.SampleResponseJobObject != null && sampleMessage.SampleResponseJobObject.Count > 0)
                {
                    var jobActions = MapSampleJobActions();
                    foreach (var type in jobActions.Keys)
                    {
                        // Matching uses the exact runtime type, so subclasses do not match. Only
                        // the first object of each type gets an action: with two ProvisionJobModel
                        // entries, only the first is saved.
                        var matchedJob = sampleMessage.SampleResponseJobObject?.FirstOrDefault(x => x != null && x.GetType() == type);
                        if (matchedJob != null) { jobActionTasks.Add(jobActions[type](matchedJob)); }
                    }
                }
                // With no actions the list is empty and WhenAll completes at once. A failing
                // action throws here and is caught, which turns the result into (false, empty
                // hash).
                await Task.WhenAll(jobActionTasks);
                return (status, messageHash);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception caught while generating sample. Sample sending canceled.");
                return (false, string.Empty);
            }
        }

        /// <summary>
        /// Convenience overload that passes no job object and returns only the success flag.
        /// </summary>
        public async Task<bool> SendSampleAsync(SampleType sampleType)
        {
            var result = await SendSampleAsync(sampleType, null);
            return result.isSuccessful;
        }

        /// <summary>
        /// The dictionary is built fresh on every call, and each entry maps an exact job type to an
        /// action. The provision job action resolves IProvisionJobProvider from the static service
        /// provider only when it runs, then saves the object cast to ProvisionJobModel.
        /// </summary>
        private Dictionary<Type, Func<object, Task>> MapSampleJobActions()
        {
            return new Dictionary<Type, Func<object, Task>>
            {
                {typeof(ProvisionJobModel), new Func<object, Task>(jobObject =>
                new ProvisionJobBusiness(ServiceProviderHandle.ServiceProvider.GetService<IProvisionJobProvider>())
                            .SaveProvisionJobAsync(jobObject as ProvisionJobModel))            }
            };
        }

        /// <summary>
        /// Returns true whenever the post does not throw; the response from the server is not read.
        /// </summary>
        private async Task<bool> PostSampleToServerAsync(byte[] sampleMessageBytes)
        {
            await restClient.PostAsByteArrayAsync(interrogatorUrl, sampleMessageBytes).ConfigureAwait(false);
            return true;
        }
    }
}
