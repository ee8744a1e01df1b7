/*
 * Wires up the notifications module in two phases. First, an extension method adds its handler and
 * dialog services to the container as transients. Then RegisterServiceBehaviors runs against the
 * built provider, creates navigation experiences for the notification, people and support pages,
 * and registers them with the experience manager. Finally it starts a background task that makes
 * sure the notification image and attachment folders exist under the app's local folder and saves
 * their paths in the app settings.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Windows.Storage;
using EvviNo.Hub.Sdk.Threading;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.App.WinUI.Views.Native;
using EvviNo.IntelligentHub.App.WinUI.Views.WebViews;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration;

public static class NotificationsModule
{
    public static void RegisterNotificationsModuleTypes(this IServiceCollection serviceCollection)
    {
        RegisterTypes(serviceCollection);
    }

    private static void RegisterTypes(IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<INotificationHandler, NotificationHandler>();
        serviceCollection.AddTransient<IRawNotificationHandlerFactory, RawNotificationHandlerFactory>();
        serviceCollection.AddTransient<IRawNotificationHandler, GreenBoxRawNotificationHandler>();
        serviceCollection.AddTransient<IPriorityNotificationDialogService, PriorityNotificationDialogService>();
        serviceCollection.AddTransient<IToastNotificationHandler, ToastNotificationHandler>();
        serviceCollection.AddTransient<IBackgroundTaskService, BackgroundTaskService>();
    }

    /// <summary>
    /// Needs a built provider holding IHubNavigationService, IExperienceManager and IAppSettings.
    /// GetService returns null for a missing service, which surfaces as a NullReferenceException on
    /// the experience manager, or as a logged critical error inside the task for the settings.
    /// </summary>
    public static void RegisterServiceBehaviors(IServiceProvider provider, ILogger logger)
    {
        var hubNavigationService = provider.GetService<IHubNavigationService>();
        // Each experience is stored in a static HubExperiences field first, because the
        // registrations below read its Name back from that field; changing the order would
        // register null.
        HubExperiences.GbNotificationsPage = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.
            Experience(typeof(GbNotificationsPage), hubNavigationService, "");
        HubExperiences.NotificationsPage = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.
            Experience(typeof(NotificationsPage), hubNavigationService, "");
        HubExperiences.GbPeoplePage = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.
            Experience(typeof(GbPeoplePage), hubNavigationService, "");
        HubExperiences.PeoplePage = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.
            Experience(typeof(PeoplePage), hubNavigationService, "");
        HubExperiences.GbSupportPage = new EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.
            Experience(typeof(GbSupportPage), hubNavigationService, "");

        IExperienceManager experienceManager = provider.GetService<IExperienceManager>();
        // Each of the five pages is registered under its own Name with ShowMenu set to true, so
        // all of them appear in the menu.
        experienceManager.RegisterExperience(HubExperiences.GbNotificationsPage.Name, new ExperienceMetadataKvp()
        {
            Experience = HubExperiences.GbNotificationsPage,
            Metadata = new ExperienceMetadata() { ShowMenu = true }
        });
        experienceManager.RegisterExperience(HubExperiences.NotificationsPage.Name, new ExperienceMetadataKvp()
        {
            Experience = HubExperiences.NotificationsPage,
            Metadata = new ExperienceMetadata() { ShowMenu = true }
        });
        experienceManager.RegisterExperience(HubExperiences.GbPeoplePage.Name, new ExperienceMetadataKvp()
        {
            Experience = HubExperiences.GbPeoplePage,
            Metadata = new ExperienceMetadata() { ShowMenu = true }
        });
        experienceManager.RegisterExperience(HubExperiences.GbSupportPage.Name, new ExperienceMetadataKvp()
        {
            Experience = HubExperiences.GbSupportPage,
            Metadata = new ExperienceMetadata() { ShowMenu = true }
        });
        experienceManager.RegisterExperience(HubExperiences.PeoplePage.Name, new ExperienceMetadataKvp()
        {
            Experience = HubExperiences.PeoplePage,
            Metadata = new ExperienceMetadata() { ShowMenu = true }
        });

        IAppSettings appSettings = provider.GetService<IAppSettings>();
        // The returned task is discarded, so this method returns before the folders exist, and
        // callers must not assume the two directory settings are filled in yet.
        _ = Task.Factory.StartNew(() =>
            {
                try
                {
                    // A folder is created only when its setting is null, empty or whitespace, so a
                    // path saved by an earlier run is kept. OpenIfExists makes a repeat call reuse
                    // the existing folder instead of failing.
                    if (string.IsNullOrWhiteSpace(appSettings.NotificationImageDir))
                    {
                        // AsyncHelper.RunSync wraps the asynchronous WinRT folder call so the task
                        // body can use the returned folder's Path directly.
                        var imagesFolder = AsyncHelper.RunSync(
                            async () => await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync(
                                "notificationImages", CreationCollisionOption.OpenIfExists));
                        appSettings.NotificationImageDir = imagesFolder.Path;
                    }

                    if (string.IsNullOrWhiteSpace(appSettings.NotificationAttachmentsDir))
                    {
                        var attachmentsFolder = AsyncHelper.RunSync(
                            async () => await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync(
                                "notificationAttachments", CreationCollisionOption.OpenIfExists));
                        appSettings.NotificationAttachmentsDir = attachmentsFolder.Path;
                    }
                }
                catch (Exception e)
                {
                    // One try covers both folders, so a failure on the image folder skips the
                    // attachments folder too. The exception is logged as critical with the method
                    // name as the message and is not rethrown, so it never reaches the caller.
                    logger.LogCritical(e, nameof(RegisterServiceBehaviors));
                }
            });
    }
}
