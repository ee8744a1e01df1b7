/*
 * Data holders for a provisioning document. A ProvisioningDoc carries identity, owner, version,
 * creation text and execution context, plus an array of Characteristic entries, each with a type,
 * payload strings, its own uuid and a device-context-only flag.
 */
namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public class Characteristic
    {
        public string Type { get; set; }

        public string Payload { get; set; }

        public string CompletePayLoad { get; set; }

        public string Uuid { get; set; }

        public bool LoadedOnlyDeviceContext { get; set; }
    }

    public class ProvisioningDoc
    {
        public string Uuid { get; set; }

        public Characteristic[] Characteristics { get; set; }

        public string Name { get; set; }

        public ProfileExecutionContext ProfileExecutionContext { get; set; }

        public string UserId { get; set; }

        public string ProfileUuid { get; set; }

        public string Version { get; set; }

        public string CreatedOn { get; set; }
    }
}
