using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;
using Microsoft.Management.Infrastructure.Generic;

namespace EvviNo.Hub.Device.Management.Models
{
    /// <summary>
    /// <para>Represents a battery connected to the computer system.</para>
    /// <para>The Win32_Battery class represents the battery resources of the operating system. The Battery Class is the base class for 
    /// all types of batteries and UPSs</para>
    /// <para>Name: Win32_Battery</para> 
    /// <para>MSDocs: https://msdn.microsoft.com/en-us/library/aa394074(v=vs.85).aspx</para>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Battery : IBattery, IReportToConsole
    {
        private readonly CimInstance instance;

        internal Battery(CimInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// A short description of this logical device.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// A short description of this logical device.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Date and time that this logical device was loaded on to the system.
        /// </summary>
        public DateTime InstallDate { get; set; }
        /// <summary>
        /// Label by which the object is known. When subclassed, the property can be overridden to be a Key property.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Current status of the object.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// This access type value exists for compatibility. It is recommended that type 1 (Idle) not be used at this time.
        /// </summary>
        public ushort Availability { get; set; }
        /// <summary>
        /// Some error codes are generic and others are device/driver specific.The following error codes are generic.
        /// </summary>
        public uint ConfigManagerErrorCode { get; set; }
        /// <summary>
        /// Settings so a device runs, such as the configuration flags and memory ranges used by the device are specified
        /// by the user by using the Device Manager interface both during device installation and after the device is 
        /// configured into the system. If the user changes these settings, this property is set to TRUE. 
        /// Otherwise, this property is set to FALSE.
        /// </summary>
        public bool ConfigManagerUserConfig { get; set; }
        /// <summary>
        /// Name of the first concrete class to appear in the inheritance chain used in the creation of an instance. 
        /// When used with the other key properties of the class, the property allows all instances of this class and 
        /// its subclasses to be identified uniquely.
        /// </summary>
        public string CreationClassName { get; set; }
        /// <summary>
        /// Uniquely identifies the energy source (AC adapter or battery) monitored by the system.
        /// </summary>
        public string DeviceID { get; set; }
        /// <summary>
        /// Boolean property indicating that the error reported in LastErrorCode is now cleared.
        /// </summary>
        public bool ErrorCleared { get; set; }
        /// <summary>
        /// More information about the error recorded in LastErrorCode, and information about any corrective actions 
        /// that may be taken.
        /// </summary>
        public string ErrorDescription { get; set; }
        /// <summary>
        /// Last error code reported by the logical device.
        /// </summary>
        public uint LastErrorCode { get; set; }
        /// <summary>
        /// Windows Plug and Play device identifier for the logical device.
        /// </summary>
        public string PNPDeviceID { get; set; }
        /// <summary>
        /// Array of the specific power-related capabilities of a logical device.
        /// </summary>
        public ushort[] PowerManagementCapabilities { get; set; }
        /// <summary>
        /// Boolean value indicating that the device can be power managed (can be put into suspend mode, etc.).
        /// </summary>
        public bool PowerManagementSupported { get; set; }
        /// <summary>
        /// State of the logical device.
        /// </summary>
        public ushort StatusInfo { get; set; }
        /// <summary>
        /// Operating system system creation class name.
        /// </summary>
        public string SystemCreationClassName { get; set; }
        /// <summary>
        /// Name of the scoping system.
        /// </summary>
        public string SystemName { get; set; }
        /// <summary>
        /// The current status of the battery. The possible values are as follows: 
        ///   1 -- Battery is discharging
        ///   2 -- AC plugged in
        /// </summary>
        public ushort BatteryStatus { get; set; }
        /// <summary>
        /// Informational property that describes the technology of the energy source (Lithium-Ion, Ni-Cd, Ni-Mh, Lead-Acid, etc.)
        /// </summary>
        public ushort Chemistry { get; set; }
        /// <summary>
        /// Theoretical capacity of the system battery in milliwatt-hours. 0 is the default value. 
        /// </summary>
        public uint DesignCapacity { get; set; }
        /// <summary>
        /// Voltage of the battery when it's fully charged in milli-Volts. This is also the Open Circuit Voltage (OCV).
        /// Thus, it can be used to compute the state of charge when the system is idle.
        /// </summary>
        public ulong DesignVoltage { get; set; }
        /// <summary>
        /// Remaining charge of the battery as a percent of full charge. 00 to 100 percent.
        /// </summary>
        public ushort EstimatedChargeRemaining { get; set; }
        /// <summary>
        /// Time normally required to discharge the battery from full charge with the present load, in minutes. This value 
        /// is only valid when the system is running on BatteryPower.
        /// </summary>
        public uint EstimatedRunTime { get; set; }
        /// <summary>
        /// Estimated time until the battery will expire, in hours. Assumes the battery is constantly charged and maintained
        /// properly. The replacement schedule should then be planned with some margin for error. Batteries are consumable 
        /// items with a well-defined life expectancy.
        /// </summary>
        public uint ExpectedLife { get; set; }
        /// <summary>
        /// Theoretical capacity of the device battery in milliwatt-hours. 
        /// </summary>
        public uint FullChargeCapacity { get; set; }
        /// <summary>
        /// Maximum battery recharge time of the battery in minutes. 
        /// </summary>
        public uint MaxRechargeTime { get; set; }
        /// <summary>
        /// Version of the smart battery supported by the system (for example, 1.1).
        /// </summary>
        public string SmartBatteryVersion { get; set; }
        /// <summary>
        ///Elapsed time since the system last switched to battery power in seconds. If the computer is operating 
        /// on battery power, the elapsed time is computed from the point when the computer started operating on battery power.
        /// If the computer is operating on AC power, the elapsed time is computed as the difference between the point when 
        /// the computer started operating on battery power and the point when the computer last switched to AC power.
        /// </summary>
        public uint TimeOnBattery { get; set; }
        /// <summary>
        /// Time required for the battery to reach full charge, in minutes. This value is only reported when the battery is charging.
        /// When fully discharged, the battery reports its estimated full charge time. If this value is unknown, the battery reports 
        /// a value of all ones.
        /// </summary>
        public uint TimeToFullCharge { get; set; }
        /// <summary>
        /// Estimated remaining time until the system battery is fully recharged, in seconds. This value is calculated based on the 
        /// current recharge rate. 
        /// </summary>
        public uint BatteryRechargeTime { get; set; }
        /// <summary>
        /// Estimated remaining battery run time, in seconds. This value is calculated based on the current discharge rate.
        /// </summary>
        public uint ExpectedBatteryLife { get; set; }

        /// <summary>
        /// The SetPowerState method sets the power state and wake-up characteristics of a logical device. Device power states are defined
        /// in the Win32 Specification 0.9 in functional group B, PnP Device Driver Support, in the Device_Power_State enumeration.
        /// </summary>
        /// <param name="powerState">Power state to which the device is being commanded. </param>
        /// <param name="time">Date and time when the power state should be changed to the requested PowerState parameter value.
        /// Use NULL if the power state is not applied at a given time.</param>
        /// <returns>Returns one of the following values:
        /// 0 -- The request was accepted.
        /// 1 -- The request is not supported.
        /// 2 -- The device must be powered up to set log information 
        /// to default.
        /// 3 -- Invalid Parameter
        /// 4 -- Access denied. Device power state not set.</returns>
        public uint SetPowerState(UInt16 powerState, DateTime time)
        {
            using (var cim = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection();
                methodParameters.Add(CimMethodParameter.Create("PowerState", powerState, CimType.UInt16, CimFlags.In));
                methodParameters.Add(CimMethodParameter.Create("Time", time, CimType.DateTime, CimFlags.In));

                var result = cim.InvokeMethod(this.instance, "SetPowerState", methodParameters);

                return (uint) result.ReturnValue.Value;
            }
        }

        /// <summary>
        /// The Reset method performs a hard reset on the logical device.
        /// </summary>
        /// <returns>Returns one of the following values:<para>
        /// 0 -- The request was accepted.</para>
        /// 1 -- The request is not supported.</para>
        ///2 -- Unspecified error</para>
        ///3 -- Timeout</para>
        ///4 -- Failed</para>
        ///5 -- Invalid Parameter</para>
        ///6 -- System Not Available</para></returns>
        /// <remarks>MSDocs: https://msdn.microsoft.com/en-us/library/aa394617(v=vs.85).aspx</remarks>
        public uint Reset()
        {
            using (var cim = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection();
                var result = cim.InvokeMethod(this.instance, "Reset", methodParameters);

                return (uint)result.ReturnValue.Value;
            }
        }

        public string ReportToConsole()
        {
            return $@"Win32_Battery.DeviceID=""{this.DeviceID}""";
        }
    }
}
