/*
 * Immutable result of an execution check; the constructor is private, so instances come only from
 * Allow or Deny.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public sealed class ExecutionCheckResult
    {
        private ExecutionCheckResult(bool allowExecution, string reasonCode, string detail)
        {
            AllowExecution = allowExecution;
            ReasonCode = reasonCode;
            Detail = detail;
        }

        public bool AllowExecution { get; }
        public string ReasonCode { get; }
        public string Detail { get; }

        public static ExecutionCheckResult Allow()
        {
            return new ExecutionCheckResult(true, string.Empty, string.Empty);
        }

        public static ExecutionCheckResult Deny(string reasonCode, string detail)
        {
            // Null arguments are replaced: a null reasonCode becomes Denied and a null detail
            // becomes an empty string, so no result carries a null string.
            return new ExecutionCheckResult(false, reasonCode ?? "Denied", detail ?? string.Empty);
        }
    }
}
