#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    /// <summary>
    /// constants for keys that are used to obtain overrides filtered on certain column values.
    /// </summary>
    public static class OverridesQueryFilterKeys
    {
        public const string Source = "SOURCE";
    }
}
