/*
 * Carries a broad set of Windows system properties, almost all kept as raw strings, plus total
 * physical memory as a double, a kilobyte figure derived from it, and optional installation and
 * SKU enums. GetSampleValueToComputeHash appends the sample type and then the stored properties to
 * the caller's builder with no separators, and it returns the builder's full text. The derived
 * kilobyte value is left out of that string because it follows from TotalPhysicalMemory. The two
 * enums come last even though they are declared earlier, so the method, not the declaration order,
 * sets the order of the string.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsInformationSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Each string property appends nothing when it is null, so null and empty give the same
        /// text, and the next property's text then follows directly after the previous one.
        /// </summary>
        public string AdminPasswordStatus { get; set; }

        public string AutomaticManagedPagefile { get; set; }

        public string AutomaticResetBootOption { get; set; }

        public string AutomaticResetCapability { get; set; }

        public string BootOptionOnLimit { get; set; }

        public string BootOptionOnWatchDog { get; set; }

        public string BootROMSupported { get; set; }

        public string BootupState { get; set; }

        public string Caption { get; set; }

        public string ChassisBootupState { get; set; }

        public string CreationClassName { get; set; }

        public string CurrentTimeZone { get; set; }

        public string DayLightInEffect { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Specifies the DNS host name of the device. The name appears as a single element or as multiple elements separated by periods.
        /// </summary>
        public string DNSHostName { get; set; }

        public string Domain { get; set; }

        public string DomainRole { get; set; }

        public string DayLightsSavingEnabled { get; set; }

        public string FrontPanelResetStatus { get; set; }

        public string InfraredSupported { get; set; }

        public string InitialLoadInfo { get; set; }

        public string InstallDate { get; set; }

        public string KeyBoardPasswordStatus { get; set; }

        public string LastLoadInfo { get; set; }

        public string NameFormat { get; set; }

        public string NetworkServerModeEnabled { get; set; }

        public string OEMArray { get; set; }

        public string PartOfDomain { get; set; }

        public string PauseAfterReset { get; set; }

        public string PCSystemType { get; set; }

        public string PowerManagementCapabilities { get; set; }

        public string PowerManagementSupported { get; set; }

        public string PowerOnPasswordStatus { get; set; }

        public string PowerState { get; set; }

        public string PowerSupplyState { get; set; }

        public string PrimaryOwnerContact { get; set; }

        public string PrimaryOwnerName { get; set; }

        public string ResetCapability { get; set; }

        public string ResetCount { get; set; }

        public string ResetLimit { get; set; }

        public string Roles { get; set; }

        public string Status { get; set; }

        public string SupportedContactDescription { get; set; }

        public string SystemStartupDelay { get; set; }

        public string SystemStartupOptions { get; set; }

        public string SystemStartupSetting { get; set; }
        
        public string SystemType { get; set; }

        public string ThermalState { get; set; }

        /// <summary>
        /// Size of physical memory. Note that as Windows shuts down, some portion of memory may be reserved.
        /// As a result, the value of the property may not exactly match the amount of memory on the device.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<double>))]
        public double TotalPhysicalMemory { get; set; }

        /// <summary>
        /// Size of physical memory in Kilobytes.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<decimal>))]
        public decimal TotalPhysicalMemoryKilobytes => (decimal)TotalPhysicalMemory / 1024;

        public string WakeUpType { get; set; }

        /// <summary>
        /// Windows Installation Type (client or server)
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public OperatingSystemInstallationType? InstallationType { get; set; }

        /// <summary>
        /// Operating System SKU type
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public WindowsOperatingSystemSkuType? OperatingSystemSku { get; set; }

        public string Workgroup { get; set; }

        public string ProcessorAddressWidth { get; set; }

        public override SampleTypes SampleType => SampleTypes.WindowsInformationSamples;

        /// <summary>
        /// Returns the whole builder, so text the caller already placed in it stays at the front;
        /// adding, removing or reordering any Append changes the string produced for unchanged
        /// data.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type enum is written by its member name, so every instance's string
            // starts with the same prefix.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(AdminPasswordStatus);
            stringBuilder.Append(AutomaticManagedPagefile);
            stringBuilder.Append(AutomaticResetBootOption);
            stringBuilder.Append(AutomaticResetCapability);
            stringBuilder.Append(BootOptionOnLimit);
            stringBuilder.Append(BootOptionOnWatchDog);
            stringBuilder.Append(BootROMSupported);
            stringBuilder.Append(BootupState);
            stringBuilder.Append(Caption);
            stringBuilder.Append(ChassisBootupState);
            stringBuilder.Append(CreationClassName);
            stringBuilder.Append(CurrentTimeZone);
            stringBuilder.Append(DayLightInEffect);
            stringBuilder.Append(Description);
            stringBuilder.Append(DNSHostName);
            stringBuilder.Append(Domain);
            stringBuilder.Append(DomainRole);
            stringBuilder.Append(DayLightsSavingEnabled);
            stringBuilder.Append(FrontPanelResetStatus);
            stringBuilder.Append(InfraredSupported);
            stringBuilder.Append(InitialLoadInfo);
            stringBuilder.Append(InstallDate);
            stringBuilder.Append(KeyBoardPasswordStatus);
            stringBuilder.Append(LastLoadInfo);
            stringBuilder.Append(NameFormat);
            stringBuilder.Append(NetworkServerModeEnabled);
            stringBuilder.Append(OEMArray);
            stringBuilder.Append(PartOfDomain);
            stringBuilder.Append(PauseAfterReset);
            stringBuilder.Append(PCSystemType);
            stringBuilder.Append(PowerManagementCapabilities);
            stringBuilder.Append(PowerManagementSupported);
            stringBuilder.Append(PowerOnPasswordStatus);
            stringBuilder.Append(PowerState);
            stringBuilder.Append(PowerSupplyState);
            stringBuilder.Append(PrimaryOwnerContact);
            stringBuilder.Append(PrimaryOwnerName);
            stringBuilder.Append(ResetCapability);
            stringBuilder.Append(ResetCount);
            stringBuilder.Append(ResetLimit);
            stringBuilder.Append(Roles);
            stringBuilder.Append(Status);
            stringBuilder.Append(SupportedContactDescription);
            stringBuilder.Append(SystemStartupDelay);
            stringBuilder.Append(SystemStartupOptions);
            stringBuilder.Append(SystemStartupSetting);
            stringBuilder.Append(SystemType);
            stringBuilder.Append(ThermalState);
            // Append(double) formats with the current culture, so 1.5 becomes 1,5 under a
            // comma-decimal culture. TotalPhysicalMemoryKilobytes is not appended: it is
            // TotalPhysicalMemory cast to decimal and divided by 1024, so 8589934592 gives
            // 8388608. That cast throws OverflowException for NaN, infinity or values beyond the
            // decimal range. Being get-only, the kilobyte value is written by System.Text.Json on
            // serializing but never set on deserializing.
            stringBuilder.Append(TotalPhysicalMemory);
            stringBuilder.Append(WakeUpType);
            stringBuilder.Append(Workgroup);
            stringBuilder.Append(ProcessorAddressWidth);
            // InstallationType and OperatingSystemSku are nullable: a null value appends nothing
            // here and, through its JsonIgnore WhenWritingNull setting, is left out of JSON
            // output, while a set value appends its enum member name.
            stringBuilder.Append(InstallationType);
            stringBuilder.Append(OperatingSystemSku);

            return stringBuilder.ToString();
        }
    }
}
