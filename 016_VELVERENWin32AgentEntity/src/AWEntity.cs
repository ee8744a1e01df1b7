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
        EvviNo,
        // Names the callers use for the members above: the host type is stored as Desktop or Server.
        Undefined = Unknown,
        Compliance = Desktop,
        WindowsServer = Server,
        Windows10WithServerOperatingSystem = Server,
    }

    /// <summary>
    /// Agent Behaviour Type
    /// </summary>
    public enum AgentBehaviourType
    {
        UnKnown = 0,
        Windows10WithOMADM = 4,
        Windows10WithoutOMADM = 5,
        Device = 10,
        ManagementPlane = 14,
        Service = 22,
        StorageSave = 24,
        Win32Protection = 25,
        WindowsLaptopDevice = 28,
        // Names the callers use for the members above: the behaviour is stored as one of these three (AgentBehaviour).
        Unknown = UnKnown,
        Undefined = UnKnown,
        Windows10WithOmaDmClient = Windows10WithOMADM,
        Oma = Windows10WithOMADM,
        Windows10 = Windows10WithOMADM,
        CheckoutStepUpEnrolled = Windows10WithOMADM,
        WpStandalone = Windows10WithOMADM,
        EasDmClientVirtual = Windows10WithOMADM,
        StagingClient = Windows10WithOMADM,
        NotSignedOut = Windows10WithOMADM,
        ZdmMdm = Windows10WithOMADM,
        AADSasTokenBased = Windows10WithOMADM,
        Windows10WithoutOmaDm = Windows10WithoutOMADM,
        Win10AgentWithoutOMADM = Windows10WithoutOMADM,
        Windows10HeadLink = Windows10WithoutOMADM,
        HubOnly = Windows10WithoutOMADM,
        ZwtMdm = Windows10WithoutOMADM,
        OnlyHub = Windows10WithoutOMADM,
        SINGLE_MODE_MDM_ONLY = Windows10WithoutOMADM,
        Registered = Windows10WithoutOMADM,
        Sbank = Windows10WithoutOMADM,
        EnrolledApp = Windows10WithoutOMADM,
        Windows_Common = Windows10WithoutOMADM,
        NativeAgent = Windows10WithoutOMADM,
        NativeClient = Windows10WithoutOMADM,
        AADSharedMode = Windows10WithoutOMADM,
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
