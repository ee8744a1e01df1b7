/*
 * Schedule that repeats daily; its constructor fixes FrequencyType to Daily.
 */
namespace LanvaRen.UEM.TimeWindow.Entities;

public class DailySchedule : BaseSchedule
{
    public DailySchedule() : base(FrequencyType.Daily)
    {
    }
}
