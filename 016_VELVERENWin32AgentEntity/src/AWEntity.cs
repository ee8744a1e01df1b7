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
    }
    
    public enum PlatformType
    {
        [XmlEnum("0")]
        UnKnown = 0,
        [XmlEnum("9")]
        WinPc = 9,
        [XmlEnum("12")]
        WinRT = 12,
    }
        

    public enum ServiceStartupType
    {
        FreshInstall,
        Upgrade,
        Unknown
    }

    public enum AgentHostType
    {
        Unknown,
        Desktop,
        Server
    }

    /// <summary>
    /// Agent Behaviour Type
    /// </summary>
    public enum AgentBehaviourType
    {
        UnKnown = 0,
        Windows10WithOMADM = 4,
        Windows10WithoutOMADM = 5
    }

    public enum BitlockerAuthenticationModeType
    {
        Password = 1,
        Tpm = 2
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
        SystemDrive=2
    }

    public enum CertificateLocation
    {
        User = 1,
        Machine = 2
    }
}
