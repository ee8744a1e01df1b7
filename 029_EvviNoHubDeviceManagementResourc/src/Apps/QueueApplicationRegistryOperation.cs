/*
 * Writes registry entries under the agent's control for queued apps: the shared SFD common key,
 * and per-enrollment tracked-resource lists for the app and its dependencies. Both public
 * operations do nothing further when the agent behaviour type is Registered, except the common-key
 * method still checks the user SID. Tracked entries are stored as numbered PathN values with a
 * separate count DWORD. New entries are added under a static lock so the read-modify-write of
 * those values is serialized across instances.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <inheritdoc />
    public class QueueApplicationRegistryOperation : IQueueApplicationRegistryOperation
    {
        /// <summary>
        /// Static, so all instances serialize tracked-resource updates, keeping PathN numbering and
        /// the count from racing.
        /// </summary>
        private static readonly object LockObject = new object();
        private readonly IRegistryManager registryManager;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<QueueApplicationRegistryOperation> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueApplicationRegistryOperation"/> class.
        /// </summary>
        /// <param name="registryManager">registry manager object</param>
        /// <param name="dmenrollmentHandler">dm enrollment handler object</param>
        /// <param name="unifiedHandler">unified handler</param>
        /// <param name="logger">logger object for queue application registry operations</param>
        public QueueApplicationRegistryOperation(
            IRegistryManager registryManager,
            IDmEnrollmentHandler dmenrollmentHandler,
            IUnifiedHandler unifiedHandler,
            ILogger<QueueApplicationRegistryOperation> logger)
        {
            this.registryManager = registryManager;
            this.dmEnrollmentHandler = dmenrollmentHandler;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task AddAllAppsToTrackedResourcesAsync(ApplicationResponse application, string enrolledUserSid)
        {
            // If the Hub is enrolled in registered mode, the tracked resources registry entries should not be written.
            // SFD is handled completed by the software agent in registered mode.
            var agentBehaviourType = await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
            // In Registered mode no tracked entries are written for the app or any dependency.
            if (agentBehaviourType == AgentBehaviourType.Registered)
            {
                this.logger.LogInformation("The Hub is enrolled in registered mode. Skipping adding application to tracked resources.");
                return;
            }

            // Dependencies are tracked before the main app; a null list is treated as empty. The
            // context comparison here is case-sensitive and exact.
            foreach (var dependencyApp in application.DependencyApps ?? Enumerable.Empty<DependencyAppDetails>())
            {
                this.AddAppToTrackedResources(dependencyApp.ApplicationIdentifier, string.Equals(dependencyApp.InstallContext, "User"), enrolledUserSid);
            }

            this.AddAppToTrackedResources(application.ApplicationIdentifier, string.Equals(application.InstallContext, "User"), enrolledUserSid);
        }

        /// <inheritdoc />
        public async Task CheckAndUpdateSfdCommonRegistryAsync(string enrolledUserSid)
        {
            // Opened writable and disposed by using. If the key does not exist, the method does
            // nothing at all.
            using (var commonRegistrykey = this.registryManager.OpenSubKey("SOFTWARE\\LanvaRenMDM\\AppDeploymentAgent\\Common\\{00000000-0000-0000-0000-000000000000}", true))
            {
                // If common location is not available, nothing to update. Registry will be updated after 1st install.
                if (commonRegistrykey != null)
                {
                    var agentBehaviourType = await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);

                    // Update the MDM Account ID, if not present.
                    // If the Hub is in registered mode, the MDM Account ID should not be written since SFD is handled
                    // completely by the software agent and will update the common registried identified.
                    if (agentBehaviourType == AgentBehaviourType.Registered)
                    {
                        this.logger.LogInformation("The Hub is enrolled in registered mode. Skipping updating MDM Account Id in SFD Common registries.");
                    }
                    else if (this.registryManager.GetValue(commonRegistrykey, "AccountID") == null)
                    {
                        this.registryManager.SetValue(commonRegistrykey, "AccountID", this.dmEnrollmentHandler.GetEnrollmentGuid(), RegistryValueKind.String);
                    }

                    // If enrolled user SID is empty, skip updating/checking Targeted user SID.
                    if (string.IsNullOrWhiteSpace(enrolledUserSid))
                    {
                        this.logger.LogDebug("Enrolled user SID is empty. Skipping the SFD Common registry TargetedUserSID update.");
                        return;
                    }

                    // Update/Check the Targeted user SID.
                    var targetdedUserSid = this.registryManager.GetValue(commonRegistrykey, "TargetedUserSID");
                    // Written when missing or when it differs from the enrolled SID ignoring case,
                    // so an equal value only causes a read.
                    if (targetdedUserSid == null || string.Equals(targetdedUserSid.ToString(), enrolledUserSid, StringComparison.OrdinalIgnoreCase) == false)
                    {
                        this.registryManager.SetValue(commonRegistrykey, "TargetedUserSID", enrolledUserSid, RegistryValueKind.String);
                        this.logger.LogDebug("Updated the SFD Common registry with the user SID");
                    }
                }
            }
        }

        /// <summary>
        /// Adds one app under Tracked\{enrollment}\{user SID or "device"}\default unless an
        /// identical path value already exists there.
        /// </summary>
        private void AddAppToTrackedResources(string productCode, bool isUserApp, string enrolledUserSid)
        {
            var enrollmentId = this.dmEnrollmentHandler.GetEnrollmentGuid();
            var os = isUserApp ? enrolledUserSid : "device";

            var trackedResourcePath = string.Format("SOFTWARE\\Microsoft\\EnterpriseResourceManager\\Tracked\\{0}\\{1}\\default", enrollmentId, os);
            lock (LockObject)
            {
                // Opens the key writable, or creates it with count 0 when missing; either way the
                // key is disposed after the update.
                using (var subKey = this.registryManager.OpenSubKey(trackedResourcePath, true) ?? this.CreateTrackedResourceSubKey(trackedResourcePath))
                {
                    // Braces are trimmed and re-added URL-encoded, e.g. product code "{ABC}" for a
                    // device app gives
                    // "./device/Vendor/EvteTo/AppDeployment/Deployments/%7BABC%7D".
                    var valuePath = string.Format("./{0}/Vendor/EvteTo/AppDeployment/Deployments/%7B{1}%7D", isUserApp ? "user" : "device", productCode.TrimStart('{').TrimEnd('}'));
                    // Checking for duplicates prevents re-tracking the same app on repeat
                    // installs, so count only grows for new paths.
                    if (!this.CheckIfAppIsAlreadyTracked(subKey, valuePath))
                    {
                        // get the count of the latest Path<int value> to create the next Path
                        var latestTrackedPath = this.GetLatestTrackedPath(subKey);
                        this.registryManager.SetValue(subKey, latestTrackedPath, valuePath);
                        // count is read back and stored incremented as a DWORD after each new
                        // PathN value.
                        var count = int.Parse(this.registryManager.GetValue(subKey, "count").ToString());
                        this.registryManager.SetValue(subKey, "count", count + 1, RegistryValueKind.DWord);
                    }
                }
            }
        }

        /// <summary>
        /// Takes every value name containing "Path", parses the rest as an int and returns the next
        /// number after the highest. Example: Path0, Path1, Path3 give "Path4". When there are
        /// none, or the highest is negative, it returns "Path0".
        /// </summary>
        private string GetLatestTrackedPath(RegistryKey key)
        {
            var pathCounts = this.registryManager.GetValueNames(key)
                                .Where(x => x.Contains("Path"))
                                .Select(x => int.Parse(x.Replace("Path", string.Empty)))
                                .ToArray();

            Array.Sort(pathCounts);

            if (pathCounts.Length == 0 || pathCounts[pathCounts.Length - 1] < 0)
            {
                return "Path0";
            }
            else
            {
                return $"Path{pathCounts[pathCounts.Length - 1] + 1}";
            }
        }

        /// <summary>
        /// Compares each PathN value as a string with exact, case-sensitive equality. It returns
        /// false when the key has no path values.
        /// </summary>
        private bool CheckIfAppIsAlreadyTracked(RegistryKey key, string value)
        {
            var paths = this.registryManager.GetValueNames(key)?.Where(x => x.Contains("Path"))?.ToList();
            return paths?.Any(path => value.Equals(Convert.ToString(this.registryManager.GetValue(key, path)))) ?? false;
        }

        /// <summary>
        /// A newly created key starts with count 0, so the first tracked app becomes Path0 with
        /// count 1.
        /// </summary>
        private RegistryKey CreateTrackedResourceSubKey(string path)
        {
            var subKey = this.registryManager.CreateSubKey(path, true);
            this.registryManager.SetValue(subKey, "count", 0, RegistryValueKind.DWord);
            return subKey;
        }
    }
}
