/*
 * Resolves the policy apply order in three tiers: the PolicyApplyOrder agent setting, parsed as a
 * PolicyApplyOrder enum value; failing that, a policyapplyorder value read from a registry subkey;
 * failing both, ProfilesFirst. Any exception from the settings lookup or the registry read is
 * logged and also yields ProfilesFirst, so callers always get a value.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using Core.Business;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using System;

namespace VELVEREN.Win32.BaselineGPO.ConflictResolution;

public class PolicyApplyOrderHelper : IPolicyApplyOrderHelper
{
    private readonly IAgentSettingBusiness agentSettingBusiness;
    private readonly IRegistryManager registryManager;
    private readonly ILogger<PolicyApplyOrderHelper> logger;

    public PolicyApplyOrderHelper(
        IAgentSettingBusiness agentSettingBusiness,
        IRegistryManager registryManager,
        ILogger<PolicyApplyOrderHelper> logger)
    {
        this.agentSettingBusiness = agentSettingBusiness;
        this.registryManager = registryManager;
        this.logger = logger;
    }

    public async Task<PolicyApplyOrder> GetApplyPolicyOrderAsync()
    {
        try
        {
            var policyOrder = await GetPolicyOrderFromAgentSettingsAsync().ConfigureAwait(false);
            // Enum.TryParse takes a case-sensitive member name or numeric text; anything else,
            // including a missing setting, falls through to the registry.
            if (Enum.TryParse<PolicyApplyOrder>(policyOrder, out PolicyApplyOrder policyApplyOrder))
            {
                return policyApplyOrder;
            }
            else
            {
                logger.LogWarning("Policy apply order not found in agent settings {policyOrder}. Checking registry", policyOrder);
                PolicyApplyOrder? applyOrderFromRegistry = GetPolicyOrderFromRegistry();

                // A null here means the subkey or value was absent or did not parse, so control
                // drops to the ProfilesFirst default below.
                if (applyOrderFromRegistry != null)
                {
                    return applyOrderFromRegistry.Value;
                }
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error getting policy order from agent settings and registry. Defaulting to ProfilesFirst.");
        }
        return PolicyApplyOrder.ProfilesFirst;
    }

    /// <summary>
    /// Returns null rather than a default so the caller can tell an absent or unparsable registry
    /// value from a real choice; both opened keys are disposed on return.
    /// </summary>
    private PolicyApplyOrder? GetPolicyOrderFromRegistry()
    {
        using RegistryKey hklm = registryManager.OpenBaseKey();
        using RegistryKey? chromeRegistryKey = registryManager.OpenSubKey(hklm, "SOFTWARE\\LANVAREN\\ReapplyBaseline\\");

        if (chromeRegistryKey != null && Enum.TryParse<PolicyApplyOrder>(Convert.ToString(registryManager.GetValue(chromeRegistryKey, "policyapplyorder")), out PolicyApplyOrder policyApplyOrder))
        {
            return policyApplyOrder;
        }

        return null;
    }

    private async Task<string> GetPolicyOrderFromAgentSettingsAsync()
    {
        return await agentSettingBusiness.GetSettingAsync("PolicyApplyOrder", string.Empty).ConfigureAwait(false);
    }
}
