/*
 * Holds a scheduled message's full type name, its JSON body and its timer tracking id.
 */
namespace EvviNo.Hub.Win32Agent.DSM.Scheduler
{
    public class DsmTaskScheduleMessageWrapper
    {
        public string Type { get; set; }

        public string Body { get; set; }

        public int TrackingId { get; set; }
    }
}
