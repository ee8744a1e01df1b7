using VELVEREN.Win32.Agent.Entity.AgentAuthentication;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using System;
using System.Xml.Serialization;

namespace VELVEREN.Win32.Agent.Entity
{
    public enum AWDeviceTypes
    {
        [XmlEnum("0")]
        UnKnown = 0,
        [XmlEnum("9")]
        WinPc = 9,
        [XmlEnum("12")]
        WinRT = 12,
        // Names the callers use for the members above.
        Win32 = WinPc,
    }
    
    public enum PlatformType
    {
        [XmlEnum("0")]
        UnKnown = 0,
        [XmlEnum("9")]
        WinPc = 9,
        [XmlEnum("12")]
        WinRT = 12,
        // Names the callers use for the members above.
        WindowsDesktop = WinRT,
    }
        

    public enum ServiceStartupType
    {
        FreshInstall,
        Upgrade,
        Unknown,
        // Names the callers use for the members above.
        Installation = FreshInstall,
    }

    public enum AgentHostType
    {
        Unknown,
        Desktop,
        Server,
        Compliance,
        EvviNo,
        Undefined,
        Windows10WithServerOperatingSystem,
        // Names the callers use for the members above.
        WindowsServer = Server,
    }

    /// <summary>
    /// Agent Behaviour Type
    /// </summary>
    public enum AgentBehaviourType
    {
        UnKnown = 0,
        Windows10WithOMADM = 4,
        Windows10WithoutOMADM = 5,
        Undefined = 6,
        AADSasTokenBased = 7,
        AADSharedMode = 8,
        CheckoutStepUpEnrolled = 9,
        Device = 10,
        EasDmClientVirtual = 11,
        EnrolledApp = 12,
        HubOnly = 13,
        ManagementPlane = 14,
        NativeAgent = 15,
        NativeClient = 16,
        NotSignedOut = 17,
        Oma = 18,
        Registered = 19,
        SINGLE_MODE_MDM_ONLY = 20,
        Sbank = 21,
        Service = 22,
        StagingClient = 23,
        StorageSave = 24,
        Win32Protection = 25,
        Windows10 = 26,
        Windows10HeadLink = 27,
        WindowsLaptopDevice = 28,
        Windows_Common = 29,
        WpStandalone = 30,
        ZdmMdm = 31,
        ZwtMdm = 32,
        // Names the callers use for the members above.
        Unknown = UnKnown,
        Windows10WithOmaDmClient = Windows10WithOMADM,
        Windows10WithoutOmaDm = Windows10WithoutOMADM,
        Win10AgentWithoutOMADM = Windows10WithoutOMADM,
        OnlyHub = HubOnly,
    }

    public enum BitlockerAuthenticationModeType
    {
        Password = 1,
        Tpm = 2,
        TpmAndPin = 3,
        // Names the callers use for the members above.
        PasswordOnly = Password,
        TpmOnly = Tpm,
        TPMOnly = Tpm,
        TPMPin = TpmAndPin,
    }

    /// <summary>
    /// Agent Deployment Type
    /// </summary>
    public enum AgentDeploymentType
    {
        None = 0,
        OpenEnrollment = 1,
        LgSideLoaded = 2,
        UserSideLoaded = 3
    }

    public enum EncryptionType
    {
        FileContainer = 0,
        AllDrives = 1,
        SystemDrive=2,
        FixedVolumeDrivesExcludingSystemDrive = 3,
        NotConfigured = 4,
        Standard = 5,
        Enhanced = 6,
        TPM = 7,
        TPM_EXT = 8,
        // Names the callers use for the members above.
        OSVOLUME = SystemDrive,
        OSEncryption = SystemDrive,
        SystemVolume = SystemDrive,
        FixedVolumeDrives = AllDrives,
    }

    public enum CertificateLocation
    {
        User = 1,
        Machine = 2
    }
}
