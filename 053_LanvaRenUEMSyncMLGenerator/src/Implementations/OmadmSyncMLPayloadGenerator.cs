/*
 * Builds OMA-DM SyncML payloads for installing and uninstalling Windows applications, their
 * licenses and Office apps. Public entry points pick a private builder from the source type, file
 * type and store flag, and each builder fills SyncMLTemplate strings with node paths and command
 * ids. Command ids follow one rule: the injected transaction provider's identifier, preceded by
 * prefixCmdId and a dot when a prefix is given. The provider is the only shared state, and its
 * identifier is read anew for each command rather than cached.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using LanvaRen.UEM.SyncML.Generator.Util;
using System;
using System.Security;
using System.Text;
using System.Web;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    public class OmadmSyncMLPayloadGenerator : IOmadmPayloadGenerator
    {
        private readonly ITransactionProvider transactionProvider;

        public OmadmSyncMLPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // With no provider supplied, a default TransactionProvider supplies the identifiers
            // used in the command ids.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        public string GenerateAppPayload(ApplicationSourceType applicationSourceType, WindowsApplication applicationEntity, string prefixCmdId, string productId, string licenseContent = "", bool isStoreInstall = false)
        {
            // Only Internal goes to the internal builder; External and any other source type take
            // the public path. productId, licenseContent and isStoreInstall are ignored on the
            // internal path.
            if (applicationSourceType == ApplicationSourceType.Internal)
            {
                // For delpoyment options, external repository application does not support in this payload.
                // Reference: https://technet.microsoft.com/en-us/library/dn651539(v=vs.85).aspx#bkmk_availability
                return GenerateInternalAppPayload(applicationEntity, prefixCmdId);
            }
            else
            {
                return GeneratePublicAppPayload(applicationEntity, productId, prefixCmdId, licenseContent, isStoreInstall);
            }
        }

        /// <summary>
        /// OMADM payload to install internal app with app supported architecture {x64 | arm64 | x86}
        /// </summary>
        /// <param name="applicationEntity"></param>
        /// <param name="prefixCmdId"></param>
        /// <param name="recoveryTokenForProtectionAgent"></param>
        /// Recovery protection agent token sent along with install command only for WPC internal apps
        /// <returns></returns>
        public string GenerateInternalAppPayload(WindowsApplication applicationEntity, string prefixCmdId, string recoveryTokenForProtectionAgent = null)
        {
            // Only MSI files take the MSI builder, which alone uses the recovery token. Every
            // other file type is sent as a modern app install from its URL.
            if (applicationEntity.ApplicationFileType == FileType.WindowsPcMsi)
            {
                return GenerateMsiAppInstallPayload(applicationEntity, prefixCmdId, recoveryTokenForProtectionAgent);
            }
            else
            {
                return GenerateModernAppInstallPayLoad(applicationEntity, prefixCmdId);
            }
        }

        public string GeneratePublicAppPayload(WindowsApplication applicationEntity, string productId, string prefixCmdId, string licenseContent = "", bool isStoreInstall = false)
        {
            string payload;

            // A store install is addressed by package family name and product id and carries no
            // package URL. Otherwise the app is installed from its URL, the same way as an
            // internal modern app.
            if (isStoreInstall)
            {
                payload = GenerateModernStoreAppInstallPayLoad(applicationEntity.PackageFamilyName, productId, prefixCmdId);
            }
            else
            {
                payload = GenerateModernAppInstallPayLoad(applicationEntity, prefixCmdId);
            }

            // The license command is appended after the install command. It is added only for
            // non-store installs with non-empty license content, so a store install never gets one
            // here.
            if (!string.IsNullOrEmpty(licenseContent) && !isStoreInstall)
            {
                payload += GetLicense(applicationEntity.PackageFamilyName, licenseContent, prefixCmdId);
            }

            return payload;
        }

        public string GenerateUninstallAppPayload(ApplicationSourceType applicationSourceType, FileType fileType, string prefixCmdId, string productCode, InstallationScope scope = InstallationScope.Unknown, string packageFamilyName = "")
        {
            // Unsupported combinations fall through to an empty string. These are internal files
            // that are neither MSI nor one of the four package types, external files other than
            // the two Appx types, and any other source type.
            switch (applicationSourceType)
            {
                case ApplicationSourceType.Internal:
                    {
                        if (fileType == FileType.WindowsPcMsi)
                        {
                            // Only the MSI uninstall uses productCode and scope; the package-based
                            // uninstalls use packageFamilyName instead.
                            return GenerateInsternalMsiAppUninstallPayload(prefixCmdId, productCode,scope);
                        }

                        switch (fileType)
                        {
                            case FileType.WindowsPcAppx:
                            case FileType.WindowsUniversalAppx:
                            case FileType.WinRTMsix:
                            case FileType.WinRTMsixbundle:
                                return GenerateInternalAppxAppUninstallPayload(prefixCmdId, packageFamilyName);
                            default:
                                break;
                        }

                        break;
                    }
                    
                case ApplicationSourceType.External:
                    {
                        if (fileType == FileType.WindowsPcAppx || fileType == FileType.WindowsUniversalAppx)
                        {
                            // A public uninstall removes both the app and its license, in that
                            // order.
                            return GeneratePublicAppUninstallPayload(prefixCmdId, packageFamilyName);
                        }
                        break;
                    }
                    
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Thin wrapper; a non-blank commandMessage makes the builder emit extra delete commands
        /// before the install.
        /// </summary>
        public string GenerateInstallOfficeAppPayload(string prefixCmdId, string officeAppConfigData, string officeAppBlobGuId, string commandMessage = "")
        {
            return GenerateOfficeAppInstallPayload(prefixCmdId, officeAppConfigData, officeAppBlobGuId, commandMessage);
        }

        public string GenerateUninstallOfficeAppPayload(string prefixCmdId, string officeAppBlobGuIds)
        {
            return GenerateOfficeAppUninstallPayload(prefixCmdId, officeAppBlobGuIds);
        }

        private string GenerateInsternalMsiAppUninstallPayload(string prefixCmdId, string productCode, InstallationScope scope)
        {
            StringBuilder uninstallInternalMsiApp = new StringBuilder();
            // Only User maps to "user"; Device, Unknown and any other scope map to "device".
            string scopeDescription = scope == InstallationScope.User ? "user" : "device";
            // Emits a single remove command. Its target is the MSI uninstall path built from the
            // scope text and the product code, which first passes through StringUtil.EscapeBraces.
            uninstallInternalMsiApp.Append(string.Format(SyncMLTemplate.CommandToRemoveResource,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixToUnInstallEnterpriseDesktopMsiApp, scopeDescription, StringUtil.EscapeBraces(productCode))));
            return uninstallInternalMsiApp.ToString();
        }

        private string GenerateInternalAppxAppUninstallPayload(string prefixCmdId, string packageFamilyName)
        {
            StringBuilder uninstallInternalAppx = new StringBuilder();
            // One remove command targeting the modern-app path for the package family name.
            uninstallInternalAppx.Append(string.Format(SyncMLTemplate.CommandToRemoveResource,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForRemoveModernApplication, packageFamilyName)));
            return uninstallInternalAppx.ToString();
        }

        private string GeneratePublicAppUninstallPayload(string prefixCmdId, string packageFamilyName)
        {
            StringBuilder uninstallPublicApp = new StringBuilder();
            uninstallPublicApp.Append(string.Format(SyncMLTemplate.CommandToRemoveResource,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForRemoveModernApplication, packageFamilyName)));
            // The second command removes the license for the same package family name after the
            // app removal, and it reads its own identifier.
            uninstallPublicApp.Append(string.Format(SyncMLTemplate.CommandToRemoveResource,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixToPublicAppRemoveLicense, packageFamilyName)));
            return uninstallPublicApp.ToString();
        }

        private string GenerateMsiAppInstallPayload(WindowsApplication applicationEntity, string prefixCmdId, string recoveryTokenForProtectionAgent = null)
        {
            StringBuilder installateMsiAppMetaData = new StringBuilder();

            // Example: install command "/quiet" and token "r1" give "/quiet RecoveryToken=r1". A
            // null, empty or whitespace token leaves the command unchanged.
            string appInstallCommand = string.IsNullOrWhiteSpace(recoveryTokenForProtectionAgent) ?
                applicationEntity.DeploymentOptions.InstallCommand :
                $"{applicationEntity.DeploymentOptions.InstallCommand} RecoveryToken={recoveryTokenForProtectionAgent}";

            var ApplicationContext = 2;  // 2: User | 1: Device

            // Fills the MSI metadata template in this argument order: identifier, version, URL,
            // blob hash, install command, timeout, retry count, retry interval. The result becomes
            // the data of the Exec command below.
            string installMsiApp = string.Format(SyncMLTemplate.MsiPayload,
                        applicationEntity.UniqueApplicationIdentifier,
                        applicationEntity.PackageVersion,
                        applicationEntity.ApplicationUrl,
                        applicationEntity.BinaryFile.BlobFileHash,
                        appInstallCommand,
                        applicationEntity.DeploymentOptions.InstallTimeout,
                        applicationEntity.DeploymentOptions.RetryCount,
                        applicationEntity.DeploymentOptions.RetryInterval);

            // Repalce braces with URL-encoding.
            // Reference url https://www.w3schools.com/tags/ref_urlencode.ASP
            var unescapedBuildPackageVersion = applicationEntity.BuildPackageVersion.Replace("{", "%7B").Replace("}", "%7D");

            // An InstallContext of 2 selects the user-scoped path, and every other value selects
            // the device-scoped path. The brace-encoded build package version is inserted into
            // whichever path is chosen.
            string commandPrefix = applicationEntity.DeploymentOptions.InstallContext == ApplicationContext ?
                SyncMLTemplate.PrefixForInstallApplicationMsiUserScope :
                SyncMLTemplate.PrefixForInstallApplicationMsiDeviceScope;

            // Output order is an Add block creating the node for the package path, followed by an
            // Atomic block that holds the Exec install on that same path.
            installateMsiAppMetaData.Append(SyncMLTemplate.AddCmdStartTag);
            installateMsiAppMetaData.Append(string.Format(SyncMLTemplate.WindowsCommandToDevice,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(commandPrefix, unescapedBuildPackageVersion)));
            installateMsiAppMetaData.Append(SyncMLTemplate.AddCmdEndTag);

            installateMsiAppMetaData.Append(string.Format(SyncMLTemplate.AtomicCmdIdPrefix, String.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}"));
            installateMsiAppMetaData.Append(SyncMLTemplate.ExecCmdStartTag);
            // Same string as the Add target above, so both commands address one node.
            string escapedUnescapedBuildPackageVersion = string.Format(commandPrefix, unescapedBuildPackageVersion);
            // Arguments: command id, target path, the XML meta prefix, then the MSI metadata built
            // above.
            installateMsiAppMetaData.Append(string.Format(SyncMLTemplate.CommandToInstallApplication,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                escapedUnescapedBuildPackageVersion,
                SyncMLTemplate.PrefixForXMLMeta,
                installMsiApp));
            installateMsiAppMetaData.Append(SyncMLTemplate.ExecCmdEndTag);
            // Closing tags are appended in reverse order of their openings: Exec first, then
            // Atomic.
            installateMsiAppMetaData.Append(SyncMLTemplate.AtomicCmdEndTag);

            return installateMsiAppMetaData.ToString();
        }

        /// <summary>
        /// Builds an Application element whose PackageUri is the XML-escaped app URL and which has
        /// an optional Dependencies list. That element is embedded in a two-command template
        /// addressing the package family name path and its HostedInstall child.
        /// </summary>
        private string GenerateModernAppInstallPayLoad(WindowsApplication applicationEntity, string prefixCmdId)
        {
            StringBuilder installModernAppMetaData = new StringBuilder();
            StringBuilder installModernApp = new StringBuilder();

            // Reference: https://docs.microsoft.com/en-us/windows/client-management/mdm/applications-csp
            int deploymentOptionFlags = 64;
            // <Application> represents a modern app
            // Attribute DeploymentOptions is the Application Install Flag. Here is the list of flags:
            // MDMInstall = 0x1;
            // HostedInstall = 0x00000010;
            // NetFxCore = 0x00000020;
            // SaveFile = 0x40

            installModernApp.Append($"<Application PackageUri=\"{System.Security.SecurityElement.Escape(applicationEntity.ApplicationUrl)}\" DeploymentOptions=\"{deploymentOptionFlags}\">");
            //If application have app dependencies, we would make sure that the MDM send formatted dependencies to the devices.
            //If application having app dependencies.
            //Otherwise there will not be any dependencies section in the command.
            if (applicationEntity.AppDependencyUrls.Count > 0)
            {
                // The Dependencies section exists only when there is at least one entry. Only each
                // entry's Value is written, and it is XML-escaped so quotes or ampersands cannot
                // break the attribute.
                installModernApp.Append("<Dependencies>");
                foreach (var appDependency in applicationEntity.AppDependencyUrls)
                {
                    installModernApp.Append($"<Dependency PackageUri = \"{System.Security.SecurityElement.Escape(appDependency.Value)}\"/>");
                }
                installModernApp.Append("</Dependencies>");
            }
            installModernApp.Append("</Application>");

            // Template arguments: a command id and the base path for the package family name, then
            // a second command id and the HostedInstall child path, then the Application XML. The
            // builder's text is inserted.
            installModernAppMetaData.Append(string.Format(SyncMLTemplate.CommandToInstallModernApplication,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForInstallModernApplication, applicationEntity.PackageFamilyName),
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForInstallModernApplication + "/HostedInstall", applicationEntity.PackageFamilyName),
                installModernApp));

            return installModernAppMetaData.ToString();
        }

        private string GenerateModernStoreAppInstallPayLoad(string packageFamilyName, string productId, string prefixCmdId)
        {
            StringBuilder installModernApp = new StringBuilder();
            StringBuilder installModernAppMetaData = new StringBuilder();

            // We need to convert microsoft skuId from deciaml to hex.
            string microsoftSkuId = "0016";  //"0x0016" = 22   Microsoft Store

            // The store element names the product id and the store SKU with flags 0, and has no
            // package URL.
            installModernApp.Append(string.Format("<Application id= \"{0}\" flags=\"0\" skuid=\"{1}\" />", productId, microsoftSkuId));

            // Same two-command template as the hosted install, but the second path ends in
            // StoreInstall instead of HostedInstall.
            installModernAppMetaData.Append(string.Format(SyncMLTemplate.CommandToInstallModernApplication,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForInstallModernApplication, packageFamilyName),
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixForInstallModernApplication + "/StoreInstall", packageFamilyName),
                installModernApp));

            return installModernAppMetaData.ToString();
        }

        private string GetLicense(string packageFamilyName, string licenseContent, string prefixCmdId)
        {
            StringBuilder installLicense = new StringBuilder();

            // One command made from its id, the license path for the package family name, and the
            // license content inserted as given.
            installLicense.Append(string.Format(SyncMLTemplate.CommandToInstallLicense,
                string.IsNullOrEmpty(prefixCmdId) ? transactionProvider.GetTransactionIdentifier : $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}",
                string.Format(SyncMLTemplate.PrefixToInstallLicense, packageFamilyName), licenseContent));

            return installLicense.ToString();
        }

        /// <summary>
        /// Office install payload: optional deletes for removed profiles, a delete of the current
        /// blob id, then an Atomic block that adds it with its config.
        /// </summary>
        private string GenerateOfficeAppInstallPayload(string prefixCmdId, string officeAppConfigData, string officeAppBlobGuId, string commandMessage = "")
        {
            StringBuilder installOfficeAppMetaData = new StringBuilder();
            // For CSP supported Enabler-Version-Specific Behavior For Windows 10 1803 and later
            // Reference url: https://docs.microsoft.com/en-us/windows/application-management/apply-air-gap
            // config data source: https://github.com/microsoft/Office-IT-Pro-Deployment-Scripts/blob/master/Office-CSP-Updates/OCTDeploymentLogic.ps1

            var unescapedOfficeAppConfigData = HttpUtility.HtmlEncode(officeAppConfigData);

            // To remove the office app based on the deployment profile unassignment
            if (!string.IsNullOrWhiteSpace(commandMessage))
            {
                // Split on commas without trimming, so "A, B" yields "A" and " B". Each name gets
                // its own delete command with a freshly read command id.
                var profileNames = commandMessage.Split(',');
                foreach (var name in profileNames)
                {
                    var removeOfficeAppMetaData = string.Format(SyncMLTemplate.CommandToDeleteOfficeApplication, GetCommandId(prefixCmdId), name);

                    installOfficeAppMetaData.Append(removeOfficeAppMetaData);
                }
            }

            // Example: commandMessage "A,B" and blob id "G" produce deletes for A, B and G in that
            // order, followed by the Atomic add of G. The delete of G is emitted even when
            // commandMessage is blank.
            var deleteOfficeAppMetaData = string.Format(SyncMLTemplate.CommandToDeleteOfficeApplication, GetCommandId(prefixCmdId), officeAppBlobGuId);
            installOfficeAppMetaData.Append(deleteOfficeAppMetaData);

            // Arguments in order: command id, blob id twice, a second command id, blob id, then
            // the HTML-encoded config, which keeps the configuration XML as text inside the
            // SyncML.
            var addOfficeAppMetaData = String.Format(SyncMLTemplate.CommandToInstallOfficeApplication, GetCommandId(prefixCmdId), officeAppBlobGuId, officeAppBlobGuId, GetCommandId(prefixCmdId), officeAppBlobGuId, unescapedOfficeAppConfigData);

            // The Atomic wrapper takes its own command id and is written before the add text that
            // was built on the previous line.
            installOfficeAppMetaData.Append(String.Format(SyncMLTemplate.AtomicCmdIdPrefix, GetCommandId(prefixCmdId)));
            installOfficeAppMetaData.Append(addOfficeAppMetaData);
            installOfficeAppMetaData.Append(SyncMLTemplate.AtomicCmdEndTag);
            return installOfficeAppMetaData.ToString();
        }

        private string GenerateOfficeAppUninstallPayload(string prefixCmdId, string officeAppBlobGuIds)
        {
            StringBuilder uninstallOfficeAppMetaData = new StringBuilder();

            // For CSP supported Enabler-Version-Specific Behavior For Windows 10 1803 and later
            // Reference url: https://docs.microsoft.com/en-us/windows/application-management/apply-air-gap
            // config data source: https://github.com/microsoft/Office-IT-Pro-Deployment-Scripts/blob/master/Office-CSP-Updates/OCTDeploymentLogic.ps1

            // To uninstall all the office apps (office 365, project online, visio online)
            if (!string.IsNullOrWhiteSpace(officeAppBlobGuIds))
            {
                // A null, empty or whitespace list yields an empty payload. Otherwise each
                // comma-separated id, untrimmed, becomes one uninstall command.
                var profileNames = officeAppBlobGuIds.Split(',');
                foreach (var name in profileNames)
                {
                    var removeOfficeAppMetaData = string.Format(SyncMLTemplate.CommandToUninstallOfficeApplication, GetCommandId(prefixCmdId), name);

                    uninstallOfficeAppMetaData.Append(removeOfficeAppMetaData);
                }
            }

            return uninstallOfficeAppMetaData.ToString();
        }

        /// <summary>
        /// Example: prefix "3" and identifier "abc" give "3.abc", while a null or empty prefix
        /// gives "abc" alone. The other builders inline this same expression.
        /// </summary>
        private string GetCommandId(string prefixCmdId)
        {
            if (!string.IsNullOrEmpty(prefixCmdId))
            {
                return $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}";
            }

            return transactionProvider.GetTransactionIdentifier;
        }
    }
}
