namespace EvviNo.Hub.Device.Management.Models
{
    /// <summary>
    /// Values of IEncryptableVolume.ProtectionStatus.
    /// </summary>
    public enum EncryptableVolumeProtectionStatus : uint
    {
        ProtectionOn = 1
    }
}
