/*
 * Settings for one adapter-and-time scenario. Each Contraint or Constraint flag turns on a
 * matching group of limits: selected adapters, weekdays, months, a day-of-month range, a year
 * range or an hour-minute window. The class also holds a frequency limit and a flag for whether
 * the condition is satisfied.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    using System.Collections;

    public class AdapterScenario
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ScenarioDescription { get; set; }

        public bool ContraintNetworkAdapters { get; set; }

        public bool IncludeNetworkAdapter { get; set; }

        public ArrayList SelectedAdapters { get; set; }

        public bool ContraintDaysOfWeek { get; set; }

        /// <summary>
        /// Starts as seven zero-filled slots, one per weekday; assigning through the setter
        /// replaces the whole array.
        /// </summary>
        public int[] Days { get; set; } = new int[7];

        public bool ConstraintMonth { get; set; }

        /// <summary>
        /// Starts as twelve zero-filled slots, one per month.
        /// </summary>
        public int[] Months { get; set; } = new int[12];

        public bool ConstraintDaysOfMonth { get; set; }

        public int StartDayOfMonth { get; set; }

        public int EndDayOfMonth { get; set; }

        public bool ConstraintYear { get; set; }

        public int StartYear { get; set; }

        public int EndYear { get; set; }

        public bool ConstraintOnTime { get; set; }

        public int StartHour { get; set; }

        public int EndHour { get; set; }

        public int StartMinute { get; set; }

        public int EndMinute { get; set; }

        public bool SetFrequency { get; set; }

        /// <summary>
        /// Defaults to NoLimit, so a new scenario places no cap on frequency.
        /// </summary>
        public FrequencyLimit Frequencylimit { get; set; } = FrequencyLimit.NoLimit;

        public bool IsConditionSatified { get; set; }
    }
}
