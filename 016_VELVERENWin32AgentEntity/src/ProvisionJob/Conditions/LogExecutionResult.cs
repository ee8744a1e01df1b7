/*
 * Execution result that also carries the log processor's operation result.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    using EvviNo.Hub.Common;
    public class LogExecutionResult : ExecutionResult
    {
        public LogProcessorResult LogOperationResult
        {
            get;
            set;
        }
    }
}
