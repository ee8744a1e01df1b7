using System;
using System.Threading.Tasks;



namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public interface IBiosData
    {
        #region Properties

        #region Class Members

        /// <summary>
        /// Firmware version string as read from the device; null until a read has filled it.
        /// </summary>
        string BiosVersion { get; set; }

        string SystemName { get; set; }

        /// <summary>
        /// Battery capacities are plain ints, so an unread value shows as zero rather than null;
        /// compare full charge against design capacity only when both are non-zero.
        /// </summary>
        int BatteryFullChargeCapacity { get; set; }

        int BatteryDesignCapacity { get; set; }

        /// <summary>
        /// Nullable flags use null for "not reported by this device", which is distinct from false.
        /// </summary>
        bool? CpuVirtualization { get; set; }

        bool? TrustedExecution { get; set; }

        bool? VirtualizationIO { get; set; }

        /// <summary>
        /// Holds a firmware password in memory; keep it out of any debug or logged output.
        /// </summary>
        string BiosPassword { get; set; }

        /// <summary>
        /// Whether TPM has been activated on the device.
        /// </summary>
        bool? TpmActivated { get; set; }

        /// <summary>
        /// Whether TPM is enabled on this device.
        /// </summary>
        bool? TpmEnabled { get; set; }

        /// <summary>
        /// Specifies the boot mode.
        /// </summary>
        int? BootMode { get; set; }

        /// <summary>
        /// Whether the Secure Boot option is enabled.
        /// </summary>
        bool? SecureBoot { get; set; }

        /// <summary>
        /// Whether the Legacy Option ROMs option is enabled.
        /// </summary>
        bool? LegacyOptionRoms { get; set; }

        /// <summary>
        /// Whether USB boot support is enabled.
        /// </summary>
        bool? UsbBootSupport { get; set; }

        /// <summary>
        /// Whether wireless LAN is enabled on this device.
        /// </summary>
        bool? WirelessLan { get; set; }

        /// <summary>
        /// Whether the cellular radio is enabled on this device.
        /// </summary>
        bool? CellularRadio { get; set; }

        /// <summary>
        /// Whether Bluetooth is enabled on this device.
        /// </summary>
        bool? Bluetooth { get; set; }

        /// <summary>
        /// Whether device GPS is enabled on this device.
        /// </summary>
        bool? Gps { get; set; }

        /// <summary>
        /// Whether Smart Reporting is enabled on this device.
        /// </summary>
        bool? SmartReporting { get; set; }

        /// <summary>
        /// Primary battery charge mode property.
        /// </summary>
        int? PrimaryBatteryCharge { get; set; }

        /// <summary>
        /// Primary battery custom charge start limit property.
        /// </summary>
        int? PrimaryBatteryCustomChargeStartLimit { get; set; }

        /// <summary>
        /// Primary battery custom charge stop limit property.
        /// </summary>
        int? PrimaryBatteryCustomChargeStopLimit { get; set; }

        /// <summary>
        /// Peak shift enabled flag.
        /// </summary>
        bool? PeakShift { get; set; }

        /// <summary>
        /// Each day has a start, an end and a charge start; only the time of day is meaningful for
        /// a weekly schedule, and null means that day is not set.
        /// </summary>
        DateTime? MondayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? MondayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? MondayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? TuesdayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? TuesdayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? TuesdayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? WednesdayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? WednesdayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? WednesdayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? ThursdayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? ThursdayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? ThursdayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? FridayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? FridayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? FridayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? SaturdayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? SaturdayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? SaturdayPeakShiftChargeStart
        {
            get;
            set;
        }

        DateTime? SundayPeakShiftStart
        {
            get;
            set;
        }

        DateTime? SundayPeakShiftEnd
        {
            get;
            set;
        }

        DateTime? SundayPeakShiftChargeStart
        {
            get;
            set;
        }

        /// <summary>
        /// Battery threshold that applies across the whole peak shift schedule, kept as an int and
        /// null when not reported.
        /// </summary>
        int? PeakShiftBatteryThreshold
        {
            get;
            set;
        }

        string Manufacturer
        {
            get;
            set;
        }

        string Model
        {
            get;
            set;
        }

        string AssetTag
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the device does not report the date.
        /// </summary>
        DateTime? ManufactureDate
        {
            get;
            set;
        }

        DateTime? FirstPowerOnDate
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by RefreshWarrantyData rather than by the firmware reads.
        /// </summary>
        DateTime? WarrantyEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Free-form status text, not an enumerated value.
        /// </summary>
        string BatteryHealthStatus
        {
            get;
            set;
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Updates WarrantyEndDate and related dates; it may depend on data outside the device.
        /// </summary>
        void RefreshWarrantyData();


        /// <summary>
        /// Gets the bios info using WMI query interface provided.
        /// </summary>
        /// <param name="wmiQuery">The wmi query.</param>
        void GetBiosValuesViaWmi(string wmiQuery);

        /// <summary>
        /// Reads the values that do not depend on the vendor's query interface.
        /// </summary>
        void GetUniversalWMIValues();

        /// <summary>
        /// For debugging purposes, this function will produce a string which describes the resultant Bios data.
        /// </summary>
        string GetDebugString();

        /// <summary>
        /// Returns a string describing the outcome rather than throwing on each failure.
        /// </summary>
        Task<string> CheckConfigurationPackagesAsync();

        /// <summary>
        /// Reads values that are not part of the fixed property set above.
        /// </summary>
        Task<string> ReadCustomValuesAsync();

        #endregion
    }
}
