/*
 * Builds and caches account details for message requests: device details, the enrolled user's data
 * and support contacts. Every read goes through GetAccountsDetailsDataAsync under a one-slot
 * semaphore, which returns the cached AccountDetailData unless a refresh is forced, a part is
 * missing or the data is over 15 minutes old. A rebuild reads device details first and queries the
 * server for user and support data only when the device reports internet access; offline it fills
 * placeholder text. UI-launch and reassign-device agent events force a rebuild, and a rebuild
 * saves a changed server group id into agent settings.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.UserReassignment;

namespace EvviNo.Hub.Win32Agent.AccountDetails
{
    public class AccountDetailsHelper : Win32AgentEventSubscriberBase, IAccountDetailsHelper
    {
        /// <summary>
        /// Placeholder written into every user field when the device reports no internet access.
        /// </summary>
        private const string UnableToLoad = "Unable to Load Data";
        /// <summary>
        /// Cache lifetime in minutes, compared against the time since lastSyncTime.
        /// </summary>
        private const int CacheRefreshInterval = 15;

        private readonly IHelper helper;
        private readonly IUemSecureRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IFetchEnrollmentStatus enrollmentStatusHelper;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly ILogger<AccountDetailsHelper> logger;
        /// <summary>
        /// Lets one caller in at a time, so concurrent requests and forced refreshes never rebuild
        /// the cache together.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly IReassignmentHelper reassignmentHelper;
        private readonly IDeviceDetailsService deviceDetailsService;

        /// <summary>
        /// Cached result; a rebuild replaces it with a new object before fetching, so earlier
        /// callers keep the instance they were given.
        /// </summary>
        private AccountDetailData accountDetailData;

        /// <summary>
        /// UTC time the last rebuild started; it defaults to DateTime.MinValue, so the age check
        /// also passes on first use.
        /// </summary>
        private DateTime lastSyncTime;
        
        public AccountDetailsHelper(
            IHelper helper,
            IUemSecureRestClient restClient,
            IAgentSettingBusiness agentSettingBusiness,
            IFetchEnrollmentStatus enrollmentStatusHelper,
            IUnifiedHelper unifiedHelper,
            IReassignmentHelper reassignmentHelper,
            IDeviceDetailsService deviceDetailsService,
            ILogger<AccountDetailsHelper> logger,
            IWin32TaskScheduler taskScheduler) : base(taskScheduler)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(enrollmentStatusHelper, nameof(enrollmentStatusHelper));
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(reassignmentHelper, nameof(reassignmentHelper));
            Enforce.NotNull(deviceDetailsService, nameof(deviceDetailsService));

            this.helper = helper;
            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentStatusHelper = enrollmentStatusHelper;
            this.unifiedHelper = unifiedHelper;
            this.reassignmentHelper = reassignmentHelper;
            this.deviceDetailsService = deviceDetailsService;
            this.logger = logger;
        }

        /// <summary>
        /// Keeps exceptions from reaching the caller; the message id is used only in log lines.
        /// </summary>
        public async Task<(MessageStatus Status, AccountDetailData Data)> FetchAccountDetailsAsync(string messageId)
        {
            try
            {
                return await this.GetAccountsDetailsDataAsync(messageId).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error handling AccountDetailData request. Id: {MessageId}", messageId);
                // A rebuild swaps in a fresh object before its fetches, so this can return a
                // partly filled cache; its missing parts force a rebuild next time.
                return (MessageStatus.BadRequest, this.accountDetailData);
            }
        }
        public Task ForceRefreshAccountDetailsAsync()
        {
            // Forces a rebuild; the empty message id only reaches the log, and the returned status
            // and data are dropped.
            return this.GetAccountsDetailsDataAsync(string.Empty, true);
        }

        /// <summary>
        /// Only UI launch and device reassignment force a refresh; other events are ignored, and
        /// any error is logged and swallowed.
        /// </summary>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                switch (agentContext.Event)
                {
                    case Win32AgentEvent.EvviNoHubUiLaunchedEvent:
                    case Win32AgentEvent.ReassignDevice:
                        await this.ForceRefreshAccountDetailsAsync().ConfigureAwait(false);
                        break;
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error handling agent context event: {Event}", agentContext.Event);
            }
        }

        private async Task<(MessageStatus Status, AccountDetailData Data)> GetAccountsDetailsDataAsync(string messageId, bool forceSync = false)
        {
            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

                // Example: last rebuild at 10:00 UTC and a call at 10:16 gives 16 minutes, over
                // 15, so it rebuilds; at exactly 10:15 it is not greater and the cache is served.
                var totalMinutes = DateTime.UtcNow.Subtract(this.lastSyncTime).TotalMinutes;
                // SupportData stays null offline or after a failed support fetch, so in those
                // states every call rebuilds instead of serving the cache.
                if (forceSync ||
                    this.accountDetailData == null ||
                    this.accountDetailData.DeviceDetailData == null ||
                    this.accountDetailData.UserData == null ||
                    this.accountDetailData.SupportData == null ||
                    totalMinutes > CacheRefreshInterval)
                {
                    this.accountDetailData = new AccountDetailData();
                    // Stamped before the fetches, so the 15-minute window counts from the start of
                    // this rebuild even if later steps fail.
                    this.lastSyncTime = DateTime.UtcNow;

                    var hostname = "https://" + this.helper.GetServerName();
                    const int platformType = 12;

                    var udid = await this.unifiedHelper.GetDeviceUdidAsync().ConfigureAwait(false);

                    this.accountDetailData.DeviceDetailData =
                        await this.deviceDetailsService.GetDeviceDetailDataAsync().ConfigureAwait(false);

                    // Only an online device makes server calls; offline keeps the device details
                    // and fills placeholders.
                    if (this.accountDetailData.DeviceDetailData.IsInternetAccessible)
                    {
                        // Never throws: failures are logged inside, and fields filled before the
                        // failure are kept.
                        this.accountDetailData.UserData = await this.FetchUserDetailsAsync(hostname, udid).ConfigureAwait(false);

                        // fetch hs device support data
                        this.accountDetailData.SupportData =
                            await this.FetchSupportDataAsync(platformType, hostname, udid).ConfigureAwait(false);
                    }
                    else
                    {
                        // Handling offline scanario in account details.
                        this.accountDetailData.UserData = new UserData()
                        {
                            UserName = UnableToLoad,
                            AccountType = UnableToLoad,
                            LocationGroup = UnableToLoad,
                            LocationGroupId = UnableToLoad,
                        };
                    }

                    this.logger.LogInformation("Populated Account Details Data Response {MessageId}, {ForceSync}", messageId, forceSync);

                }
                else
                {
                    this.logger.LogInformation("Sending Cached Account Details, Id: {MessageId}", messageId);
                }

                // Status is Ok on both the cached and rebuilt paths; failed fetches show up only
                // as empty or null parts.
                return (MessageStatus.Ok, this.accountDetailData);
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Fills location group and account type from the enrollment record, adds server user
        /// details when a user id exists, then reconciles the group id; missing fields become empty
        /// strings.
        /// </summary>
        private async Task<UserData> FetchUserDetailsAsync(string hostname, string udid)
        {
            var userData = new UserData();

            try
            {
                var enrolledUser = await this.reassignmentHelper.GetEnrollmentUserDetailsAsync().ConfigureAwait(false);

                userData.LocationGroup = enrolledUser?.SelectToken("LocationGroup")?.ToString() ?? string.Empty;
                userData.AccountType = enrolledUser?.SelectToken("AccountType")?.ToString() ?? string.Empty;
                var userId = enrolledUser?.SelectToken("UserId")?.ToString();

                this.logger.LogInformation("requesting user details for id {UserId}", userId);

                // With no user id the server lookup is skipped, but the group id is still
                // reconciled.
                if (userId != null)
                {
                    await this.GetUserDataFromServerAsync(hostname, userData, userId).ConfigureAwait(false);
                }

                await this.UpdateGroupIdFromServerIntoDBAsync(udid, userData).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Failed to fetch UserDetails");
            }

            return userData;
        }

        /// <summary>
        /// Non-numeric ids are skipped silently; for id 42 the request goes to
        /// /deviceservices/awmdmsdk/v3/users/userid/42 on the server host.
        /// </summary>
        private async Task GetUserDataFromServerAsync(
            string hostname,
            UserData userData,
            string userId)
        {
            if (int.TryParse(userId, out var userIdInteger))
            {
                // Get logged in user details from the server to display in the account details view
                var getUsersUrl = hostname + $"/deviceservices/awmdmsdk/v3/users/userid/{userIdInteger}";
                var response = await this.restClient.GetAsync(getUsersUrl).ConfigureAwait(false);

                // On failure userData keeps only the enrollment values, and UserId stays unset.
                if (!response.IsSuccessStatusCode)
                {
                    this.logger.LogError("Account details request failed with {Status}", response.StatusCode);
                    return;
                }

                var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                var user = Newtonsoft.Json.JsonConvert.DeserializeObject<UserData>(responseContent);

                // UserId is recorded only after a successful response; MergeFrom then combines the
                // deserialized server user into the object already holding enrollment values.
                userData.UserId = userIdInteger;
                userData.MergeFrom(user);
            }
        }

        /// <summary>
        /// The server group id wins when not blank and is saved to the GroupId setting if it
        /// differs; a blank server value falls back to the stored one, or empty.
        /// </summary>
        private async Task UpdateGroupIdFromServerIntoDBAsync(string udid,
            UserData userData)
        {
            var groupIdFromServer =
                await this.enrollmentStatusHelper.GetEnrollmentGroupIdAsync(udid).ConfigureAwait(false);
            var currentGroupId = (await this.agentSettingBusiness.GetSettingsAsync("GroupId")
                .ConfigureAwait(false))?.Value ?? string.Empty;

            // If the group id is not obtained from the server, then use the one from the DB
            if (string.IsNullOrWhiteSpace(groupIdFromServer))
            {
                userData.LocationGroupId = currentGroupId;
            }
            else
            {
                userData.LocationGroupId = groupIdFromServer;

                // Ordinal, case-sensitive comparison: stored 570 and server 610 saves 610, while
                // equal values cause no write.
                if (!currentGroupId.Equals(groupIdFromServer))
                {
                    await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                    {
                        Key = "GroupId",
                        Value = groupIdFromServer
                    }).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Posts platform type and UDID under a request object and reads the reply's d wrapper;
        /// returns null on reported errors or any exception, which makes the next read rebuild.
        /// </summary>
        private async Task<AccountDetailData.Types.SupportData> FetchSupportDataAsync(int platformType, string hostname, string udid)
        {
            try
            {
                const string supportDataUri = "/deviceservices/DeviceInfo.svc/GetSupportInfo";
                var url = hostname + supportDataUri;

                var supportData = new
                {
                    request = new
                    {
                        platformId = platformType,
                        udid,
                    },
                };

                var response = await this.restClient.PostAsJsonAsync(url, supportData).ConfigureAwait(false);
                // Content is parsed whatever the status; non-JSON content makes Parse throw, which
                // the catch turns into null.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var responseBody = Newtonsoft.Json.Linq.JObject.Parse(content);

                // supportData object nests a "d" object to wrap it
                _ = bool.TryParse(responseBody.SelectToken("d.HasErrors")?.ToString(), out var hasErrors);

                // Missing Email or Telephone become empty strings rather than null.
                return hasErrors
                    ? null
                    : new AccountDetailData.Types.SupportData
                    {
                        SupportEmail = responseBody?.SelectToken("d.Email")?.ToString() ?? string.Empty,
                        SupportPhone = responseBody?.SelectToken("d.Telephone")?.ToString() ?? string.Empty,
                    };
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Failed to fetch SupportData");
                return null;
            }
        }
    }
}
