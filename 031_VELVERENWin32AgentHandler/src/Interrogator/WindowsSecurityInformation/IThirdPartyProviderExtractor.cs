/*
 * Declares turning registry provider configurations into a read-only list of provider details.
 */
using VELVEREN.Win32.Agent.Entity;

using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    public interface IThirdPartyProviderExtractor
    {
        IReadOnlyList<ThirdPartyProviderDetails> GetThirdPartyProviderDetails(IEnumerable<ThirdPartyProviderRegistryConfig> providerConfigurations);
    }
}
