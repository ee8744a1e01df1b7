namespace EvviNo.Hub.Sdk.Navigation
{
    /// <summary>
    /// Specifies whether new navigation is taking place. It returns an enumeration specifying navigation type (back, forward, new, or unknown) that can manage how the app's state is saved and how resources are loaded.
    /// </summary>
    public enum NavigationType
    {
        /// <summary>
        /// The navigation type is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Navigating to the previous page.
        /// </summary>
        Back,

        /// <summary>
        /// Navigating going forward.
        /// </summary>
        Forward,

        /// <summary>
        /// Navigating to a new page.
        /// </summary>
        New,

        /// <summary>
        ///  Refreshing an existing page.
        /// </summary>
        Refresh,

        /// <summary>
        /// The navigation mode is not one the SDK maps.
        /// </summary>
        Undefined,

        /// <summary>
        /// No navigation type is given.
        /// </summary>
        None,

        /// <summary>
        /// Navigating to a new page that starts a new task.
        /// </summary>
        NewTask,

        /// <summary>
        /// Pushing a page on top of the current one.
        /// </summary>
        Push,

        /// <summary>
        /// Navigating back before the enrollment restarts.
        /// </summary>
        BeforeEnrollRestart
    }
}
