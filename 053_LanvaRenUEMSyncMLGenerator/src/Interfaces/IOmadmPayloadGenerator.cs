/*
 * Declares string payload builders for Windows applications: install by source type, internal and
 * public installs, uninstall by source, file type and product code, and Office install and
 * uninstall.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Model;

namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface IOmadmPayloadGenerator
    {
        /// <summary>
        /// licenseContent defaults to empty and isStoreInstall to false, the same defaults
        /// GeneratePublicAppPayload uses.
        /// </summary>
        string GenerateAppPayload(
             ApplicationSourceType applicationSourceType,
             WindowsApplication applicationEntity,
             string prefixCmdId,
             string productId, 
             string licenseContent="", 
             bool isStoreInstall = false);


        /// <summary>
        /// Scope defaults to Unknown and packageFamilyName to empty.
        /// </summary>
        string GenerateUninstallAppPayload(ApplicationSourceType applicationSourceType, FileType fileType, string prefixCmdId, string productCode, InstallationScope scope = InstallationScope.Unknown, string packageFamilyName = "");


        string GenerateInternalAppPayload(WindowsApplication applicationEntity,
             string prefixCmdId, string recoveryTokenForProtectionAgent = null);

        string GeneratePublicAppPayload(WindowsApplication applicationEntity, string productId, string prefixCmdId, string licenseContent = "", bool isStoreInstall = false);

        string GenerateInstallOfficeAppPayload(string prefixCmdId, string officeAppConfigData, string officeAppBlobGuId, string commandMessage = "");
        string GenerateUninstallOfficeAppPayload(string prefixCmdId, string officeAppBlobGuIds);
    }
}
