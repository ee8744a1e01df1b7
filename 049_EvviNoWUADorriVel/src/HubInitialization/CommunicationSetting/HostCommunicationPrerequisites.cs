/*
 * Supplies the host side of client communication: hub certificates, their storage, and the
 * identity of a client executable. Certificate lookups are forwarded unchanged to an inner
 * ICommunicationPrerequisites. Storing serializes the certificate to protobuf, Base64-encodes it,
 * and saves it through the agent settings provider under a key derived from the location.
 * GetClientSecurity finds a running process by name and reports its executable's file name and
 * directory. Storage failures are logged rather than thrown.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Provider;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting
{
    public class HostCommunicationPrerequisites : IHostCommunicationPrerequisites, ICommunicationPrerequisites
    {
        public const int MinPort = 50055;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly ICommunicationPrerequisites clientCommunicationPrerequisites;
        private readonly IProcessHelper processHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<HostCommunicationPrerequisites> logger;

        public HostCommunicationPrerequisites(IAgentSettingsProvider agentSettingsProvider, ICommunicationPrerequisites clientCommunicationPrerequisites, IProcessHelper processHelper, IFileSystemWrapper fileSystemWrapper, ILogger<HostCommunicationPrerequisites> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.clientCommunicationPrerequisites = clientCommunicationPrerequisites;
            this.processHelper = processHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// No caching or checks here; the result, including null, comes straight from the inner
        /// prerequisites.
        /// </summary>
        public Task<HubCertificate> GetHubCertificateAsync(string location)
        {
            return this.clientCommunicationPrerequisites.GetHubCertificateAsync(location);
        }

        /// <summary>
        /// A null certificate is logged and ignored, so whatever is stored for the location stays
        /// as it was.
        /// </summary>
        public async Task UpdatStoredHubCertificateAsync(string location, HubCertificate hubCert)
        {
            if (null == hubCert)
            {
                this.logger.LogError("Failed to Update Stored Hub Certificate as Hub Certificate passed is null");
                return;
            }

            await this.UpdateStoredHubCertificateInternalAsync(location, hubCert).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the first process returned for the name is used; when none is found, an empty
        /// ClientSecurity is returned rather than null.
        /// </summary>
        public ClientSecurity GetClientSecurity(string executingProcessName)
        {
            var firstProcess = this.processHelper.GetProcessesByName(executingProcessName, true).FirstOrDefault();
            if (null == firstProcess)
            {
                this.logger.LogDebug("Process not found: {processName}", executingProcessName);
                return new ClientSecurity();
            }

            var processId = firstProcess.Id;
            var executablePath = this.processHelper.GetExecuteablePath((uint)processId);
            var executableDirectory = this.fileSystemWrapper.GetDirectoryName(executablePath);
            var executableFileName = this.fileSystemWrapper.GetFileName(executablePath);
            var clientSecurity = new ClientSecurity
            {
                RemoteAssemblyInfo = new EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo
                {
                    Name = executableFileName,
                    Path = executableDirectory
                }
            };

            return clientSecurity;
        }

        /// <summary>
        /// One setting per location: for example, location "user" becomes HubClientCert.user, and a
        /// null location yields "HubClientCert." with nothing after the dot.
        /// </summary>
        private static string CreateSettingsKey(string location)
        {
            return $"HubClientCert.{location}";
        }

        private async Task UpdateStoredHubCertificateInternalAsync(string location, HubCertificate hubCert)
        {
            try
            {
                this.logger.LogInformation("Storing HubCertificate for: {location}", location);
                var encodedData = Convert.ToBase64String(hubCert.ToByteArray());
                // SetSettingAsync reports failure through its bool result, which is only logged
                // together with the encoded length; the caller is not told.
                if (await this.agentSettingsProvider.SetSettingAsync(CreateSettingsKey(location), encodedData).ConfigureAwait(false))
                {
                    this.logger.LogInformation("HubCertificate stored for: {location}", location);
                }
                else
                {
                    this.logger.LogError("Failed to store HubCertificate for: {location}, data length: {encodedDataLength}", location, encodedData.Length);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception retrieving hub cert for location : {location}", location);
            }
        }
    }
}
