/*
 * Applies or removes ADMX policy settings for a profile, taking the profile either from a parsed
 * characteristic or from a stored profile group looked up by id. Each install and uninstall entry
 * point finds the settings text (InstallSettings or RemoveSettings) and a SYSTEM-or-not execution
 * context. It then passes both to ProcessProfileFromEntityAsync, which wraps the text in a
 * one-setting XML document and hands it to the ADMX command executor. Group uninstall can instead
 * hand the whole job to the ADMX profile executor when a feature flag is on. Failures are logged
 * and turned into a FAILED result rather than thrown.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx;
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Business;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
	public class AdmxProfileHandler : IProfileHandler
	{
		private readonly ILogger<AdmxProfileHandler> logger;
		private readonly IParserHelper parserHelper;
		private readonly IProfileHelper profileHelper;
		private readonly IAdmxCommandExecutor admxCommandExecutor;
		private readonly IAdmxProfileExecutor admxProfileExecutor;
		private readonly IFeatureHelper featureHelper;
		private readonly IProfileGroupBusiness profileGroupBusiness;

		public AdmxProfileHandler(ILogger<AdmxProfileHandler> logger, IParserHelper parserHelper,
			IProfileHelper profileHelper, IAdmxCommandExecutor admxCommandExecutor, IAdmxProfileExecutor admxProfileExecutor, IFeatureHelper featureHelper, IProfileGroupBusiness profileGroupBusiness)
		{
			this.logger = logger;
			this.parserHelper = parserHelper;
			this.profileHelper = profileHelper;
			this.admxCommandExecutor = admxCommandExecutor;
			this.admxProfileExecutor = admxProfileExecutor;
			this.featureHelper = featureHelper;
			this.profileGroupBusiness = profileGroupBusiness;
		}

		/// <summary>
		/// The execution context here comes from the static
		/// ProfileHelper.CurrentProfileExecutionContext, not from any stored profile group record.
		/// </summary>
		public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
		{
			AdmxProfileEntity profileEntity = null;
			try
			{
				profileEntity = parserHelper.GetProfileEntity(characteristic) as AdmxProfileEntity;
				// If the parsed entity is not an AdmxProfileEntity, the cast gives null and
				// reading InstallSettings throws; the catch below turns that into a FAILED result.
				return await ProcessProfileFromEntityAsync(ProfileHelper.CurrentProfileExecutionContext == ProfileExecutionContext.SYSTEM, profileEntity.InstallSettings)
					.ConfigureAwait(false);
			}
			catch (Exception e)
			{
				logger.LogError(e, $"Installation of ADMX profile failed.");
			}

			return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
		}

		/// <summary>
		/// Settings are read by group id and parsed under a fixed type identifier. The machine-mode
		/// decision uses the ProfileExecutionContext stored on the group record.
		/// </summary>
		public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
		{
			try
			{
				var policyContents = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
				var profile = parserHelper.ParseProfileEntity("com.lanvaren.winrt.admx", policyContents) as AdmxProfileEntity;
				var profileGroupModel = await profileGroupBusiness.SelectProfileGroupByIDAsync(profileGroupId).ConfigureAwait(false);

				// When no group record exists, the code skips execution entirely and falls through
				// to the FAILED result at the end.
				if (profileGroupModel != null)
				{
					return await ProcessProfileFromEntityAsync(profileGroupModel.ProfileExecutionContext == ProfileExecutionContext.SYSTEM, profile.InstallSettings)
						.ConfigureAwait(false);
				}
			}
			catch (Exception e)
			{
				logger.LogError(e, $"Installation of ADMX profile failed.");
			}

			return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
		}

		/// <summary>
		/// Mirrors the characteristic install path but feeds RemoveSettings, so removal relies on
		/// the profile carrying its own undo settings.
		/// </summary>
		public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
		{
			AdmxProfileEntity profileEntity = null;
			try
			{
				profileEntity = parserHelper.GetProfileEntity(characteristic) as AdmxProfileEntity;
				logger.LogDebug("Uninstalling ADMX Profile {Executioncontent}",
					ProfileHelper.CurrentProfileExecutionContext);

				return await
					ProcessProfileFromEntityAsync(ProfileHelper.CurrentProfileExecutionContext == ProfileExecutionContext.SYSTEM,
						profileEntity.RemoveSettings).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				logger.LogError(e, $"Uninstallation of ADMX profile failed.");
			}

			return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
		}

		/// <summary>
		/// These are expression-bodied, non-async members, so the exception is thrown straight at
		/// the call site rather than returned inside a faulted task.
		/// </summary>
		public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

		public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

		/// <summary>
		/// The group lookup comes first because both branches below need the group record. The
		/// feature flag is checked before any settings are fetched, so when the flag is on the
		/// settings are never parsed here.
		/// </summary>
		public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
		{
			try
			{
				var profileGroup =
					await profileGroupBusiness.SelectProfileGroupByIDAsync(profileGroupId).ConfigureAwait(false);
				if (profileGroup == null)
				{
					logger.LogDebug("Unable to get profile to uninstall Admx for {ProfileGroupId}", profileGroupId);
					return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
				}

				if (await featureHelper.IsFeatureEnabledAsync("BaselineProfileCoexistenceFeatureFlag").ConfigureAwait(false))
				{
					logger.LogDebug(" CoexistenceFFEnabled : Uninstalling ADMX Profile {Profile}",
						profileGroup.ProfileId);

					// Passes the stored record's Id rather than the profileGroupId argument,
					// handing the whole uninstall to the profile executor.
					return await admxProfileExecutor.UninstallAdmxProfileAsync(profileGroup.Id).ConfigureAwait(false);
				}

				var policyContents = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
				var profileEntity = parserHelper.ParseProfileEntity("com.lanvaren.winrt.admx", policyContents) as AdmxProfileEntity;

				logger.LogDebug("Uninstalling ADMX Profile {Profile} with {Executioncontent}", profileGroup.Id,
					profileGroup.ProfileExecutionContext);

				return await ProcessProfileFromEntityAsync(profileGroup.ProfileExecutionContext == ProfileExecutionContext.SYSTEM, profileEntity.RemoveSettings)
						.ConfigureAwait(false);
			}
			catch (Exception e)
			{
				logger.LogError(e, $"Uninstallation of ADMX profile failed.");
			}
			return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
		}

		/// <summary>
		/// Runs synchronously and returns an already-completed task. Blank or whitespace content
		/// yields FAILED without calling the executor, and any exception from wrapping or applying
		/// also yields FAILED. isMachineMode is true only when the context is SYSTEM.
		/// </summary>
		private Task<ExecutionResult> ProcessProfileFromEntityAsync(bool isMachineMode, string content)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(content))
				{
					logger.LogDebug("ADMX Profile policy content is empty.");
					return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED });
				}

				// Generate Policy Content
				var policyContent = GetPolicyContentFromTag(content);

				admxCommandExecutor.ApplyPolicySettings(isMachineMode, policyContent, false);
				logger.LogDebug("ADMX Profile executed Successfully.");
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Failed to execute ADMX Profile settings.");
				return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED });
			}

			return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.SUCCESS });
		}

		/// <summary>
		/// Places the whole content into the p attribute of a single Gpo setting element.
		/// SecurityElement.Escape turns the characters &lt;, &gt;, &amp;, " and ' into entities, so
		/// raw XML stays inside the attribute; for example a&lt;b becomes a&amp;lt;b. The invariant
		/// culture keeps the formatting the same whatever the machine's locale settings are.
		/// </summary>
		private string GetPolicyContentFromTag(string content)
		{
			// format the content
			return FormattableString.Invariant($"<?xml version=\"1.0\" encoding=\"utf-8\"?><userEnvironmentSettings><setting type=\"Gpo\" p=\"{System.Security.SecurityElement.Escape(content)}\"/></userEnvironmentSettings>");
		}
	}
}
