using System;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes supported sample types
    /// </summary>
    [Flags]
    public enum SampleTypes : ulong
    {
        /// <summary>
        /// Marked as Obsolete
        /// </summary>
        [Obsolete("Use None")]
        Unknown             = 0,
        /// <summary>
        /// Zero means no sample types are selected. The obsolete Unknown shares this value, so the
        /// two are the same value at run time. Converting zero to text can give either name, and
        /// code comparing against Unknown still matches None. Any value HasFlag(None) is always
        /// true, because a mask of zero tests no bits. Use "value == SampleTypes.None" to test for
        /// an empty set. Flags combine with bitwise OR, so ApplicationListSamples | PowerSamples is
        /// 1 + 16 = 17. Unlike the other enums here, this type has no JSON converter attribute. It
        /// is written as its number unless serializer settings change that. The underlying type is
        /// ulong because members reach bit 63. A set holding that top bit is above long.MaxValue
        /// and must not be cast to a signed type. Members from bit 31 up are built from 1UL, since
        /// shifting an int 1 left by 31 or more gives a negative or wrapped int value.
        /// </summary>
        None                = 0,
        /// <summary>
        /// Application List
        /// </summary>
        ApplicationListSamples =1<<0,
        /// <summary>
        /// Beacon Check-In
        /// </summary>
        BeaconCheckin       = 1<<1,
        /// <summary>
        /// Dynamic Info
        /// </summary>
        SecurityInformationSamples=1<<2,
        /// <summary>
        /// Cell Information 
        /// </summary>
        CellInformationSamples       = 1<<3,
        /// <summary>
        /// Power Status
        /// </summary>
        PowerSamples        = 1<<4,
        /// <summary>
        /// System
        /// </summary>
        SystemSamples       = 1<<5,
        /// <summary>
        /// Compromised Status
        /// </summary>
        CompromisedStatus   = 1<<6,
        /// <summary>
        /// Baseline
        /// </summary>
        BaselineSample      = 1<<7,
        /// <summary>
        /// Profile List
        /// </summary>
        ProfileListSamples  = 1<<8,
        /// <summary>
        /// Certificate List
        /// </summary>
        CertificateListSamples =1<<9,

        /// <summary>
        /// Mobile Data Usage
        /// </summary>
        MobileDataUsageSamples=1<<10,

        /// <summary>
        /// Windows Security Information Sample
        /// </summary>
        WindowsSecurityInformationSample=1<<11,
        /// <summary>
        /// Selective Application List Samples
        /// </summary>
        SelectiveApplicationListSamples=1<<12,
        /// <summary>
        /// iBeacon Area Sample
        /// </summary>
        IbeaconAreaSample =1<<13,
        /// <summary>
        /// Device Storage Info
        /// </summary>
        DeviceCapacitySample=1<<14,
        /// <summary>
        /// Device Sensor Info
        /// </summary>
        DeviceSensorSample=1<<15,
        /// <summary>
        /// Windows Device Health Attestation Info
        /// </summary>
        HealthAttestationSample=1<<16,
        /// <summary>
        /// RAM Info
        /// </summary>
        MemorySamples = 1<<17,
        /// <summary>
        /// Network Adapter Info
        /// </summary>
        NetworkAdapterSamples = 1<<18,
        /// <summary>
        /// WLAN Network Info
        /// </summary>
        NetworkWLANSamples=1<<19,

        /// <summary>
        /// WLAN Network V2 Info
        /// </summary>
        NetworkWLANSamplesV2 = 1 << 20,

        /// <summary>
        /// Script Sample
        /// </summary>
        ScriptSample=1<<21,

        /// <summary>
        /// Call Log
        /// </summary>
        CallLogSamples=1<<22,
        /// <summary>
        /// Sms Logs
        /// </summary>
        SMSLogSamples=1<<23,

        /// <summary>
        /// Activation Lock Bypass Code Sample
        /// </summary>
        ActivationLockBypassCodeSamples = 1<<24,


        /// <summary>
        /// DiskEncryptionSample
        /// </summary>
        DiskEncryptionSamples=1<<25,

        /// <summary>
        /// Windows Information Protection Samples
        /// </summary>
        WindowsInformationSamples= 1<<26,
        /// <summary>
        /// Time Window Sample
        /// </summary>
        TimeWindowSample=1<<27,

        /// <summary>
        /// Cell Data Usage Sample
        /// </summary>
        CellDataUsageSamples=1<<28,
        /// <summary>
        /// Cell Message Usage Sample
        /// </summary>
        CellMessageUsageSamples=1<<29,
        /// <summary>
        /// Cell Voice Usage Sample
        /// </summary>
        CellVoiceUsageSample=1<<30,
        /// <summary>
        /// Policy Product List Sample
        /// </summary>
        PolicyProductListSamples = 1UL<<31,
        /// <summary>
        /// Windows Device Status Sample
        /// </summary>
        WindowsDeviceStatusSample=1UL<<33,
        /// <summary>
        /// BIOS Sample
        /// </summary>
        BiosSample=1UL<<35,

        /// <summary>
        /// Application Event
        /// </summary>
        ApplicationEvent = 1UL << 36,

        /// <summary>
        /// Workflow Status
        /// </summary>
        WorkflowStatus=1UL<<32,
        /// <summary>
        /// Workflow Step Status
        /// </summary>
        WorkflowStepStatus=1UL<<34,

        /// <summary>
        /// Exchange Mobility Service Samples
        /// </summary>
        EasSamples = 1UL<<37,
        /// <summary>
        /// Policy Event Action List Sample
        /// </summary>
        PolicyEventActionListSample = 1UL << 38,

        /// <summary>
        /// Available OS Update
        /// </summary>
        AvailableOSUpdate = 1UL << 39,

        /// <summary>
        /// Bluetooth Information
        /// </summary>
        BlueToothInformation = 1UL << 40,

        /// <summary>
        /// Cell Signal Quality
        /// </summary>
        CellSignalQuality = 1UL << 41,

        /// <summary>
        /// Cell Signal Quality V2
        /// </summary>
        CellSignalQualityV2 = 1UL << 42,

        /// <summary>
        /// Collected Metrics
        /// </summary>
        CollectedMetrics = 1UL << 43,

        /// <summary>
        /// Device Custom Attribute
        /// </summary>
        DeviceCustomAttribute = 1UL << 44,

        /// <summary>
        /// Device Location
        /// </summary>
        DeviceLocation = 1UL << 45,

        /// <summary>
        /// Device Profile Device Pool
        /// </summary>
        DeviceProfileDevicePool = 1UL << 46,

        /// <summary>
        /// GPS Coordinate
        /// </summary>
        GpsCoordinate = 1UL << 47,

        /// <summary>
        /// Managed App Feedback
        /// </summary>
        ManagedAppFeedback = 1UL << 48,

        /// <summary>
        /// Managed App List
        /// </summary>
        ManagedAppList = 1UL << 49,

        /// <summary>
        /// Managed License
        /// </summary>
        ManagedLicense = 1UL << 50,

        /// <summary>
        /// Managed Media
        /// </summary>
        ManagedMedia = 1UL << 51,

        /// <summary>
        /// OS Update
        /// </summary>
        OsUpdate = 1UL << 52,

        /// <summary>
        /// OS Update Status
        /// </summary>
        OsUpdateStatus = 1UL << 53,

        /// <summary>
        /// Policy List
        /// </summary>
        PolicyList = 1UL << 54,

        /// <summary>
        /// Provisioning Profile
        /// </summary>
        ProvisioningProfile = 1UL << 55,

        /// <summary>
        /// Restrictions
        /// </summary>
        Restrictions = 1UL << 56,

        /// <summary>
        /// Schedule OS Updates
        /// </summary>
        ScheduleOsUpdates = 1UL << 57,

        /// <summary>
        /// User List
        /// </summary>
        UserList = 1UL << 58,

        /// <summary>
        /// VM Instance
        /// </summary>
        VMInstance = 1UL << 59,
        /// <summary>
        /// OEM Update
        /// </summary>
        OemUpdate = 1UL << 61,

        /// <summary>
        /// User Data Sample
        /// </summary>
        UserDataSample = 1UL << 62,

        /// <summary>
        /// Application Report
        /// </summary>
        ApplicationReport = 1UL << 63,

        /// <summary>
        /// P2P Branch Cache Details
        /// </summary>
        P2PBranchCache = 1UL << 60,
    }
}
