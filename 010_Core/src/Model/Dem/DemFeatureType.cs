namespace Core.Model.Dem
{
    /// <summary>
    /// Only one feature is defined so far.
    /// </summary>
    public enum DemFeatureType
    {
        PrivilegeElevation
    }
}
