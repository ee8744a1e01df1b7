namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// The scope a profile is installed in; ProfilePayloadSettings.ProfileContext holds its name.
    /// </summary>
    public enum Context
    {
        Device,
        User
    }
}
