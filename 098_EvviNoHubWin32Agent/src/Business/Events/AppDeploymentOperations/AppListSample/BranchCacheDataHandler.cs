/*
 * Reports BranchCache peer-to-peer data for deployed apps. IsBranchCacheEnabledAsync asks
 * PowerShell for the system-wide status. The statistics path runs from product code to its
 * AppManifests registry key. From there it reads the DeploymentManifestXML value and then the
 * ContentManifest Id inside that XML. That Id names a ContentManifests registry key, which holds
 * four P2P values. GetBranchCacheStatistic wraps this chain and returns null when any step is
 * missing or throws. GetBranchCacheStatistics wraps that result in a list of zero or one item, and
 * GetP2PStatistics maps it into a protobuf P2PStatus.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.DeviceSensors;
    using VELVEREN.Win32.Utilities.Powershell;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Google.Protobuf;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Handlers operations related to branch cache p2p.
    /// </summary>
    public class BranchCacheDataHandler : IHandleBranchCacheData
    {
        /// <summary>
        /// Powershell command to get branch cache status.
        /// </summary>
        private const string BranchCacheStatusCommand = "(Get-BCStatus).BranchCacheIsEnabled";

        /// <summary>
        /// Deployment manifest key.
        /// </summary>
        private const string DeploymentManifestXML = "DeploymentManifestXML";

        /// <summary>
        /// Content manifest key.
        /// </summary>
        private const string ContentManifest = "ContentManifest";

        /// <summary>
        /// xml attribute key for identify ID.
        /// </summary>
        private const string IdAttribute = "Id";

        /// <summary>
        /// Path for p2p branch cache enabled registry key.
        /// </summary>
        private const string P2PBranchCacheEnabled = "P2PBranchCacheEnabled";

        /// <summary>
        /// Path for p2p branch cache download from server registry key.
        /// </summary>
        private const string P2PBranchCacheBytesFromServer = "P2PBranchCacheBytesFromServer";

        /// <summary>
        /// Path for p2p branch cache download sources registry key.
        /// </summary>
        private const string P2PBranchCacheOriginSourceTypes = "P2PBranchCacheOriginSourceTypes";

        /// <summary>
        /// Path for p2p branch cache download from local cache registry key.
        /// </summary>
        private const string P2PBranchCacheBytesFromCache = "P2PBranchCacheBytesFromCache";

        /// <summary>
        /// Service to execute powershell commands.
        /// </summary>
        private readonly IPowershellExecutionHelper powershellExecutionHelper;

        /// <summary>
        /// Manager to handle registry operations.
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Logger instance.
        /// </summary>
        private readonly ILogger<BranchCacheDataHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BranchCacheDataHandler"/> class.
        /// </summary>
        /// <param name="powershellExecutionHelper">Powershell helper.</param>
        /// <param name="registryManager">Registry manager.</param>
        public BranchCacheDataHandler(
            IPowershellExecutionHelper powershellExecutionHelper,
            IRegistryManager registryManager)
            : this(powershellExecutionHelper, registryManager, Log.CreateLogger<BranchCacheDataHandler>())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BranchCacheDataHandler"/> class.
        /// </summary>
        /// <param name="powershellExecutionHelper">Powershell helper.</param>
        /// <param name="registryManager">Registry manager.</param>
        /// <param name="logger">Logger instance.</param>
        public BranchCacheDataHandler(
            IPowershellExecutionHelper powershellExecutionHelper,
            IRegistryManager registryManager,
            ILogger<BranchCacheDataHandler> logger)
        {
            // The logger is not checked here. Only the two working dependencies are required.
            Enforce.NotNull(powershellExecutionHelper, nameof(powershellExecutionHelper));
            Enforce.NotNull(registryManager, nameof(registryManager));
            this.registryManager = registryManager;
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Checks if branch cache is enabled.
        /// </summary>
        /// <returns>True if enabled, else False</returns>
        public async Task<bool> IsBranchCacheEnabledAsync()
        {
            var isEnabled = false;
            try
            {
                // The command runs as a 64-bit process in system context with a limit argument of
                // 60.
                var resultModel = await this.powershellExecutionHelper.ExecutePowershellCommandAsync(
                    BranchCacheStatusCommand,
                    60,
                    ExecutionArchitecture.Is64BitProcess,
                    ExecutionContext.System).ConfigureAwait(false);
                if (resultModel != null)
                {
                    // Only the first output line is parsed, so "True" or "false" in any case
                    // parses. A null Results list makes TryParse fail; it is logged and the result
                    // stays false. An empty list makes First throw, which the catch below handles.
                    if (!bool.TryParse(resultModel.Results?.First(), out isEnabled))
                    {
                        this.logger.LogError("Unable to get proper response from powershell for branch cache.");
                    }
                }
                else
                {
                    this.logger.LogError("Unable to get response from powershell for branch cache.");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while getting branch cache status.");
            }

            // Every failure path ends in false, so callers cannot tell "disabled" apart from
            // "status unknown".
            return isEnabled;
        }

        /// <summary>
        /// Gets the branch cache statistics from registry.
        /// </summary>
        /// <param name="productCode">Application code.</param>
        /// <returns>Branch cache statistics.</returns>
        public IList<P2PBranchCacheStatistics> GetBranchCacheStatistics(string productCode)
        { 
            // The result is never null. A missing statistic gives an empty list, and a found one
            // gives a single-element list.
            var stats = this.GetBranchCacheStatistic(productCode);
            if (stats == null)
            {
                return new List<P2PBranchCacheStatistics>();
            }

            return new List<P2PBranchCacheStatistics>() { stats };
        }

        /// <summary>
        /// Gets the branch cache statistics from registry.
        /// </summary>
        /// <param name="productCode">Application code.</param>
        /// <returns>Branch cache statistics.</returns>
        public P2PBranchCacheStatistics GetBranchCacheStatistic(string productCode)
        {
            try
            {
                // A blank GUID means the manifest lookup failed; that helper has already logged
                // why. GetBranchCacheStatisticsFromRegistry has no catch of its own, so any
                // exception from it is caught here and turned into null.
                var contentManifestGuid = this.GetContentManifestGuid(productCode);
                if (string.IsNullOrWhiteSpace(contentManifestGuid))
                {
                    this.logger.LogError("Content manifest GUID not found for product code {ProductCode}.", productCode);
                    return null;
                }

                var stats = this.GetBranchCacheStatisticsFromRegistry(contentManifestGuid);
                if (stats == null)
                {
                    this.logger.LogError("Branch cache statistics not found for content manifest GUID {ContentManifestGuid} for {productCode}.", contentManifestGuid, productCode);
                }

                return stats;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get branch cache data for product code {ProductCode}.", productCode);
                return null;
            }
        }

        /// <summary>
        /// Gets the P2P statistics from registry.
        /// </summary>
        /// <param name="productCode">Application code.</param>
        /// <returns>P2P statistics.</returns>
        public P2PStatus GetP2PStatistics(string productCode)
        {
            var branchCachestats = this.GetBranchCacheStatistic(productCode);

            if (branchCachestats == null)
            {
                // Without statistics, a default P2PStatus with protobuf default values is returned
                // instead of null.
                return new P2PStatus();
            }

            P2PStatus status = new P2PStatus()
            {
                BranchCacheEnablementStatus = branchCachestats.Enabled switch
                    {
                        0 => BranchCacheEnablementStatus.Disabled,
                        1 => BranchCacheEnablementStatus.Enabled,
                        2 => BranchCacheEnablementStatus.DistributedCacheMode,
                        _ => BranchCacheEnablementStatus.Disabled,
                    },
                BytesFromCache = branchCachestats.BytesFromCache,
                BytesFromServer = branchCachestats.BytesFromServer,
                OriginSourceType = (OriginSourceType)branchCachestats.OriginSourceTypes,
                BlobUuid = ByteString.CopyFrom(Guid.Parse(branchCachestats.BlobUuid).ToByteArray()),
            };

            return status;
        }

        /// <summary>
        /// Get content manifet guid from registry.
        /// </summary>
        /// <param name="productCode">Product code.</param>
        /// <returns>Content manifest guid.</returns>
        private string GetContentManifestGuid(string productCode)
        {
            string deploymentManifest = null;
            string contentManifestGuid = null;
            try
            {
                // The view follows operating-system bitness, as it does for the content manifest
                // key, so both reads see the same hive.
                var registryViewConstant = Environment.Is64BitOperatingSystem
                    ? (int)RegistryView.Registry64
                    : (int)RegistryView.Registry32;

                using var baseAppManifestRegistryKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, (RegistryView)registryViewConstant);
                using var appManifestRegistryKey = this.registryManager.OpenSubKey(
                    baseAppManifestRegistryKey,
                    string.Format(@"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\AppManifests\{0}", productCode),
                    true);

                if (appManifestRegistryKey != null)
                {
                    // Any exception here or in the XML lookup below, such as a missing value, is
                    // caught at the end. In that case the method returns null.
                    deploymentManifest = this.registryManager.GetValue(appManifestRegistryKey, DeploymentManifestXML).ToString();
                }

                if (!string.IsNullOrWhiteSpace(deploymentManifest))
                {
                    var doc = XDocument.Parse(deploymentManifest);
                    // The GUID is the Id attribute of the first element with local name
                    // ContentManifest, whatever its namespace. If that element or attribute is
                    // missing, First throws and the result stays null.
                    contentManifestGuid = doc.Descendants()
                        .First(p => p.Name.LocalName == ContentManifest)
                        .Attributes().First(y => y.Name.LocalName == IdAttribute)
                        .Value;
                }
                else
                {
                    this.logger.LogError("Unable to get deployment manifest guid for app : {productCode}", productCode);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get content manifest guid for app : {productCode}", productCode);
            }

            // The result is null when the app key is absent, when the manifest is blank or when
            // parsing failed. Each case has already been logged.
            return contentManifestGuid;
        }

        /// <summary>
        /// Gets p2p branchcache statistics from registry.
        /// </summary>
        /// <param name="contentManifestGuid">Content manifest guid.</param>
        /// <returns>P2p branch cache statistics.</returns>
        private P2PBranchCacheStatistics GetBranchCacheStatisticsFromRegistry(string contentManifestGuid)
        {
            // A blank stats object is created first. It is returned only if the content manifest
            // key exists.
            P2PBranchCacheStatistics stats = new P2PBranchCacheStatistics();
            RegistryView registryViewConstant = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var baseContentManifestRegistryKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryViewConstant);
            using var contentManifestRegistryKey = this.registryManager.OpenSubKey(
                baseContentManifestRegistryKey,
                string.Format(@"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\ContentManifests\{0}", contentManifestGuid),
                true);

            if (contentManifestRegistryKey != null)
            {
                // Each value goes through TryParse, so a missing or non-numeric value becomes 0
                // instead of causing a failure. For example, "1048576" bytes from the server gives
                // 1048576, and an absent value gives 0.
                int.TryParse(this.registryManager.GetValue(contentManifestRegistryKey, P2PBranchCacheEnabled)?.ToString(), out int enabled);
                long.TryParse(this.registryManager.GetValue(contentManifestRegistryKey, P2PBranchCacheBytesFromServer)?.ToString(), out long bytesFromServer);
                long.TryParse(this.registryManager.GetValue(contentManifestRegistryKey, P2PBranchCacheBytesFromCache)?.ToString(), out long bytesFromCache);
                int.TryParse(this.registryManager.GetValue(contentManifestRegistryKey, P2PBranchCacheOriginSourceTypes)?.ToString(), out int originSourceTypes);
                stats.BlobUuid = contentManifestGuid;
                stats.Enabled = enabled;
                stats.BytesFromCache = bytesFromCache;
                stats.BytesFromServer = bytesFromServer;
                stats.OriginSourceTypes = originSourceTypes;
            }
            else
            {
                // A missing key returns null rather than a stats object of zeros. This separates
                // "no data" from a download that really counted zero bytes.
                this.logger.LogError("Branch Cache data not avalaible in content manifest guid : {contentManifestGuid}.", contentManifestGuid);
                return null;
            }

            return stats;
        }
    }
}
