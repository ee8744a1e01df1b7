namespace EvviNo.Hub.Sdk.Navigation
{
    using System;

    /// <summary>
    /// Arguments used for the NavigatingFrom event.
    /// </summary>
    public class NavigatingFromEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of instance being navigated to. (e.g. Page).
        /// </summary>
        public Type SourcePageType { get; }

        /// <summary>
        /// Gets the type of navigation taking place.
        /// </summary>
        public NavigationType NavigationType { get; }

        /// <summary>
        /// Gets a value representing where the navigation was initialized from.
        /// </summary>
        public bool IsNavigationInitiator { get; }

        /// <summary>
        /// Gets a value specifying if the navigation can be cancelled.
        /// </summary>
        public bool IsCancelable { get; }

        /// <summary>
        /// Gets the parameters passed with the navigation.
        /// </summary>
        public object Parameter { get; }

        /// <summary>
        /// Gets the platform's own navigating event arguments, through which the navigation is cancelled.
        /// </summary>
        public object NavigatingEventArgs { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatingFromEventArgs"/> class.
        /// </summary>
        /// <param name="sourcePageType">The type the application is navigating to.</param>
        /// <param name="navigationType">The type of navigation that is taking place.</param>
        /// <param name="isNavigationInitiator">Whether or not this application is the initiator of the navigation.</param>
        /// <param name="isCancelable">Whether or not the navigation can be cancelled.</param>
        /// <param name="parameter">The parameters passed with the navigation.</param>
        /// <param name="navigatingEventArgs">The platform's own navigating event arguments.</param>
        public NavigatingFromEventArgs(Type sourcePageType, NavigationType navigationType, bool isNavigationInitiator, bool isCancelable, object parameter, object navigatingEventArgs)
        {
            this.SourcePageType = sourcePageType;
            this.NavigationType = navigationType;
            this.IsNavigationInitiator = isNavigationInitiator;
            this.IsCancelable = isCancelable;
            this.Parameter = parameter;
            this.NavigatingEventArgs = navigatingEventArgs;
        }
    }
}
