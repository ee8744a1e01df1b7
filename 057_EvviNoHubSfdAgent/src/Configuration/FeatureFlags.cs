/*
 * Reads and writes on/off feature flags held in two stores: an injected settings store for agent
 * flags, and the HKLM SOFTWARE\LANVAREN\Feature registry key for hub flags. The read-only
 * properties bind fixed flag names to one store or the other. UpdateFeatureFlags works only under
 * an administrator identity; it derives the notifications flag from a registry value and an sfd
 * flag, then turns on detection jobs unless that flag already holds a value. GetSeqUrl returns a
 * registry-configured URL only after a TCP connection to its host and port succeeds.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Microsoft.Win32;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;


namespace EvviNo.Hub.SfdAgent.Configuration
{
	public class FeatureFlags
	{
		private readonly ISettings settings;
		private readonly ISfdFlags sfdFlags;
		private readonly IWindowsIdentity windowsIdentity;


		public FeatureFlags(ISettings settings, ISfdFlags sfdFlags, IWindowsIdentity windowsIdentity)
		{
			this.settings = settings;
			this.sfdFlags = sfdFlags;
			this.windowsIdentity = windowsIdentity;
		}

		public bool IsSfxEnabled => IsFeatureEnabled("Feature.Sfx");

		public bool IsHubV1NotificationsEnabled => IsFeatureEnabled("Feature.HubV1Notifications");

		public bool IsRunDetectionJobsEnabled => IsFeatureEnabled("Feature.RunDetectionJobs");

		/// <summary>
		/// Returns true if query exec should be deferred or not executed on the users behalf.
		/// </summary>
		public bool IsQueryExecDeferralEnabled => IsHubFeatureFlagEnabled("DeploymentQueryExecDeferralFlag");

		/// <summary>
		/// Seq is a log aggregation + ingestion + visualization tool.
		/// </summary>
		/// <returns>Url to seq server</returns>
		public static string GetSeqUrl()
		{
			string url = null;
			try
			{
				// The view follows operating system bitness, while the hub flag methods below
				// follow process pointer size, so a 32-bit process on a 64-bit OS reads different
				// views in the two places.
				var view = Environment.Is64BitOperatingSystem
					? RegistryView.Registry64
					: RegistryView.Registry32;
				using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
				{
					using (var lanvarenFeatureRegistry = localMachine.OpenSubKey(@"SOFTWARE\LANVAREN\Feature"))
					{
						var featureRegKeyNames = lanvarenFeatureRegistry?.GetValueNames();
						// A missing key, a key with no values, or no SeqServerUrl value all give
						// null, so Seq logging stays off unless explicitly configured.
						if (featureRegKeyNames == null || featureRegKeyNames.Length == 0 ||
						    !featureRegKeyNames.Contains("SeqServerUrl"))
						{
							return null;
						}

						// A value that is not a string makes the cast throw; the catch below then
						// returns null.
						url = (string)lanvarenFeatureRegistry.GetValue("SeqServerUrl")
						?? "http://localhost:5341";
                    }
				}
			}
			catch (Exception)
			{
				// for applications that are not Admin
				return null;
			}

			// Any failure here, including a URL that Uri cannot parse, logs a warning and gives
			// null. Connect blocks until it connects or fails.
			try
			{
				// Check to see if Seq server port is listening
				using (var client = new TcpClient())
				{
					var uri = new Uri(url);
					var hostname = uri.Host;
					var port = uri.Port;
					client.Connect(hostname, port);
				}
			}
			catch (Exception)
			{
				Logger.TraceSource.Warning($"Seq Url configured but not listening on: {url}");
				return null;
			}
			

			return url;
		}

		public bool SetHubV1NotificationsEnabled(bool enable) => SetFeatureFlag("Feature.HubV1Notifications", enable);

		public bool SetSfxEnabled(bool enable) => SetFeatureFlag("Feature.Sfx", enable);

		public bool ClearFeatureFlag(string feature) => settings.DeleteValue(feature);

		/// <summary>
		/// Returns the settings store's own result and logs either outcome, so callers can ignore
		/// the log and act on the bool.
		/// </summary>
		public bool SetFeatureFlag(string feature, bool enable = true)
		{
			var result = settings.SetValue(feature, enable);
			if (result)
			{
				Logger.TraceSource.Information($"Feature flag updated: Flag: {feature}, Value: {enable}");
			}
			else
			{
				Logger.TraceSource.Error($"Unable to set feature flag. {feature}: {enable}");
			}
			return result;
		}

		/// <summary>
		/// Returns true if the feature flag exists in the settings and is set to true
		/// </summary>
		public bool IsFeatureEnabled(string feature) => settings.GetValue(feature, out bool flag) && flag;

		/// <summary>
		/// True when the flag was ever written, whether true or false, which lets callers tell
		/// "never set" from "explicitly off".
		/// </summary>
		public bool IsFeatureEnabledOrDisabled(string feature) => settings.HasValue(feature);

		public bool IsHubFeatureFlagEnabled(string name, bool defaultValue = false)
		{
			try
			{
				var view = IntPtr.Size == 8
					? RegistryView.Registry64
					: RegistryView.Registry32;

				using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
				{
					using (var lanvarenFeatureRegistry = localMachine.OpenSubKey(@"SOFTWARE\LANVAREN\Feature", false))
					{
						if (lanvarenFeatureRegistry != null)
						{
							var flagValue = lanvarenFeatureRegistry.GetValue(name);
							// An absent value falls back to defaultValue. Exceptions from opening
							// the key or converting the value are logged, and defaultValue is
							// returned.
							return flagValue == null ? defaultValue : flagValue.CastTo<bool>();
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.TraceSource.Error(e);
			}

			return defaultValue;
		}

		public bool SetHubFeatureFlag(string name, bool value)
		{
			Logger.TraceSource.Information($@"Setting {name} value in agent feature store.");
			try
			{
				var view = IntPtr.Size == 8
					? RegistryView.Registry64
					: RegistryView.Registry32;

				using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
				{
					// CreateSubKey opens the key writable and creates it if absent. SetValue
					// stores a bool as the string "True" or "False".
					using (var lanvarenFeatureRegistry = localMachine.CreateSubKey(@"SOFTWARE\LANVAREN\Feature", true))
					{
						lanvarenFeatureRegistry.SetValue(name, value);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				Logger.TraceSource.Error(e);
			}

			// Reached only after an exception, so false always comes with both an error and a
			// warning in the log.
			Logger.TraceSource.Warning($@"Problem setting {name} value in agent feature store.");

			return false;
		}

		public void UpdateFeatureFlags()
		{
			try
			{
				// This method needs to be run in a elevated context since it writes 
				// to HKLM registry which only admin can write to.
				if (!windowsIdentity.IsRunningAsAdministrator())
				{
					// The check runs before any write, so a non-admin call changes nothing.
					Logger.TraceSource.Information($@"Not admin ignoring.");
					return;
				}

				Logger.TraceSource.Information(@"Auto enabling feature flags");

				var hubEnabled = IsHubFeatureFlagEnabled("SfdDeploymentStatus", false);
				var hubTestHostEnabled = sfdFlags.HasFlag("HubTestHost");

				if (sfdFlags.HasFlag("DisableHubAutoEnable"))
				{
					Logger.TraceSource.Information(
						$@"Not Updating. Hub Enabled: {hubEnabled}, HubTestHost Enabled: {hubTestHostEnabled}, DisableHubAutoEnable: true");
				}
				else
				{
					Logger.TraceSource.Information(
						$@"Updating. Hub Enabled: {hubEnabled}, HubTestHost Enabled: {hubTestHostEnabled}, DisableHubAutoEnable: false");
					// For example, SfdDeploymentStatus absent and HubTestHost set gives true; both
					// false writes false, switching off notifications enabled earlier.
					SetHubV1NotificationsEnabled(hubTestHostEnabled || hubEnabled);
				}

				// Enables RunDetectionJobs only on first run, so an explicit false written earlier
				// is never overridden.
				if (IsFeatureEnabledOrDisabled("Feature.RunDetectionJobs"))
				{
					Logger.TraceSource.Information(
						$@"Not enabling RunDetectionJobs FF. Flag already set to: {IsFeatureEnabled("Feature.RunDetectionJobs")}");
				}
				else
				{
					SetFeatureFlag("Feature.RunDetectionJobs", true);
				}
			}
			catch (Exception e)
			{
				// All failures are swallowed after logging, so callers cannot tell whether flags
				// were updated.
				Logger.TraceSource.Error(e);
			}
		}
	}

	/// <summary>
	///     Centralizes all Feature Flag referencing criteria here.
	/// </summary>
	public static class OmaDm
	{
		/// <summary>
		/// Each key is the prefix followed by a name, e.g. AccountId is "OMADM::AccountID".
		/// </summary>
		public const string Prefix = @"OMADM::";

		public static readonly string AccountId = Prefix + "AccountID";
		public static readonly string TargetedUserSid = Prefix + "TargetedUserSID";
	}
}
