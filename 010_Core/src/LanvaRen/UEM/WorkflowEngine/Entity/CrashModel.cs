/*
 * Describes a crashed process: which kind of process it was, its process id, and an optional
 * parent process id.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public enum CrashProcessType
    {
        Host,
        Receipt,
        LoadBalancer
    }

    public class CrashModel
    {
        public CrashProcessType CrashProcessType { get; set; }

        public int? ParentProcessId { get; set; }

        public int ProcessId { get; set; }
    }
}
