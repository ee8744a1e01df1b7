using EvviNo.Hub.SfdAgent.Deployment;

namespace EvviNo.Hub.SfdAgent.Mdm
{
    /// <summary>
    /// Helps access the bits in the notification flags that represent the list of states for which we have
    /// successfully sent an MDM notification
    /// </summary>
    public static class MdmNotificationFlags
    {
        /// <summary>
        /// Checks if a deployment state bit is set in the notification flags
        /// NOTE: DeploymentState.Undefined is not a notifiable state
        /// </summary>
        /// <param name="deploymentState">The state to check for</param>
        /// <param name="notificationFlags">The flags to check within</param>
        /// <returns>True if the states flag is set, otherwise false</returns>
        public static bool HasNotifiedFlag(this DeploymentState deploymentState, uint notificationFlags)
        {
            return ((notificationFlags & (uint)(1 << (int)deploymentState)) != 0);
        }

        /// <summary>
        /// Sets a deployment state bit in the notification flags
        /// NOTE: DeploymentState.Undefined is not a notifiable state
        /// </summary>
        /// <param name="deploymentState">The state to set the flag for</param>
        /// <param name="currentNotificationFlags">The existing value of the notification flags. Default value is 0 (for cases where there are no existing flags, or where the MDM notification data did not exist yet)</param>
        /// <returns>A uint represesnting the notificationFlags including the deploymentState passed-in</returns>
        public static uint IncludeNotifiedFlag(this DeploymentState deploymentState, uint currentNotificationFlags)
        {
            return currentNotificationFlags | (uint)(1 << (int)deploymentState);
        }
    }
}
