/*
 * Turns a set of installed applications into selective app-list sample models, one per
 * application, in input order. Each model takes its name, version and upgrade code from the
 * application data. A user SID is resolved to a UUID through the user map. The build version id
 * comes from the Identity Id in the app's deployment manifest, read from the local-machine
 * registry; when no manifest value is found, the product code is used. Applications are processed
 * one at a time, with one registry read each.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Mapper for <see cref="SelectiveApplicationListSampleModel"/> from registry.
    /// </summary>
    public class AppListSampleMapper : IAppListSampleMapper
    {
        /// <summary>
        /// Value name of deployment manifest path.
        /// </summary>
        private const string DeploymentManifestValueName = "DeploymentManifestXML";

        /// <summary>
        /// Local machine registry path for all installed app deployments.
        /// </summary>
        private const string AppManifestPath =
            @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\AppManifests\{0}";

        /// <summary>
        /// Identity element tag.
        /// </summary>
        private const string IdentityTag = "Identity";

        /// <summary>
        /// Attribute name Id.
        /// </summary>
        private const string IdAttribute = "Id";

        /// <summary>
        /// Registry manager instance.
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// User mapping service instance.
        /// </summary>
        private readonly IUserMapBusiness userMapBusiness;

        /// <summary>
        /// Logging instance.
        /// </summary>
        private readonly ILogger<AppListSampleMapper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppListSampleMapper"/> class.
        /// </summary>
        /// <param name="registryManager">Registry manager instance.</param>
        /// <param name="userMapBusiness">User mapping service instance.</param>
        /// <param name="logger">Logging instance.</param>
        public AppListSampleMapper(
            IRegistryManager registryManager,
            IUserMapBusiness userMapBusiness,
            ILogger<AppListSampleMapper> logger)
        {
            // A null dependency makes construction fail at once instead of at first use.
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(userMapBusiness, nameof(userMapBusiness));
            Enforce.NotNull(logger, nameof(logger));
            this.registryManager = registryManager;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Maps the <see cref="SelectiveApplicationListSampleModel"/> from given app data.
        /// </summary>
        /// <param name="applicationData">Application data.</param>
        /// <returns>Mapped <see cref="SelectiveApplicationListSampleModel"/>.</returns>
        public async Task<IEnumerable<SelectiveApplicationListSampleModel>> GetInstalledApplicationListAsync(
            IEnumerable<ApplicationData> applicationData)
        {
            var installedApplications = new List<SelectiveApplicationListSampleModel>();
            foreach (var application in applicationData)
            {
                // userUuid stays null for machine-wide apps (blank UserId). It also stays null
                // when the mapped UUID does not parse. That case is logged, but the app is still
                // included without a user.
                Guid? userUuid = null;
                if (!string.IsNullOrWhiteSpace(application.UserId))
                {
                    var recordedUserUuid = await this.userMapBusiness.GetUserUuidAsync(application.UserId).ConfigureAwait(false);
                    if (Guid.TryParse(recordedUserUuid, out Guid parsedUserUuid))
                    {
                        userUuid = parsedUserUuid;
                    }
                    else
                    {
                        this.logger.LogError(
                            "Got Invalid User Uuid for sid : {sid}",
                            application.UserId);
                    }
                }

                // ApplicationId takes the upgrade code, not the product code. Both size fields are
                // always sent as zero.
                var sampleApp = new SelectiveApplicationListSampleModel
                {
                    ApplicationId = application.UpgradeCode,
                    Name = application.Name,
                    Version = application.Version,
                    Size = 0,
                    DynamicSize = 0,
                    UserUuid = userUuid,
                };

                // The view is chosen by operating-system bitness, so a 32-bit process on a 64-bit
                // OS still reads the 64-bit hive where the manifests are kept.
                var registryViewConstant = Environment.Is64BitOperatingSystem
                    ? (int)RegistryView.Registry64
                    : (int)RegistryView.Registry32;
                object deploymentManifestXml;
                // The manifest key is opened read-only, and both keys are disposed as soon as the
                // one value has been read.
                using (var baseAppManifestRegistryKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, (RegistryView)registryViewConstant))
                using (var appManifestRegistryKey = this.registryManager.OpenSubKey(
                    baseAppManifestRegistryKey,
                    string.Format(AppManifestPath, application.ProductCode),
                    false))
                {
                    deploymentManifestXml = this.registryManager.GetValue(appManifestRegistryKey, DeploymentManifestValueName);
                }

                if (deploymentManifestXml != null)
                {
                    // The first element with local name Identity is used, whatever its namespace,
                    // and its Id becomes the build version id. Neither lookup is guarded here, so
                    // a manifest without that element or attribute makes First throw out of the
                    // whole mapping.
                    var doc = XDocument.Parse(deploymentManifestXml.ToString());
                    var identityAttribute = doc.Descendants()
                        .First(p => p.Name.LocalName == IdentityTag)
                        .Attributes().First(y => y.Name.LocalName == IdAttribute);
                    sampleApp.BuildVersionId = identityAttribute.Value;
                }
                else
                {
                    // Without a manifest value, the product code serves as the build version id.
                    sampleApp.BuildVersionId = application.ProductCode;
                }

                installedApplications.Add(sampleApp);
            }

            return installedApplications;
        }  
    }
}
