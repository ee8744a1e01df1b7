/*
 * Numeric sample type codes; GetGenericMessageHeader casts the chosen member to short and writes
 * it as the first two header bytes, so each value has to fit in 16 bits and is the number a
 * receiver reads as the sample type.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Values are explicit and out of numeric order, so a new member needs its own explicit value:
    /// an implicit one is the previous member plus one, so a member added after VmInstanceSample
    /// without a value would get 127.
    /// </summary>
    public enum InterrogatorEnumerations
    {
        NetworkAdapterSample = 40,
        ApplicationListSample = 75,
        
        CertificateListSample = 70,
        ProfileListSample = 80,
        CellInformation = 34,
        SecurityInformation = 90,
        DiskEncryption = 117,
        PolicyList = 119,
        CustomAttributeSample = 122,
        PolicyProductList = 120,
        DeviceCapabilitySample = 114,
        VmInstanceSample=126,

        DiskEncryptionSampleV2 = 129,
        BiosSample = 130,
        OemSample = 137,
        WindowsSecurityInformationSample = 140,
        BaselineReportSample = 143,
        WindowsDeviceStatusSample = 144,
        WindowsSecurityInformationSampleV3 = 145,
        DeviceInformationSample = 146,
        CertificateListSampleV2 = 147,
        TimeWindowSample = 148,
        DiskEncryptionV3Sample = 149,
        DiskEncryptionBitlockerToGoSample = 152,
        IntelEmaSample = 154,
        ApplicationListV6 = 155,
        WindowsSecurityInformationSampleV4 = 156,
        WindowsSecurityInformationSampleV5 = 159,
        WindowsSecurityInformationSampleV6 = 160,
        ApplicationListSampleV7 = 161,

        // The names the sample interval settings are stored under (next free numbers: the code does not settle them).
        CertificateSample = 162,
        UsageInterrogator = 163,
        WindowsFeatureSample = 164
    }

    /// <summary>
    /// Distinguishes the sample types of Windows Security Information Samples.
    /// </summary>
    public enum WindowsSecurityInformationSampleType
    {
        Full = 0,
        BiosVerificationPartial = 1
    }
}
