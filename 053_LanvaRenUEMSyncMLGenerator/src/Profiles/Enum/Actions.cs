namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// SyncML command names; a member's name is written as the element name.
    /// </summary>
    public enum Actions
    {
        Add,
        Delete,
        Replace
    }
}
