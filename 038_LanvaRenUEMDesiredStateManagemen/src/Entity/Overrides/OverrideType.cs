#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    /// <summary>
    /// Override type should not be dependent on Resource.
    ///
    /// Why, Workflow has override type, but ResourceType will not be workflows.
    /// ResourceType is Application.
    /// </summary>
    public enum OverrideType
    {
        UNKNOWN = -1,
        /// <summary>
        /// OVERRIDE_TYPE - Applies for one device connection and persists otherwise.
        /// </summary>
        ONE_TIME = 0,
        /// <summary>
        /// OVERRIDE_TYPE - Applies until remove requested.
        /// </summary>
        PERMANENT = 1,
        /// <summary>
        /// OVERRIDE_TYPE - Applies for one device connection and persists until an Apply Assignment.
        /// </summary>
        ONETIME_PERSISTABLE = 2,
        /// <summary>
        /// OVERRIDE_TYPE - ALWAYS BLOCKED.
        /// </summary>
        PERMANENT_BLOCK = 3,
        /// <summary>
        /// OVERRIDE_TYPE - A rule for tags.
        /// </summary>
        RULE = 4,
        /// <summary>
        /// Named by the LiteDB override store (the type it purges); numbered after the highest value.
        /// </summary>
        Uem = 5,
        // The OS update approval override (029) sends it by name; next free number.
        GENERIC = 6,
    }
}
