namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public enum FrequencyLimit
    {
        /// <summary>Execute once every 15 minutes.</summary>
        Minutes15 = 0,

        /// <summary>Execute once every 30 minutes.</summary>
        Minutes30,

        /// <summary>Execute Hourly.</summary>
        Hourly,

        /// <summary>Execute every 2 hours.</summary>
        TwoHourly,

        /// <summary>Execute every 4 hours.</summary>
        FourHourly,

        /// <summary>Execute every 8 hours.</summary>
        EightHourly,

        /// <summary>Execute every 12 hours.</summary>
        TwelveHourly,

        /// <summary>Execute once per day.</summary>
        Daily,

        /// <summary>Execute once per week.</summary>
        Weekly,

        /// <summary>Limited frequency is not applicable.</summary>
        NoLimit,
        Monthly,
        SixMonthly,
        // Names the callers use for the members above.
        Every15Mins = Minutes15,
        Every30Mins = Minutes30,
        Every2Hours = TwoHourly,
        Every4Hours = FourHourly,
        Every8Hours = EightHourly,
        Every12Hours = TwelveHourly,
    }
}
