/*
 * Condition that names one point in time using separate month, day, year, hour and minute
 * integers.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class ScheduleCondition : BaseCondition
    {
        public int Month { get; set; }

        public int Day { get; set; }

        public int Year { get; set; }

        public int Hour { get; set; }

        public int Minute { get; set; }
    }
}
