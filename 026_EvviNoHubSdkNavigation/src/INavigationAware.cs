namespace EvviNo.Hub.Sdk.Navigation
{
    /// <summary>
    /// Specifies the contract for handling navigation events.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Handles post navigation functionality.
        /// </summary>
        /// <param name="e">The navigation event arguments.</param>
        void HandleNavigatedTo(NavigatedToEventArgs e);

        /// <summary>
        /// Handles pre navigation functionality.
        /// </summary>
        /// <param name="e">The navigation event arguments.</param>
        void HandleNavigatingFrom(NavigatingFromEventArgs e);
    }
}
