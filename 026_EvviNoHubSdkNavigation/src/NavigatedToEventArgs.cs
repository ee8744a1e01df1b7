namespace EvviNo.Hub.Sdk.Navigation
{
    using System;

    /// <summary>
    /// Arguments used for the NavigatedTo event.
    /// </summary>
    public class NavigatedToEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the content being navigated to.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets or sets the Uniform Resource Identifier (URI) of the content being navigated to.
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// Gets or sets the type of instance being navigated to. (e.g. Page).
        /// </summary>
        public Type PageType { get; set; }

        /// <summary>
        /// Gets or sets the type of navigation taking place.
        /// </summary>
        public NavigationType NavigationType { get; set; }

        /// <summary>
        /// Gets a value representing where the navigation was initialized from. The navigation can be initliazed directly by
        /// calling Frame.Navigate or indirectly through other mechanisms such as navigating back to a page in the journal.
        /// </summary>
        public bool IsNavigationInitiator { get; }

        /// <summary>
        /// Gets or sets the parameters to pass to the NavigatedTo event.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatedToEventArgs"/> class.
        /// </summary>
        /// <param name="content">The content the application is navigating to.</param>
        /// <param name="uri">The Uniform Resource Identifier (URI) of the content being navigated to.</param>
        /// <param name="navigationType">The type of navigation that is taking place (Back, Forward, New, or Unknown).</param>
        /// <param name="isNavigationInitiator">Whether or not this application is the initiator of the navigation.</param>
        /// <param name="parameter">The parameters to pass to the NavigatedTo event.</param>
        public NavigatedToEventArgs(object content, Uri uri, NavigationType navigationType = NavigationType.New, bool isNavigationInitiator = true, object parameter = null)
        {
            // This overload sets Uri and leaves PageType null. Handlers must check whichever of
            // the two properties the caller's overload supplied.
            this.Content = content;
            // Uri has a private setter, so this constructor is the only place it is ever assigned.
            this.Uri = uri;
            this.NavigationType = navigationType;
            // IsNavigationInitiator has no setter, so the value fixed here cannot change after
            // construction.
            this.IsNavigationInitiator = isNavigationInitiator;
            this.Parameter = parameter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatedToEventArgs"/> class.
        /// </summary>
        /// <param name="content">The content the application is navigating to.</param>
        /// <param name="pageType">The type the application is navigating to.</param>
        /// <param name="navigationType">The type of navigation that is taking place (Back, Forward, New, or Unknown).</param>
        /// <param name="isNavigationInitiator">Whether or not this application is the initiator of the navigation.</param>
        /// <param name="parameter">The parameters to pass to the NavigatedTo event.</param>
        public NavigatedToEventArgs(object content, Type pageType, NavigationType navigationType = NavigationType.New, bool isNavigationInitiator = true, object parameter = null)
        {
            // This overload sets PageType and leaves Uri null, since Uri can only be set by the
            // other constructor.
            this.Content = content;
            this.PageType = pageType;
            // With the defaults, a caller passing only content and a page type gets a New
            // navigation that this application initiated, with no parameter.
            this.NavigationType = navigationType;
            this.IsNavigationInitiator = isNavigationInitiator;
            this.Parameter = parameter;
        }
    }
}
