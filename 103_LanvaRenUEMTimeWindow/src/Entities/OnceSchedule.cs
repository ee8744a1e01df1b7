/*
 * One-off schedule; its constructor fixes FrequencyType to Once.
 */
namespace LanvaRen.UEM.TimeWindow.Entities;

public class OnceSchedule : BaseSchedule
{
    public OnceSchedule() : base(FrequencyType.Once)
    {
    }
}
