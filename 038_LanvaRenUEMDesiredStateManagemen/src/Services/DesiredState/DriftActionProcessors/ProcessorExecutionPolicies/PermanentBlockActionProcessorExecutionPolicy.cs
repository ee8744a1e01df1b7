using System;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Services.FeatureFlag;
using static LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies
{
    /// <summary>
    /// Permanent block drift action processor execution policy. Controls when the processor will be executed based on the device state.
    /// </summary>
    public class PermanentBlockActionProcessorExecutionPolicy : IDriftActionProcessorExecutionPolicy
    {
        private readonly IFeatureFlagProvider featureFlagProvider;
        private readonly ILogger<PermanentBlockActionProcessorExecutionPolicy> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="PermanentBlockActionProcessorExecutionPolicy"/> class.
        /// </summary>
        /// <param name="featureFlagProvider">The feature flag provider.</param>
        /// <param name="logger">The logger.</param>
        public PermanentBlockActionProcessorExecutionPolicy(IFeatureFlagProvider featureFlagProvider, ILogger<PermanentBlockActionProcessorExecutionPolicy> logger)
        {
            this.featureFlagProvider = featureFlagProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public string ProcessorName => "PermanentBlockActionProcessor";

        /// <summary>
        /// Determines whether the permanent block drift action processor should be executed based on the device state.
        /// </summary>
        /// <param name="device">The device state.</param>
        /// <param name="resourcesResponse">Resource entitled to device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True if the processor should be executed, false otherwise.</returns>
        public async Task<bool> ShouldExecuteAsync(DeviceStateEntity device, ResourcesResponse resourcesResponse, System.Threading.CancellationToken cancellationToken)
        {
            var logContext = new
            {
                device.Uuid,
                device.Type,
                device.TenantUuid,
                CustomerUuid = device.CustomerUuid ?? Guid.Empty,
            };

            try
            {
                if (!device.CustomerUuid.HasValue)
                {
                    this.logger.LogWarning("Permanent blocks evaluation skipped: CustomerUuid is null. {@Context}", logContext);
                    return false;
                }

                var result = await this.featureFlagProvider.GetFeatureFlagStatusAsync(
                    DSMResourceDeliveryBlockUnblockFeatureFlag,
                    new OrganizationGroupIdentifiers(device.CustomerUuid.Value, device.CustomerUuid.Value),
                    cancellationToken).ConfigureAwait(false);

                if (!result.IsSuccess || !result.Value.IsEnabled)
                {
                    this.logger.LogDebug("Permanent Block Action Processor execution skipped. {@Context} with FeatureFlag status {@FeatureFlagStatusResponse}", logContext, result);
                    return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                this.logger.LogError(ex, "Error while evaluating ShouldExecuteAsync for PermanentBlockActionProcessor. {@Context}", logContext);
                return false;
            }
        }
    }
}
