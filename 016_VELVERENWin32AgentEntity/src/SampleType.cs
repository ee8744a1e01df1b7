/*
 * Sorts the kinds of sample the agent sends into buckets. SampleBucket lists the buckets, and
 * SampleType tags each sample number with a SampleCategory attribute naming one of them. Most of
 * SampleType is aliases that reuse another member's number, and every alias carries the same
 * bucket as its target, or none where the target has none.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// Buckets are numbered 0 to 5; Unknown is 0, so it is also the value of an unset SampleBucket.
    /// </summary>
    public enum SampleBucket
    {
        /// <summary>
        /// Only All and its aliases Comprehensive and WindowsLegacyDolSample carry Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Only UserData, 11, and its alias UserSpecificSample carry User.
        /// </summary>
        User = 1,
        Device = 2,
        Mixed = 3,
        Internal = 4,
        Instant = 5,
    }

    /// <summary>
    /// Base members carry explicit numbers up to 49; the members after them are aliases.
    /// </summary>
    public enum SampleType
    {
        /// <summary>
        /// All is 0, which is also the value of an unset SampleType.
        /// </summary>
        [SampleCategory(SampleBucket.Unknown)]
        All = 0,
        [SampleCategory(SampleBucket.Device)]
        ProvisionJob = 1,
        /// <summary>
        /// ProvisionProducts is Mixed, while ProvisionJob and Profiles around it are Device; its
        /// alias PolicyProduct keeps Mixed.
        /// </summary>
        [SampleCategory(SampleBucket.Mixed)]
        ProvisionProducts = 2,
        [SampleCategory(SampleBucket.Device)]
        Profiles = 3,
        /// <summary>
        /// BitLockerRecoveryKey, 4, is also DiskEncryption, BitLocker, BitlockerRecoverySample and
        /// SERVICEPROTECTIONSPAYLOAD, all Device.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        BitLockerRecoveryKey = 4,
        [SampleCategory(SampleBucket.Mixed)]
        ProtectionAgent = 5,
        /// <summary>
        /// AppList, 6, has five aliases, ApplicationList, AppInventory, UnifiedAppSample,
        /// UnifiedAppList and IFWFINAL, all Mixed.
        /// </summary>
        [SampleCategory(SampleBucket.Mixed)]
        AppList = 6,
        [SampleCategory(SampleBucket.Device)]
        Bios = 7,
        /// <summary>
        /// OemUpate is 8; the separately spelled OemUpdate below is 36 and carries no bucket, so
        /// the two are different values.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        OemUpate = 8,
        [SampleCategory(SampleBucket.Device)]
        DeviceCapabilitySample = 9,
        [SampleCategory(SampleBucket.Device)]
        CustomAttributeSample = 10,
        [SampleCategory(SampleBucket.User)]
        UserData = 11,
        [SampleCategory(SampleBucket.Device)]
        CustomQuerySample = 12,
        [SampleCategory(SampleBucket.Device)]
        WindowsSecurityInformationSample = 13,
        /// <summary>
        /// BaselineReportSample, 14, is also Agent, BaselineStatus, BaselineSample, BASELINE,
        /// BaselineReport and WINDOWSCLOUDMANAGEMENT, each Mixed.
        /// </summary>
        [SampleCategory(SampleBucket.Mixed)]
        BaselineReportSample = 14,
        [SampleCategory(SampleBucket.Device)]
        WindowsDeviceStatusSample = 15,
        [SampleCategory(SampleBucket.Device)]
        BiosVerificationPartialSample = 16,
        [SampleCategory(SampleBucket.Device)]
        Workflow = 17,
        /// <summary>
        /// CustomSampleForEnrollmentModeFetch and LookUpValueFetch, 21, are the only base members
        /// in the Internal bucket.
        /// </summary>
        [SampleCategory(SampleBucket.Internal)]
        CustomSampleForEnrollmentModeFetch = 18,
        [SampleCategory(SampleBucket.Device)]
        DeviceInformationSample = 19,
        /// <summary>
        /// CertificateListSample, 20, is also CertificateList, Certificate, CertificatesSample and
        /// ENGINECOMPLIANCE, all Mixed.
        /// </summary>
        [SampleCategory(SampleBucket.Mixed)]
        CertificateListSample = 20,
        [SampleCategory(SampleBucket.Internal)]
        LookUpValueFetch = 21,
        [SampleCategory(SampleBucket.Device)]
        SelectiveProfile = 22,
        [SampleCategory(SampleBucket.Device)]
        ScriptSample = 23,
        [SampleCategory(SampleBucket.Device)]
        TimeWindowSample = 24,
        [SampleCategory(SampleBucket.Device)]
        BitlockerToGoSample = 25,
        [SampleCategory(SampleBucket.Mixed)]
        ProfilesList = 26,
        [SampleCategory(SampleBucket.Device)]
        WindowsUpdate = 27,
        [SampleCategory(SampleBucket.Device)]
        IntelEmaSample = 28,
        [SampleCategory(SampleBucket.Device)]
        WindowsInformationSample = 29,
        [SampleCategory(SampleBucket.Device)]
        WindowsServerFeaturesSample = 30,
        [SampleCategory(SampleBucket.Device)]
        WindowsServicesSample = 31,
        /// <summary>
        /// SensorSync, 32, has no SampleCategory, and neither do its aliases AiSensor,
        /// DeviceSensorSync and GETMSIXAPPS, so an attribute lookup on 32 finds no bucket.
        /// </summary>
        SensorSync = 32,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineV2Sample = 33,
        [SampleCategory(SampleBucket.Device)]
        TargetedSystemUpdateSample = 34,
        /// <summary>
        /// Members 36 to 49 carry no SampleCategory either, and none of them has an alias.
        /// </summary>
        OemUpdate = 36,
        OemCommand = 37,
        trusted_platform_poll = 38,
        NormalSample = 39,
        ForceSample = 40,
        UnmanagedDevice = 41,
        PrinterInventoryWatson = 42,
        AppwizCplDirectoryUpdate = 43,
        UnmanagedAppList = 44,
        Usage = 45,
        WindowsCertificates = 46,
        WindowsFeatures = 47,
        WindowsUpdatePolicyInterval = 48,
        InventoriedApplicationsUpdatePolicyInterval = 49,
        // Names the callers use for the members above.
        [SampleCategory(SampleBucket.Device)]
        PolicyList = ProvisionJob,
        /// <summary>
        /// Each alias states its own SampleCategory. It must match its target's bucket, since a
        /// number shared by several names may turn back into any of them, for example through
        /// ToString or Enum.GetName, and the attribute read then comes from that name.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        JobStatuses = ProvisionJob,
        [SampleCategory(SampleBucket.Mixed)]
        PolicyProduct = ProvisionProducts,
        [SampleCategory(SampleBucket.Device)]
        Policy = Profiles,
        [SampleCategory(SampleBucket.Device)]
        DiskEncryption = BitLockerRecoveryKey,
        [SampleCategory(SampleBucket.Device)]
        BitLocker = BitLockerRecoveryKey,
        [SampleCategory(SampleBucket.Device)]
        BitlockerRecoverySample = BitLockerRecoveryKey,
        [SampleCategory(SampleBucket.Mixed)]
        Agent = BaselineReportSample,
        [SampleCategory(SampleBucket.Mixed)]
        ApplicationList = AppList,
        [SampleCategory(SampleBucket.Mixed)]
        AppInventory = AppList,
        [SampleCategory(SampleBucket.Mixed)]
        UnifiedAppSample = AppList,
        [SampleCategory(SampleBucket.Mixed)]
        UnifiedAppList = AppList,
        [SampleCategory(SampleBucket.Device)]
        BIOSA = Bios,
        [SampleCategory(SampleBucket.Device)]
        UpdateDriverList = OemUpate,
        [SampleCategory(SampleBucket.Device)]
        DeviceCapability = DeviceCapabilitySample,
        [SampleCategory(SampleBucket.Device)]
        DeviceCapabilities = DeviceCapabilitySample,
        [SampleCategory(SampleBucket.Device)]
        CustomAttributes = CustomAttributeSample,
        [SampleCategory(SampleBucket.User)]
        UserSpecificSample = UserData,
        [SampleCategory(SampleBucket.Device)]
        CustomQuery = CustomQuerySample,
        [SampleCategory(SampleBucket.Device)]
        WindowsSecurityInfo = WindowsSecurityInformationSample,
        /// <summary>
        /// device_security_info keeps its lower-case, underscored name; Enum.Parse is
        /// case-sensitive unless asked to ignore case, so text must match that spelling.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        device_security_info = WindowsSecurityInformationSample,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineStatus = BaselineReportSample,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineSample = BaselineReportSample,
        [SampleCategory(SampleBucket.Mixed)]
        BASELINE = BaselineReportSample,
        [SampleCategory(SampleBucket.Device)]
        WindowsDeviceStatus = WindowsDeviceStatusSample,
        [SampleCategory(SampleBucket.Device)]
        PartialBIOSVerification = BiosVerificationPartialSample,
        [SampleCategory(SampleBucket.Device)]
        WorkFlowSample = Workflow,
        [SampleCategory(SampleBucket.Device)]
        DeviceInformation = DeviceInformationSample,
        [SampleCategory(SampleBucket.Mixed)]
        CertificateList = CertificateListSample,
        [SampleCategory(SampleBucket.Mixed)]
        Certificate = CertificateListSample,
        [SampleCategory(SampleBucket.Device)]
        SelectiveProfileListSample = SelectiveProfile,
        [SampleCategory(SampleBucket.Device)]
        TimeWindow = TimeWindowSample,
        /// <summary>
        /// outofservice and GEOLOCATION share 24 with TimeWindowSample, all Device.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        outofservice = TimeWindowSample,
        [SampleCategory(SampleBucket.Device)]
        BitlockerToGoRemovableDriveInfo = BitlockerToGoSample,
        [SampleCategory(SampleBucket.Mixed)]
        ProfileListSample = ProfilesList,
        [SampleCategory(SampleBucket.Mixed)]
        FullProfileListSample = ProfilesList,
        [SampleCategory(SampleBucket.Device)]
        WindowsUpdates = WindowsUpdate,
        [SampleCategory(SampleBucket.Device)]
        OperatingSystemUpdate = WindowsUpdate,
        [SampleCategory(SampleBucket.Device)]
        WindowsInformation = WindowsInformationSample,
        [SampleCategory(SampleBucket.Device)]
        WindowsServerFeatures = WindowsServerFeaturesSample,
        [SampleCategory(SampleBucket.Device)]
        WindowsServices = WindowsServicesSample,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineV2 = BaselineV2Sample,
        [SampleCategory(SampleBucket.Device)]
        TargetedSystemUpdate = TargetedSystemUpdateSample,
        [SampleCategory(SampleBucket.Device)]
        TargetedSystemUpdates = TargetedSystemUpdateSample,
        [SampleCategory(SampleBucket.Unknown)]
        Comprehensive = All,
        [SampleCategory(SampleBucket.Unknown)]
        WindowsLegacyDolSample = All,
        [SampleCategory(SampleBucket.Device)]
        Oem = OemUpate,
        [SampleCategory(SampleBucket.Mixed)]
        CertificatesSample = CertificateListSample,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineReport = BaselineReportSample,
        [SampleCategory(SampleBucket.Internal)]
        LookupValue = LookUpValueFetch,
        [SampleCategory(SampleBucket.Device)]
        Script = ScriptSample,
        [SampleCategory(SampleBucket.Device)]
        WindowsServerFeatureInterval = WindowsServerFeaturesSample,
        [SampleCategory(SampleBucket.Device)]
        WindowsServicesInterval = WindowsServicesSample,
        AiSensor = SensorSync,
        /// <summary>
        /// DeviceSensor equals CustomQuerySample, 12, a Device sample, while DeviceSensorSync
        /// equals SensorSync, 32, with no bucket; the similar names point to different numbers.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        DeviceSensor = CustomQuerySample,
        DeviceSensorSync = SensorSync,
        [SampleCategory(SampleBucket.Device)]
        DesiredState = Workflow,
        [SampleCategory(SampleBucket.Internal)]
        CustomSamples = CustomSampleForEnrollmentModeFetch,
        /// <summary>
        /// Memory maps to CustomAttributeSample, 10, as does NETWORKSETTING.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        Memory = CustomAttributeSample,
        // The sample scheduler's names for the samples it sends on its timers (the numbers its comments give).
        [SampleCategory(SampleBucket.Device)]
        AGENTSETTINGS = OemUpate,
        /// <summary>
        /// The scheduler names reuse base numbers whose names differ from theirs: APPINFO is Bios,
        /// 7, and AGENTSETTINGS is OemUpate, 8.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        APPINFO = Bios,
        [SampleCategory(SampleBucket.Device)]
        NETWORKDEVICE = DeviceCapabilitySample,
        [SampleCategory(SampleBucket.Device)]
        NETWORKSETTING = CustomAttributeSample,
        [SampleCategory(SampleBucket.Device)]
        SERVICEPROTECTIONSPAYLOAD = BitLockerRecoveryKey,
        [SampleCategory(SampleBucket.Device)]
        WINDOWSINTEGRATION = WindowsSecurityInformationSample,
        [SampleCategory(SampleBucket.Mixed)]
        WINDOWSCLOUDMANAGEMENT = BaselineReportSample,
        [SampleCategory(SampleBucket.Device)]
        CERTPROFILEV2 = ProvisionJob,
        [SampleCategory(SampleBucket.Device)]
        CHECKINDEVICEMANAGEMENTAPI = WindowsDeviceStatusSample,
        [SampleCategory(SampleBucket.Device)]
        DEVICEINFORMATION = DeviceInformationSample,
        [SampleCategory(SampleBucket.Mixed)]
        ENGINECOMPLIANCE = CertificateListSample,
        [SampleCategory(SampleBucket.Device)]
        GEOLOCATION = TimeWindowSample,
        [SampleCategory(SampleBucket.Device)]
        HARDWARE = IntelEmaSample,
        [SampleCategory(SampleBucket.Device)]
        ALERTQUERY = CustomQuerySample,
        /// <summary>
        /// GETMSIXAPPS is 32, the only scheduler name without a bucket.
        /// </summary>
        GETMSIXAPPS = SensorSync,
        [SampleCategory(SampleBucket.Device)]
        DEVICEERRORSCOLLECTOR = Workflow,
        [SampleCategory(SampleBucket.Device)]
        POLICYMANAGEMENTV2 = SelectiveProfile,
        /// <summary>
        /// DEVICESENSORSAMPLE and ENROLLMENTSTATUS resolve to the two Internal samples, 18 and 21.
        /// </summary>
        [SampleCategory(SampleBucket.Internal)]
        DEVICESENSORSAMPLE = CustomSampleForEnrollmentModeFetch,
        [SampleCategory(SampleBucket.Internal)]
        ENROLLMENTSTATUS = LookUpValueFetch,
        [SampleCategory(SampleBucket.Device)]
        HOSTREQUEST = ScriptSample,
        [SampleCategory(SampleBucket.Device)]
        COMPLIANCEPOLICY = WindowsUpdate,
        [SampleCategory(SampleBucket.Mixed)]
        PROMPTCREDENTIAL = ProfilesList,
        [SampleCategory(SampleBucket.Device)]
        WINDOWSFIREWALLSTATUS = WindowsInformationSample,
        [SampleCategory(SampleBucket.Device)]
        WINDOWSADMXPOLICIES = WindowsServerFeaturesSample,
        [SampleCategory(SampleBucket.Device)]
        STAGINGWIFIPROVISIONING = WindowsServicesSample,
        [SampleCategory(SampleBucket.Mixed)]
        VPNCERTSTATE = BaselineV2Sample,
        [SampleCategory(SampleBucket.Mixed)]
        IFWFINAL = AppList,
        /// <summary>
        /// PRODUCTPROVISIONING is 34, the same as TargetedSystemUpdateSample and its two aliases,
        /// all Device.
        /// </summary>
        [SampleCategory(SampleBucket.Device)]
        PRODUCTPROVISIONING = TargetedSystemUpdateSample,
    }
}
