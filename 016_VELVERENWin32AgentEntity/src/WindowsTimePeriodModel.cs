/*
 * Holds a time of day both as a 12-hour clock with AM or PM and as a 24-hour hour, and converts
 * both to and from minutes past midnight through ScanTimeValue.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum WinRtTimePeriodEnum
    {
        AM,
        PM
    }
    public class WindowsTimePeriodModel
    {
        public WindowsTimePeriodModel()
        {
            this.Hours = 0;
            this.Minutes = 0;
            this.Period = WinRtTimePeriodEnum.AM;
            this.Hours24 = 0;
        }

        public int Hours { set; get; }
        public int Minutes { set; get; }
        public WinRtTimePeriodEnum Period { set; get; }
        public int Hours24 { set; get; }
        /// <summary>
        /// The getter first recomputes Hours24 from Hours and Period, replacing any value written
        /// to it directly; 3 PM with 15 minutes gives 15*60+15 = 915.
        /// </summary>
        public int ScanTimeValue
        {
            get
            {
                this.ConvertTo24HoursFormat(this.Hours, this.Period);
                return this.Hours24 * 60 + this.Minutes;
            }
            set
            {
                int tempScanMinutes = value;
                if (tempScanMinutes >= 720)
                {
                    this.Period = WinRtTimePeriodEnum.PM;
                    tempScanMinutes -= 720;
                }
                else
                {
                    this.Period = WinRtTimePeriodEnum.AM;
                }
                // An hour of zero shows as 12: 750 sets PM and leaves 30, giving 12:30 with
                // Hours24 12, while 0 gives 12 AM with Hours24 0.
                this.Hours = tempScanMinutes / 60 == 0 ? 12 : tempScanMinutes / 60;
                this.Minutes = tempScanMinutes % 60;
                this.ConvertTo24HoursFormat(this.Hours, this.Period);
            }
        }

        public void ConvertTo24HoursFormat(int hours, WinRtTimePeriodEnum period)
        {
            // AM turns 12 into 0 by the remainder; PM keeps 12 and adds 12 to any other hour.
            this.Hours24 = (period == WinRtTimePeriodEnum.AM) ? hours % 12 : hours == 12 ? hours : hours + 12;
        }
    }
}
