using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using Core.Business;
using Newtonsoft.Json;
using System.Globalization;
using VELVEREN.Win32.Utilities;
using Core.Model;
using System.Security.Cryptography;
using System.Text;
using VELVEREN.Win32.Utilities.WMI;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    /// <summary>
    /// Business logic for getting Bios data
    /// </summary>
    public class BiosData : IBiosData
    {
        private readonly ILogger<BiosData> logger;
        private readonly IProfileGroupBusiness profileGroup;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IWmiHelper wmiHelper;
        private readonly IDcimCache dcimCache;

        /// <summary>
        /// get Bios version.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSElement", Get = "Version")]
        public string BiosVersion { get; set; }
        /// <summary>
        /// Gets or sets system name.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "SystemName")]
        public string SystemName { get; set; }

        /// <summary>
        /// Full charge capacity of the battery in mWh.
        /// </summary>
        public int BatteryFullChargeCapacity { get; set; }

        /// <summary>
        /// Designed capacity of the battery in mWh.
        /// </summary>
        public int BatteryDesignCapacity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether supports CPU virtualization..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Processor Virtualization Technology", ValueForTrue = 2)]
        public bool? CpuVirtualization { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether trusted execution is enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Trusted Execution", ValueForTrue = 1)]
        public bool? TrustedExecution { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether VT is enabled for direct I/O..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "VT for Direct IO", ValueForTrue = 2)]
        public bool? VirtualizationIO { get; set; }

        /// <summary>
        /// Gets or sets a value of BIOS password.
        /// </summary>
        public string BiosPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether TPM activated..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Trusted Platform Module Activation", ValueForTrue = 2)]
        public bool? TpmActivated { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether TPM enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Trusted Platform Module", ValueForTrue = 1)]
        public bool? TpmEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating boot mode.
        /// 0 means Legacy, else UEFI (Unified Extensible Firmware Interface, UEFI).
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Boot Mode")]
        public int? BootMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether secure boot active..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Secure Boot", ValueForTrue = 2)]
        public bool? SecureBoot { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Legacy ROMs are allowed to Boot up.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Enable Legacy Option ROMs", ValueForTrue = 2)]
        public bool? LegacyOptionRoms { get; set; }

        /// <summary>
        /// Gets or sets a value indicating USB Boot Support..
        /// </summary>
        [DCMAttribute(ValueForTrue = 2)]
        public bool? UsbBootSupport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WirelessLan is enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Wireless Lan", ValueForTrue = 2)]
        public bool? WirelessLan { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether CellularRadio is enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Cellular Radio", ValueForTrue = 2)]
        public bool? CellularRadio { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Bluetooth is enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Bluetooth Devices", ValueForTrue = 2)]
        public bool? Bluetooth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether GPS is enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "GPS Radio", ValueForTrue = 2)]
        public bool? Gps { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether SMART reporting enabled..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "SMART Errors", ValueForTrue = 2)]
        public bool? SmartReporting { get; set; }

        /// <summary>
        /// Gets or sets the primary battery charge configuration.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Primary Battery Charge Configuration")]
        public int? PrimaryBatteryCharge { get; set; }

        /// <summary>
        /// StatChargeStart for custom battery charge.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Primary Battery Custom Charge Limit")]
        public int? PrimaryBatteryCustomChargeStartLimit { get; set; }

        /// <summary>
        /// StatChargeStop for custom battery charge.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Primary Battery Custom Charge Limit")]
        public int? PrimaryBatteryCustomChargeStopLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether peak shift is active..
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Peak Shift", ValueForTrue = 2)]
        public bool? PeakShift { get; set; }

        /// <summary>
        /// Gets or sets monday as peak shift start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets monday peak shift end (time when the peak shift period ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets monday peak shift charge start (time when the battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets scheduled peak shift period for tuesday.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift end (time when peak shift period ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets wendnesday as peak shift start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift period end (time when peak shift ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when the battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets Thursday as peak shift start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift end (time when the peak shift ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when the battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets Friday as peak shift
        ///  start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift end (time when peak shift ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets Saturday as peak shift start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift end (time when peak shift ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets Sunday as peak shift start.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftStart { get; set; }

        /// <summary>
        /// Gets or sets peak shift end (time when peak shift ends).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftEnd { get; set; }

        /// <summary>
        /// Gets or sets peak shift charge start (time when battery will start charging).
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Gets or sets a value of the battery percentage for the AC adapter detected during scheduled peak shift period.
        /// </summary>
        [DCMAttribute(Class = "DCIM_BIOSEnumeration", Get = "Peak Shift Battery Threshold")]
        public int? PeakShiftBatteryThreshold { get; set; }

        /// <summary>
        /// Gets or sets a value of device manufacturer name.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "Manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets a value of device Model.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "Model")]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets a value for AssetTag which represents the Service Tag.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "Tag")]
        public string AssetTag { get; set; }

        /// <summary>
        /// Gets or sets a value for Mfg Date.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "ManufactureDate")]
        public DateTime? ManufactureDate { get; set; }

        /// <summary>
        /// Gets or sets a value for First Power On Date.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "FirstPowerOnDate")]
        public DateTime? FirstPowerOnDate { get; set; }

        /// <summary>
        /// Gets or sets Asset Warranty EndDate.
        /// </summary>
        [DCMAttribute(Class = "DCIM_AssetWarrantyInformation", Get = "EndDate")]
        public DateTime? WarrantyEndDate { get; set; }

        /// <summary>
        /// Gets or sets battery health status.
        /// </summary>
        public string BatteryHealthStatus
        {
            get
            {
                // Reading the property can overwrite a value assigned through the setter whenever
                // both battery capacities are in range.
                return this.ComputeBatteryStatus() ?? this.batteryHealthStatus;
            }

            set
            {
                this.batteryHealthStatus = value;
            }
        }

        /// <summary>
        /// Only recomputes when both capacities are positive and the full-charge capacity does not
        /// exceed the design capacity. For example, 45000 mWh full over 50000 mWh design gives
        /// "90.00". Otherwise it returns the last stored or assigned value, which starts as "0.00".
        /// It writes its result back into the backing field, so later reads keep it even if the
        /// capacities change to out-of-range values.
        /// </summary>
        private string ComputeBatteryStatus()
        {
            int                fullChargeCapacity = this.BatteryFullChargeCapacity;
            int                numerator          = fullChargeCapacity;

            int denominator = this.BatteryDesignCapacity;

            if (numerator > 0 && denominator > 0 && numerator <= denominator)
            {
                // The decimal cast comes before the multiply so the division keeps its fractional
                // part, and the "0.00" format rounds to two places.
                decimal percentage = (decimal)numerator * 100 / denominator;
                this.batteryHealthStatus = $"{percentage:0.00}";
            }

            return this.batteryHealthStatus;
        }


        private string batteryHealthStatus = "0.00";

        private readonly Dictionary<CimType, Type> cimTypeToTypeConversions = new();

        /// <summary>
        /// Constructor with dependency declaration for parameters
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="wmiHelper"></param>
        /// <param name="profileGroup"></param>
        /// <param name="dcimCache"></param>
        /// <param name="profileGroupSettingBusiness"></param>
        public BiosData(
            ILogger<BiosData> logger,
            IWmiHelper wmiHelper,
            IDcimCache dcimCache,
            IProfileGroupBusiness profileGroup,
            IProfileGroupSettingBusiness profileGroupSettingBusiness)
        {
            this.wmiHelper               = wmiHelper;
            this.dcimCache               = dcimCache;
            this.logger                  = logger;
            this.profileGroup            = profileGroup;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            // Both unsigned 16-bit and 32-bit CIM values map to int, so they can fill int
            // properties. CIM types mapped to null never match a property type in
            // DirectConversion.
            cimTypeToTypeConversions[CimType.None] = null;
            cimTypeToTypeConversions[CimType.SInt16] = typeof(int);
            cimTypeToTypeConversions[CimType.SInt32] = typeof(int);
            cimTypeToTypeConversions[CimType.Real32] = typeof(float);
            cimTypeToTypeConversions[CimType.Real64] = typeof(double);
            cimTypeToTypeConversions[CimType.String] = typeof(string);
            cimTypeToTypeConversions[CimType.Boolean] = typeof(bool);
            cimTypeToTypeConversions[CimType.Object] = typeof(object);
            cimTypeToTypeConversions[CimType.SInt8] = typeof(sbyte);
            cimTypeToTypeConversions[CimType.UInt8] = typeof(byte);
            cimTypeToTypeConversions[CimType.UInt16] = typeof(int);
            cimTypeToTypeConversions[CimType.UInt32] = typeof(int);
            cimTypeToTypeConversions[CimType.SInt64] = typeof(long);
            cimTypeToTypeConversions[CimType.UInt64] = typeof(ulong);
            cimTypeToTypeConversions[CimType.DateTime] = typeof(DateTime);
            cimTypeToTypeConversions[CimType.Reference] = null;
            cimTypeToTypeConversions[CimType.Char16] = typeof(char);
        }


        /// <summary>
        /// Gets a debug string showing each class property along with its value if it has one.
        /// </summary>
        /// <returns>Debug string.</returns>
        public string GetDebugString()
        {
            var sb = new System.Text.StringBuilder();

            sb
                .Append("BatteryFullChargeCapacity = ").Append(this.BatteryFullChargeCapacity)
                .Append("BatteryDesignCapacity = ").Append(this.BatteryDesignCapacity)
                .Append("CpuVirtualization = ").Append(this.CpuVirtualization)
                .Append("TrustedExecution = ").Append(this.TrustedExecution)
                .Append("VirtualizationIO = ").Append(this.VirtualizationIO)
                .Append("TpmActivated = ").Append(this.TpmActivated)
                .Append("TpmEnabled = ").Append(this.TpmEnabled)
                .Append("BootMode = ").Append(this.BootMode)
                .Append("SecureBoot = ").Append(this.SecureBoot)
                .Append("LegacyOptionRoms = ").Append(this.LegacyOptionRoms)
                .Append("WirelessLan = ").Append(this.WirelessLan)
                .Append("CellularRadio = ").Append(this.CellularRadio)
                .Append("Bluetooth = ").Append(this.Bluetooth)
                .Append("Gps = ").Append(this.Gps)
                .Append("SmartReporting = ").Append(this.SmartReporting)
                .Append("Manufacturer = ").Append(this.Manufacturer)
                .Append("Model = ").Append(this.Model)
                .Append("ManufactureDate = ").Append(this.ManufactureDate)
                .Append("FirstPowerOnDate = ").Append(this.FirstPowerOnDate)
                .Append("WarrantyEndDate = ").Append(this.WarrantyEndDate)
                .Append("PrimaryBatteryCustomChargeStartLimit = ").Append(this.PrimaryBatteryCustomChargeStartLimit)
                .Append("PrimaryBatteryCustomChargeStopLimit = ").Append(this.PrimaryBatteryCustomChargeStopLimit)
                .Append("PeakShiftBatteryThreshold = ").Append(this.PeakShiftBatteryThreshold)
                .Append("MondayPeakShiftStart = ").Append(this.MondayPeakShiftStart)
                .Append("MondayPeakShiftEnd = ").Append(this.MondayPeakShiftEnd)
                .Append("MondayPeakShiftChargeStart = ").Append(this.MondayPeakShiftChargeStart)
                .Append("TuesdayPeakShiftStart = ").Append(this.TuesdayPeakShiftStart)
                .Append("TuesdayPeakShiftEnd = ").Append(this.TuesdayPeakShiftEnd)
                .Append("TuesdayPeakShiftChargeStart = ").Append(this.TuesdayPeakShiftChargeStart)
                .Append("WednesdayPeakShiftStart = ").Append(this.WednesdayPeakShiftStart)
                .Append("WednesdayPeakShiftEnd = ").Append(this.WednesdayPeakShiftEnd)
                .Append("WednesdayPeakShiftChargeStart = ").Append(this.WednesdayPeakShiftChargeStart)
                .Append("ThursdayPeakShiftStart = ").Append(this.ThursdayPeakShiftStart)
                .Append("ThursdayPeakShiftEnd = ").Append(this.ThursdayPeakShiftEnd)
                .Append("ThursdayPeakShiftChargeStart = ").Append(this.ThursdayPeakShiftChargeStart)
                .Append("FridayPeakShiftStart = ").Append(this.FridayPeakShiftStart)
                .Append("FridayPeakShiftEnd = ").Append(this.FridayPeakShiftEnd)
                .Append("FridayPeakShiftChargeStart = ").Append(this.FridayPeakShiftChargeStart)
                .Append("SaturdayPeakShiftStart = ").Append(this.SaturdayPeakShiftStart)
                .Append("SaturdayPeakShiftEnd = ").Append(this.SaturdayPeakShiftEnd)
                .Append("SaturdayPeakShiftChargeStart = ").Append(this.SaturdayPeakShiftChargeStart)
                .Append("SundayPeakShiftStart = ").Append(this.SundayPeakShiftStart)
                .Append("SundayPeakShiftEnd = ").Append(this.SundayPeakShiftEnd)
                .Append("SundayPeakShiftChargeStart = ").Append(this.SundayPeakShiftChargeStart)
                .Append("PeakShift = ").Append(this.PeakShift)
                .Append("BatteryHealthStatus = ").Append(this.BatteryHealthStatus);

            return sb.ToString();
        }

        /// <summary>
        /// Gets Bios data via Wmi queries based on a query.
        /// </summary>
        /// <param name="wmiQuery">Wmi query.</param>
        public void GetBiosValuesViaWmi(string wmiQuery)
        {
            // Queries the dcim sysman namespace on the local machine. The same query text is
            // passed on because property matching depends on the class name at its end.
            foreach (ManagementBaseObject oneWmiResult in this.wmiHelper.RunQuery("\\\\localhost\\ROOT\\dcim\\sysman", wmiQuery))
            {
                if (oneWmiResult is ManagementObject oneRecord)
                {
                    if (IsAttributeNameCurrentValueBiosAttribute(oneRecord))
                    {
                        PopulatePropertiesForAttributeNameCurrentValue(wmiQuery, oneRecord);
                    }
                    else
                    {
                        PopulateAllPropertiesFromManagementObjectWithAssociationToBiosData(wmiQuery, oneRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Gets universal Bios values via WMI queries.
        /// </summary>
        public void GetUniversalWMIValues()
        {
            // Each capacity is assigned only when its query returns a value, so a failed query
            // keeps the previous capacity. These two capacities feed BatteryHealthStatus.
            var value = this.GetSingleValueViaWmi("SELECT DesignedCapacity FROM BatteryStaticData", "\\\\localhost\\ROOT\\wmi", "DesignedCapacity");
            if (value != null)
            {
                this.BatteryDesignCapacity = Convert.ToInt32(value);
            }

            value = this.GetSingleValueViaWmi("SELECT FullChargedCapacity FROM BatteryFullChargedCapacity", "\\\\localhost\\ROOT\\wmi", "FullChargedCapacity");
            if (value != null)
            {
                this.BatteryFullChargeCapacity = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Returns the named property of the first ManagementObject only. It returns null when the
        /// query yields no such object or throws. A ManagementException is logged at debug level
        /// only, while any other exception is logged as an error.
        /// </summary>
        private object GetSingleValueViaWmi(string wmiQuery, string wmiNamespace, string property)
        {
            try
            {
                foreach (ManagementBaseObject oneWmiResult in this.wmiHelper.RunQuery(wmiNamespace, wmiQuery))
                {
                    if (oneWmiResult is ManagementObject oneRecord)
                    {
                        return oneRecord.GetPropertyValue(property);
                    }
                }
            }
            catch (ManagementException mex)
            {
                logger.LogDebug(mex, "WMI query failed: {wmiQuery}", wmiQuery);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "WMI query failed: {wmiQuery}", wmiQuery);
            }

            return null;
        }

        private void PopulatePropertiesForAttributeNameCurrentValue(string wmiQuery, ManagementObject oneRecord)
        {
            var properties = GetProperties(oneRecord);

            var p1 = properties.FirstOrDefault(p => p.Name == "AttributeName");
            var p2 = properties.FirstOrDefault(p => p.Name == "CurrentValue");
            var p3 = properties.FirstOrDefault(p => p.Name == "DefaultValue");

            // DefaultValue is used only when CurrentValue is absent from the record.
            p2 = p2 ?? p3;

            if (p1 is not null && p2 is not null)
            {
                // AttributeName is cast directly to string, so this expects that property to be a
                // string.
                _ = PopulatePropertiesAssociatedWithManagementObjectPropertyData((string)p1.Value, p2.Value, p2.Type, wmiQuery);
            }
        }

        private void PopulateAllPropertiesFromManagementObjectWithAssociationToBiosData(
            string wmiQuery,
            ManagementObject oneRecord)
        {
            foreach (PropertyData p in oneRecord.Properties)
            {
                _ = PopulatePropertiesAssociatedWithManagementObjectPropertyData(p.Name, p.Value, p.Type, wmiQuery);
            }
        }

        /// <summary>
        /// Gets the string from WMI property data.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="type">Type.</param>
        /// <returns>a non-indexed string from WMI data.</returns>
        public string GetStringFromPropertyData(object value, CimType type)
        {
            string stringValue = null;

            // Only String and DateTime CIM types yield a string. For an array, only the first
            // element is returned, and an empty array throws on that index.
            if (type == CimType.String || type == CimType.DateTime)
            {
                if (value != null)
                {
                    if (value.GetType().IsArray)
                    {
                        stringValue = ((string[])value)[0];
                    }
                    else
                    {
                        stringValue = value as string;
                    }
                }
            }

            return stringValue;
        }

        /// <summary>
        /// Gets the string at {index} from WMI property data.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="type">Type.</param>
        /// <param name="idx">Index.</param>
        /// <returns>an indexed string from WMI data.</returns>
        public string GetIndexedStringFromPropertyData(object value, CimType type, int idx)
        {
            string stringValue = null;

            // Unlike the non-indexed form, only String-typed arrays qualify. An index beyond the
            // array length throws.
            if (type == CimType.String && value != null && value.GetType().IsArray)
            {
                stringValue = ((string[])value)[idx];
            }

            return stringValue;
        }

        private static bool IsNullable<T>()
        {
            return default(T) == null;
        }

        private bool IsAttributeNameCurrentValueBiosAttribute(ManagementObject managementObject)
        {
            // in this scenario, AttributeName and CurrentValue will be associated to {BiosAttributeSubClass}.{AttributeName}
            var properties = GetProperties(managementObject);
            if (properties.Any(p => p.Name == "AttributeName"))
            {
                return properties.Any(p => p.Name == "CurrentValue");
            }

            return false;
        }

        private List<PropertyData> GetProperties(ManagementObject managementObject)
        {
            var properties = new List<PropertyData>();
            foreach (PropertyData p in managementObject.Properties)
            {
                properties.Add(p);
            }

            return properties;
        }

        private bool PopulatePropertiesAssociatedWithManagementObjectPropertyData(
            string name,
            object value,
            CimType type,
            string wmiQuery)
        {
            // The query is lower-cased here because GetCandidateProperties compares it against a
            // lower-cased class name.
            wmiQuery = wmiQuery.ToLowerInvariant();

            bool success = true;
            var candidateProperties = this.GetCandidateProperties(wmiQuery, name);
            foreach (var property in candidateProperties)
            {
                // Both custom charge limit properties carry the same WMI attribute name, so both
                // are matched for one record. The start limit takes element 0 of the string array
                // and the stop limit takes element 1.
                if (property.Name.Equals("PrimaryBatteryCustomChargeStartLimit"))
                {
                    success &= BiosStringToIntConversion(GetIndexedStringFromPropertyData(value, type, 0), property);
                }
                else if (property.Name.Equals("PrimaryBatteryCustomChargeStopLimit"))
                {
                    success &= BiosStringToIntConversion(GetIndexedStringFromPropertyData(value, type, 1), property);
                }
                else
                {
                    // The converters are tried in order and the first that succeeds wins; the rest
                    // are short-circuited. DirectConversion needs an exact CLR type match, so
                    // nullable properties skip it and fall through to the later converters.
                    success &= NullConversion(value, property)
                               || DirectConversion(value, type, property)
                               || PeakShiftScheduleConversion(value, property)
                               || BiosDateAsStringToDateTimeConversion(value, type, property)
                               || BiosEnumToBoolConversion(value, type, property)
                               || BiosStringToIntConversion(value, type, property);
                }
            }

            // Reports failure when no property matched the WMI name, even though nothing failed to
            // convert. Both callers discard this result.
            return success && candidateProperties.Any();
        }

        // Explicit pass-through for Bios enums which are methods and stored as a string-based integer
        private bool BiosStringToIntConversion(object value, CimType type, System.Reflection.PropertyInfo property)
        {
            if (property.PropertyType.IsAssignableFrom(typeof(int)) && type == CimType.String)
            {
                var stringValue = GetStringFromPropertyData(value, type);
                return BiosStringToIntConversion(stringValue, property);
            }

            return false;
        }

        // Explicit pass-through for Bios enums which are methods and stored as a string-based integer
        private bool BiosStringToIntConversion(string stringValue, System.Reflection.PropertyInfo property)
        {
            // Leaves the property unchanged when the text is null or not an integer.
            if (stringValue is not null && int.TryParse(stringValue, out int intValue))
            {
                property.SetValue(this, intValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the property we can populate from the wmi data -- this method matches
        /// properties by the WMI class and get name of their attribute, falling back
        /// to matching the property name with the WMI property name.
        /// </summary>
        /// <param name="wmiQuery">WMI query.</param>
        /// <param name="name">Name for WMI property.</param>
        /// <returns></returns>
        private List<System.Reflection.PropertyInfo> GetCandidateProperties(string wmiQuery, string name)
        {
            List<System.Reflection.PropertyInfo> props = new List<System.Reflection.PropertyInfo>();

            foreach (var property in this.GetType().GetProperties())
            {
                var dcmAttribute = property.GetCustomAttribute<DCMAttribute>();
                if (dcmAttribute is not null)
                {
                    if (wmiQuery.EndsWith(dcmAttribute.Class.ToLowerInvariant()) && dcmAttribute.Get.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        props.Add(property);
                    }
                }
            }

            if (!props.Any())
            {
                // Matches any public property of this type by name, including properties that
                // carry no DCMAttribute.
                props = GetType().GetProperties().Where(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }

            return props;
        }

        /// <summary>
        /// Null conversion.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="property">PropertyInfo.</param>
        /// <returns>Whether it is null.</returns>
        private bool NullConversion(object value, System.Reflection.PropertyInfo property)
        {
            // When the WMI value is null, the property is set to null.
            if (value is null && IsNullable<object>())
            {
                property.SetValue(this, null);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Peak shift schedule conversion.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="property">PropertyInfo.</param>
        /// <returns>Whether it is PeakShiftSchedule.</returns>
        private bool PeakShiftScheduleConversion(object value, System.Reflection.PropertyInfo property)
        {
            var attribute = property.GetCustomAttribute<DCMAttribute>();
            if (attribute is not null)
            {
                if (attribute.PeakShiftSchedule && value.GetType().IsArray && value.GetType().IsAssignableFrom(typeof(string[])))
                {
                    int idx = -1;
                    string name = property.Name;
                    // "ChargeStart" must be tested before "Start", because names ending in
                    // "ChargeStart" also end in "Start" and would otherwise read index 0.
                    if (name.EndsWith("ChargeStart"))
                    {
                        idx = 4;
                    }
                    else if (name.EndsWith("End"))
                    {
                        idx = 2;
                    }
                    else if (name.EndsWith("Start"))
                    {
                        idx = 0;
                    }

                    string[] stringArray = value as string[];
                    if (stringArray is not null && idx >= 0 )
                    {
                        // Only the time of day is meaningful. The date is pinned to 1 January 1900
                        // so all schedule values share one day. int.Parse throws on a non-numeric
                        // element, and the hour must be 0 to 23 and the minute 0 to 59, or the
                        // DateTime constructor throws.
                        var dateTime = new DateTime(1900, 1, 1, int.Parse(stringArray[idx]), int.Parse(stringArray[idx + 1]), 0);
                        property.SetValue(this, dateTime);

                        return true;
                    }
                }
            }

            return false;
        }

        private bool BiosEnumToBoolConversion(object value, CimType type, System.Reflection.PropertyInfo property)
        {
            if (property.PropertyType != typeof(bool) && property.PropertyType != typeof(bool?))
            {
                return false;
            }

            // Integral CIM values are compared numerically with ValueForTrue. Any other value that
            // is not ValueForTrue becomes false, not null.
            List<CimType> integralCimTypes = new List<CimType>()
            {
                CimType.SInt16,
                CimType.SInt32,
                CimType.SInt64,
                CimType.SInt8,
                CimType.UInt16,
                CimType.UInt32,
                CimType.UInt64,
                CimType.UInt8
            };

            var dcmAttribute = property.GetCustomAttribute<DCMAttribute>();
            if (dcmAttribute is null)
            {
                return false;
            }

            if (integralCimTypes.Contains(type))
            {
                property.SetValue(this, Convert.ToInt64(value) == dcmAttribute.ValueForTrue);

                return true;
            }

            // String-typed values such as enumeration CurrentValue are parsed as integers before
            // the same comparison with ValueForTrue.
            var stringValue = GetStringFromPropertyData(value, type);

            if (stringValue != null && int.TryParse(stringValue, out int integerValue))
            {
                property.SetValue(this, integerValue == dcmAttribute.ValueForTrue);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Direct conversion.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="type">Type.</param>
        /// <param name="propertyInThisObject">PropertyInfo.</param>
        /// <returns>Whether it is direct conversion.</returns>
        private bool DirectConversion(object value, CimType type, System.Reflection.PropertyInfo propertyInThisObject)
        {
            // The lookup keys on the CIM type, so every CimType read from WMI needs an entry in
            // the table built in the constructor.
            if (this.cimTypeToTypeConversions[type] == propertyInThisObject.PropertyType)
            {
                // A uint above int.MaxValue mapped to int makes Convert.ChangeType throw
                // OverflowException.
                var convertedValue = Convert.ChangeType(value, propertyInThisObject.PropertyType);
                propertyInThisObject.SetValue(this, convertedValue);

                return true;
            }

            return false;
        }

        private bool BiosDateAsStringToDateTimeConversion(
            object value,
            CimType type,
            System.Reflection.PropertyInfo propertyInThisObject)
        {
            var stringValue = this.GetStringFromPropertyData(value, type);

            if (stringValue is not null)
            {
                if (propertyInThisObject.PropertyType == typeof(DateTime)
                    || propertyInThisObject.PropertyType == typeof(DateTime?))
                {
                    var valueConvertedToDateTimeMaybe = this.ConvertBiosDateToDateTime(stringValue);
                    if (valueConvertedToDateTimeMaybe.HasValue)
                    {
                        /* if an unrecognized format is received, the respective date value is left unmodified */
                        propertyInThisObject.SetValue(this, valueConvertedToDateTimeMaybe);

                        return true;
                    }
                }
            }

            return false;
        }

        private DateTime? ConvertBiosDateToDateTime(string value)
        {
            /* scenarios:
             * WMI time values are often suffixed with decimal point and milliseconds, etc. */
            value = value.Split('.')[0];

            // A value that does not parse returns null, and the caller then leaves the property as
            // it was.
            if (DateTime.TryParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime convertedValue))
            {
                return convertedValue;
            }

            return null;
        }

        /// <summary>
        /// Call WMI to refresh device warranty data.
        /// </summary>
        public void RefreshWarrantyData()
        {
            try
            {
                object outputSet = null;
                wmiHelper.Invoke("\\\\localhost\\ROOT\\dcim\\sysman", "DCIM_AssetWarrantyInformation", null, "RefreshWarranty", new Dictionary<string, object>(), "SetResult", out outputSet);
                // Success is logged only when the output is a uint equal to 0. Any other result is
                // silent.
                if (outputSet is uint result && result == 0)
                {
                    logger.LogInformation("Device warranty data refreshed");
                }
            }
            catch (ManagementException)
            {
                logger.LogWarning("Failed to refresh device warranty.");
            }
        }

        /// <summary>
        /// Retrieves list of available configuration packages.
        /// </summary>
        /// <returns>Configuration package file names in JSON string.</returns>
        public async Task<string> CheckConfigurationPackagesAsync()
        {
            var cctkFiles = new Dictionary<string, bool>();

            // Only the first profile group of this type is used. When there is none, a null id is
            // passed on.
            var profileGroups = await this.profileGroup.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.bios")
                .ConfigureAwait(false);

            var profileGroupSetting = (await this.profileGroupSettingBusiness
                    .SelectAllProfileGroupSettingsAsync(profileGroups?.FirstOrDefault()?.Id).ConfigureAwait(false))
                .FirstOrDefault(setting => string.Equals(setting.Name, "ConfigurationPackageFileName"));

            if (profileGroupSetting != null)
            {
                // The file name becomes a key mapped to true. With no matching setting, the JSON
                // is an empty object.
                cctkFiles[profileGroupSetting.Value] = true;
            }

            return BiosUtils.ToJsonString(cctkFiles);
        }

        /// <summary>
        /// Retrieves custom device values such as system properties and BIOS attributes.
        /// </summary>
        /// <returns>Device values in JSON string.</returns>
        public async Task<string> ReadCustomValuesAsync()
        {
            var classTable = new Dictionary<string, List<string>>();

            var profileGroups = await this.profileGroup.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.bios")
                .ConfigureAwait(false);
            var profileGroupSettings = await this.profileGroupSettingBusiness
                .SelectAllProfileGroupSettingsAsync(profileGroups?.FirstOrDefault()?.Id).ConfigureAwait(false);
            if (profileGroupSettings != null)
            {
                try
                {
                    // Settings are read only after the cache builds successfully. Otherwise an
                    // empty table is returned.
                    if (this.dcimCache.BuildDcimCache())
                    {
                        var profileGroupSetting = profileGroupSettings.FirstOrDefault(setting => string.Equals(setting.Name, "SystemProperties"));
                        if (profileGroupSetting is not null)
                        {
                            // Each setting value is a JSON list of string lists. For system
                            // properties, element 0 and element 1 of each entry are passed to the
                            // cache, and an entry with fewer than two elements throws.
                            JsonConvert.DeserializeObject<List<List<string>>>(profileGroupSetting.Value)
                            .ForEach(prop => this.dcimCache.GetSystemProperties(classTable, prop[0], prop[1]));
                        }

                        profileGroupSetting = profileGroupSettings.FirstOrDefault(setting => string.Equals(setting.Name, "BiosAttributes"));
                        if (profileGroupSetting is not null)
                        {
                            // Only element 0 of each entry is used for BIOS attributes.
                            JsonConvert.DeserializeObject<List<List<string>>>(profileGroupSetting.Value)
                            .ForEach(prop => this.dcimCache.GetBiosAttributeValues(classTable, prop[0]));
                        }
                    }
                }
                catch (Exception e)
                {
                    this.logger.LogError(e, "Unable to process Bios custom values");
                }
            }

            return BiosUtils.ToJsonString(classTable);
        }
    }
}
