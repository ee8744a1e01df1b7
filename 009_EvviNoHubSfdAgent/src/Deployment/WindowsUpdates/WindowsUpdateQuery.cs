using System;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Schemas;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Queries the operating system for Windows Update patch installation status.
    /// Uses a multi-pronged approach: WUA COM API -> DISM -> WMI fallback.
    /// </summary>
    public class WindowsUpdateQuery : IWindowsUpdateQuery
    {
        private readonly WuaUpdateSource wuaUpdateSource;
        private readonly DismUpdateSource dismUpdateSource;
        private readonly WmiUpdateSource wmiUpdateSource;

        /// <summary>
        /// Prepares an instance of <see cref="WindowsUpdateQuery"/> with its update sources and deployment state.
        /// </summary>
        public WindowsUpdateQuery(
            WuaUpdateSource wuaUpdateSource,
            DismUpdateSource dismUpdateSource,
            WmiUpdateSource wmiUpdateSource,
            IStateStore stateStore,
            IDeploymentObjectCache deploymentObjectCache)
        {
            this.wuaUpdateSource = wuaUpdateSource;
            this.dismUpdateSource = dismUpdateSource;
            this.wmiUpdateSource = wmiUpdateSource;
            this.stateStore = stateStore;
            this.deploymentObjectCache = deploymentObjectCache;
        }

        private readonly IStateStore stateStore;
        private readonly IDeploymentObjectCache deploymentObjectCache;

        /// <summary>
        /// Queries the OS for patch installation status using WUA, DISM, and WMI (in that order).
        /// </summary>
        /// <param name="kbNumber">KB number to check.</param>
        /// <returns>True if installed; false otherwise.</returns>
        public bool QueryUpdate(string kbNumber)
        {
            if (string.IsNullOrWhiteSpace(kbNumber))
            {
                return false;
            }

            TraceSource.Information($"Checking installation status for patch {kbNumber}.");

            UpdateInfo update = wuaUpdateSource.GetUpdate(kbNumber);
            if (update != null)
            {
                TraceSource.Information($"Patch {kbNumber} found via WUA. Installed: {update.IsInstalled}");
                return update.IsInstalled;
            }

            update = dismUpdateSource.GetUpdate(kbNumber);
            if (update != null)
            {
                TraceSource.Information($"Patch {kbNumber} found via DISM. Installed: {update.IsInstalled}");
                return update.IsInstalled;
            }

            update = wmiUpdateSource.GetUpdate(kbNumber);
            if (update != null)
            {
                TraceSource.Information($"Patch {kbNumber} found via WMI. Installed: {update.IsInstalled}");
                return update.IsInstalled;
            }

            TraceSource.Information($"Patch {kbNumber} is not installed.");
            return false;
        }

        /// <summary>
        /// Queries Windows to find the actual installation date of an update by its KB number.
        /// Falls back to null when the update cannot be found in WUA, DISM, or WMI.
        /// </summary>
        /// <param name="articleId">KB number of the patch.</param>
        /// <returns>Installation date if found; null otherwise.</returns>
        public DateTime? GetUpdateInstalledDate(string articleId)
        {
            if (string.IsNullOrWhiteSpace(articleId))
            {
                return null;
            }

            TraceSource.Information($"Querying OS for installation date of patch {articleId}.");

            UpdateInfo update = wuaUpdateSource.GetUpdate(articleId);
            if (update != null && !update.InstallationDate.IsDefault())
            {
                TraceSource.Information($"Patch {articleId} installation date found via WUA: {update.InstallationDate}");
                return update.InstallationDate;
            }

            update = dismUpdateSource.GetUpdate(articleId);
            if (update != null && !update.InstallationDate.IsDefault())
            {
                TraceSource.Information($"Patch {articleId} installation date found via DISM: {update.InstallationDate}");
                return update.InstallationDate;
            }

            update = wmiUpdateSource.GetUpdate(articleId);
            if (update != null && !update.InstallationDate.IsDefault())
            {
                TraceSource.Information($"Patch {articleId} installation date found via WMI: {update.InstallationDate}");
                return update.InstallationDate;
            }

            TraceSource.Information($"Could not retrieve installation date for patch {articleId} from OS.");
            return null;
        }

        /// <summary>
        /// Queries the OS for patch installation status and determines whether the Hub still
        /// needs to deploy the patch based on OS state plus deployment-history revision.
        /// KB-only OS detection is insufficient for revisions of a patch family (e.g. v1 and v2
        /// of the same KB share a KB but have distinct provider revisions). If OS reports the
        /// KB installed, we additionally check whether the manifest revision matches a patch
        /// that was previously deployed by this agent. Only a revision match causes the patch
        /// to be skipped.
        /// </summary>
        /// <param name="kbNumber">KB number to check.</param>
        /// <param name="revision">Manifest definition revision (DefinitionVersion) of the patch about to be installed.</param>
        /// <returns>
        /// True if install should be skipped (patch already deployed in this revision);
        /// false if install must proceed (KB not in OS, or revision differs from anything we deployed).
        /// </returns>
        public bool QueryUpdate(string kbNumber, string revision)
        {
            var kbInstalled = QueryUpdate(kbNumber);

            if (!kbInstalled)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(revision))
            {
                TraceSource.Information($"Patch {kbNumber} revision is missing. Falling back to KB-only OS detection.");
                return kbInstalled;
            }

            string previousRevision = FindPreviouslyDeployedRevision(kbNumber, revision);
            if (!string.IsNullOrEmpty(previousRevision) &&
                string.Equals(revision, previousRevision, StringComparison.OrdinalIgnoreCase))
            {
                TraceSource.Information($"Patch {kbNumber} revision {revision} matches previously deployed revision. Skipping install.");
                return true;
            }

            TraceSource.Information($"Patch {kbNumber} revision mismatch or first deploy (manifest={revision}, previous={previousRevision ?? "<none>"}). Forcing install.");
            return false;
        }

        /// <summary>
        /// Walks the persisted deployment state records to find a prior patch deployment of the
        /// given KB that the Hub already attempted (success or failure). Returns the manifest
        /// revision of that prior deployment, or null if no history exists. A prior deployment
        /// whose revision equals <paramref name="revision"/> is preferred.
        /// </summary>
        private string FindPreviouslyDeployedRevision(string kbNumber, string revision)
        {
            if (!stateStore.OpenRecord(out IStateRecord recordsRoot))
            {
                return null;
            }

            string firstRevision = null;
            using (recordsRoot)
            {
                foreach (IStateRecord channelDirectory in recordsRoot)
                {
                    using (channelDirectory)
                    {
                        if (!channelDirectory.Name.StartsWith("S-"))
                        {
                            continue;
                        }

                        foreach (IStateRecord deploymentRecord in channelDirectory.GetRecords(true))
                        {
                            using (deploymentRecord)
                            {
                                var deploymentId = deploymentRecord.Name.FromString();
                                if (deploymentId == Guid.Empty)
                                {
                                    continue;
                                }

                                var installCount = deploymentRecord.GetValue<int>("InstallCount", 0);
                                if (installCount <= 0)
                                {
                                    continue;
                                }

                                if (!deploymentObjectCache.GetDeploymentManifest(deploymentId, out DeploymentManifest manifest))
                                {
                                    continue;
                                }
                                if (!manifest.IsPatch())
                                {
                                    continue;
                                }
                                if (!string.Equals(manifest.Identity?.ArticleID, kbNumber, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                if (!string.IsNullOrWhiteSpace(manifest.Identity?.Version))
                                {
                                    firstRevision = firstRevision ?? manifest.Identity.Version;
                                    if (string.Equals(manifest.Identity.Version, revision, StringComparison.OrdinalIgnoreCase))
                                    {
                                        TraceSource.Information($"Found previously deployed manifest {deploymentId} for {kbNumber} with revision {manifest.Identity.Version}.");
                                        return manifest.Identity.Version;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return firstRevision;
        }
    }
}
