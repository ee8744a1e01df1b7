/*
 * Picks the target resolver for a request's device type. Exact platform strings map to the Windows
 * RT, macOS, Android, Windows Mobile or iOS resolver, and any other non-empty type maps to the
 * default resolver. Resolvers are obtained by invoking the injected delegates on each call. The
 * Android resolver is also given the request's Android enrollment target before it is returned.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class TargetResolverFactory : ITargetResolverFactory
    {
        private const string TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM = "Target Resolver not defined for the platform.";

        /// <summary>
        /// These fields hold delegates, not resolver instances; what each invocation returns is
        /// decided by whoever supplies them.
        /// </summary>
        private readonly Func<WinRtTargetResolver> winRtTargetResolver;
        private readonly Func<MacOsTargetResolver> macOsTargetResolver;
        private readonly Func<AndroidTargetResolver> androidTargetResolver;
        private readonly Func<WinMoTargetResolver> winMoTargetResolver;
        private readonly Func<IosTargetResolver> iosTargetResolver;
        private readonly Func<DefaultTargetResolver> defaultTargetResolver;

        public TargetResolverFactory(
            Func<WinRtTargetResolver> winRtTargetResolver,
            Func<MacOsTargetResolver> macOsTargetResolver,
            Func<AndroidTargetResolver> androidTargetResolver,
            Func<WinMoTargetResolver> winMoTargetResolver,
            Func<IosTargetResolver> iosTargetResolver,
            Func<DefaultTargetResolver> defaultTargetResolver)
        {
            this.winRtTargetResolver = winRtTargetResolver;
            this.macOsTargetResolver = macOsTargetResolver;
            this.androidTargetResolver = androidTargetResolver;
            this.winMoTargetResolver = winMoTargetResolver;
            this.iosTargetResolver = iosTargetResolver;
            this.defaultTargetResolver = defaultTargetResolver;
        }

        public ITargetResolver GetInstance(DeviceEntitlementsRequest deviceEntitlementsRequest)
        {
            Ensure.That(deviceEntitlementsRequest, "deviceEntitlementsRequest").IsNotNull();
            var platform = deviceEntitlementsRequest.DeviceType!;
            // A null, empty or "UNKNOWN" device type, in any casing, has no resolver and throws.
            if (string.IsNullOrEmpty(platform) || platform.EqualsIgnoreCase("UNKNOWN"))
            {
                throw new NotImplementedException(TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM);
            }

            // Matching here is case-sensitive, unlike the UNKNOWN check: "android" in lower case
            // falls to the default resolver, not the Android one.
            switch (platform)
            {
                case "WIN_RT":
                    return winRtTargetResolver.Invoke();
                case "APPLE_OS_X":
                    return macOsTargetResolver.Invoke();
                case "ANDROID":
                    var androidTargetResolver = this.androidTargetResolver.Invoke();
                    // The request's Android enrollment target is copied onto the resolver before
                    // it is handed out.
                    androidTargetResolver.AndroidDeviceEnrollmentType = deviceEntitlementsRequest.AndroidEnrollmentTarget;
                    return androidTargetResolver;
                case "WINDOWS_MOBILE":
                    return winMoTargetResolver.Invoke();
                case "APPLE":
                    return iosTargetResolver.Invoke();
                default:
                    return defaultTargetResolver.Invoke();
            }
        }
    }
}
