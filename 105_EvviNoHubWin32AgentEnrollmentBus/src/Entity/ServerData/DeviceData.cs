/*
 * Captures the device's identifiers and its Windows version for enrollment requests. Building an
 * instance also writes the serial, IMEI and domain computer SID into static WinAgentConstants
 * fields. As a result, those constants hold the values of the most recently constructed instance.
 */
using System;
using EvviNo.Hub.Win32Agent.Common.Const;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData
{
    public class DeviceData
    {
        public DeviceData(string identifier, string serial, string imei, string domainComputerSid)
        {
            this.Identifier = identifier;
            // This is a static, process-wide copy, so constructing another DeviceData overwrites
            // it.
            WinAgentConstants.SerialNumber = serial;
            this.SerialNumber = serial;
            WinAgentConstants.IMEI = imei;
            this.ImeiNumber = imei;
            WinAgentConstants.DomainComputerSid = domainComputerSid;
            this.DomainComputerSid = domainComputerSid;

            SetOsVersion();
        }

        public string Identifier { get; internal set; }
        public string OsVersion { get; private set; }
        public string SerialNumber { get; }
        public string ImeiNumber { get; }
        public string DomainComputerSid { get; }

        /// <summary>
        /// Gets windows OS Version
        /// </summary>
        private void SetOsVersion()
        {
            // The version is built from major, minor and build only, so 10.0.19045.1234 becomes
            // "10.0.19045" and the revision is dropped.
            this.OsVersion = $"{Environment.OSVersion.Version.Major}." +
                             $"{Environment.OSVersion.Version.Minor}." +
                             $"{Environment.OSVersion.Version.Build}";
        }

        public const int Type = 12;
    }
}
