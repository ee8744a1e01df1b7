namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The disk encryption recovery keys of a device; either is null when the device has none.
    /// </summary>
    public class SecurityDetails
    {
        public string PersonalRecoveryKey { get; set; }

        public string OldPersonalRecoveryKey { get; set; }
    }
}
