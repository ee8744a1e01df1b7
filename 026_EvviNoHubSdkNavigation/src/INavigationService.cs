namespace EvviNo.Hub.Sdk.Navigation
{
    /// <summary>
    /// Defines the contract for a <see cref="INavigationService"/> service.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Gets a value specifying if the user can navigate back.
        /// </summary>
        bool CanGoBack { get;  }

        /// <summary>
        /// Navigates back to the previous item in the back stack.
        /// </summary>
        void GoBack();

        /// <summary>
        /// Navigates to the specified item.
        /// </summary>
        /// <param name="navigableItem">Instance to navigate to.</param>
        /// <param name="navigationArgument">Arguments to pass to the <see cref="INavigationAware"/> handler.</param>
        void Navigate(NavigableItemsEnumeration navigableItem, object navigationArgument = null);
    }
}
