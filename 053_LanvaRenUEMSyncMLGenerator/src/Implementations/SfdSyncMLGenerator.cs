using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Model.Api;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Windows;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    /// <summary>
    /// There are two types of SFD payloads. one is SyncML type and another is JSON type.
    /// 	- SFD SyncML Type: Deploy applications to AC client (new agent)
    ///		- SFD JSON Type : Deploy applications to Kiosk client (Old Agent)  
    /// </summary>
    public class SfdSyncMLGenerator : ISfdPayloadGenerator
    {
        private readonly AppPayloadGenerator appPayloadGenerator;
        private readonly ITransactionProvider transactionProvider;

        /// Application schema mapper to convert from UeMapp to hub schema
        private readonly ApplicationSchemaMapper applicationSchemaMapper;

        public SfdSyncMLGenerator(FeatureFlags featureFlags, ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
            appPayloadGenerator = new AppPayloadGenerator(featureFlags);
            applicationSchemaMapper = new ApplicationSchemaMapper();
        }

        /// <summary>
        /// Application dependency is represented in multi level ( Child application dependencies will be dependency of dependency)
        /// In SFD SyncMl payload, it is presented in single level.(List of applications flattened).
        /// </summary>
        public string GeneratePayload(WindowsApplication applicationEntity, List<WindowsApplication> applicationDependencies = null,
            PayloadExtendedProperties extendedProperties = null, WindowsApplication rollbackApplicationEntity = null)
        {
            var dependenciesPayloadBuilder = new StringBuilder();

            // The main app payload is built first but placed last in the sequence, after all
            // dependencies.
            string mainInstallSyncml = appPayloadGenerator.CreateAppPayload(applicationEntity, rollbackApplicationEntity, extendedProperties, false);

            // Dependency order in the list is kept as is; nested dependencies are expected already
            // flattened by the caller.
            if (applicationDependencies != null)
            {
                foreach (var dependencyApplication in applicationDependencies)
                {
                    // Every dependency gets the same rollback entity and the parent's deployment
                    // options.
                    dependenciesPayloadBuilder.Append(appPayloadGenerator.CreateAppPayload(dependencyApplication, rollbackApplicationEntity, extendedProperties,
                        true, applicationEntity.DeploymentOptions));
                }
            }
            // The doubled braces emit a literal {CmdID} placeholder for the sequence itself;
            // FormatPayload is left to fill it.
            mainInstallSyncml = $"<Sequence><CmdID>{{CmdID}}</CmdID>{dependenciesPayloadBuilder}{mainInstallSyncml}</Sequence>";

            return ProfileBaseCommandProcessor.FormatPayload(mainInstallSyncml);
        }

        /// <summary>
        ///  This method is used for generating payload for application installation
        /// </summary>
        /// <param name="applicationDetails">Application details</param>
        /// <param name="prefixCmdId">Prefix CmdId</param>
        public string GenerateAppInstallPayload(ApplicationDetails applicationDetails, string prefixCmdId = null)
        {
            // The version identifier doubles as the transaction identifier for both manifests of
            // this app.
            string transactionIdentifier = applicationDetails.VersionIdentifier;
            var deploymentXml = applicationSchemaMapper.MapDeploymentManifest(transactionIdentifier, applicationDetails);
            var contentXml = applicationSchemaMapper.MapContentManifest(transactionIdentifier, applicationDetails);
            // Policy can be null when extended properties are not Windows ones; policy.ToJson is
            // then called on null.
            var policy = ((applicationDetails.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties)?.PolicyData);
            var installContext = (applicationDetails.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties)?.DeploymentMethod.InstallContext;
            // A direct cast here, unlike the "as" casts above, throws InvalidCastException for
            // non-Windows extended properties.
            var installMode = ((WindowsExtendedProperties)applicationDetails.DeploymentConfiguration.ExtendedProperties).DeploymentMethod.InstallMode;

            // Generating payload for main application
            string finalPayload = appPayloadGenerator.CreateAppPayload(deploymentXml, contentXml, transactionIdentifier, policy.ToJson(), installContext, installMode);
            var dependencyPayload = new StringBuilder();

            // Generating payload for dependency applications
            applicationDetails.Dependencies.ToList().ForEach(dependencyApplication =>
            {
                // The shared locals are reassigned per dependency; the main payload was already
                // built so reusing them is harmless.
                transactionIdentifier = dependencyApplication.VersionIdentifier;
                deploymentXml = applicationSchemaMapper.MapDeploymentManifest(transactionIdentifier, dependencyApplication);
                contentXml = applicationSchemaMapper.MapContentManifest(transactionIdentifier, dependencyApplication);

                installContext = (dependencyApplication.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties)?.DeploymentMethod.InstallContext;
                installMode = ((WindowsExtendedProperties)dependencyApplication.DeploymentConfiguration.ExtendedProperties).DeploymentMethod.InstallMode;

                // Dependencies never carry policy data in this payload.
                dependencyPayload.Append(appPayloadGenerator.CreateAppPayload(deploymentXml, contentXml, transactionIdentifier, policyJsonData: null, context: installContext, installMode: installMode, isDependencyApp: true));
            });

            // Generating command sequence
            // Note: Currently dependencies is sent in flatted structure.
            finalPayload = $"<Sequence><CmdID>{{CmdID}}</CmdID>{dependencyPayload}{finalPayload}</Sequence>";

            // Splitting on {CmdID} leaves n+1 pieces for n placeholders; each gap gets its own
            // fresh identifier.
            string[] payload = ProfileBaseCommandProcessor.FormatPayload(finalPayload).Split(new[] { "{CmdID}" }, System.StringSplitOptions.None);
            // Each piece is paired with a new identifier; with a prefix it becomes "prefix:guid",
            // so every CmdID in the payload differs.
            string[] cmdIdPayloadCollection = payload.SelectMany(cmdId =>
            new[] { cmdId, string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}:{transactionProvider.GetTransactionIdentifier}" })
                .ToArray();

            // The identifier added after the final piece has no placeholder to fill, so it is
            // dropped.
            return string.Join(string.Empty, cmdIdPayloadCollection.Take(cmdIdPayloadCollection.Length - 1));
        }


        /// <summary>
        /// Generates payload for uninstalling an application
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="installContext"></param>
        /// <param name="prefixCmdId"></param>
        public string GnerateAppUnInstallPayload(string productCode, string installContext = "Device", string prefixCmdId = null)
        {
            // The prefix here is joined with a dot, whereas the install payload joins with a
            // colon.
            var cmdId = string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}";
            // Braces around the product code are removed and re-added as %7B and %7D so the URI
            // carries them encoded.
            return $@"
            <Exec>
			    <CmdID>{cmdId}</CmdID>
			    <Item>
				    <Target>
					    <LocURI>./{installContext}/Vendor/EvteTo/AppDeployment/Deployments/%7B{productCode.RemoveBraces()}%7D/Uninstall</LocURI>
				    </Target>
			    </Item>
		    </Exec>";
        }
    }
}
