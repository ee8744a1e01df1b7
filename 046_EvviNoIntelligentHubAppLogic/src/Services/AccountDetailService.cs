/*
 * Builds the signed-in user's account state by fetching account details from the hub client
 * platform and user info at the same time, then merging both into the shared application settings.
 * Account data is merged first and user info second, so non-empty user info values win for the
 * fields both sources supply. The merged avatar path is then downloaded and replaced with the
 * download result before an AccountDetailUpdatedEvent is published through the messenger. Every
 * fetch step turns its own failure into a null result, and each update step ignores null input, so
 * a partial result is still applied.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Implementation of <see cref="IAccountDetailService"/>
    /// </summary>
    public class AccountDetailService : IAccountDetailService
    {
        /// <summary>
        /// Constructor for <see cref="AccountDetailService"/>
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="appSettings"></param>
        /// <param name="downloadService"></param>
        /// <param name="hubClientPlatformCommunication"></param>
        /// <param name="userInfoService"></param>
        /// <param name="wsEndpoints"></param>
        /// <param name="messenger"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public AccountDetailService(ILogger<AccountDetailService> logger, IAppSettings appSettings,
            IDownloadService downloadService, IHubClientPlatformCommunicationOperations hubClientPlatformCommunication,
            IUserInfoService userInfoService, IWsEndpoints wsEndpoints, IMessenger messenger
            )
        {
            // Every dependency is checked before any of them is stored.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(downloadService, nameof(downloadService));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));
            Validator.ValidateObject(userInfoService, nameof(userInfoService));
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.logger = logger;
            AppSettings = appSettings;
            DownloadService = downloadService;
            HubClientPlatformCommunication = hubClientPlatformCommunication;
            UserInfoService = userInfoService;
            WsEndpoints = wsEndpoints;
            Messenger = messenger;
        }

        /// <summary>
        /// Cancellation source for the avatar download.
        /// </summary>
        internal CancellationTokenSource DownloadToken { get; } = new();

        /// <summary>
        /// Application settings
        /// </summary>
        private IAppSettings AppSettings { get; }

        /// <summary>
        /// Download service to download image from cloud path
        /// </summary>
        private IDownloadService DownloadService { get; }

        /// <summary>
        /// Hub client platform communication service
        /// </summary>
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }

        /// <summary>
        /// Logger object for Account detail service class
        /// </summary>
        private ILogger<AccountDetailService> logger { get; }

        /// <summary>
        /// User info service
        /// </summary>
        private IUserInfoService UserInfoService { get; }

        /// <summary>
        /// WSEndpoints service
        /// </summary>
        private IWsEndpoints WsEndpoints { get; }

        /// <summary>
        /// Messenger instance
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// Obtains and Synchronizes all Account Detail, UserInfo data.
        /// </summary>
        public async Task GetAccountDetailsData()
        {
            // Any exception after the fetches, such as one from the avatar download, is logged
            // here and stops the event from being sent.
            try
            {
                // Both tasks are started before either is awaited, so the two requests run at the
                // same time.
                var getAccountData = GetAccountDataAsync();
                var getUserInfo = GetUserInfoAsync();

                //wait for all tasks to be completed
                await Task.WhenAll(getAccountData, getUserInfo).ConfigureAwait(false);

                // Reading Result does not block here because WhenAll has already completed both
                // tasks.
                var account = getAccountData.Result;
                var userInfo = getUserInfo.Result;

                // The method stops only when both sources are missing; if one is null, its update
                // method returns early and the other is still applied.
                if (account == null && userInfo == null)
                {
                    logger.LogError("Unable to retrieve accounts data/ user info");
                    return;
                }

                // Order matters: the account merge runs first, and the user info update then
                // overwrites Avatar, UserName, FirstName, LastName and Email when it has values,
                // before the avatar download reads the merged Avatar.
                UpdateAccountDetailData(account);
                UpdateUserInfo(userInfo);
                await DownloadAndUpdateAvatar().ConfigureAwait(false);

                // The event carries the user info, which is null when only account data was
                // retrieved.
                Messenger.Send(new AccountDetailUpdatedEvent(userInfo));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetAccountDetailsData));
            }
        }

        /// <summary>
        /// Gets account details such as username, mdm server, secure state, etc... from the hub client platform
        /// </summary>
        internal async Task<AccountDetailData> GetAccountDataAsync()
        {
            try
            {
                // A failed request is logged and turned into null, so the caller's WhenAll does
                // not fault because of it.
                return await HubClientPlatformCommunication.SendMessageAsync<AccountDetailData>().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetAccountDataAsync));
            }

            return null;
        }

        /// <summary>
        /// Get user info from LanvaRen
        /// </summary>
        internal async Task<UserInfo> GetUserInfoAsync()
        {
            // Staging users and users not authenticated through UemAccess get null without any
            // request being made.
            if (AppSettings.IsStagingUser || AppSettings.AuthenticationSource != AuthenticationSource.UemAccess)
            {
                return null;
            }

            try
            {
                return await UserInfoService.GetUserInfoAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetUserInfoAsync));
            }

            return null;
        }

        /// <summary>
        /// Update account detail sso data
        /// </summary>
        internal void UpdateAccountDetailData(AccountDetailData accountDetailData)
        {
            if (accountDetailData == null) return;

            // The merge base is the stored user data, or else the incoming one, or else a new
            // object; an incoming field replaces the base value only when it is non-empty, so a
            // stored Email "a@x" survives an incoming empty Email.
            var userDataCopy = AppSettings.UserData ?? accountDetailData.UserData ?? new UserData();
            userDataCopy.AccountType = UpdateUserDataField(accountDetailData.UserData?.AccountType, userDataCopy.AccountType);
            userDataCopy.Avatar = UpdateUserDataField(accountDetailData.UserData?.Avatar, userDataCopy.Avatar);
            userDataCopy.Domain = UpdateUserDataField(accountDetailData.UserData?.Domain, userDataCopy.Domain);
            userDataCopy.Email = UpdateUserDataField(accountDetailData.UserData?.Email, userDataCopy.Email);
            userDataCopy.FirstName = UpdateUserDataField(accountDetailData.UserData?.FirstName, userDataCopy.FirstName);
            userDataCopy.GroupCode = UpdateUserDataField(accountDetailData.UserData?.GroupCode, userDataCopy.GroupCode);
            userDataCopy.LastName = UpdateUserDataField(accountDetailData.UserData?.LastName, userDataCopy.LastName);
            userDataCopy.LocationGroup = UpdateUserDataField(accountDetailData.UserData?.LocationGroup, userDataCopy.LocationGroup);
            userDataCopy.LocationGroupId = UpdateUserDataField(accountDetailData.UserData?.LocationGroupId, userDataCopy.LocationGroupId);
            userDataCopy.UserName = UpdateUserDataField(accountDetailData.UserData?.UserName, userDataCopy.UserName);

            AppSettings.UserData = userDataCopy;
            // Support data is replaced as received, including with null.
            AppSettings.SupportData = accountDetailData.SupportData;
            var deviceDetailDataCopy = accountDetailData.DeviceDetailData;
            if (!string.IsNullOrEmpty(deviceDetailDataCopy?.EnrolledServer))
            {
                WsEndpoints.MdmHostUrl = $"https://{deviceDetailDataCopy.EnrolledServer}";
            }
            // Unlike the merged fields, these two are taken straight from the incoming data and
            // become null when it has no UserData.
            AppSettings.LBUSUserName = accountDetailData.UserData?.UserName;
            AppSettings.LBUSUserDomain = accountDetailData.UserData?.LocationGroupId;

            //.. Keep the saved compliance status if it's not "Unable to Load Data" and bridge has empty or "Unable to Load Data"
            var currentComplianceStatus = AppSettings.DeviceDetailData?.ComplianceStatus;
            // For example, a saved status "Compliant" is kept when the incoming status is empty or
            // "unable to load data" in any letter case; this needs incoming device details to
            // exist.
            if (!string.IsNullOrEmpty(currentComplianceStatus)
                && !"Unable to Load Data".Equals(currentComplianceStatus, StringComparison.OrdinalIgnoreCase)
                && deviceDetailDataCopy != null
                && (string.IsNullOrEmpty(deviceDetailDataCopy.ComplianceStatus)
                || "Unable to Load Data".Equals(accountDetailData.DeviceDetailData.ComplianceStatus, StringComparison.OrdinalIgnoreCase)))
            {
                // The saved status is written into the incoming device details object, which is
                // then stored.
                deviceDetailDataCopy.ComplianceStatus = currentComplianceStatus;
            }

            // Device details are replaced even when the incoming value is null, which clears the
            // stored details.
            AppSettings.DeviceDetailData = deviceDetailDataCopy;
        }

        /// <summary>
        /// Returns newValue when it is non-empty, otherwise the existing field value, so null or
        /// empty input never clears a field.
        /// </summary>
        private string UpdateUserDataField(string newValue, string field)
        {
            if (!string.IsNullOrEmpty(newValue))
            {
                field = newValue;
            }

            return field;
        }

        /// <summary>
        /// Updates the UserInfo properties like ImageUrl, UserName, FirstName, LastName from userInfo to App Settings
        /// </summary>
        /// <param name="userInfo"></param>
        internal void UpdateUserInfo(UserInfo userInfo)
        {
            // Null user info leaves the settings untouched.
            if (userInfo == null) return;

            // Each field follows the same rule as the account merge: only non-empty values
            // overwrite, and EmailAddress maps to Email.
            var userData = AppSettings.UserData ?? new UserData();

            if (!string.IsNullOrEmpty(userInfo.ImageUrl))
            {
                userData.Avatar = userInfo.ImageUrl;
            }

            if (!string.IsNullOrEmpty(userInfo.UserName))
            {
                userData.UserName = userInfo.UserName;
            }

            if (!string.IsNullOrEmpty(userInfo.FirstName))
            {
                userData.FirstName = userInfo.FirstName;
            }

            if (!string.IsNullOrEmpty(userInfo.LastName))
            {
                userData.LastName = userInfo.LastName;
            }

            if (!string.IsNullOrEmpty(userInfo.EmailAddress))
            {
                userData.Email = userInfo.EmailAddress;
            }

            AppSettings.UserData = userData;
        }

        /// <summary>
        /// Download the profile picture from the Avatar url
        /// </summary>
        internal async Task DownloadAndUpdateAvatar()
        {
            // Avatar holds a path relative to GreenBoxUrl, so an Avatar "/a" is downloaded from
            // GreenBoxUrl followed by "/a".
            var userData = AppSettings.UserData;
            if (!string.IsNullOrEmpty(userData?.Avatar))
            {
                var completeUrl = WsEndpoints.GreenBoxUrl + userData.Avatar;
                // The shared token lets other code in the assembly cancel the download; a null
                // result sets Avatar to empty, so the next call skips the download unless a merge
                // sets Avatar again.
                userData.Avatar = await DownloadService.DownloadAsync("AvatarImage.png", completeUrl, AppSettings.EntitlementImageDir, DownloadToken.Token).ConfigureAwait(false) ?? string.Empty;

                // Stores the downloaded result back so the settings hold the value returned by the
                // download instead of the remote path.
                AppSettings.UserData = userData;
            }
        }
    }
}
