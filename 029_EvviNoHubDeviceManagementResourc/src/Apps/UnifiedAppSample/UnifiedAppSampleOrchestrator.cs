/*
 * Runs one application sample cycle. It chooses between the legacy app list sample and the unified
 * sample. For the unified sample it collects, builds and sends in that order, returning false at
 * the first failed step. A static SemaphoreSlim allows only one cycle at a time across all
 * instances; later callers wait rather than skip. The release in finally runs on every return and
 * every exception.
 */
using AgentHandler.UnifiedAppSample;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.PrivacySetting;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.UnifiedAppSample;

namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    /// <summary>
    /// This class does following tasks:
    /// 1. Triggers collection of installed apps data and managed apps data;
    /// 2. Invokes conversion to Unified App Sampling's request data model;
    /// 3. Invokes sending samples to device services.
    /// </summary>
    public class UnifiedAppSampleOrchestrator : ISample
    {
        private readonly IUnifiedAppSampleUtility _unifiedAppSampleUtility;
        private readonly ISampleSender _sampleSender;
        private readonly IUnifiedApplistCollector _unifiedApplistCollector;
        private readonly IUnifiedAppSampleSender _unifiedAppSampleSender;
        private readonly IPrivacySetting _privacySetting;
        private readonly IUnifiedAppSampleBuilder _unifiedAppSampleBuilder;
        private readonly ILogger<UnifiedAppSampleOrchestrator> _logger;
        /// <summary>
        /// Shared by every instance with a count of one, so concurrent SendSampleAsync calls run
        /// one after another.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Constructor for UnifiedAppSampleOrchestrator.
        /// </summary>
        /// <param name="unifiedAppSampleUtility"></param>
        /// <param name="sampleSender"></param>
        /// <param name="unifiedApplistCollector"></param>
        /// <param name="unifiedAppSampleSender"></param>
        /// <param name="privacySetting"></param>
        /// <param name="unifiedAppSampleBuilder"></param>
        /// <param name="logger"></param>
        public UnifiedAppSampleOrchestrator(
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            ISampleSender sampleSender,
            IUnifiedApplistCollector unifiedApplistCollector,
            IUnifiedAppSampleSender unifiedAppSampleSender,
            IPrivacySetting privacySetting,
            IUnifiedAppSampleBuilder unifiedAppSampleBuilder,
            ILogger<UnifiedAppSampleOrchestrator> logger)
        {
            _unifiedAppSampleUtility = unifiedAppSampleUtility;
            _sampleSender = sampleSender;
            _unifiedApplistCollector = unifiedApplistCollector;
            _unifiedAppSampleSender = unifiedAppSampleSender;
            _privacySetting = privacySetting;
            _unifiedAppSampleBuilder = unifiedAppSampleBuilder;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<bool> SendSampleAsync()
        {
            await LockObject.WaitAsync().ConfigureAwait(false);

            try
            {
                // For older platform versions, or when unified app sampling is disabled,
                // the legacy AppList sample is sent instead.
                if (await _unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false) is false)
                {
                    // The legacy path reports true once the legacy send finishes without throwing.
                    await _sampleSender.SendSampleAsync(SampleType.AppList).ConfigureAwait(false);
                    return true;
                }

                using (_logger.BeginCorrelationIdScope())
                {
                    _logger.LogInformation("Unified AppList Sample processing Started");
                    // An enabled privacy setting for the app list means unmanaged inventory data
                    // must not be collected, hence the inversion.
                    bool collectUnmanagedAppData = await _privacySetting.IsSettingEnabledAsync(SampleType.AppList).ConfigureAwait(false) is false;
                    
                    Result<AppCollectionEntity> collectedAppDataOrFailure = await _unifiedApplistCollector.CollectAllAppDataAsync(collectUnmanagedAppData).ConfigureAwait(false);

                    // Only an unexpected collection error fails here; a failed inventory or
                    // managed list inside a successful Result is handled by the builder.
                    if (collectedAppDataOrFailure.IsFailure)
                    {
                        return false;
                    }
                    var buildUnifiedAppSampleOrFailure = _unifiedAppSampleBuilder.BuildUnifiedAppSample(collectedAppDataOrFailure.Value);
                    if (buildUnifiedAppSampleOrFailure.IsFailure)
                    {
                        return false;
                    }
                    // The cycle's result is whatever the unified sender reports.
                    return await _unifiedAppSampleSender.SendUnifiedAppSampleAsync(buildUnifiedAppSampleOrFailure.Value).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and end in false, after the semaphore is released.
                _logger.LogError(ex, "AppList Sample processing failed");
            }
            finally
            {
                LockObject.Release();
            }

            return false;
        }
    }
}
