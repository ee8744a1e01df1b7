namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Action of a dependency operation.
    /// </summary>
    public enum DependencyAction
    {
        /// <summary>
        /// Check if a dependency can be installed.
        /// </summary>
        CheckAvailable = 0,

        /// <summary>
        /// Check if a dependency currently exists.
        /// </summary>
        Check = 1,

        /// <summary>
        /// A dependency should be added.
        /// </summary>
        Add = 2,

        /// <summary>
        /// A dependency should be removed.
        /// </summary>
        Remove = 3,

        /// <summary>
        /// All dependencies should be removed.
        /// </summary>
        RemoveAll = 4
    }
}
