/*
 * True when every flag set in status is also set in value, so a zero status always passes.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class ExecutionStatusExtensions
    {
        public static bool IsIn(this ExecutionStatus status, uint value) => (status & (ExecutionStatus) value) == status;
    }
}
