namespace VELVEREN.Win32.Agent.Entity.DeviceDetails
{
    public struct SystemPowerStatus
    {
        private AcLineStatus acLineStatus;
        private BatteryStatus batteryFlag;
        private byte batteryLifePercent;
        private byte reserved1;
        private int batteryLifeTime;
        private int batteryFullLifeTime;

        /// <summary>
        /// The AC power status.
        /// Value Meaning
        /// 0 Offline
        /// 1 Online
        /// 255 Unknown status
        /// </summary>
        public AcLineStatus AcLineStatus
        {
            get { return this.acLineStatus; }
            set
            {
                this.acLineStatus = value;
            }
        }

        /// <summary>
        /// Percentage of full battery charge remaining.
        /// This member can be a value in the range 0 to 100, or 255 if status is unknown.
        /// </summary>
        public byte BatteryLifePercent
        {
            get { return this.batteryLifePercent; }
            set
            {
                this.batteryLifePercent = value;
            }
        }

        /// <summary>
        /// Number of seconds of battery life remaining, or ((DWORD)-1) if remaining seconds are unknown.
        /// </summary>
        public int BatteryLifeTime
        {
            get { return this.batteryLifeTime; }
            set
            {
                this.batteryLifeTime = value;
            }
        }
    }
}
