/*
 * Turns shell-level messenger events into menu updates, page navigation, branding and background
 * service startup for the main window. The constructor checks its dependencies and registers seven
 * message handlers with this instance as the recipient. Dispose unregisters all of them, so the
 * handlers stay live until Dispose runs. Services are resolved from the provider each time an
 * event is handled. The app settings are cached in a field the first time the greenbox or menu
 * handler looks them up. Window_Closed can cancel a close and show a localized dialog when the
 * settings ask for it.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.Views.Common;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Events;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels;

/// <summary>
/// The view model for Hub main application page.
/// </summary>
public class AppShellPageViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Set by Dispose(bool) so that the messenger unregistration runs at most once.
    /// </summary>
    private bool isDisposed;
    /// <summary>
    /// Stays null until ToggleMenu or the greenbox-enabled branch fills it through ??=, and is
    /// reused after that; Window_Closed does its own lookup instead.
    /// </summary>
    private IAppSettings? applicationSettings;

    #region Constructors

    /// <summary>
    /// Every argument is passed to Validator before any field is set, and the handlers are
    /// registered right here, so messages can arrive as soon as construction ends.
    /// </summary>
    public AppShellPageViewModel(ILogger<AppShellPageViewModel> logger, IUIDispatcher dispatcher, IMessenger messenger, IMenuViewModel menuViewModel, IExperienceManager experienceManager, IServiceProvider provider)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(messenger, nameof(messenger));
        Validator.ValidateObject(menuViewModel, nameof(menuViewModel));
        Validator.ValidateObject(dispatcher, nameof(dispatcher));
        Validator.ValidateObject(experienceManager, nameof(experienceManager));
        Validator.ValidateObject(provider, nameof(provider));
        ExperienceManager = experienceManager;
        Logger = logger;
        UiDispatcher = dispatcher;
        Messenger = messenger;
        ServiceProvider = provider;
        MenuViewModel = menuViewModel;

        // TryRegister does not throw if this recipient is already registered for the message type.
        // The lambdas call members on the captured instance and ignore the recipient parameter.
        Messenger.TryRegister<AppShellPageViewModel, ToggleMainMenuEvent>(this, (obj, @event) =>
        {
            ToggleMenu(@event.Value);
        });

        Messenger.TryRegister<AppShellPageViewModel, GreenboxEnabledEvent>(this, (obj, @event) =>
        {
            HandleGreenboxEnabledEvent(@event.Value);
        });

        Messenger.TryRegister<AppShellPageViewModel, TenantCustomizationsChangedEvent>(this, (obj, @event) =>
        {
            TenantCustomizationsChanged(@event.Value);
        });

        Messenger.TryRegister<AppShellPageViewModel, VidmLoginEvent>(this, (obj, @event) =>
        {
            NavigateToVidmLoginPage();
        });

        Messenger.TryRegister<AppShellPageViewModel, PostEnrollmentOnboardingEvent>(this, (obj, @event) =>
        {
            NavigateToPostEnrollmentPage();
        });

        Messenger.TryRegister<AppShellPageViewModel, ApplyBrandingEvent>(this, (obj, @event) =>
        {
            ApplyBranding();
        });

        Messenger.TryRegister<AppShellPageViewModel, AccountDetailUpdatedEvent>(this, (that, accountUpdateEvent) =>
        {
            UpdateUserName();
        });
    }

    /// <summary>
    /// When enabled, it disposes the install monitor, then queues the menu refresh and landing
    /// navigation on the UI thread. After that it starts the monitors and notifications. When
    /// disabled, it shows the disabled page and calls WnsPushSubscriptionTimer instead.
    /// </summary>
    private void HandleGreenboxEnabledEvent(bool isGreenboxEnabled)
    {
        var notificationHandler = ServiceProvider.GetService<INotificationHandler>();
        if (isGreenboxEnabled)
        {
            applicationSettings ??= ServiceProvider.GetService<IAppSettings>();
            var installMonitorService = ServiceProvider.GetService<IAppInstallMonitorService>();
            installMonitorService?.Dispose();
            var entitlementService = ServiceProvider.GetService<IEntitlementService>();
            var entitlementStatusService = ServiceProvider.GetService<IEntitlementStatusService>();
            // The menu is rebuilt from the cached settings' TenantCustomizationResponse; the
            // null-forgiving operator relies on the ??= lookup above returning an instance.
            UiDispatcher.SafeAction(() =>
            {
                MenuViewModel.UpdateMenu(applicationSettings!.TenantCustomizationResponse);
                NavigateToLandingPage();
            });
            // This runs right after SafeAction is called, so the monitors may start before the
            // queued UI work has finished, depending on the dispatcher.
            StartBackgroundMonitors();
            notificationHandler.InitializeNotification();
        }
        else
        {
            // The enum member's name is used as the navigation key for the experience manager.
            UiDispatcher.SafeAction(() => ExperienceManager.Navigate(ExperienceView.GreenboxDisabledPage.ToString()));
            notificationHandler.WnsPushSubscriptionTimer();
        }
    }
    #endregion

    #region Properties

    public ILogger<AppShellPageViewModel> Logger { get; }

    public IMenuViewModel MenuViewModel { get; }

    private IExperienceManager ExperienceManager { get; }

    private IServiceProvider ServiceProvider { get; }

    public IMessenger Messenger { get; }

    #endregion

    #region Methods

    /// <summary>
    /// The requested state is overridden to hidden while greenbox is disabled: an event value of
    /// true with IsGreenboxEnabled false ends in ShowMenu(false), and a value of false is never
    /// turned into true.
    /// </summary>
    private void ToggleMenu(bool toggle)
    {
        applicationSettings ??= ServiceProvider.GetService<IAppSettings>();
        if (!applicationSettings!.IsGreenboxEnabled)
        {
            toggle = false;
        }
        MenuViewModel.ShowMenu(toggle);
    }

    private void UpdateUserName()
    {
        UiDispatcher.SafeAction(() =>
        {
            MenuViewModel.UpdateUserName();
        });
    }

    private IUIDispatcher UiDispatcher { get; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Both conditions must hold to block the close. With SuspendUiClose true but an empty reason,
    /// the window closes and the close is only logged.
    /// </summary>
    public void Window_Closed(WindowEventArgs args)
    {
        var applicationSettings = ServiceProvider.GetService<IAppSettings>();
        if (applicationSettings?.SuspendUiClose == true && !string.IsNullOrEmpty(applicationSettings.SuspendUiReason))
        {
            // Marking the WinUI close event as handled cancels the close, so the window stays open
            // behind the dialog.
            args.Handled = true;
            var resourceLoader = ServiceProvider.GetService<IResourceLoader>();
            var contentMessageDialogService = ServiceProvider.GetService<IContentMessageDialogService>();
            var contentMessageModel = new ContentMessageModel
            {
                Title = resourceLoader!.GetLocalizedString("CloseAppForUpgradeTitle/Text"),
                Content = resourceLoader!.GetLocalizedString(applicationSettings.SuspendUiReason),
                PrimaryButtonText = resourceLoader!.GetLocalizedString("Okay/Content")
            };
            contentMessageDialogService.ShowAsync(contentMessageModel);
        }
        else
        {
            Logger?.LogInformation("Closed by user.");
        }
    }

    /// <summary>
    /// The entitlements load is requested with false before any monitor starts; each
    /// IBackgroundMonitorService registered in the provider is then started in enumeration order.
    /// </summary>
    private void StartBackgroundMonitors()
    {
        Messenger.Send(new LoadEntitlementsEvent(false));

        var monitorServices = ServiceProvider.GetServices<IBackgroundMonitorService>();
        foreach (var service in monitorServices)
        {
            (service as IBackgroundMonitorService)?.Start();
        }
    }

    /// <summary>
    /// A null status passes a null customization to UpdateMenu. Notifications are initialized again
    /// on every change.
    /// </summary>
    private void TenantCustomizationsChanged(TenantCustomizationChangeStatus tenantCustomizationChangeStatus)
    {
        var featureCustomization = tenantCustomizationChangeStatus?.NewTenantCustomization;
        MenuViewModel.UpdateMenu(featureCustomization);
        var notificationHandler = ServiceProvider.GetService<INotificationHandler>();
        notificationHandler.InitializeNotification();
    }

    /// <summary>
    /// A second call returns early. Unregistering only on the disposing path detaches every handler
    /// the constructor registered.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (isDisposed)
        {
            return;
        }

        if (disposing)
        {
            Messenger.UnregisterAll(this);
        }

        isDisposed = true;
    }

    private void NavigateToLandingPage()
    {
        MenuViewModel.NavigateToLandingPage();
    }

    private void NavigateToVidmLoginPage()
    {
        ExperienceManager.Navigate(HubExperiences.VidmLoginPage.Name);
    }

    /// <summary>
    /// Requests the entitlements load with true before navigating to the onboarding page.
    /// StartBackgroundMonitors sends false for the same event.
    /// </summary>
    private void NavigateToPostEnrollmentPage()
    {
        var installMonitorService = ServiceProvider.GetService<IAppInstallMonitorService>();
        Messenger.Send(new LoadEntitlementsEvent(true));
        var entitlementService = ServiceProvider.GetService<IEntitlementService>();
        var entitlementStatusService = ServiceProvider.GetService<IEntitlementStatusService>();
        ExperienceManager.Navigate(HubExperiences.PostEnrollmentOnboardingPage.Name);
    }

    /// <summary>
    /// The branding service is resolved on the calling thread, but ApplyBranding itself runs
    /// through the UI dispatcher.
    /// </summary>
    private void ApplyBranding()
    {
        var hubUiBrandingService = ServiceProvider.GetService<IHubUiBrandingService>();
        UiDispatcher.SafeAction(() =>
        {
            hubUiBrandingService!.ApplyBranding();
        });
    }

    #endregion
}
