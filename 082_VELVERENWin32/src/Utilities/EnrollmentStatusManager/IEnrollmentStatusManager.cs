/*
 * Reads and updates the agent's enrollment details asynchronously: behaviour type, device UDID and
 * host type. It also has one synchronous call that records enrollment status.
 */
using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.EnrollmentStatusManager
{
    public interface IEnrollmentStatusManager
    {
        Task<AgentBehaviourType> GetAgentBehaviourAsync();
        Task UpdateAgentBehaviourAsync(AgentBehaviourType agentBehaviour);
        Task RetryUpdateAgentBehaviourIfDmConnectedAsync();
        Task<string> GetAgentDeviceUdidAsync();
        Task UpdateAgentDeviceUdidAsync();
        Task<AgentHostType> GetAgentHostTypeAsync();
        /// <summary>
        /// step is nullable, so a status can be reported without a step number.
        /// </summary>
        void UpdateEnrollmentStatus(int? step, string error, EvviNo.Hub.Common.Enums.EnrollmentState status);
    }
}
