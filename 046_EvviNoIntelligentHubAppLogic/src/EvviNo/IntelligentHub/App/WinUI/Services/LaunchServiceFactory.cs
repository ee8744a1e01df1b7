/*
 * Maps a catalog tile, or a launch-client name, to a launch service resolved from the
 * dependency-injection container by string key. The tile overload checks the tile type first, then
 * the package, ThinApp and Citrix flags, then native non-ThinApp apps. Anything left falls through
 * to the launch-client overload, which serves only Horizon apps. A key with no registration gives
 * null from GetKeyedService, and so does a non-Horizon tile reaching the last step.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Validation;
using System;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class LaunchServiceFactory : ILaunchServiceFactory
    {
        private readonly IServiceProvider serviceProvider;

        public LaunchServiceFactory(IServiceProvider serviceProvider)
        {
            Validator.ValidateObject(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        public ILaunchService GetLaunchService(EntitlementTile entitlementTile)
        {
            Validator.ValidateObject(entitlementTile, nameof(entitlementTile));

            // Matching is case-sensitive, so a type of "web" skips the direct keys and goes on to
            // the flag checks.
            switch (entitlementTile.Type)
            {
                case "WEB":
                case "ANYAPP":
                case "OKTA":
                case "LOCAL":
                    return serviceProvider.GetKeyedService<ILaunchService>(entitlementTile.Type);
                default:
                    {
                        // Flag order decides ties: a tile marked both as a ThinApp package and as
                        // a Citrix app gets THINAPPPACKAGE.
                        if (entitlementTile.ThinappPackage)
                        {
                            return serviceProvider.GetKeyedService<ILaunchService>("THINAPPPACKAGE");
                        }
                        if (entitlementTile.ThinApp)
                        {
                            return serviceProvider.GetKeyedService<ILaunchService>("THINAPP");
                        }
                        if (entitlementTile.IsCitrixApp)
                        {
                            return serviceProvider.GetKeyedService<ILaunchService>("CITRIX");
                        }

                        if (entitlementTile.Type == "NATIVE" && entitlementTile.SubType != "THINAPP")
                        {
                            // The key is built by concatenation, giving "NATIVEAppLaunchService".
                            return serviceProvider.GetKeyedService<ILaunchService>(entitlementTile.Type + "AppLaunchService");
                        }
                        // Example: a NATIVE tile with SubType THINAPP and no flags lands here and
                        // gets null unless IsHorizonApp is set.
                        return GetLaunchService(entitlementTile, entitlementTile.DefaultLaunchClient);
                    }
            }
        }

        public ILaunchService GetLaunchService(EntitlementTile entitlementTile, string launchClient)
        {
            Validator.ValidateObject(entitlementTile, nameof(entitlementTile));

            if (entitlementTile.IsHorizonApp)
            {
                // If no client info 
                if (string.IsNullOrEmpty(launchClient))
                {
                    // A missing client defaults to "NATIVE", the launchType that
                    // HorizonClientLaunchService sets.
                    launchClient = "NATIVE";
                }
                return serviceProvider.GetKeyedService<ILaunchService>(launchClient);
            }
            return null;
        }

        public IVirtualLaunchService GetLaunchService(string launchClient)
        {
            // The tile is not checked here; the given key goes straight to the container.
            return serviceProvider.GetKeyedService<IVirtualLaunchService>(launchClient);
        }

        public IWeblinkLaunchService GetWeblinkLaunchService()
        {
            var weblinkLaunchService = serviceProvider.GetKeyedService<IWeblinkLaunchService>("Weblinks");
            return weblinkLaunchService;
        }
    }
}
