using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// What the task scheduler hands its <see cref="IWin32TaskScheduler.OnWin32AgentEvent"/> listeners: the event and the agent's state at that moment.
    /// </summary>
    public class Win32AgentContext
    {
        public Win32AgentEvent Event { get; set; }

        public AgentBehaviourType AgentBehaviour { get; set; }

        public bool Reassignment { get; set; }

        public bool Enrolled { get; set; }
    }
}
