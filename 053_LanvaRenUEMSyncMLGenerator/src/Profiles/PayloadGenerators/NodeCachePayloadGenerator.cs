namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using Implementations;
    using Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;

    /// <summary>
    /// The Node cache payload generator
    /// </summary>
    public class NodeCachePayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// SyncML pattern to replace a node.
        /// </summary>
        private const string ReplaceNode =
            "<Replace><CmdID>{0}</CmdID><Item><Target><LocURI>{1}</LocURI></Target><Data>{2}</Data></Item></Replace>";

        /// <summary>
        /// SyncML pattern to delete a node.
        /// </summary>
        private const string DeleteNode =
            "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>{1}</LocURI></Target></Item></Delete>";

        /// <summary>
        /// The Profile Resource User Data
        /// </summary>
        private const string ProfileResourceUserData = "./Profile/User";

        /// <summary>
        /// The Profile Resource Device Data
        /// </summary>
        private const string ProfileResourceDeviceData = "./Profile/Device";

        /// <summary>
        /// The Root node default loc uri
        /// </summary>
        private const string DefaultLocUri = ".";

        /// <summary>
        /// The Root node user loc uri
        /// </summary>
        private const string UserLocUri = "./User";

        /// <summary>
        /// The Root node device loc uri
        /// </summary>
        private const string DeviceLocUri = "./Device";

        /// <summary>
        /// The transaction provider
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Command Pattern.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeCachePayloadGenerator"/> class.
        /// </summary>
        public NodeCachePayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A null provider falls back to a new TransactionProvider, so all command IDs here
            // come from one source.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Gets a value indicating whether If false, this remove command it's not cached (Wifi is a special case)
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// The generate install payload method
        /// </summary>
        /// <param name="profileContextData">The profile context data</param>
        /// <param name="deviceContext">The service provider</param>
        /// <returns>The install payload</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // The prefix is stored in a field that each command ID reads, so it must be set before
            // any IDs are built.
            this.commandPattern = profileContextData.CommandPrefix;

            Guid resourceUuid = profileContextData.ProfilePayloadSettings.ProfileUuid;
            int resourceVersion = profileContextData.ProfilePayloadSettings.Version;

            var providerId = deviceContext.ProviderId;
            var baseLocUri = this.GetBaseLocUri(profileContextData, deviceContext.ModelFamily);
            var nodeUriData = this.GetNodeUriData(profileContextData);

            // NodeURI is written before ExpectedValue, and each Replace takes its own command ID
            // in that order.
            var nodeUriXml = this.GetReplaceNodeForNodeUri(baseLocUri, providerId, resourceUuid, nodeUriData);
            var expectedValueXml = this.GetReplaceNodeForExpectedValue(baseLocUri, providerId, resourceUuid, resourceVersion);

            // The two Replace commands are joined with no Atomic or Sequence wrapper around them.
            return $"{nodeUriXml}{expectedValueXml}";
        }

        /// <summary>
        /// The generate remove payload method
        /// </summary>
        /// <param name="profileContextData">The profile context data</param>
        /// <param name="deviceContext">The service provider</param>
        /// <returns>The remove payload</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;

            Guid resourceUuid = profileContextData.ProfilePayloadSettings.ProfileUuid;

            var providerId = deviceContext.ProviderId;
            var baseLocUri = this.GetBaseLocUri(profileContextData, deviceContext.ModelFamily);

            // Same rule as the install commands: with prefix "5" and provider "12" this gives
            // "5.12", else just "12".
            var commandId = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";

            // Deleting the resource node removes the NodeURI and ExpectedValue children written on
            // install.
            var loUri = $"{baseLocUri}/Vendor/MSFT/NodeCache/{providerId}/Nodes/{resourceUuid}";
            return string.Format(DeleteNode, commandId, loUri);
        }

        /// <summary>
        /// The GetReplaceNodeForNodeUri method
        /// </summary>
        /// <param name="baseLocUri">The base loc uri</param>
        /// <param name="providerId">The provider id</param>
        /// <param name="resourceUuid">The resource uuid</param>
        /// <param name="profileResourceData">The profile resource data</param>
        /// <returns>The replace node xml</returns>
        private string GetReplaceNodeForNodeUri(
            string baseLocUri,
            string providerId,
            Guid resourceUuid,
            string profileResourceData)
        {
            var commandId = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";

            var loUri = $"{baseLocUri}/Vendor/MSFT/NodeCache/{providerId}/Nodes/{resourceUuid}/NodeURI";

            // The data is the ./Profile/User or ./Profile/Device path, placed in Data without any
            // encoding.
            return string.Format(
                ReplaceNode,
                commandId,
                loUri,
                profileResourceData);
        }

        /// <summary>
        /// The GetReplaceNodeForExpectedValue method
        /// </summary>
        /// <param name="baseLocUri">The base loc uri</param>
        /// <param name="providerId">The provider id</param>
        /// <param name="resourceUuid">The resource uuid</param>
        /// <param name="resourceVersion">The resource version</param>
        /// <returns>The replace node xml</returns>
        private string GetReplaceNodeForExpectedValue(
            string baseLocUri,
            string providerId,
            Guid resourceUuid,
            int resourceVersion)
        {
            var commandId = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";

            var loUri = $"{baseLocUri}/Vendor/MSFT/NodeCache/{providerId}/Nodes/{resourceUuid}/ExpectedValue";

            // ExpectedValue holds the profile version, so a new version changes the cached value
            // for this resource.
            return string.Format(ReplaceNode, commandId, loUri, resourceVersion);
        }

        /// <summary>
        /// The GetBaseLocUri method
        /// </summary>
        /// <param name="profileContext">The profile context data</param>
        /// <param name="windowsModelFamily">The model family</param>
        /// <returns>The base loc uri</returns>
        private string GetBaseLocUri(ProfileContext profileContext, ModelFamily windowsModelFamily)
        {
            // Below WindowsOne the root "." is used; WindowsOne and later get ./User or ./Device.
            // This cut is stricter than the kiosk check, which also excludes WindowsOne.
            if (windowsModelFamily < ModelFamily.WindowsOne)
            {
                return DefaultLocUri;
            }

            // Context is matched against the enum name as an exact, case-sensitive string;
            // anything other than "User" counts as device.
            if (profileContext.ProfilePayloadSettings.ProfileContext == Context.User.ToString())
            {
                return UserLocUri;
            }

            return DeviceLocUri;
        }

        /// <summary>
        /// The GetNodeUriData method
        /// </summary>
        /// <param name="profileContext">The profile context data</param>
        /// <returns>Returns different UserData or DeviceData based on context.</returns>
        private string GetNodeUriData(ProfileContext profileContext)
        {
            // Follows the same user/device rule as GetBaseLocUri, so the stored NodeURI agrees
            // with the scope of the LocURI.
            if (profileContext.ProfilePayloadSettings.ProfileContext == Context.User.ToString())
            {
                return ProfileResourceUserData;
            }

            return ProfileResourceDeviceData;
        }
    }
}
