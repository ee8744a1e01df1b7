namespace VELVEREN.Win32.Agent.Entity.Dem
{
    /// <summary>
    /// Represents DEM actions that can be performed.
    /// </summary>
    public enum DemAction
    {
        /// <summary>
        /// Default value indicating no action.
        /// </summary>
        None = 0,

        /// <summary>
        /// Install DEM.
        /// </summary>
        Install = 1,

        /// <summary>
        /// Upgrade DEM.
        /// </summary>
        Upgrade = 2,

        /// <summary>
        /// Uninstall DEM.
        /// </summary>
        Uninstall = 3,

        /// <summary>
        /// Execute a temporary elevation request.
        /// </summary>
        Elevation = 4,

        /// <summary>
        /// Report DEM compliance status.
        /// </summary>
        Reporting = 5
    }
}
