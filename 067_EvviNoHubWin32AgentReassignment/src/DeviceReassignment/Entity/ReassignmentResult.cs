/*
 * Common base for step results: a success flag plus the event data to publish.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    public class ReassignmentResult
    {
        public ReassignmentPublishEventData EventData { get; set; }

        public bool IsSuccess { get; set; }
    }
}
