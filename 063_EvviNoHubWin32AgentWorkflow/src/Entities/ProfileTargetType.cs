/*
 * What a profile targets: nothing, the agent, the native client, or both.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public enum ProfileTargetType
    {
        None,
        Agent,
        NativeClient,
        Both
    }
}
