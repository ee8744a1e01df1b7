/*
 * Agent-level helpers that cover the registry, certificates, enrollment identifiers, user
 * accounts, profile data, BitLocker and file types. The enum declared alongside is turned into the
 * framework's StoreName by GetStore.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using PowerStatus = VELVEREN.Win32.Agent.Entity.DeviceDetails.SystemPowerStatus;
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    /// <summary>
    /// Has six store choices. Each is passed to GetStore, which returns the matching
    /// System.Security.Cryptography.X509Certificates.StoreName.
    /// </summary>
    public enum CertificateStore
    {
        Personal,
        TrustedRoot,
        TrustedPublishers,
        UnTrustedCertificates,
        TrustedPeople,
        Intermediate
    }

    public interface IAgentHelper
    {
        string AgentVersion { get; }
        bool OmadmEnrolled { get; }
        /// <summary>
        /// Takes a RegistryKey that is already open rather than a path, so the caller opens the key
        /// before the call.
        /// </summary>
        bool IsValuePresentUnderKey(RegistryKey key, string value);
		Task DeleteProfileFromDatabaseAsync(string profileId, string userSid);
        Task<bool> DeleteDataFolderAsync();
        Task InitiateBitlockerEnforcementAsync();
        string GetBundleId();
        string GetEnrollmentCertificateSubjectWindows10(string keyPath, string keyName);
        string GetCurrentAgentVersion();
        string GetWin32ApplicationVersion(string displayName);
        string GetOmadmEnrollmentGuid();
        string GetEnrollmentGuidFromEnrollmentsKey();
        StoreName GetStore(CertificateStore certificateStore);
        Task<Dictionary<string, string>> GetProfileSettingsAsync(string profileGroupId);
        AWDeviceTypes GetPlatform();
        List<string> GetNonAdminAccountSidList();
        /// <summary>
        /// Takes a full SID list and returns a filtered list. GetNonAdminAccountSidList returns
        /// such a list without needing any input.
        /// </summary>
        List<string> FilterNonAdminAccountsSids(List<string> allAccntSidList);
        /// <summary>
        /// Returns raw bytes rather than a string. IHelper.GenerateOrStoreAndProtectDatabaseKey
        /// accepts an optional byte[] randomPassPhrase.
        /// </summary>
        byte[] GenerateRandomPassPhrase();
        FileType GetFileTypeFromExtension(string extension);
        Task<bool> IsEnrolledConsoleServerCompatibleAsync(string requiredServerVersion);
        /// <summary>
        /// Takes the key string as received from the server and returns a parsed string.
        /// </summary>
        string ParseBitLockerRecoveryKey(string bitLockerKeyFromServer);
        void CreateRegistryKeyForProxy();
        Task MoveBadIdentityRegistryKeyAsync();
        string GetWin32ApplicationUninstallRegistrySettingValue(string applicationDisplayName, string settingName);
    }
}
