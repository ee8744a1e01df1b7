/*
 * Wraps a WinUI Frame for navigation and forwards its navigation events to the displayed page's
 * data context. The frame comes from the constructor or, when none is connected, is fetched lazily
 * from the current window's content, and every read of NavigatingFrame goes through that lookup.
 * While a frame is connected, Navigating becomes HandleNavigatingFrom and Navigated becomes
 * HandleNavigatedTo on a page data context that implements INavigationAware. Dispose only detaches
 * both handlers.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    internal class Navigator : IDisposable
    {
        private bool disposed;
        private Frame frame;

        /// <summary>
        /// Leaves the frame unset, so the first use of NavigatingFrame connects to the window's
        /// root content.
        /// </summary>
        public Navigator()
        {
        }

        public Navigator(Frame frame)
        {
            Validator.ValidateObject(frame, nameof(frame));
            this.NavigatingFrame = frame;
        }

        public bool CanGoBack => this.NavigatingFrame.CanGoBack;

        private Frame NavigatingFrame
        {
            get => GetFrame();
            // Setting goes through ConnectFrame, which first detaches the handlers from any
            // previous frame.
            set => ConnectFrame(value);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void GoBack()
        {
            this.NavigatingFrame.GoBack();
        }

        public void Navigate(Type type, object parameter, NavigationTransitionInfo navigationTransitionInfo)
        {
            this.NavigatingFrame.Navigate(type, parameter, navigationTransitionInfo);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Detaching stops notifications to data contexts; a later call through NavigatingFrame
            // would connect again through GetFrame.
            this.DisconnectFromFrame();
            this.disposed = true;
        }

        private static NavigationType GetNavigationType(Microsoft.UI.Xaml.Navigation.NavigationMode mode)
        {
            switch (mode)
            {
                case Microsoft.UI.Xaml.Navigation.NavigationMode.Back:
                    return NavigationType.Back;
                case Microsoft.UI.Xaml.Navigation.NavigationMode.Forward:
                    return NavigationType.Forward;
                case Microsoft.UI.Xaml.Navigation.NavigationMode.New:
                    return NavigationType.New;
                case Microsoft.UI.Xaml.Navigation.NavigationMode.Refresh:
                    return NavigationType.Refresh;
                // Any mode without a matching NavigationType maps to Undefined.
                default:
                    return NavigationType.Undefined;
            }
        }

        private static void ProcessDataContext<TEventArgs>(object dataContext, TEventArgs e, Action<INavigationAware, TEventArgs> notifyAction)
        {
            if (dataContext is INavigationAware navigationAware)
            {
                notifyAction(navigationAware, e);
            }
        }

        private void ConnectFrame(Frame newFrame)
        {
            this.DisconnectFromFrame();

            this.frame = newFrame;
            if (this.frame != null)
            {
                // reconnect frame
                this.frame.Navigating -= this.HandleNavigating;
                this.frame.Navigating += this.HandleNavigating;

                // reconnect frame
                this.frame.Navigated -= this.HandleNavigated;
                this.frame.Navigated += this.HandleNavigated;
            }
        }

        private void DisconnectFromFrame()
        {
            if (this.frame == null)
            {
                return;
            }

            this.frame.Navigating -= this.HandleNavigating;
            this.frame.Navigated -= this.HandleNavigated;
            this.frame = null;
        }

        private object GetContentDataContext() => this.GetFrame().Content is FrameworkElement frameworkElement ? frameworkElement.DataContext : null;

        private Frame GetFrame()
        {
            if (this.frame == null)
            {
                // The window's content is cast to Frame, so this throws when that content is some
                // other type, and a null window or content leaves the result null.
                this.ConnectFrame((Frame)Microsoft.UI.Xaml.Window.Current?.Content);
            }

            return this.frame;
        }

        private void HandleNavigated(object sender, NavigationEventArgs e)
        {
            var frame = this.GetFrame();
            // Events for a page other than the frame's current page are ignored, so only the page
            // now displayed is notified.
            if (e.SourcePageType != frame.CurrentSourcePageType)
            {
                return;
            }

            _ = this.GetContentDataContext();

            // Navigated is raised after the frame's Content has changed, so this reaches the data
            // context of the page just shown.
            this.ProcessDataContext(e, (navigationAware, eventArgs) =>
            {
                var navigationType = GetNavigationType(eventArgs.NavigationMode);
                var navigatedToEventArgs = new NavigatedToEventArgs(eventArgs.Content, eventArgs.SourcePageType, navigationType, true, e.Parameter);

                navigationAware.HandleNavigatedTo(navigatedToEventArgs);
            });
        }

        private void HandleNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigations get no navigating-from notification.
            if (e.NavigationMode == Microsoft.UI.Xaml.Navigation.NavigationMode.Back)
            {
                return;
            }

            // Navigating is raised before Content changes, so this notifies the page being left.
            // It is skipped if Cancel is already set, and the original event args travel inside
            // the NavigatingFromEventArgs.
            this.ProcessDataContext(e, (navigationAware, eventArgs) =>
            {
                if (eventArgs.Cancel)
                {
                    return;
                }

                var navigationType = GetNavigationType(e.NavigationMode);
                var navigatedFromEventArgs = new NavigatingFromEventArgs(e.SourcePageType, navigationType, true, true, e.Parameter, e);

                navigationAware.HandleNavigatingFrom(navigatedFromEventArgs);
            });
        }

        private void ProcessDataContext<TEventArgs>(TEventArgs e, Action<INavigationAware, TEventArgs> notifyAction)
        {
            var dataContext = this.GetContentDataContext();
            // Content that is not a FrameworkElement, or that has no data context, is skipped.
            if (dataContext == null)
            {
                return;
            }
            ProcessDataContext(dataContext, e, notifyAction);
        }
    }
}
