namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// A device that can answer multi-factor prompts; PreferredDevice marks the one in use.
    /// Members bind by name.
    /// </summary>
    public class MyMfaDevice
    {
        public string DeviceUdid { get; set; }

        public string DeviceName { get; set; }

        public bool PreferredDevice { get; set; }
    }
}
