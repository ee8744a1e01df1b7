namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Specifies the reason for the action execution policy
    /// </summary>
    public enum ActionExecutionPolicyReason
    {
        /// <summary>
        /// Action is auto deployment or override
        /// </summary>
        AUTO_DEPLOYMENT_OR_OVERRIDE,

        /// <summary>
        /// Action is on demand request
        /// </summary>
        ON_DEMAND_DEPLOYMENT,

        /// <summary>
        /// Action is blocked
        /// </summary>
        BLOCKING_POLICY,

        /// <summary>
        /// All actions for the resource will be delayed until the entire onboarding process for device is complete
        /// </summary>
        DELAYED_TILL_ONBOARDING_COMPLETE,

        /// <summary>
        /// Action is not applicable for onboarding (eg, open device policy)
        /// </summary>
        NOT_APPLICABLE_AFTER_ONBOARDING,

        /// <summary>
        /// Resource is sub resource of some product provisioning, such as AE resource
        /// </summary>
        PRODUCT_PROVISIONING_SUB_RESOURCE,

        /// <summary>
        /// Resource held back during onboarding is restored since onboarding is complete
        /// </summary>
        RESTORED_ON_ONBOARDING_COMPLETE,

        /// <summary>
        /// Resource is held back since the onboarding signal is not good
        /// </summary>
        BAD_SIGNAL_RECEIVED,
    }
}
