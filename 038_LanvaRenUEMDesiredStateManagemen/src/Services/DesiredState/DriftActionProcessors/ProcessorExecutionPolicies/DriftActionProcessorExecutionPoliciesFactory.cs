/*
 * Returns the execution policy registered for a processor name, looked up case-insensitively in a
 * dictionary that is built from all injected policies on first use.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies
{
    public class DriftActionProcessorExecutionPoliciesFactory : IDriftActionProcessorExecutionPoliciesFactory
    {
        private readonly ILogger<DriftActionProcessorExecutionPoliciesFactory> logger;
        private readonly IEnumerable<IDriftActionProcessorExecutionPolicy> processorExecutionPolicies;

        /// <summary>
        /// Stays null until the first lookup; if building it throws, for example on two policies
        /// whose ProcessorName differs only in case, it stays null and the build is tried again on
        /// the next call.
        /// </summary>
        private Dictionary<string, IDriftActionProcessorExecutionPolicy> processorExecutionPoliciesMap;

        private Dictionary<string, IDriftActionProcessorExecutionPolicy> ProcessorExecutionPoliciesMap =>
            processorExecutionPoliciesMap ??= processorExecutionPolicies.ToDictionary(p => p.ProcessorName, p => p, StringComparer.OrdinalIgnoreCase);

        public DriftActionProcessorExecutionPoliciesFactory(IEnumerable<IDriftActionProcessorExecutionPolicy> processorExecutionPolicies, ILogger<DriftActionProcessorExecutionPoliciesFactory> logger)
        {
            this.processorExecutionPolicies = processorExecutionPolicies;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null both when no policy has the name and when the lookup throws, as it does for
        /// a null name or duplicate policy names; only the throwing case is logged.
        /// </summary>
        public IDriftActionProcessorExecutionPolicy GetExecutionPolicy(string processorName)
        {
            try
            {
                ProcessorExecutionPoliciesMap.TryGetValue(processorName, out IDriftActionProcessorExecutionPolicy executionPolicy);
                return executionPolicy;
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "No execution policy found for processor {ProcessorName}", processorName);

            }
            return null;
        }
    }
}
