namespace EvviNo.Hub.SfdAgent.Deployment.Utils
{
    /// <summary>
    /// Defines constants for the resource type identifiers (StatusFlags).
    /// </summary>
    public enum PropertyType
    {
        File = 0x0001,
        Msi = 0x0002,
        Reg = 0x0003,
        Disk = 0x0004,
        Patch = 0x0005
    }
}
