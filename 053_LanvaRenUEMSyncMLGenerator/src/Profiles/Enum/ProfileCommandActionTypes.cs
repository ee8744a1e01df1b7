namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Commands a DDUI setting declares in its access types; parsed by name, case-sensitive.
    /// </summary>
    public enum ProfileCommandActionTypes
    {
        Add,
        Delete,
        Exec,
        Replace
    }
}
