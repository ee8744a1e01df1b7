/*
 * Runs Intel client modules through one client wrapper that the constructor creates and every
 * method then shares. ExecuteIntelModulesHandlerAsync maps a text argument to one of four actions:
 * a full module run with retries, a discovery query whose JSON is stored as an agent setting, or a
 * single "deactivate" or "getinfo" command sent as execute parameters. ExecuteModulesAsync runs
 * the modules in-process when the process is 64-bit. Otherwise it starts the native enrollment
 * executable with the "IntelModules" argument and waits for it to exit. Failed modules in a result
 * are logged and published as IntelEnrollment device events. Methods that run modules log their
 * exceptions and return whatever result they had instead of rethrowing.
 */
namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Intel.Ccs.Client.Modules;
    using Microsoft.Extensions.Logging;
    using Polly;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using Core.Business;
    using Core.Model;
    using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using EvviNo.Hub.Common.Enums;

    /// <summary>
    /// Helper class for executing Intel modules.
    /// </summary>
    public class IntelClientHelper : IIntelClientHelper
    {
        /// <summary>
        /// Base delay that the retry policy multiplies by the retry number, so retry 1 waits 5
        /// minutes and retry 2 waits 10.
        /// </summary>
        private const int DelayIntervalInMinutes = 5;

        /// <summary>
        /// Number of execution retry.
        /// </summary>
        private const int MaxRetryAttempts = 3;

        /// <summary>
        /// Intel client factory instance.
        /// </summary>
        private readonly IIntelClientWrapperFactory intelClientWrapperFactory;

        /// <summary>
        /// Gets the logger instance.
        /// </summary>
        private readonly ILogger<IntelClientHelper> logger;

        /// <summary>
        /// The agent setting instance.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// Instance of helper.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// device event publisher
        /// </summary>
        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisher;

        /// <summary>
        /// Intel client wrapper.
        /// </summary>
        private readonly IIntelClientWrapper intelClientWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntelClientHelper"/> class.
        /// </summary>
        /// <param name="intelClientWrapperFactory">Intel client factory.</param>
        /// <param name="agentSettingBusiness">The agent setting instance.</param>
        /// <param name="helper">Win32 helper instance.</param>
        /// <param name="deviceEventsPublisher">Device event instance.</param>
        /// <param name="logger">Logger instance.</param>
        public IntelClientHelper(
            IIntelClientWrapperFactory intelClientWrapperFactory,
            IAgentSettingBusiness agentSettingBusiness,
            IHelper helper,
            IDeviceEventsPublisherToConsole deviceEventsPublisher,
            ILogger<IntelClientHelper> logger)
        {
            Enforce.NotNull(intelClientWrapperFactory, nameof(intelClientWrapperFactory));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(deviceEventsPublisher, nameof(deviceEventsPublisher));
            Enforce.NotNull(logger, nameof(logger));
            this.intelClientWrapperFactory = intelClientWrapperFactory;
            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.deviceEventsPublisher = deviceEventsPublisher;
            this.logger = logger;
            // The wrapper is created once, here, so every call on this helper uses the same
            // wrapper instance and the factory is not used again.
            this.intelClientWrapper = this.intelClientWrapperFactory.CreateIntelClientWrapper();
        }

        /// <summary>
        /// Executes Intel modules for DMA clean-up MEBx Password reset, AMT Provisioning, AMT Sync and AMT Audit.
        /// </summary>
        /// <param name="executeParameters">details of Modules to execute.</param>
        /// <returns>IntelExecutionResult.</returns>
        public async Task<IntelExecutionResult> ExecuteIntelModulesAsync(ExecuteParameters executeParameters)
        {
            // Starts as null, so an exception thrown by ExecuteAsync makes the method return null
            // after logging.
            IntelExecutionResult executionResult = null;
            try
            {
                // Forwards the caller's parameters unchanged, unlike the private parameterless
                // overload used by the retry path.
                executionResult = await this.intelClientWrapper.ExecuteAsync(executeParameters).ConfigureAwait(false);
                // A null result is returned as-is, with nothing logged and no events published.
                if (executionResult == null)
                {
                    return executionResult;
                }

                this.logger.LogDebug("Execution Result: {Result}", executionResult.Result);

                // A result with no module list still has its top-level Result logged, then it is
                // returned without publishing anything.
                if (executionResult.ModuleExecutionResults == null)
                {
                    this.logger.LogDebug("No module execution results found.");
                    return executionResult;
                }

                foreach (var moduleResult in executionResult.ModuleExecutionResults)
                {
                    // Null entries in the module list are skipped silently.
                    if (moduleResult != null)
                    {
                        this.logger.LogDebug(
                            "ModuleId:{ModuleId}, Success:{Success}, ResultDetails:{ResultDetails}", 
                            moduleResult.ModuleId,
                            moduleResult.Success,
                            moduleResult.ResultDetails);

                        // Only failed modules raise a device event; successful ones are just
                        // logged.
                        if (!moduleResult.Success)
                        {
                            // Null details become an empty string, so the event message and the
                            // "MessageText" dictionary value are never null.
                            var messageText = moduleResult.ResultDetails ?? string.Empty;
                            var requestModel = new Dictionary<string, string>
                                                                        {
                                                                            { "IntelChipToCloudModuleId", moduleResult.ModuleId.ToString() },
                                                                            { "MessageText", messageText }
                                                                        };
                            // Events are awaited one at a time in list order. If publishing
                            // throws, the catch below ends the loop, and the already-assigned
                            // result is still returned without events for the remaining modules.
                            await this.deviceEventsPublisher
                                .PublishEventAsync(DeviceEventTypes.IntelEnrollment, messageText, requestModel)
                                .ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // The exception is logged, not rethrown. The caller gets null if the wrapper call
                // failed, or the full result if a later step failed.
                this.logger.LogError(x, "Failed to execute modules with parameters");
            }

            return executionResult;
        }

        /// <summary>
        /// Prepare ExecutionParameters.
        /// </summary>
        /// <param name="intelModuleExecutionParameters">IntelModuleExecutionParameters.</param>
        /// <returns>Execution Parameter im Intel Modules.</returns>
        public ExecuteParameters PrepareExecutionParameters(IntelModuleExecutionParameters intelModuleExecutionParameters)
        {
            // Builds a one-entry properties map under the key "cmd"; for CommandValue "getinfo" it
            // holds cmd = "getinfo".
            var moduleProperties = new ModuleExecutionProperties { { "cmd", intelModuleExecutionParameters.CommandValue } };

            // Wraps those properties in execute parameters keyed by ModuleName, so exactly one
            // module entry is sent.
            var executeParameters = new ExecuteParameters { { intelModuleExecutionParameters.ModuleName, moduleProperties } };

            return executeParameters;
        }

        /// <summary>
        /// IntelModuleExecutor plugin entry point.
        /// Executes Intel modules for DMA clean-up MEBx Password reset, AMT Provisioning, AMT Sync and AMT Audit.
        /// </summary>
        /// <param name="argumentName">Argument name passed from Services.</param>
        /// <returns>Task.</returns>
        public async Task ExecuteIntelModulesHandlerAsync(string argumentName)
        {
            // The scope attaches the log name "IntelModulesExecutor" to every message logged
            // inside the using block.
            var scope = new Dictionary<string, object> { { "EvviNo.Hub.Logging.Log.Name", "IntelModulesExecutor" } };

            using (logger.BeginScope(scope))
            {
                this.logger.LogInformation("Intel executor arguments {Args}", argumentName);

                // Matching ignores case, the first match returns, and any unrecognised argument
                // only produces the log line above.
                if (string.Equals(argumentName, "IntelModules", StringComparison.OrdinalIgnoreCase))
                {
                    await this.ExecuteIntelModulesWithRetryAsync().ConfigureAwait(false);
                    return;
                }

                if (string.Equals(argumentName, "IntelDiscoveryCheck", StringComparison.OrdinalIgnoreCase))
                {
                    // GetClientDiscoveryJsonAsync also saves non-empty JSON as an agent setting
                    // before it is logged here; exceptions from that call are not caught in this
                    // method.
                    var discoveryResultJson = await this.GetClientDiscoveryJsonAsync().ConfigureAwait(false);
                    this.logger.LogInformation("Intel Discovery execution Result : {ExecutionResult}", discoveryResultJson);
                    return;
                }
                
                // "deactivate" and "getinfo" go through the single-command path, which makes one
                // attempt with no retry policy.
                if (string.Equals(argumentName, "DeactivationIntelModule", StringComparison.OrdinalIgnoreCase))
                {
                    await this.ExecuteWithCommandAsync("deactivate").ConfigureAwait(false);
                    return;
                }
                
                if (string.Equals(argumentName, "IntelClientInfo", StringComparison.OrdinalIgnoreCase))
                {
                    await this.ExecuteWithCommandAsync("getinfo").ConfigureAwait(false);
                    return;
                }
            }
        }

        /// <summary>
        /// This method will execute intel vPro modules based on the architecture of windows.
        /// </summary>
        /// <returns>
        /// Asynchronous operation.
        /// </returns>
        public async Task ExecuteModulesAsync()
        {
            try
            {
                this.logger.LogDebug("Executing modules for intel");
                // Process bitness picks the path: in-process with retries, or the external native
                // enrollment executable.
                if (this.helper.Is64BitProcess())
                {
                    this.logger.LogDebug("Executing intel modules in x64 processor");
                    await this.ExecuteIntelModulesWithRetryAsync().ConfigureAwait(false);
                }
                else
                {
                    // Sends "IntelModules", the same argument the handler above maps to the
                    // retrying module run.
                    await this.ExecuteIntelModulesProcessAsync("IntelModules").ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either path are logged under this method's name and not
                // rethrown.
                this.logger.LogError(ex, nameof(ExecuteModulesAsync));
            }
        }

        /// <summary>
        /// This method will get discovery json result.
        /// </summary>
        public async Task<string> GetClientDiscoveryJsonAsync()
        {
            // No catch here, so exceptions from the wrapper or from saving the setting reach the
            // caller.
            var clientDiscoveryJson = await this.intelClientWrapper.GetJsonAsync().ConfigureAwait(false);
            if (string.IsNullOrEmpty(clientDiscoveryJson))
            {
                // Null or empty JSON is returned without saving, so any previously stored
                // discovery result stays as it was.
                return clientDiscoveryJson;
            }

            // Stores the raw JSON under the key "IntelClientDiscoveryResult" before returning the
            // same string.
            await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "IntelClientDiscoveryResult",
                Value = clientDiscoveryJson
            }).ConfigureAwait(false);

            return clientDiscoveryJson;
        }
        
        /// <summary>
        /// Executes Intel modules based on the architecture of the operating system.
        /// </summary>
        /// <param name="argumentName">Execution argument.</param>
        /// <returns>Task object.</returns>
        public async Task ExecuteIntelModulesProcessAsync(string argumentName)
        {
            this.logger.LogDebug("Starting Native Enrollment process for intel execution in 32 bit process");

            // RedirectStandardOutput requires UseShellExecute to be false, otherwise starting the
            // process throws.
            var startInfo = new ProcessStartInfo
            {
                FileName = this.helper.NativeEnrollmentExecutablePath,
                Arguments = argumentName,
                CreateNoWindow = false,
                Verb = "runas",
                ErrorDialog = false,
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            // If the helper returns null, nothing is awaited and the method returns at once.
            var process = this.helper.StartProcess(startInfo);

            this.logger.LogDebug("Started intel {ArgumentName} execution process successfully.", argumentName);

        	// Waiting indefinitely until the process exits, in-order to prevent interfering with other executions.
            if (process != null)
            {
                // Draining standard output before waiting for exit stops the child from blocking
                // on a full output pipe; the text read is discarded.
                await process.StandardOutput.ReadToEndAsync().ConfigureAwait(false);
                await process.WaitForExitAsync().ConfigureAwait(false);
                this.logger.LogDebug("Process exited successfully.");
            }
        }

        /// <summary>
        /// Executes Intel modules using the retry policy.
        /// </summary>
        /// <returns>Execution result.</returns>
        public async Task<IntelExecutionResult> ExecuteIntelModulesWithRetryAsync()
        {
            // A new policy is built on every call, so retry counts and delays never carry over
            // between runs.
            var policy = this.CreateIntelRetryPolicy();

            IntelExecutionResult executionResult = null;

            try
            {
                // The policy runs the private parameterless overload up to three times. That
                // overload catches its own exceptions, so failures usually reach the policy as a
                // null or non-Success result. Timeline: attempt 1 fails, wait 5 minutes, attempt 2
                // fails, wait 10 minutes, attempt 3 runs. When result-based retries run out, the
                // policy returns the last result instead of throwing.
                executionResult = await policy.ExecuteAsync(() =>
                {
                    return this.ExecuteIntelModulesAsync();
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Reached only when something escapes the policy; executionResult then stays null.
                this.logger.LogError(e, "Execution failed after {MaxRetries} attempts.", MaxRetryAttempts);
            }

            // Checked again because an exhausted policy hands back the last failing result. After
            // an escaped exception, this logs a second error in addition to the one in the catch.
            if (executionResult == null
                || executionResult.Result != IntelExecutionResultType.Success)
            {
                this.logger.LogError("Execution failed after {MaxRetries} attempts.", MaxRetryAttempts);
            }

            return executionResult;
        }

        /// <summary>
        /// this will create intel retry policy.
        /// </summary>
        /// <returns>Async policy.</returns>
        private IAsyncPolicy<IntelExecutionResult> CreateIntelRetryPolicy()
        {
            // Retry up to 2 times with a linearly growing delay
            // The delay will be 5 minutes and 10 minutes for each retry attempt
            var retryPolicy = Policy
                .HandleResult<IntelExecutionResult>(result => result == null || result.Result != IntelExecutionResultType.Success)
                .Or<Exception>()
                .WaitAndRetryAsync(
                    MaxRetryAttempts - 1,
                    retryAttempt => TimeSpan.FromMinutes(DelayIntervalInMinutes * retryAttempt),
                    async (outcome, delay, retryAttempt, context) =>
                    {
                        // This callback runs before each wait. outcome.Exception is set only when
                        // the attempt threw; otherwise the failing result is in outcome.Result.
                        // retryAttempt starts at 1.
                        if (outcome.Exception != null)
                        {
                            this.logger.LogError(outcome.Exception, "Exception occurred during execution attempt {RetryCount}", retryAttempt);
                        }
                        else
                        {
                            this.logger.LogWarning("Execution failed on attempt {RetryCount}. Retrying...", retryAttempt);
                        }

                        this.logger.LogDebug("Waiting for {DelayMinutes} minutes before retrying...", delay.TotalMinutes);
                        // The callback does no asynchronous work; awaiting a completed task just
                        // satisfies the async lambda.
                        await Task.CompletedTask;
                    });

           return retryPolicy;
        }

        /// <summary>
        /// This method will execute intel vPro modules.
        /// </summary>
        /// <returns>
        /// Asynchronous operation.
        /// </returns>
        private async Task<IntelExecutionResult> ExecuteIntelModulesAsync()
        {
            IntelExecutionResult executionResult = null;
            try
            {
                // Calls the wrapper's parameterless ExecuteAsync, unlike the public method, which
                // passes ExecuteParameters.
                executionResult = await this.intelClientWrapper.ExecuteAsync().ConfigureAwait(false);
                if (executionResult == null)
                {
                    // A null return counts as a failure to the retry policy, so it causes another
                    // attempt.
                    return executionResult;
                }

                this.logger.LogDebug("Execution Result: {Result}", executionResult.Result);

                if (executionResult.ModuleExecutionResults == null)
                {
                    this.logger.LogDebug("No module execution results found.");
                    return executionResult;
                }

                foreach (var moduleResult in executionResult.ModuleExecutionResults)
                {
                    if (moduleResult != null)
                    {
                        // Unlike the public overload, this log also includes each module's
                        // NextExecution.
                        this.logger.LogDebug(
                            "NextExecution:{NextExecution}, ModuleId:{ModuleId}, Success:{Success}, ResultDetails:{ResultDetails}",
                            moduleResult.NextExecution,
                            moduleResult.ModuleId,
                            moduleResult.Success,
                            moduleResult.ResultDetails);

                        // Each attempt publishes events for its own failed modules, so a module
                        // that fails on all three attempts raises three events.
                        if (!moduleResult.Success)
                        {
                            var messageText = moduleResult.ResultDetails ?? string.Empty;
                            var requestModel = new Dictionary<string, string>
                                                                        {
                                                                            { "IntelChipToCloudModuleId", moduleResult.ModuleId.ToString() },
                                                                            { "MessageText", messageText }
                                                                        };
                            await this.deviceEventsPublisher
                                .PublishEventAsync(DeviceEventTypes.IntelEnrollment, messageText, requestModel)
                                .ConfigureAwait(false);
                        }
                    }
                }

                // A non-Success result is logged here and also makes the retry policy schedule
                // another attempt.
                if (executionResult.Result != IntelExecutionResultType.Success)
                {
                    this.logger.LogError("Intel dll execute modules failed. StatusCode:{StatusCode}", executionResult.Result);
                }
            }
            catch (Exception x)
            {
                // Because exceptions are swallowed here, the policy's Or<Exception> clause rarely
                // fires. Wrapper exceptions arrive as a null result instead, which is still
                // retried.
                this.logger.LogError(x, "Failed to execute Intel modules");
            }

            return executionResult;
        }

        /// <summary>
        /// This method will discovery with argument.
        /// </summary>
        /// <param name="commandValue">Argument string.</param>
        private async Task ExecuteWithCommandAsync(string commandValue)
        {
            // Only CommandValue is set before the single, non-retried execution.
            var executionParameter = this.PrepareExecutionParameters(new IntelModuleExecutionParameters { CommandValue = commandValue });;
            var executionResult = await this.ExecuteIntelModulesAsync(executionParameter).ConfigureAwait(false);
            // The null-conditional logs an empty result value when the call returned null or
            // failed before producing a result.
            this.logger.LogInformation("Intel {Command} Execution Result : {ExecutionResult}", commandValue, executionResult?.Result);
        }
    }
}
