/*
 * A WinUI tile control that shows one catalog entitlement and turns its button clicks into public
 * events for the host page. The Entitlement dependency property holds the item that every click
 * event carries to its subscribers. DisplayMode picks a visual state named after the enum value
 * plus "Mode", so the XAML states must be named to match each enum member. The state is applied
 * without transitions when the control loads, and with transitions on each later change.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;


namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class AppTile : UserControl
    {
        public AppDisplayOrder DisplayMode
        {
            get { return (AppDisplayOrder)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// Defaults to List, so a tile whose DisplayMode is never set should show the "ListMode"
        /// state; the change callback alone would not apply it, because it runs only when the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register(
                nameof(DisplayMode),          // Property name
                typeof(AppDisplayOrder),        // Property type
                typeof(AppTile),
                new PropertyMetadata(AppDisplayOrder.List, OnDisplayModeChanged));

        public AppTile()
        {
            this.InitializeComponent();
            // Applies the state for the current DisplayMode once the control is loaded, which
            // covers the List default and any value set before loading.
            this.Loaded += (s, e) =>
            {

                VisualStateManager.GoToState(this, $"{DisplayMode}Mode", false);
            };

        }

        /// <summary>
        /// Switches with transitions so a layout change made after loading animates; for example,
        /// setting DisplayMode back to List goes to "ListMode".
        /// </summary>
        private static void OnDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AppTile control)
            {
                var mode = (AppDisplayOrder)e.NewValue;
                VisualStateManager.GoToState(control, $"{mode}Mode", true);
            }
        }

        public EntitlementTile Entitlement
        {
            get => (EntitlementTile)GetValue(EntitlementProperty);
            set => SetValue(EntitlementProperty, value);
        }

        /// <summary>
        /// Defaults to null, so a click before an entitlement is bound sends null to subscribers.
        /// </summary>
        public static readonly DependencyProperty EntitlementProperty =
            DependencyProperty.Register(
                nameof(Entitlement),
                typeof(EntitlementTile),
                typeof(AppTile),
                new PropertyMetadata(null));
        // Events

        // Install Button
        public event EventHandler<EntitlementTile> InstallClicked;
        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            // The ?. skips the call when no handler is attached.
            InstallClicked?.Invoke(this, Entitlement);
        }

        // Uninstall Button
        public event EventHandler<EntitlementTile> UninstallClicked;
        private void UnInstallButton_Click(object sender, RoutedEventArgs e)
        {
            UninstallClicked?.Invoke(this, Entitlement);
        }

        // Request Button
        public event EventHandler<EntitlementTile> RequestClicked;
        private void RequestButton_Click(object sender, RoutedEventArgs e)
        {
            RequestClicked?.Invoke(this, Entitlement);
        }

        // Favorite Button
        public event EventHandler<EntitlementTile> ToggleFavoriteClicked;
        private void ToggleFavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleFavoriteClicked?.Invoke(this, Entitlement);
        }

        // App Launch
        public event EventHandler<EntitlementTile> AppLaunchClicked;
        private void AppLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            AppLaunchClicked?.Invoke(this, Entitlement);
        }

        //Horizon Launch
        public event EventHandler<HorizonLaunchEventArgs> HorizonLaunchClicked;
        /// <summary>
        /// Both Horizon buttons raise this one event and differ only in LaunchType, "BROWSER" here
        /// and "NATIVE" for the client button, so a single handler can choose the launch route.
        /// </summary>
        private void HorizonLaunchFromBrowser_Click(object sender, RoutedEventArgs e)
        {
            HorizonLaunchClicked?.Invoke(this, new HorizonLaunchEventArgs()
            {
                Entitlement = Entitlement,
                LaunchType = "BROWSER"
            });
        }

        private void HorizonLaunchFromClient_Click(object sender, RoutedEventArgs e)
        {
            HorizonLaunchClicked?.Invoke(this, new HorizonLaunchEventArgs()
            {
                Entitlement = Entitlement,
                LaunchType = "NATIVE"
            });
        }



        // Go To App Detail
        public event EventHandler<EntitlementTile> GoToAppDetailClicked;
        private void GoToAppDetail_Click(object sender, RoutedEventArgs e)
        {
            GoToAppDetailClicked?.Invoke(this, Entitlement);
        }
    }
}
