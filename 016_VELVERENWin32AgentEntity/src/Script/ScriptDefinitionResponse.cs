/*
 * Result of fetching script definitions: the payload, an execution status, error text and a script
 * error code.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Agent.Entity.Script.Enums;

    public class ScriptDefinitionResponse
    {
        public ScriptDefinitionPayload ScriptDefinitionPayload { get; set; }

        public ExecutionStatus ExecutionStatus { get; set; }

        public string Errors { get; set; }

        public ScriptErrorCode ScriptErrorCode { get; set; }
    }
}
