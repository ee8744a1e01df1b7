/*
 * Combined helper: it inherits ISystemHelper, IPathHelper and IAgentHelper, so one IHelper
 * reference reaches all of their members. On top of these it adds process-context flags, database
 * key handling, process launching, user identity lookups and boot and logon times.
 */
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IHelper : ISystemHelper, IPathHelper, IAgentHelper
    {
        /// <summary>
        /// Exposed as a plain string, next to the key-handling methods further down.
        /// </summary>
        string ConnectionString { get; }
        bool IsUserContext { get; }
        bool IsSystemContext { get; }
        bool IsMultipleUserSessionActive { get; }
        bool IsAdminUser { get; }
        IServiceProvider ServiceProvider { get; }
        /// <summary>
        /// Two overloads: the parameterless one takes no key name, while the other selects the key
        /// by keyName. Both return the key as a string.
        /// </summary>
        string GetDecryptedDatabaseKey();
        string GetDecryptedDatabaseKey(string keyName);
        Task LaunchUiAsync(string[] args);
        bool HubWinUiAvailable { get; }
        SafeAccessTokenHandle GetLoggedInUserToken();
        IAwProcess StartProcess(ProcessStartInfo startInfo);
        /// <summary>
        /// arguments defaults to null and admin to false, so a call with only a path passes admin
        /// as false.
        /// </summary>
        IAwProcess StartProcessHidden(string executablePath, string arguments =null,bool admin =false);
        /// <summary>
        /// Returns a nullable int, so the caller must handle null. timeout defaults to 60000, and
        /// admin defaults to false as in StartProcessHidden.
        /// </summary>
        Task<int?> StartProcessWithOutputAsync(string executablePath, string arguments = null,int timeout=60000,bool admin=false);
        string GetFileHash(string filePath);
        bool IsDebugLoggingEnabled();
        string GetCurrentUserName();
        IList<string> GetAllUserProfiles();
        /// <summary>
        /// Comes in a synchronous form and an async form, GetCurrentUserSidAsync, and both return
        /// the SID as a string.
        /// </summary>
        string GetCurrentUserSid();
        Task<string> GetCurrentUserSidAsync();
        Task<string> GetLoggedInUserSamAccountNameAsync();
        Task<string> GetLoggedInUserEmailIdAsync(); 
        Task<string> GetLoggedInUserUpnAsync(); 
        string GetUserSessionId();
        Task<string> GetLoggedInUserGuidAsync();
        Task<string> GetEnrolledUserHomeDirectoryAsync(); 
        Task<string> GetUserHomeDirectoryAsync(); 
        Task<bool> IsValidUserSessionAsync();
        Task<string> GetValidEnrollmentUserSidAsync();
        Task<string> GetCurrentUserLanguageAsync();
        int GenerateRandomNumber(int minValue, int maxValue);
        /// <summary>
        /// Returns an IAwProcess without taking a ProcessStartInfo, unlike StartProcess.
        /// </summary>
        IAwProcess CreateAwProcess();
        DateTime GetBootTime();
        string GetDeviceGatewayEventLogUrl(Guid deviceUuid);
        /// <summary>
        /// randomPassPhrase is null when omitted, and shouldUpdateOldkey defaults to true. baseKey
        /// is a RegistryKey supplied by the caller.
        /// </summary>
        string GenerateOrStoreAndProtectDatabaseKey(string keyName, Microsoft.Win32.RegistryKey baseKey, byte[] randomPassPhrase = null, bool shouldUpdateOldkey = true);
        /// <summary>
        /// Works in bytes, whereas the GetDecryptedDatabaseKey overloads return strings.
        /// </summary>
        byte[] GetUnprotectedDatabaseKey(byte[] databaseKey);
        DateTime? GetLogonTime();
        bool IsWindowsServer();
        string GetDeviceFamilyName();
        /// <summary>
        /// Has the same signature as IHelperInternal.GetProductCode.
        /// IPathHelper.GetProductCodeByUpgradeCode also takes a single upgrade code.
        /// </summary>
        string GetProductCode(string upgradeCode);
        (string Sid, string AccountName) GetSidAndAccountNameUsingImpersonation();
    }
}
