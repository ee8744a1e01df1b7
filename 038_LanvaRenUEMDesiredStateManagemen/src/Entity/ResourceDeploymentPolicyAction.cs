using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The resource deployment policy action class.
    /// </summary>
    public class ResourceDeploymentPolicyAction : ResourceAction
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="statusReasonDescription">Reason of the status</param>
        public ResourceDeploymentPolicyAction(string statusReasonDescription) : base(statusReasonDescription)
        {
        }

        /// <summary>
        /// The uuid of app deployment policy.
        /// </summary>
        public Guid DeploymentPolicyUuid { get; set; }

        /// <summary>
        /// The version uuid of app deployment policy.
        /// </summary>
        public Guid DeploymentPolicyVersionUuid { get; set; }

        /// <summary>
        /// The settings name of app deployment policy.
        /// </summary>
        public string DeploymentPolicySettingsName { get; set; }

        /// <summary>
        /// The uuid of parent app.
        /// </summary>
        public Guid ParentResourceUuid { get; set; }
    }
}
