using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;


namespace EvviNo.IntelligentHub.App.Logic.Services
{

    /// <summary>
    /// Manages operations related to app EULAs, including fetching, adding/updating, accepting, and declining EULAs.
    /// </summary>
    public class AppEulaService : IAppEulaService
    {
        #region Private Properties


        //The application settings used to manage app preferences.
        private readonly IAppSettings appSettings;

        // The API for handling EULA-related operations.
        private readonly IEulaApi eulaApi;

        // The logger instance for logging service activities and errors.
        private readonly ILogger<AppEulaService> logger;

        // The service responsible for displaying dialogs to users for EULA actions.
        private readonly IAppActionDialogService appActionDialogService;

        // Holds pending EULAs that require user action, keyed by their unique identifier.
        private Dictionary<string, AppEulaInfo> pendingEulas = new();
        #endregion

        #region Public Properties

        /// <summary>
        /// True while at least one agreement is waiting for the user to accept or decline it. The
        /// service sets it only through the rebuild of the dictionary or the removal of an entry
        /// after a successful action.
        /// </summary>
        public bool IsEulaPending => pendingEulas.Any();
        /// <summary>
        /// The service only stores this flag and never reads it.
        /// </summary>
        public bool IsEulaUIBannerVisible { get; set; } = false;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AppEulaService class with the specified dependencies.
        /// </summary>
        /// <param name="eulaApi">API for fetching EULA content and sending the user's EULA actions.</param>
        /// <param name="settings">Application settings providing the device identifier.</param>
        /// <param name="logger">Logging instance for recording service activities.</param>
        /// <param name="appActionDialogService">Service for displaying EULA related dialogs.</param>
        public AppEulaService(IEulaApi eulaApi,
                              IAppSettings settings,
                              ILogger<AppEulaService> logger,
                              IAppActionDialogService appActionDialogService)
        {
            this.appSettings = settings;
            this.eulaApi = eulaApi;
            this.logger = logger;
            this.appActionDialogService = appActionDialogService;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Fetches pending EULA information from the API and updates the EULA content.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// </returns>
        public async Task<IReadOnlyList<AppEulaInfo>> GetPendingEulasInfo()
        {
            try
            {
                logger.LogInformation("Fetching pending EULA information.");
                // Fetches text only for entries that have none yet, using forceLoad false, so a
                // repeated call does not fetch again text that has already loaded.
                await UpdateEulaContentAsync().ConfigureAwait(false);
                return pendingEulas.Values.ToList();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while fetching pending EULA information.");
                // On failure this returns an empty list instead of throwing, so callers cannot
                // tell a failure apart from having no pending agreements.
                return Enumerable.Empty<AppEulaInfo>().ToList();
            }
        }

        /// <summary>
        /// Adds or updates pending EULA content based on the provided entitlements.
        /// </summary>
        /// <param name="entitlements">The entitlements containing EULA information.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// </returns>
        public async Task AddOrUpdatePendingEulaAsync(IEnumerable<EntitlementWeb> entitlements)
        {
            try
            {
                // The dictionary is replaced before the input is checked, so a null or empty list
                // clears every pending agreement and IsEulaPending becomes false. Because the
                // field gets a new object rather than being cleared in place, any enumeration
                // already running over the old dictionary is not affected.
                pendingEulas = new Dictionary<string, AppEulaInfo>();
                if (entitlements is null || !entitlements.Any())
                {
                    return;
                }
                logger.LogInformation("Adding or updating pending EULA content.");
                foreach (var entitlement in entitlements)
                {
                    // Entitlements with no pending agreement or an empty UUID are skipped. Several
                    // entitlements can share one UUID, and they are grouped under a single entry.
                    var eulaUUID = entitlement.pendingEULA?.eulaUUID;

                    if (!String.IsNullOrEmpty(eulaUUID))
                    {
                        if (pendingEulas.TryGetValue(eulaUUID, out var existingEulaInfo))
                        {
                            // An entitlement whose appId is already in the group is not added
                            // again. For example, two entitlements for app "a" under UUID "u" give
                            // one entry with one entitlement.
                            if (!existingEulaInfo.Entitlements.Any(e => e.appId == entitlement.appId))
                            {
                                existingEulaInfo.Entitlements.Add(entitlement);
                            }
                        }
                        else
                        {
                            pendingEulas[eulaUUID] = new AppEulaInfo(eulaUUID, new List<EntitlementWeb> { entitlement });
                        }
                    }
                }
                // The content is reloaded with forceLoad set to true. The dictionary was just
                // rebuilt, so every entry's detail is null, and the call fetches text for all of
                // them.
                await UpdateEulaContentAsync(true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while adding or updating pending EULA content.");
            }
        }
        /// <summary>
        /// Accepts the EULA with the specified UUID.
        /// </summary>
        /// <param name="eulaUUID">The UUID of the EULA to accept.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains a boolean indicating whether the EULA
        /// was successfully accepted.
        /// </returns>
        public Task<bool> AcceptEulaAsync(string eulaUUID)
        {
            logger.LogInformation("Accepting EULA with UUID: {eulaUUID}", eulaUUID);
            // Both accept and decline go through the same handler, and only the accept flag
            // differs between them.
            return HandleEulaUserActionAsync(eulaUUID, true); // Assuming true indicates acceptance
        }

        /// <summary>
        /// Declines the EULA with the specified UUID.
        /// </summary>
        /// <param name="eulaUUID">The UUID of the EULA to decline.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains a boolean indicating whether the EULA
        /// was successfully declined.
        /// </returns>
        public Task<bool> DeclineEulaAsync(string eulaUUID)
        {
            logger.LogInformation("Declining EULA with UUID: {eulaUUID}", eulaUUID);
            return HandleEulaUserActionAsync(eulaUUID, false); // Assuming false indicates decline
        }


        /// <summary>
        /// Displays a dialog asynchronously to notify the user of a pending EULA and awaits their acknowledgment.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result is a <see cref="ContentMessageDialogResult"/> indicating the user's response.
        /// </returns>
        public Task<ContentMessageDialogResult> ShowEulaNotificationDialogAsync()
        {
            return appActionDialogService.ShowEulaNotificationDialogAsync();
        }
        /// <summary>
        /// Initiates a dialog flow allowing the user to accept or decline a specific EULA asynchronously.
        /// </summary>
        /// <param name="appEulaInfo">The EULA information required for the accept/decline process.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result is a <see cref="ContentMessageDialogResult"/> indicating the user's decision.
        /// </returns>
        public Task<ContentMessageDialogResult> AcceptOrDeclineEulaDialogueAsync(AppEulaInfo appEulaInfo)
        {
            return appActionDialogService.AcceptOrDeclineEulaDialogAsync(appEulaInfo);
        }
        /// <summary>
        /// Displays a dialog for the user to decline the terms and conditions of use for a specific EULA asynchronously.
        /// </summary>
        /// <param name="appEula">The EULA information for which the user is asked to decline the terms.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result is a <see cref="ContentMessageDialogResult"/> indicating the user's response.
        /// </returns>
        public Task<ContentMessageDialogResult> ShowDeclineTermsOfUseDialogAsync(AppEulaInfo appEula)
        {
            return appActionDialogService.ShowDeclineTermsOfUseDialogAsync(appEula);
        }

        /// <summary>
        /// Passes the list to the dialog service and returns the agreement it gives back.
        /// </summary>
        public Task<AppEulaInfo> ShowMultipleEulaAsync(IEnumerable<AppEulaInfo> pendingEulas)
        {
            return appActionDialogService.ShowMultipleEulaAsync(pendingEulas);
        }
        /// <summary>
        /// Displays an error message dialog to the user when there is an issue fetching pending EULAs.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation. The task result is a <see cref="ContentMessageDialogResult"/> indicating the user's response to the error message.</returns>
        public Task<ContentMessageDialogResult> ShowErroMessageWhileFetchingPendingEulas()
        {
            return appActionDialogService.ShowErroMessageWhileFetchingPendingEulas();
        }
        /// <summary>
        /// Displays an error dialog indicating a problem with an EULA action based on the specified action type.
        /// </summary>
        /// <param name="isAcceptingTerms">Indicates whether the user error occurred while accepting the terms.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result is a <see cref="ContentMessageDialogResult"/> indicating the user's response to the dialog.
        /// </returns>
        public Task<ContentMessageDialogResult> ShowEulaActionErrorDialogAsync(bool isAcceptingTerms)
        {
            return appActionDialogService.ShowEulaActionErrorDialogAsync(isAcceptingTerms);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Fills in agreement text for each pending entry: when forceLoad is false, only entries
        /// whose EulaDetail is still null are fetched; when true, every entry is fetched again. A
        /// null response leaves the earlier detail, if any, in place, and an exception stops the
        /// loop, so later entries keep their old detail. Nothing is rethrown.
        /// </summary>
        private async Task UpdateEulaContentAsync(bool forceLoad = false)
        {
            try
            {

                // The device id can be null, and it is passed to the API unchanged.
                string? deviceUdid = appSettings.MdmUdid;
                foreach (var eulaUUID in pendingEulas.Keys)
                {
                    if (pendingEulas[eulaUUID].EulaDetail == null || forceLoad)
                    {
                        // Fetches are made one at a time. Each waits for the one before it to
                        // finish.
                        var eulaDetail = await eulaApi.GetPendingEulaContentAsync(deviceUdid, eulaUUID).ConfigureAwait(false);

                        if (eulaDetail != null)
                        {
                            logger.LogInformation("EULA content fetched for UUID: {eulaUUID}", eulaUUID);
                            pendingEulas[eulaUUID].EulaDetail = eulaDetail;
                        }
                        else
                        {
                            logger.LogError("Failed to fetch EULA content for UUID: {eulaUUID}", eulaUUID);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while updating EULA content.");
            }
        }

        private async Task<bool> HandleEulaUserActionAsync(string eulaUUID, bool accept)
        {
            try
            {
                // An action is refused unless the agreement is pending and its text has loaded,
                // because the payload needs the ContentId and RevisionNumber from that text.
                if (!pendingEulas.TryGetValue(eulaUUID, out var eula) || eula.EulaDetail == null)
                {
                    logger.LogError("EULA with UUID: {eulaUUID} not found or EULA detail is null.", eulaUUID);
                    return false;
                }
                string? deviceUdid = appSettings.MdmUdid;

                var userActionPayload = new AppEulaUserActionPayload
                {
                    Accept = accept,
                    EulaType = "APPLICATION",
                    ContentId = eula.EulaDetail.ContentId,
                    RevisionNumber = eula.EulaDetail.RevisionNumber,
                    AppIdsByType = accept ? null : GetAppIdsByAppType(eula)
                };

                var result = await eulaApi.HandleAppEulaUserActionAsync(deviceUdid, eulaUUID, userActionPayload).ConfigureAwait(false);

                if (result)
                {
                    // The entry is removed only when the server reports success, so a failed or
                    // thrown call keeps the agreement pending and it can be retried.
                    pendingEulas.Remove(eulaUUID);
                }
                else
                {
                    logger.LogError("Failed to handle user action for EULA with UUID: {eulaUUID}", eulaUUID);
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while handling user action for EULA with UUID: {eulaUUID}", eulaUUID);
                return false;
            }
        }
        /// <summary>
        /// Sorts the group's bundle ids by subType. Entitlements whose subType is not PUBLIC,
        /// INTERNAL or PURCHASED are left out of all three lists. When eulaInfo or its Entitlements
        /// is null, this returns null.
        /// </summary>
        private AppIdsByAppType GetAppIdsByAppType(AppEulaInfo eulaInfo)
        {
            // app-behaviour with public/internal/purchased
            if (eulaInfo?.Entitlements != null)
            {
                return new AppIdsByAppType
                {
                    PublicApps = eulaInfo.Entitlements
                    .Where(x => x.subType == "PUBLIC")
                    .Select(x => x.bundleId)
                    .ToList(),

                    InternalApps = eulaInfo.Entitlements
                    .Where(x => x.subType == "INTERNAL")
                    .Select(x => x.bundleId)
                    .ToList(),

                    PurchasedApps = eulaInfo.Entitlements
                    .Where(x => x.subType == "PURCHASED")
                    .Select(x => x.bundleId)
                    .ToList()
                };
            }
            return null;
        }

        #endregion
    }
}
