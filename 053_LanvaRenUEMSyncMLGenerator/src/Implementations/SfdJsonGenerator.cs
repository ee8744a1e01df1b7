/*
 * Builds the JSON install payload: each application entity becomes metadata holding a deployment
 * and a content manifest, the main entry gets install mode and policy data, each given dependency
 * is added beneath it with its own policy data, and the result is mapped to application details
 * and serialized with Json.NET. The manifest and policy generators are created once per instance
 * and shared by every call.
 */
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Model.Api;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Mapper;
using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using LanvaRen.UEM.SyncML.Generator.Interfaces;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    /// <summary>
    /// There are two types of SFD payloads. one is SyncML type and another is JSON type.
    /// 	- SFD SyncML Type: Deploy applications to AC client (new agent)
    ///		- SFD JSON Type : Deploy applications to Kiosk client (Old Agent)  
    /// </summary>
    public class SfdJsonGenerator : IPayloadGenerator
    {

        private readonly DeploymentManifestGenerator deploymentManifestGenerator;
        private readonly ContentManifestGenerator contentManifestGenerator;
        private readonly PolicyGenerator policyGenerator;

        public SfdJsonGenerator(FeatureFlags featureFlags)
        {
            deploymentManifestGenerator = new DeploymentManifestGenerator(featureFlags);
            contentManifestGenerator = new ContentManifestGenerator(featureFlags);
            policyGenerator = new PolicyGenerator();
        }

        public string GeneratePayload(WindowsApplication applicationEntity, List<WindowsApplication> applicationDependencies = null,
       PayloadExtendedProperties extendedProperties = null, WindowsApplication rollbackApplicationEntity = null)
        {
            // The main application passes its own deployment options and false for the dependency
            // flag.
            WindowsInternalApplicationMetadata metadata = BuildAppMetadata(applicationEntity, extendedProperties, applicationEntity.DeploymentOptions, false);

            // Install mode is set only on the main entry, not on dependency entries.
            metadata.InstallMode = deploymentManifestGenerator.GetInstallMode(extendedProperties);
            metadata.PolicyData = policyGenerator.GetPolicyData(applicationEntity, extendedProperties);
            // A null or empty list skips the loop; the list is used as given, one level deep, and
            // a repeated entry is added twice.
            if (applicationDependencies != null && applicationDependencies.Count > 0)
            {
                foreach (var dependencyApplication in applicationDependencies)
                {
                    // Dependencies get the main application's deployment options for their
                    // manifest, while their install context still comes from their own options
                    // inside BuildAppMetadata.
                    WindowsInternalApplicationMetadata dependencyMetadata = BuildAppMetadata(dependencyApplication, extendedProperties, applicationEntity.DeploymentOptions, true);
                    metadata.Dependencies.Add(dependencyMetadata);
                    dependencyMetadata.PolicyData = policyGenerator.GetPolicyData(dependencyApplication, extendedProperties);
                }
            }
            // Serializes the mapped application details, not the metadata object itself.
            return JsonConvert.SerializeObject(metadata.ToApplicationDetails());
        }

        private WindowsInternalApplicationMetadata BuildAppMetadata(WindowsApplication appEntity, PayloadExtendedProperties extendedProperties, MsiDeploymentOptions deploymentOptions, bool isDependencyApp)
        {
            string applicationFileType = appEntity.ApplicationFileType.ToString();
            string installContext = deploymentManifestGenerator.GetInstallContext(appEntity.DeploymentOptions.InstallContext);
            var deploymentManifest = deploymentManifestGenerator.GetDeploymentManifest(appEntity, extendedProperties, deploymentOptions, isDependencyApp);
            // Order matters: this writes onto the caller's entity before CreateManifestProperties
            // runs; reversed, that call would see any earlier value.
            appEntity.ContentManifestGuid = deploymentManifest.ContentManifestIdentity.Id;
            var contentManifest = contentManifestGenerator.CreateManifestProperties(appEntity, extendedProperties, isDependencyApp);

            return new WindowsInternalApplicationMetadata(deploymentManifest, contentManifest)
            {
                FileType = applicationFileType,
                InstallContext = installContext
            };
        }
    }
}
