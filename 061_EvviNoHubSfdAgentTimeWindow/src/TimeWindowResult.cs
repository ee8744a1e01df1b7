/*
 * Outcome of a window check; Broken means the schedule failed validation.
 */
namespace EvviNo.Hub.SfdAgent.TimeWindow
{
    public enum TimeWindowResult
    {
        Open = 1,
        Closed = 2,
        Broken = 3
    }
}
