/*
 * Chooses which log processor to hand out. The "MultiPartLog" processor is resolved only when that
 * feature flag is enabled and the enrolled console server is compatible with 24.08.0.0. Otherwise
 * the "LegacyLogProcessor" registration is returned. Both implementations are looked up by key
 * from the injected service provider.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.Diagnostic.Business.LogProcessor
{
    public class LogProcessorFactory : ILogProcessorFactory
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        private readonly IServiceProvider serviceProvider;
        public LogProcessorFactory(IServiceProvider serviceProvider, IFeatureHelper featureHelper, IHelper helper)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(helper, nameof(helper));

            this.serviceProvider = serviceProvider;
            this.featureHelper = featureHelper;
            this.helper = helper;
        }

        public async Task<ILogProcessor> GetLogProcessorAsync()
        {
            var isFeatureEnabled = await featureHelper.IsFeatureEnabledAsync("MultiPartLog").ConfigureAwait(false);
            var isEnrolledConsoleServerCompatibleAsync = await helper.IsEnrolledConsoleServerCompatibleAsync("24.08.0.0").ConfigureAwait(false);
            // Both checks are awaited before this test, so the server-compatibility query is made
            // even when the feature flag is off.
            if (isFeatureEnabled && isEnrolledConsoleServerCompatibleAsync)
            {
                return serviceProvider.GetService<ILogProcessor>("MultiPartLogProcessor");
            }

            return serviceProvider.GetService<ILogProcessor>("LegacyLogProcessor");
        }
    }
}
