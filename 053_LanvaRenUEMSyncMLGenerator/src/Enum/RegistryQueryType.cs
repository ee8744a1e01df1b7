namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Value type of a registry criterion. Default (no value type) queries the key itself; the
    /// other values are those of <see cref="RegistryValueType"/>.
    /// </summary>
    public enum RegistryQueryType
    {
        Default = 0
    }
}
