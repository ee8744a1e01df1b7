namespace EvviNo.Hub.Win32Agent.DSM.DriftActionProcessorsExecutionPolicies
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using EnsureThat;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Execution policy for permanent block drift action processor
    /// </summary>
    public class PermanentBlockProcessorPolicy : IDriftActionProcessorExecutionPolicy
    {
        private readonly ILogger<PermanentBlockProcessorPolicy> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PermanentBlockProcessorPolicy"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public PermanentBlockProcessorPolicy(ILogger<PermanentBlockProcessorPolicy> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Gets the processor name.
        /// </summary>
        public string ProcessorName => "PermanentBlockActionProcessor";

        /// <summary>
        /// Determines if the permanent block action processor should execute based on device state and resources response.
        /// </summary>
        /// <param name="device">The device state entity.</param>
        /// <param name="resourcesResponse">The resources response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True, if the permanent block action processor should execute; otherwise, false.</returns>
        public async Task<bool> ShouldExecuteAsync(DeviceStateEntity device, ResourcesResponse resourcesResponse, CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                try
                {
                    _ = device;
                    EnsureArg.IsNotNull(resourcesResponse, nameof(resourcesResponse));
                    return resourcesResponse.OverridesV2 != null && resourcesResponse.OverridesV2.Any();
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Error while evaluating ShouldExecuteAsync for PermanentBlockActionProcessor.");
                    return false;
                }
            });
        }
    }
}
