/*
 * Applies Windows Firewall settings from a profile entity that can arrive three ways: from a
 * provisioning characteristic, from stored settings looked up by profile group id, or as JSON in
 * an IPC request. Every install path funnels into InstallProfileFromEntity. That method switches
 * the firewall on or off for the private and public profiles through FirewallUtil. It sets
 * block-all and notification flags through the NetFwMgr local policy, and it can reset to Windows
 * defaults at the end. Uninstall returns Success without changing anything, and uninstall through
 * the user process is not supported.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Windows.SystemAndSecurity.Firewall;
using static VELVEREN.Windows.SystemAndSecurity.Firewall.FirewallConfiguration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using FirewallProfileType = VELVEREN.Windows.SystemAndSecurity.Firewall.FirewallProfileType;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
  public class FirewallProfileHandler : IProfileHandler
  {
    private readonly ILogger<FirewallProfileHandler> logger;
    private readonly IParserHelper parserHelper;
    private readonly IProfileHelper profileHelper;

    public FirewallProfileHandler(IParserHelper parserHelper, IProfileHelper profileHelper, ILogger<FirewallProfileHandler> logger)
    {
      this.parserHelper = parserHelper;
      this.profileHelper = profileHelper;
      this.logger = logger;
    }

    public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
    {
      try
      {
        var firewallProfileEntity = (FirewallProfileEntity)parserHelper.GetProfileEntity(characteristic);
        // The work is synchronous and is wrapped in a completed task; any exception, including a
        // failed cast, becomes a Fail result.
        return Task.FromResult(InstallProfileFromEntity(firewallProfileEntity));
      }
      catch (Exception e)
      {
        logger.LogError(e, $"Unable to install firewall profile.");
        return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail });
      }
    }

    public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
    {
      try
      {
        var profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
        var firewallProfileEntity = (FirewallProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.firewall", profileSettings);
        return InstallProfileFromEntity(firewallProfileEntity);
      }
      catch (Exception e)
      {
        logger.LogError(e, $"Unable to install firewall profile.");
        return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
      }
    }

    public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
    {
      try
      {
        // Parses the request object's string form as JSON; a null entity later throws on its first
        // field access, which this catch turns into Fail.
        var firewallProfileEntity =  JsonConvert.DeserializeObject<FirewallProfileEntity>(ipcProfileEntity.RequestObject.ToString());
        return Task.FromResult(InstallProfileFromEntity(firewallProfileEntity));
      }
      catch (Exception e)
      {
        logger.LogError(e, $"Unable to install firewall profile.");
        return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail });
      }
    }

    /// <summary>
    /// Reports Success without reverting any firewall setting.
    /// </summary>
    public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
    {
      return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
    }

    public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
    {
      return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success });
    }

    public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Each setting is a string. Only values that bool.TryParse accepts are applied, so "True"
    /// applies true, while "yes" or an empty string leaves that setting as it is. A null setting
    /// throws in ToLowerInvariant, and the caller's catch turns that into Fail.
    /// </summary>
    private ExecutionResult InstallProfileFromEntity(FirewallProfileEntity firewallProfileEntity)
    {
      logger.LogDebug($"Installing Firewall Profile from Entity.");
      // A new firewall manager is created for every call, and its local policy is read again for
      // each profile setting below.
      INetFwMgr fwMgr = new NetFwMgr();
      var firewallUtil = FirewallUtil.Create();

      if (bool.TryParse(firewallProfileEntity.EnableFirewallForPrivateNetwork.ToLowerInvariant(), out var enableFirewallSetting))
      {
        firewallUtil.UpdateStatus(FirewallProfileType.Private, enableFirewallSetting);
        logger.LogDebug("Enable windows firewall for private network {enableFirewallSetting}", enableFirewallSetting);
      }

      // Reuses the same out variable; each TryParse overwrites it before it is read.
      if (bool.TryParse(firewallProfileEntity.EnableFirewallForPublicNetwork.ToLowerInvariant(), out enableFirewallSetting))
      {
        firewallUtil.UpdateStatus(FirewallProfileType.Public, enableFirewallSetting);
        logger.LogDebug("Windows firewall for public network: {enableFirewallSetting}", enableFirewallSetting);
      }

      if (bool.TryParse(firewallProfileEntity.BlockAllConnectionsToAllAppsForPrivateNetwork.ToLowerInvariant(), out enableFirewallSetting))
      {
        // Setting ExceptionsNotAllowed to true blocks all incoming connections for the profile,
        // including allowed apps.
        fwMgr.LocalPolicy.GetProfileByType(Windows.SystemAndSecurity.Firewall.FirewallConfiguration.FirewallProfileType.Private)
          .ExceptionsNotAllowed = enableFirewallSetting;
        logger.LogDebug("Block connections to all apps in private network: {enableFirewallSetting}", enableFirewallSetting);
      }

      if (bool.TryParse(firewallProfileEntity.NotifyUserWhenFirewallBlocksNewAppForPrivateNetwork.ToLowerInvariant(),
        out enableFirewallSetting))
      {
        // The entity says "notify", but the API flag says "disabled", so the value is inverted:
        // "true" sets NotificationsDisabled to false.
        fwMgr.LocalPolicy.GetProfileByType(Windows.SystemAndSecurity.Firewall.FirewallConfiguration.FirewallProfileType.Private)
          .NotificationsDisabled = !enableFirewallSetting;
        logger.LogDebug("Enable windows firewall notifications for private network: {enableFirewallSetting}", enableFirewallSetting);
      }

      if (bool.TryParse(firewallProfileEntity.BlockAllConnectionsToAllAppsForPublicNetwork.ToLowerInvariant(), out enableFirewallSetting))
      {
        fwMgr.LocalPolicy.GetProfileByType(Windows.SystemAndSecurity.Firewall.FirewallConfiguration.FirewallProfileType.Public)
          .ExceptionsNotAllowed = enableFirewallSetting;
        logger.LogDebug("Block connections to all apps in public network: {enableFirewallSetting}", enableFirewallSetting);
      }

      if (bool.TryParse(firewallProfileEntity.NotifyUserWhenFirewallBlocksNewAppForPublicNetwork.ToLowerInvariant(),
        out enableFirewallSetting))
      {
        fwMgr.LocalPolicy.GetProfileByType(Windows.SystemAndSecurity.Firewall.FirewallConfiguration.FirewallProfileType.Public)
          .NotificationsDisabled = !enableFirewallSetting;
        logger.LogDebug("Enable windows firewall notifications for public network: {enableFirewallSetting}", enableFirewallSetting);
      }

      // Runs after all individual settings, so the reset to Windows defaults applies over them;
      // the match is exact after lowercasing, so "TRUE" matches but " true" does not.
      if (firewallProfileEntity.UseWindowsRecommendedSettings.ToLowerInvariant().Equals("true"))
      {
        fwMgr.RestoreDefaults();
        logger.LogDebug("Use windows recommended firewall settings");
      }

      // Returns Success even when every setting was skipped as unparseable.
      return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
    }
  }
}
