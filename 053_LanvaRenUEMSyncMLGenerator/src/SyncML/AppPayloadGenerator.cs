/*
 * Builds the SyncML command text that delivers a Windows app: a replace of the deployment manifest
 * XML, a replace of the content manifest XML, an optional replace of policy JSON, and, unless the
 * app is a dependency, an exec on the install node. The first overload builds both manifests and
 * the policy from the app entity through the three generator fields. The second takes XML and JSON
 * that were built beforehand. Both put every node under
 * ./{context}/Vendor/EvteTo/AppDeployment/..., with the GUID stripped of braces and wrapped in %7B
 * and %7D, the URL-encoded braces.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System.Text;

namespace LanvaRen.UEM.SyncML.Generator.SyncML
{
    public class AppPayloadGenerator
    {
        readonly DeploymentManifestGenerator deploymentManifestGenerator;
        readonly ContentManifestGenerator contentManifestGenerator;
        readonly PolicyGenerator policyGenerator;
        /// <summary>
        /// The feature flags go only to the deployment and content manifest generators; the policy
        /// generator is built without them.
        /// </summary>
        public AppPayloadGenerator(FeatureFlags featureFlags)
        {
            this.deploymentManifestGenerator = new DeploymentManifestGenerator(featureFlags);
            this.contentManifestGenerator = new ContentManifestGenerator(featureFlags);
            this.policyGenerator = new PolicyGenerator();
        }

        public string CreateAppPayload(WindowsApplication applicationEntity, WindowsApplication rollbackApplicationEntity, PayloadExtendedProperties extendedProperties, bool isDependencyApp, MsiDeploymentOptions deploymentOptions = null)
        {
            // An explicit deploymentOptions argument replaces the entity's options for the
            // deployment manifest only. The later install-context and restart-deadline checks
            // still read applicationEntity.DeploymentOptions.
            var deploymentManifest = deploymentManifestGenerator.GetDeploymentManifest(applicationEntity, extendedProperties, deploymentOptions ?? applicationEntity.DeploymentOptions, isDependencyApp);
            var xmlDeploymentManifest = XmlUtil.CreateXml(deploymentManifest);
            var deploymentManifestGuid = deploymentManifest.Identity.Id.RemoveBraces();
            // This must run before CreateManifestProperties, which reads ContentManifestGuid for
            // the content manifest's Identity Id. The id is copied from the deployment manifest's
            // content manifest identity, so both manifests name the same GUID.
            applicationEntity.ContentManifestGuid = deploymentManifest.ContentManifestIdentity.Id.RemoveBraces();

            var contentManifest = contentManifestGenerator.CreateManifestProperties(applicationEntity, extendedProperties, isDependencyApp);
            var xmlContentManifest = XmlUtil.CreateXml(contentManifest);

            var context = deploymentManifestGenerator.GetInstallContext(applicationEntity.DeploymentOptions.InstallContext);

            const string DEPLOYMENTS_PATH = @"/Vendor/EvteTo/AppDeployment/Deployments/";
            const string CONTENTS_PATH = @"/Vendor/EvteTo/AppDeployment/Contents/";
            const string POLICY_PATH = @"/Vendor/EvteTo/AppDeployment/Policy/";

            // Example: context Device and GUID 1234 give
            // ./Device/Vendor/EvteTo/AppDeployment/Deployments/%7B1234%7D/. The trailing slash
            // lets the DeploymentManifest/Manifest and Install leaves be appended, while
            // policyPath has none because the GUID node itself takes the data.
            var path = $"./{context}{DEPLOYMENTS_PATH}%7B{deploymentManifestGuid}%7D/";
            var contentsPath = $"./{context}{CONTENTS_PATH}%7B{applicationEntity.ContentManifestGuid}%7D/";
            var policyPath = $"./{context}{POLICY_PATH}%7B{deploymentManifestGuid}%7D";

            var payload = new StringBuilder();
            payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(xmlDeploymentManifest, $"{ path }DeploymentManifest/Manifest"));
            payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(xmlContentManifest, $"{ contentsPath }ContentManifest/Manifest"));

            // Policy JSON is sent only when the restart deadline has a nonzero day count or
            // deferral is allowed; otherwise the payload has no policy node.
            if (applicationEntity.DeploymentOptions.RestartDeadlineInDays != 0 || extendedProperties.AllowDeferral)
            {
                var policyJsonData = Serialize.ToJson(policyGenerator.GetPolicyData(applicationEntity, extendedProperties));
                payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(policyJsonData, policyPath, ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }

            // Dependency apps get manifests and policy but no exec command on their Install node.
            if (!isDependencyApp)
            {
                var installMode = deploymentManifestGenerator.GetInstallMode(extendedProperties);
                var installData = string.Empty;

                // With a rollback app, the install data has three semicolon-separated pairs, e.g.
                // InstallMode=5;RollbackAppVersionId=<its
                // BuildPackageVersion>;RollbackAppContext=<its context>. Without one, it is just
                // InstallMode=5.
                if (rollbackApplicationEntity != null)
                {
                    var rollbackContext = deploymentManifestGenerator.GetInstallContext(rollbackApplicationEntity.DeploymentOptions.InstallContext);
                    var rollbackVersion = rollbackApplicationEntity.BuildPackageVersion;
                    installData = string.Format("InstallMode={0};RollbackAppVersionId={1};RollbackAppContext={2}", installMode, rollbackVersion, rollbackContext);
                }
                else
                {
                    installData = string.Format("InstallMode={0}", installMode);
                }

                // The exec targets the deployment GUID's Install node and receives the literal
                // text {CmdID} as its command id argument.
                payload.Append(ProfileBaseCommandProcessor.ExecNodeSerializerWithoutMeta(installData, $"{ path }Install", "{CmdID}"));
            }

            return payload.ToString();
        }

        /// <summary>
        /// Takes manifest XML and policy JSON that are already built. installMode is used as given,
        /// and no rollback data is ever added.
        /// </summary>
        public string CreateAppPayload(string deploymentManifestXml, string contentManifestXml, string deploymentManifestGuid, string policyJsonData, string context, int installMode, bool isDependencyApp = false)
        {
            // Braces are removed whether or not the caller supplied them, so {GUID} and GUID both
            // give the same %7BGUID%7D path segment.
            deploymentManifestGuid = deploymentManifestGuid.RemoveBraces();
            // Only null defaults to Device; an empty context is kept and yields a path beginning
            // .//Vendor.
            context = context ?? "Device";
 
            const string DEPLOYMENTS_PATH = @"/Vendor/EvteTo/AppDeployment/Deployments/";
            const string CONTENTS_PATH = @"/Vendor/EvteTo/AppDeployment/Contents/";
            const string POLICY_PATH = @"/Vendor/EvteTo/AppDeployment/Policy/";

            var path = $"./{context}{DEPLOYMENTS_PATH}%7B{deploymentManifestGuid}%7D/";
            // Here the contents node is keyed by the deployment manifest GUID, because no separate
            // content manifest GUID is passed in.
            var contentsPath = $"./{context}{CONTENTS_PATH}%7B{deploymentManifestGuid}%7D/";
            var policyPath = $"./{context}{POLICY_PATH}%7B{deploymentManifestGuid}%7D";

            var payload = new StringBuilder();
            payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(deploymentManifestXml, $"{ path }DeploymentManifest/Manifest"));
            payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(contentManifestXml, $"{ contentsPath }ContentManifest/Manifest"));

            // Null or empty policy JSON leaves out the policy node.
            if (!string.IsNullOrEmpty(policyJsonData))
            {                
                payload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(policyJsonData, policyPath, ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }

            if (!isDependencyApp)
            {
                payload.Append(ProfileBaseCommandProcessor.ExecNodeSerializerWithoutMeta(
                    string.Format("InstallMode={0}", installMode), $"{ path }Install", "{CmdID}"));
            }

            return payload.ToString();
        }
    }
}
