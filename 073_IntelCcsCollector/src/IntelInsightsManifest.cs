/*
 * Runs one collection pass: it records the execution, returns early if the scheduled time has not
 * come, loads the module settings, builds one merged collector configuration, asks the collector
 * client for a manifest and uploads it. The constructor builds every collaborator itself, and the
 * one scheduler instance is shared with the manifest service. Every exit path returns a
 * ModuleExecutionResult whose delay comes from the scheduler's time until the next run. This
 * includes skips, failures and caught exceptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Collector.Core;
using Intel.Ccs.Collector.Services;
using Intel.Ccs.Collector.Wrappers;
using Intel.Ccs.ClientCollector;

namespace Intel.Ccs.Collector;

/// <summary>
/// Manifest module class
/// </summary>
public class IntelInsightsManifest : ModuleBase
{
    /// <inheritdoc/>
    public override Guid Id => Guid.Parse("4ea3f110-9aff-47a3-acf2-691f3e6fe17a");

    /// <inheritdoc/>
    public override string Name => "Intel(R) Device Collector";

    private readonly Interfaces.IConfigurationService _configuration;
    private readonly ICollectorClient _collectorClient;
    private readonly Interfaces.IExecutionScheduler _executionScheduler;
    private readonly Interfaces.IManifestService _manifestService;

    /// <summary>
    /// Initializes a new instance of the <see cref="IntelInsightsManifest"/> class.
    /// </summary>
    /// <param name="service"></param>
    /// <param name="storage">The storage object</param>
    /// <param name="logger">The logger object</param>
    /// <param name="settingsProvider">The settings provider</param>
    public IntelInsightsManifest(IService service, IStorage storage, ILogger logger,
            ISettingsProvider settingsProvider) : base(service, storage, logger, settingsProvider)
    {
        _collectorClient = CollectorClientFactory.Create(logger);
        _executionScheduler = new ExecutionScheduler(logger, storage);
        // The manifest service receives the same scheduler object that ExecuteAsync uses, so both
        // see one execution state.
        _manifestService = new ManifestService(service, logger, _executionScheduler, storage);

        var jsonMerger = new Utils.JsonMerger(logger);
        var jsonConvertWrapper = new JsonConvertWrapper();

        // The merger and the wrapper are reached only through the configuration service, which
        // merges the enabled features' configs and serializes the result as indented JSON.
        _configuration = new ConfigurationService(logger, jsonMerger, jsonConvertWrapper);
    }

    /// <inheritdoc/>
    public override async Task<ModuleExecutionResult> ExecuteAsync(IModuleArgs moduleArgs,
        CancellationToken cancellationToken)
    {
        try
        {
            Logger.LogMessage(LogLevel.Information, $"Starting {Name}");

            // Log every execution in order to keep track of the execution times
            _executionScheduler.UpdateExecutionProperties(moduleArgs);

            // The update call runs before this check, so a call that is skipped is still recorded.
            if (!_executionScheduler.HasNextExecTimeCome(moduleArgs))
            {
                var timeUntilNextRun = _executionScheduler.TimeUntilNextRun();
                var message = $"ExecuteAsync(): Time until next execution: {timeUntilNextRun}. Skipping.";

                Logger.LogMessage(LogLevel.Information, message);
                // A skip is reported as not succeeded, but the result still carries the remaining
                // wait.
                return new ModuleExecutionResult(false, message, timeUntilNextRun);
            }

            // Execute only if the schedule time has passed
            var settings = await SettingsProvider.GetSettingsAsync(cancellationToken);

            // If the settings are null, we should skip the execution
            if (settings == null)
            {
                Logger.LogMessage(LogLevel.Error, "Could not get the module settings");

                return new ModuleExecutionResult(false, "Was not possible to retrieve the module settings",
                    _executionScheduler.TimeUntilNextRun());
            }

            // The result is empty when the features cannot be deserialized, none are enabled, or
            // two configs differ in '_rev' or '_ver' and cannot be merged.
            var collectorConfig = _configuration.GetCollectorConfig(settings);

            // If the collector config is null or empty, we should skip the execution
            if (string.IsNullOrEmpty(collectorConfig))
            {
                Logger.LogMessage(LogLevel.Error, "Could not get the collector config");

                return new ModuleExecutionResult(false, "Was not possible to retrieve the collector config",
                    _executionScheduler.TimeUntilNextRun());
            }

            Logger.LogMessage(LogLevel.Debug, "Fetching Manifest...");
            // GetManifest is not awaited, so the call blocks the current thread; the device id and
            // the merged JSON text are passed straight through.
            var manifestResponse = _collectorClient.GetManifest(moduleArgs.DeviceId, collectorConfig, 100000);

            var jobSucceeded = manifestResponse.Success;
            // The collector's message is kept so that both the failure result and the final
            // success result reuse it.
            var resultDetails = manifestResponse.Message;

            if (!jobSucceeded)
            {
                Logger.LogMessage(LogLevel.Error, "Could not generate manifest!");
                Logger.LogMessage(LogLevel.Debug, resultDetails);
                // The collector's message appears in the result text but is logged only at Debug
                // level.
                return new ModuleExecutionResult(false, resultDetails, _executionScheduler.TimeUntilNextRun());
            }

            Logger.LogMessage(LogLevel.Information, "Successfully collected manifest information");

            // The upload receives the full response and the original settings, not only the merged
            // config.
            var uploadManifestSucceed = await _manifestService.UploadManifestAsync(moduleArgs, manifestResponse, settings);
            
            // If the upload of the manifest fails, we should skip the execution
            if (!uploadManifestSucceed)
            {
                Logger.LogMessage(LogLevel.Error, "Could not upload the manifest!");

                return new ModuleExecutionResult(false, "Was not possible to upload the manifest",
                    _executionScheduler.TimeUntilNextRun());
            }

            Logger.LogMessage(LogLevel.Information, "Manifest uploaded successfully");

            // jobSucceeded is always true at this point, so the result reports success with the
            // collector's message.
            return new ModuleExecutionResult(jobSucceeded, resultDetails, _executionScheduler.TimeUntilNextRun());
        }
        catch (Exception ex)
        {
            Logger.LogMessage(LogLevel.Error, $"{ex}");
            // The full exception, with its stack trace, goes to the log, while the result keeps
            // only the exception message.
            return new ModuleExecutionResult(false, $"{ex.Message}", _executionScheduler.TimeUntilNextRun());
        }
    }
}
