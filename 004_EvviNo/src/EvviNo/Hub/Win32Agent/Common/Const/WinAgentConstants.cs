using System;

namespace EvviNo.Hub.Win32Agent.Common.Const
{
    /// <summary>
    /// Device values the enrollment requests carry: set once while enrollment prepares the device
    /// data (serial, IMEI, computer SID, language), the rest read from the machine.
    /// </summary>
    public static class WinAgentConstants
    {
        public static string SerialNumber { get; set; }

        public static string IMEI { get; set; }

        public static string DomainComputerSid { get; set; }

        public static string LanguageCode { get; set; }

        public static string OsVersion => $"{Environment.OSVersion.Version.Major}.{Environment.OSVersion.Version.Minor}.{Environment.OSVersion.Version.Build}";

        public static string DeviceName => Environment.MachineName;
    }
}
