/*
 * Carries the outcome of one targeted-update operation and maps it onto a ResourceActionResult.
 * The caller supplies which status code counts as success, so the same result type serves
 * operations with different success codes. Blocked results keep their own Blocked action status.
 * Every other status becomes Failed, with Description copied into ErrorMessage.
 */
namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities
{
    using System;

    using LanvaRen.UEM.DesiredStateManagement.Entity;

    using EvviNo.Hub.DeviceManagementResources.Entities;

    /// <summary>
    /// Validation result for software install command.
    /// </summary>
    public class TargetedSystemUpdateResult : ActionResult
    {
        /// <summary>
        /// Gets or sets the UUID.
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Gets or sets the validation status.
        /// </summary>
        public TargetedSystemUpdateValidationStatusCode Status { get; set; }

        /// <summary>
        /// Gets or sets the reason.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Deployment Version UUID.
        /// </summary>
        public Guid DeploymentVersionUuid { get; set; }

        /// <summary>
        /// Gets or sets the External Update UUID.
        /// </summary>
        public Guid ExternalUpdateUuid { get; set; }

        /// <summary>
        /// Updates the ResourceActionResult status based on the TargetedSystemUpdateValidationStatusCode.
        /// </summary>
        /// <param name="successCode">The TargetedSystemUpdateValidationStatusCode representing success.</param>
        /// <param name="resourceActionResult">The ResourceActionResult to update.</param>
        public void UpdateResourceActionResultStatus(TargetedSystemUpdateValidationStatusCode successCode, ResourceActionResult resourceActionResult)
        {
            // The success code is compared first, so a Status equal to it wins even if it is
            // TargetedSystemUpdateBlocked. For example, StopTrackingSucceeded with that same code
            // passed in maps to Success with no ErrorMessage set.
            if (this.Status == successCode)
            {
                resourceActionResult.IsSuccessful = true;
                resourceActionResult.ActionStatus = ResourceActionStatus.SUCCESS;
            }
            else if (this.Status == TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateBlocked)
            {
                // For a blocked stop request, the ErrorMessage becomes the serialized description
                // JSON carrying the error code, not plain text.
                resourceActionResult.IsSuccessful = false;
                resourceActionResult.ActionStatus = ResourceActionStatus.BLOCKED;
                resourceActionResult.ErrorMessage = this.Description;
            }
            else
            {
                // Every remaining status lands here. For example, QueueForStopTrackingFailed
                // becomes Failed, and its Description, such as the "not found in Hub cache DB"
                // text, becomes the error message.
                resourceActionResult.IsSuccessful = false;
                resourceActionResult.ActionStatus = ResourceActionStatus.FAILED;
                resourceActionResult.ErrorMessage = this.Description;
            }
        }
    }
}
