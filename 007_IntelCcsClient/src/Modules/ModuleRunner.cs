/*
 * Runs a sequence of modules one after another and summarizes the outcome. ExecuteModulesAsync
 * validates its arguments eagerly. The private async method then builds ModuleArgs for each module
 * from the provisioning parameters and that module's properties, awaits the module, and records
 * one result per module. The summary carries every result, the running minimum next-execution
 * interval and the failure count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Core;
using Intel.Ccs.Client.Utils;

namespace Intel.Ccs.Client.Modules
{
    internal class ModuleRunner : IModuleRunner
    {
        private readonly ILogger _logger;
        private readonly ClientOptions _options;

        public ModuleRunner(ILogger logger, ClientOptions options)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>
        /// The argument checks run before any await, so null arguments throw directly from this
        /// call rather than inside the returned task.
        /// </summary>
        public Task<InternalModuleExecutionSummary> ExecuteModulesAsync(IEnumerable<IModule> modules,
            ProvisioningParameters provisioningParameters, bool isForced, IExecuteParameters executeParameters,
            IBearerToken bearerToken, CancellationToken cancellationToken)
        {
            if (modules == null)
            {
                throw new ArgumentNullException(nameof(modules));
            }
            if (provisioningParameters == null)
            {
                throw new ArgumentNullException(nameof(provisioningParameters));
            }
            if (executeParameters == null)
            {
                throw new ArgumentNullException(nameof(executeParameters));
            }
            if (bearerToken == null)
            {
                throw new ArgumentNullException(nameof(bearerToken));
            }

            return ExecuteModulesAsyncInternal(modules, provisioningParameters, isForced, executeParameters,
                bearerToken, cancellationToken);
        }

        private async Task<InternalModuleExecutionSummary> ExecuteModulesAsyncInternal(IEnumerable<IModule> modules,
            ProvisioningParameters provisioningParameters, bool isForced, IExecuteParameters executeParameters,
            IBearerToken bearerToken, CancellationToken cancellationToken)
        {
            var moduleExecutionResults = new List<ModuleExecutionResult>();
            // Starts at TimeSpan.MaxValue. With an empty module sequence, the summary carries
            // MaxValue and a failure count of zero.
            var minNextExecution = TimeSpan.MaxValue;
            var failuresCount = 0;

            foreach (var module in modules)
            {
                // This check runs before each module and outside the try, so a cancellation
                // between modules escapes as OperationCanceledException. A cancellation thrown
                // inside ExecuteAsync is instead caught below and recorded as a failure of that
                // module.
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    _logger.LogMessage(LogLevel.Debug,
                        $"{module.Name}: Starting module execution.");
                    var properties = GetProperties(module, executeParameters);
                    // ModuleArgs throws for a blank device id. Because that happens inside the
                    // try, it is recorded as a failure of this module and the loop moves on to the
                    // next.
                    var args = new ModuleArgs(provisioningParameters.AbsoluteApiUri, provisioningParameters.DeviceId,
                        isForced,
                        properties, _options.LogLevel, bearerToken);
                    var moduleExecutionResult = await module.ExecuteAsync(args, cancellationToken);

                    moduleExecutionResults.Add(new InternalModuleExecutionResult(module.Id,
                        moduleExecutionResult.Success,
                        moduleExecutionResult.ResultDetails, moduleExecutionResult.NextExecution));
                    // Each reported NextExecution is folded into the running value with
                    // MinTimeSpan.
                    minNextExecution = moduleExecutionResult.NextExecution.MinTimeSpan(minNextExecution);

                    if (!moduleExecutionResult.Success)
                    {
                        failuresCount++;
                    }

                    _logger.LogMessage(LogLevel.Debug, $"{module.Name}: Module execution finished.");
                }
                catch (Exception ex)
                {
                    // A throwing module gets a zero interval, and the running value is set to zero
                    // outright, so later modules are combined with zero.
                    var nextExecution = TimeSpan.Zero;

                    // The stored detail is a generic message; the exception text goes only to the
                    // Debug log.
                    moduleExecutionResults.Add(new InternalModuleExecutionResult(module.Id, false,
                        $"{module.Name}: An error occurred during module execution.", nextExecution));
                    minNextExecution = nextExecution;
                    failuresCount++;
                    _logger.LogMessage(LogLevel.Error, $"{module.Name}: An error occurred during module execution.");
                    _logger.LogMessage(LogLevel.Debug, $"{module.Name}: {ex} ");
                }
            }

            return new InternalModuleExecutionSummary(moduleExecutionResults, minNextExecution, failuresCount);
        }

        /// <summary>
        /// Properties are looked up by module Id first, then by module Name. When neither key is
        /// present, a new empty ModuleExecutionProperties is returned, so a module without an entry
        /// still passes the non-null check in ModuleArgs.
        /// </summary>
        private static ModuleExecutionProperties GetProperties(IModuleInfo module, IExecuteParameters executeParameters)
        {
            if (executeParameters.ContainsKey(module.Id))
            {
                return executeParameters.GetProperties(module.Id);
            }

            return executeParameters.ContainsKey(module.Name)
                ? executeParameters.GetProperties(module.Name)
                : new ModuleExecutionProperties();
        }
    }
}
