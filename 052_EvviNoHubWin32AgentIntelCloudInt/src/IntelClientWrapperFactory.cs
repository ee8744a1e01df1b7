using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Utilities.FeatureHelper;
using IRegistryManager = VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager;

namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// Creates the Intel client wrapper: the registry-backed mock while the device-management mock is switched on, the Intel client library otherwise.
    /// </summary>
    public class IntelClientWrapperFactory : IIntelClientWrapperFactory
    {
        private readonly IFeatureHelperInternal featureHelper;

        private readonly IRegistryManager registryManager;

        private readonly ILoggerFactory loggerFactory;

        public IntelClientWrapperFactory(IFeatureHelperInternal featureHelper, IRegistryManager registryManager, ILoggerFactory loggerFactory)
        {
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(loggerFactory, nameof(loggerFactory));
            this.featureHelper = featureHelper;
            this.registryManager = registryManager;
            this.loggerFactory = loggerFactory;
        }

        public IIntelClientWrapper CreateIntelClientWrapper()
        {
            if (this.featureHelper.GetFeatureKeyValue(FeatureConstant.MockDeviceManagement, false))
            {
                return new IntelClientMockWrapper(this.loggerFactory.CreateLogger<IntelClientMockWrapper>(), this.registryManager);
            }

            return new IntelClientWrapper(this.loggerFactory.CreateLogger<IntelClientWrapper>());
        }
    }
}
