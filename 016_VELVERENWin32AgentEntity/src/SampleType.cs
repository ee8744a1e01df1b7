namespace VELVEREN.Win32.Agent.Entity
{
    public enum SampleBucket
    {
        Unknown = 0,
        User = 1,
        Device = 2,
        Mixed = 3,
        Internal = 4
    }

    public enum SampleType
    {
        [SampleCategory(SampleBucket.Unknown)]
        All = 0,
        [SampleCategory(SampleBucket.Device)]
        ProvisionJob = 1,
        [SampleCategory(SampleBucket.Mixed)]
        ProvisionProducts = 2,
        [SampleCategory(SampleBucket.Device)]
        Profiles = 3,
        [SampleCategory(SampleBucket.Device)]
        BitLockerRecoveryKey = 4,
        [SampleCategory(SampleBucket.Mixed)]
        ProtectionAgent = 5,
        [SampleCategory(SampleBucket.Mixed)]
        AppList = 6,
        [SampleCategory(SampleBucket.Device)]
        Bios = 7,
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
        [SampleCategory(SampleBucket.Mixed)]
        BaselineReportSample = 14,
        [SampleCategory(SampleBucket.Device)]
        WindowsDeviceStatusSample = 15,
        [SampleCategory(SampleBucket.Device)]
        BiosVerificationPartialSample = 16,
        [SampleCategory(SampleBucket.Device)]
        Workflow = 17,
        [SampleCategory(SampleBucket.Internal)]
        CustomSampleForEnrollmentModeFetch = 18,
        [SampleCategory(SampleBucket.Device)]
        DeviceInformationSample = 19,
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
        SensorSync = 32,
        [SampleCategory(SampleBucket.Mixed)]
        BaselineV2Sample = 33,
        [SampleCategory(SampleBucket.Device)]
        TargetedSystemUpdateSample = 34 
    }
}
