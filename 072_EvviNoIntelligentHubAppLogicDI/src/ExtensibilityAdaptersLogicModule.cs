/*
 * Registers the privacy details page configuration, privacy settings and privacy navigation
 * service as singletons, so every consumer shares one instance of each.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Services;

namespace EvviNo.IntelligentHub.App.Logic.DI
{
    public static class ExtensibilityAdaptersLogicModule
    {
        public static void RegisterExtensibilityAdaptersLogicTypes(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IPrivacyDetailsPageConfig, PrivacyDetailsPageConfig>();
            serviceCollection.AddSingleton<IPrivacySettings, PrivacySettings>();
            serviceCollection.AddSingleton<IGdprNavigationService, GdprNavigationService>();
        }
    }
}
