/*
 * Builds a BitLocker disk-encryption sample, posts it to the device-services server and checks the
 * server's reply against the recovery keys read from the local volumes. Building gives the sample
 * a fresh token and sample type and lets the sample-sender business wrap it with a header. Posting
 * sends the bytes with device-level authentication, with optional retries, and returns the raw
 * response body or null. Validation parses that kind of body as a protobuf
 * DiskEncryptionSampleResponse. It accepts the reply only if the server's numerical-password
 * protectors match, by count, id and recovery key, the local protectors still marked not yet
 * uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using Core.Model;
using Microsoft.Extensions.Logging;
using Polly;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Google.Protobuf;
using VELVEREN.Win32.Utilities.FeatureHelper;
using static VELVEREN.Win32.Utilities.Extensions.StringEnumExtension;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample
{
    public class BitlockerSampleSender : IBitlockerSampleSender
    {
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IUemSecureRestClient restClient;
        private readonly ISampleSenderBusiness sampleSenderBusiness;
        private readonly IVolumeProvider volumeProvider;
        private readonly IDriveManagementObjectHelper managementObjectHelper;
        private readonly IBitLockerProtectorBusiness bitLockerProtectorBusiness;
        private readonly IFeatureHelper featureHelper;
        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly ILogger<BitlockerSampleSender> logger;
        public BitlockerSampleSender(IHelper helper, IUnifiedHandler unifiedHandler, IUemSecureRestClient restClient, ISampleSenderBusiness sampleSenderBusiness, IVolumeProvider volumeProvider, IDriveManagementObjectHelper managementObjectHelper, IBitLockerProtectorBusiness bitLockerProtectorBusiness, IFeatureHelper featureHelper, IDiskEncryptionSample diskEncryptionSample, ILogger<BitlockerSampleSender> logger)
        {
            this.restClient = restClient;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.sampleSenderBusiness = sampleSenderBusiness;
            this.volumeProvider = volumeProvider;
            this.managementObjectHelper = managementObjectHelper;
            this.bitLockerProtectorBusiness = bitLockerProtectorBusiness;
            this.featureHelper = featureHelper;
            this.diskEncryptionSample = diskEncryptionSample;
            this.logger = logger;
        }

        /// <summary>
        /// Any exception is logged and turns into null, so a null result only means the build
        /// failed, with no reason given.
        /// </summary>
        public async Task<byte[]?> GetBitLockerSampleMessageAsync(VELVEREN.Win32.Agent.Entity.SampleType sampleType)
        {
            try
            {
                // Each call stores a new 16-byte GUID as the ready-message token on the shared
                // business object before the message is built.
                sampleSenderBusiness.ReadyMessageToken = Guid.NewGuid().ToByteArray();
                // The sample type is written onto the shared sample instance because that
                // instance, not the argument, is what gets serialized in the next call.
                this.diskEncryptionSample.SampleType = sampleType;

                var bitlockerMessageData = await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(diskEncryptionSample, sampleType);

                return bitlockerMessageData.SampleMessage;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "BitLocker Recovery Key sample save failed.");
                return null;
            }
        }

        /// <summary>
        /// Returns the response body as bytes on success, or null on a non-success status or on any
        /// exception.
        /// </summary>
        public async Task<byte[]?> PostBitlockerSampleAsync(byte[] bitLockerRecoverySample, string? encryptionEndPoint = null, bool isRetryRequired = false)
        {
            try
            {
                // The default endpoint is always built, including the device UDID fetch, even when
                // the caller passes its own endpoint. The debug log below shows this default and
                // not necessarily the address that is used.
                string hostname = $"https://{helper.GetServerName()}";
                string? deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                var diskEncryptionEndPoint = $"{hostname}/deviceservices/bitlocker/{deviceUdid}";
                logger.LogDebug("Saving Recovery Key Sample directly to DB using endpoint {diskEncryptionEndPoint}", diskEncryptionEndPoint);

                HttpResponseMessage response = null;
                // A null or empty caller endpoint falls back to the per-device BitLocker path
                // under the configured server.
                if (string.IsNullOrEmpty(encryptionEndPoint))
                {
                    encryptionEndPoint = diskEncryptionEndPoint;
                }

                if (isRetryRequired)
                {
                    // The transient-fault policy, given 15000 as its extra argument, wraps the
                    // too-many-requests policy. Polly therefore runs the post through the inner
                    // policy first and the outer one around it. Both callbacks only log the
                    // status, URL, delay and attempt number.
                    response = await HubRetryPolicy.GetTransientRetryPolicy(
                            (result, timeSpan, retryAttempt, context) =>
                            {
                                logger.LogDebug("Adding resource actions failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}."
                                    , result?.Result?.StatusCode, encryptionEndPoint, timeSpan.TotalMilliseconds, retryAttempt);

                                return Task.CompletedTask;
                            }, 15000)
                        .WrapAsync(HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                            (result, timeSpan, retryAttempt, context) =>
                            {
                                logger.LogDebug("Adding resource actions failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}."
                                    , result?.Result?.StatusCode, encryptionEndPoint, timeSpan.TotalMilliseconds, retryAttempt);

                                return Task.CompletedTask;
                            })).ExecuteAsync(() => restClient.PostAsByteArrayAsync(encryptionEndPoint, bitLockerRecoverySample, null,
                            null, AuthenticationLevel.Device));
                }
                else
                {
                    // Without retries a single post is made, and any exception it throws reaches
                    // the catch below.
                    response = await restClient.PostAsByteArrayAsync(encryptionEndPoint, bitLockerRecoverySample, null,
                        null, AuthenticationLevel.Device);
                }

                // A failed status returns null before the body is read.
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogError("BitLocker Recovery Key sample save failed.Response {StatusCode}", response.StatusCode.ToString());
                    return null;
                }
                logger.LogDebug("Console Response successful");
                using var requestStream = await response.Content.ReadAsStreamAsync();
                // The buffer is sized from the stream's Length, and Position is then set to 0.
                // Both need a seekable stream; a NotSupportedException from either is caught and
                // becomes null.
                byte[] binaryMessage = new byte[requestStream.Length];
                requestStream.Position = 0;
                await requestStream.ReadAsync(binaryMessage, 0, binaryMessage.Length);
                return binaryMessage;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, ": Error while sending sample to the server");
            }
            return null;
        }

        /// <summary>
        /// Returns false with an empty list on every failure path, so callers only learn the cause
        /// from the log. On success it returns the ids of the server-reported numerical-password
        /// protectors.
        /// </summary>
        public async Task<(bool isValid, ICollection<string> protectors)> ValidateSampleResponseAsync(byte[] responseBytes)
        {
            if (responseBytes == null)
            {
                logger.LogError("Bitlocker server response returned null");
                return (false, new List<string>());
            }

            try
            {
                // Malformed bytes make the protobuf parser throw, and the catch at the end turns
                // that into an invalid result.
                var sampleResponse = DiskEncryptionSampleResponse.Parser.ParseFrom(responseBytes);

                logger.LogDebug("v3 Sample Response {Response} ", sampleResponse.ToString().RemoveRecoveryKey());

                // Only protectors stored with status NotYetUploaded count as expected, so
                // protectors already uploaded are left out of the comparison.
                var userKeyProtectors = await bitLockerProtectorBusiness.GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.NotYetUploaded);
                var savedUserKeyProtectors = userKeyProtectors.ToList();

                logger.LogDebug("User Recovery Key count {keyCount}", savedUserKeyProtectors.Count);

                var keyProtectors = new List<KeyProtector>();

                var volumes = volumeProvider.EncryptableVolumes.ToList();

                foreach (var volume in volumes)
                {
                    // On each encryptable volume, only numerical-password protector ids that also
                    // appear in the not-yet-uploaded list are kept. Ids on the device that are not
                    // in that list are ignored.
                    var protectorIds = managementObjectHelper.GetSpecifiedKeyProtectors(volume, VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker.ProtectorType.NumericalPassword)
                        .Where(protector => savedUserKeyProtectors.Any(userKey => userKey.ProtectorId == protector));

                    foreach (var numericProtectorId in protectorIds)
                    {
                        // Empty ids are skipped so they add no entry and do not change the count
                        // compared below.
                        if (!string.IsNullOrEmpty(numericProtectorId))
                        {
                            logger.LogDebug("Adding new key protector with {numericProtectorId}", numericProtectorId);

                            // The recovery key is read live from the volume, so the comparison is
                            // against what the device holds now.
                            keyProtectors.Add(new KeyProtector
                            {
                                KeyProtectorId = numericProtectorId,
                                RecoveryKey = managementObjectHelper.GetNumericPassword(volume, numericProtectorId),
                                KeyProtectorType = KeyProtectorType.NumericalPassword
                            });
                        }
                    }
                }

                // The server's numerical-password protectors are flattened across all reported
                // drives; protectors of other types are not counted.
                var protectors = sampleResponse.BitlockerDriveDetails.SelectMany(v => v.KeyProtectors.Where(k => k.KeyProtectorType == KeyProtectorType.NumericalPassword)).ToList();

                // Example: two matching local protectors against one reported by the server gives
                // 2 != 1, so the reply is rejected before any per-drive check.
                if (keyProtectors.Count != protectors.Count)
                {
                    logger.LogError(
                        "KeyProtectors count doesn't match from Bitlocker server. {ServerProtectorCount} and {HubProtectorCount}",
                        protectors.Count, keyProtectors.Count);
                    return (false, new List<string>());
                }

                // Drives the server reports with no protectors are dropped, so they need no local
                // match.
                var hubProtector = sampleResponse.BitlockerDriveDetails.Where(v => v.KeyProtectors is { Count: > 0 })
                    .Select(responseVolume => responseVolume.KeyProtectors);


                foreach (var keyProtectors1 in hubProtector)
                {
                    // For each remaining drive, the first local protector whose id appears
                    // anywhere in that drive's protector list is taken as its match. A drive with
                    // none of the local ids fails validation.
                    var protectorDetail =
                        keyProtectors.FirstOrDefault(v => keyProtectors1.Any(p => p.KeyProtectorId == v.KeyProtectorId));

                    if (protectorDetail == null)
                    {
                        logger.LogError("Key Protector Id is not found on the device {keyProtectorId}", keyProtectors1.FirstOrDefault()?.KeyProtectorId);
                        return (false, new List<string>());
                    }

                    // The key check passes if any protector on that drive carries the matched
                    // local recovery key, not only the protector with the same id.
                    var isValidRecoveryKey = keyProtectors1.Any(v => v.RecoveryKey == protectorDetail.RecoveryKey);

                    if (!isValidRecoveryKey)
                    {
                        logger.LogError("Recovery Key doesn't match from Bitlocker server.");
                        return (false, new List<string>());
                    }
                }

                // The returned ids come from the server's reply, which at this point has as many
                // numerical-password protectors as the local list.
                return (true, protectors.Select(protector => protector.KeyProtectorId).ToList());
            }
            catch (Exception exception)
            {
                // Parse errors and exceptions from the device queries are all reported as an
                // invalid response.
                logger.LogError(exception, "Error occurred while validation response from Bitlocker server.");
                return (false, new List<string>());
            }
        }
    }
}
