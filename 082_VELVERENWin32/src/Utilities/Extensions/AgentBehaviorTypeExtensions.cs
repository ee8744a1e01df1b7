using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="AgentBehaviourType"/> enum
    /// </summary>
    public static class AgentBehaviorTypeExtensions
    {
        /// <summary>
        /// Method to validate if the enum is for Windows 10 devices
        /// </summary>
        /// <param name="behaviorType">The agent behavior type.</param>
        /// <returns><see langword="true"/> if behavior type is Windows 10; otherwise <see langword="false"/>.</returns>
        public static bool IsWindows10Behavior(this AgentBehaviourType behaviorType)
        {
            return behaviorType is AgentBehaviourType.Windows10 or AgentBehaviourType.Windows10HeadLink;
        }

        /// <summary>
        /// Method to validate if the enum is for OmaDm or CSP devices
        /// </summary>
        /// <param name="agentBehaviourType">The agent behavior type.</param>
        /// <returns><see langword="true"/> if behavior type is omadm; otherwise <see langword="false"/>.</returns>
        public static bool IsOmaDmBehavior(this AgentBehaviourType agentBehaviourType) => agentBehaviourType is AgentBehaviourType.Windows10;
    }
}
