using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Drives page navigation in the main frame through a Navigator; Init must be called before
    /// CanGoBack or GoBack.
    /// </summary>
    public class NavigationService : INavigationService, IDisposable
    {
        private Navigator navigator;

        public bool CanGoBack => this.navigator.CanGoBack;

        /// <summary>
        /// Gets or sets the navigation animation transition.
        /// </summary>
        public NavigationTransitionInfo NavigationTransitionInfo { get; set; }

        /// <summary>
        /// Throws if Init has not been called, because navigator is null.
        /// </summary>
        public void GoBack()
        {
            this.navigator.GoBack();
        }

        /// <summary>
        /// Initialize the navigation service with the application's main frame.
        /// </summary>
        /// <param name="frame">The application's main frame.</param>
        /// <param name="navigationTransitionInfo">An instance of <see cref="NavigationTransitionInfo"/>.</param>
        public void Init(Frame frame, NavigationTransitionInfo navigationTransitionInfo)
        {
            this.navigator = new Navigator(frame);
            this.NavigationTransitionInfo = navigationTransitionInfo;
        }

        /// <summary>
        /// Navigates given the navigable item and optionally an object to pass as the navigation argument.
        /// </summary>
        /// <param name="navigableItem">An instance of <see cref="NavigableItemsEnumeration"/> whose Page Type we use</param>
        /// <param name="navigationArgument">An optional object to pass as the navigation argument.</param>
        public virtual void Navigate(NavigableItemsEnumeration navigableItem, object navigationArgument = null)
        {
            if (navigableItem != null)
            {
                if (navigableItem.PageAction != null)
                {
                    navigableItem.PageAction(navigableItem.PageType, navigationArgument);
                }
                else
                {
                    this.Navigate(navigableItem.PageType, navigationArgument);
                }
            }
        }

        private bool disposedValue;

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: the navigator is disposed only once, and only when called from
        /// Dispose, not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.navigator?.Dispose();
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Does nothing before Init, since navigator is still null.
        /// </summary>
        private void Navigate(Type type, object parameter)
        {
            this.navigator?.Navigate(type, parameter, this.NavigationTransitionInfo);
        }
    }
}
