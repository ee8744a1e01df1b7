/*
 * Keeps a local store of catalog entitlements in step with the entitlement API, and keeps their
 * icon files on disk in step with that store. A timer started by Start calls
 * RefreshEntitlementsAsync, which skips work if the last successful update was within 25 seconds
 * unless forced. GetLatestEntitlementsAsync maps the API payload into Entitlement objects and
 * merges them with stored rows in a dictionary keyed by app id, package family name and version
 * hash. It tags each merged row with a DbAction and writes the tagged rows. DownloadImagesAsync
 * then fetches icons for added or re-iconed rows and deletes replaced files. Two single-slot
 * semaphores keep refreshes and store writes from overlapping, and messenger events report when a
 * refresh and the image work finish.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;

namespace EvviNo.IntelligentHub.App.Logic.Services;
public class EntitlementMonitor : BackgroundMonitor, IEntitlementMonitor
{
    private readonly IDownloadService downloadService;
    private readonly IEntitlementApi entitlementApi;
    private readonly IEntitlementDbService entitlementsDbService;
    private readonly IAppSettings appSettings;
    private readonly ILogger<EntitlementMonitor> logger;
    private readonly IAppEulaService appEulaService;

    /// <summary>
    /// Single slot taken with a zero wait in RefreshEntitlementsAsync, so a second refresh while
    /// one is running returns at once instead of queueing behind it.
    /// </summary>
    private SemaphoreSlim RefreshEntitlementsSemaphore { get; } = new(1, 1);

    /// <summary>
    /// Guards the fetch, merge and write sequence in GetLatestEntitlementsAsync so two writers
    /// never touch the entitlement store at the same time.
    /// </summary>
    private SemaphoreSlim BackgroundSemaphore { get; } = new(1, 1);

    /// <summary>
    /// Shared by the API call and every icon download, so cancelling it in Dispose stops both;
    /// nothing else cancels it.
    /// </summary>
    internal CancellationTokenSource DownloadToken { get; } = new();

    public EntitlementMonitor(
        ILogger<EntitlementMonitor> logger,
        IMessenger messenger,
        IAppSettings settings,
        IEntitlementApi entitlementApi,
        IEntitlementDbService entitlementsDbService,
        IDownloadService downloadService,
        IAppEulaService appEulaService)
        : base(messenger)
    {
        // All dependencies are checked before any field is set, so a failed check leaves no
        // half-built monitor in use.
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(settings, nameof(settings));
        Validator.ValidateObject(entitlementApi, nameof(entitlementApi));
        Validator.ValidateObject(entitlementsDbService, nameof(entitlementsDbService));
        Validator.ValidateObject(downloadService, nameof(downloadService));
        Validator.ValidateObject(appEulaService, nameof(appEulaService));

        this.logger = logger;
        this.appSettings = settings;
        this.entitlementApi = entitlementApi;
        this.entitlementsDbService = entitlementsDbService;
        this.downloadService = downloadService;
        this.appEulaService = appEulaService;
    }

    /// <summary>
    /// The force flag both bypasses the 25 second window and is passed to the API call; raiseEvents
    /// only controls whether EntitlementDataRefreshedEvent is sent at the end.
    /// </summary>
    public async Task RefreshEntitlementsAsync(bool force = false, bool raiseEvents = true)
    {
        logger.LogInformation("~!~ RefreshEntitlementsAsync - force refresh is {Force}", force);

        // A false result means another refresh holds the slot; the call then ends silently, with
        // no log entry and no event.
        var available = await RefreshEntitlementsSemaphore.WaitAsync(0).ConfigureAwait(false);
        if (available)
        {
            bool hasException = false;

            try
            {
                // The window is strict: with a last update 10 seconds ago and force false nothing
                // is fetched, but the finally block still releases the slot and sends the event.
                // At exactly 25 seconds the refresh is also skipped.
                if (DateTimeOffset.Now.Subtract(appSettings.EntitlementsLastUpdated).TotalSeconds > 25 || force)
                {
                    // A device being unenrolled (wiped) or not enrolled (unmanaged) has its store
                    // and icons cleared instead of refreshed. The finally block still releases the
                    // semaphore and sends the refreshed event.
                    if (appSettings.DeviceState == DeviceState.NeedsToBeUnenrolled || appSettings.DeviceState == DeviceState.NeedsToBeEnrolled)
                    {
                        logger.LogInformation("Device State is {State}, Clearing entitlements and canceling refresh.", appSettings.DeviceState);
                        await ClearEntitlementsAsync().ConfigureAwait(false);
                        return;
                    }

                    logger.LogInformation("~!~ We haven't updated the entitlements in the last 25 seconds.");
                    // If the background slot was not free within 100 ms this returns an empty
                    // dictionary, and the image step then has nothing to download or delete.
                    var dbDics = await GetLatestEntitlementsAsync(force).ConfigureAwait(false);
                    await DownloadImagesAsync(dbDics).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Errors end here and are not rethrown, so a timer tick never faults; the flag
                // keeps the refreshed event from announcing data that was not loaded.
                logger.LogError(ex, "~!~ Failed to refresh entitlements.");
                hasException = true;
            }
            finally
            {
                // The slot is released before the event is sent, so an event handler can start
                // another refresh without being turned away.
                RefreshEntitlementsSemaphore.Release();
                if (raiseEvents && !hasException)
                {
                    logger.LogDebug("Raised EntitlementDataRefreshedEvent.");
                    messenger.Send(new EntitlementDataRefreshedEvent());
                }
            }
        }
    }

    /// <summary>
    /// The timer fires once right away and then every 300 seconds on the task pool. The async
    /// handler is not awaited by the subscription, so ticks can overlap, and the refresh semaphore
    /// drops the extra ones. The null check keeps repeated Start calls from stacking timers.
    /// </summary>
    public override void Start()
    {
        if (BackgroundHandler == null)
        {
            BackgroundHandler = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(300), TaskPoolScheduler.Default)
                    .Subscribe(async x => { await RefreshEntitlementsAsync().ConfigureAwait(false); });
        }
    }

    /// <summary>
    /// Bookmarks come first with FavoriteOrder 1, 2, 3 in API order, then non-favorite entitlements
    /// with order 0. For example, bookmarks [A, B] and entitlements [A (favorite), C] give A=1,
    /// B=2, C=0. A null API result is returned as null rather than an empty list.
    /// </summary>
    internal async Task<List<Entitlement>> GetGbEntitlementsAsync(bool force)
    {
        List<Entitlement> gbEntitlements = new();
        try
        {
            var entitlementRootobject = await entitlementApi.GetEntitlementAsyncV3(force, DownloadToken.Token, appSettings.IsAppVolumesEnabled).ConfigureAwait(false);

            if (entitlementRootobject == null)
            {
                logger.LogWarning("EntitlementRootobject is null in GetGbEntitlementsAsync.");
                return null;
            }

            // A payload without the flag is stored as false, so an older order setting is not
            // carried over.
            appSettings.BookmarkOrderSet = entitlementRootobject?.bookmarkOrderSet ?? false;
            if (entitlementRootobject?._embedded?.bookmarks != null)
            {
                var favoritedOrder = 1;
                // The counter is captured by the lambda and advances as AddRange enumerates, so
                // each bookmark gets the next number in list order.
                gbEntitlements.AddRange(entitlementRootobject._embedded.bookmarks.Select(e => GetEntitlementAsync(e, favoritedOrder++)));
            }

            if (entitlementRootobject?._embedded?.entitlements != null)
            {
                gbEntitlements.AddRange(entitlementRootobject._embedded.entitlements.Where(e => !e.favorite).Select(e => GetEntitlementAsync(e, 0)));
            }

            // Add pending EULAs to the database
            var pendingEulaEntitlements = entitlementRootobject?._embedded?.entitlements?.Where(e => e?.pendingEULA != null);
            // Favorites are included in this query even though they were skipped above, so a
            // bookmarked app with a pending EULA is still recorded.
            await appEulaService.AddOrUpdatePendingEulaAsync(pendingEulaEntitlements).ConfigureAwait(false);
        }
        catch (RefreshTokenInvalidGrantException ex)
        {
            // An invalid refresh grant raises the logout event before rethrowing. The caller then
            // logs the failure and does not send the refreshed event.
            logger.LogError(ex, "Refresh Token Invalid Exception");

            // Send event to handle any Logout
            messenger.Send(new TokenRefreshFailedEvent(true));

            throw;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(GetGbEntitlementsAsync));
            throw;
        }

        return gbEntitlements;
    }

    /// <summary>
    /// Returns the merged, tagged dictionary that the image step uses. It is empty when the
    /// background slot cannot be taken within 100 ms.
    /// </summary>
    internal async Task<Dictionary<string, EntitlementAction>> GetLatestEntitlementsAsync(bool force)
    {
        var dbDics = new Dictionary<string, EntitlementAction>();
        //wait for any executing method to complete to avoid issues with DB locking.
        if(await BackgroundSemaphore.WaitAsync(100))
        {
            try
            {
                //Get All Entitlements from API
                var gbEntitlements = await GetGbEntitlementsAsync(force).ConfigureAwait(false);
                //Get LocalDB entitlements
                dbDics = LoadDbActions(gbEntitlements);
                //If API returned null, skip DB update to avoid clearing entitlements
                if (gbEntitlements == null)
                {
                    logger.LogWarning("API returned null. Skipping database update to preserve existing entitlements.");
                    // Skipping the write also leaves EntitlementsLastUpdated unchanged, so the 25
                    // second window does not block the next attempt.
                    return dbDics;
                }

                await UpdateDbAsync(dbDics).ConfigureAwait(false);
                // The timestamp moves only after all three store writes succeed; a failed write
                // leaves it old so the next tick retries.
                appSettings.EntitlementsLastUpdated = DateTimeOffset.Now;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetLatestEntitlementsAsync));
                throw;
            }
            finally
            {
                BackgroundSemaphore.Release();
            }
        }
        // Reached with an empty dictionary when the wait timed out; the store and the timestamp
        // are untouched in that case.
        return dbDics;
    }

    /// <summary>
    /// Every stored row is seeded into the dictionary first, then each API entitlement either
    /// updates the row with its key or is added. A new version hash gives a new key, so that
    /// version becomes a new row. A failure on one item is logged and only that item is skipped.
    /// </summary>
    internal Dictionary<string, EntitlementAction> LoadDbActions(List<Entitlement> nativeEntitlements)
    {
        try
        {
            // Example key: "app1~Pkg.Family~h1". Two stored rows with the same key make
            // ToDictionary throw; the outer catch then returns an empty dictionary, so no row is
            // marked for change.
            var dbDics = (entitlementsDbService.GetAllEntitlements()?.ToDictionary(
                e => $"{e.AppId}~{e.PackageFamilyName}~{e.VersionHash}",
                e => new EntitlementAction(e)))
                ?? new();

            //Add or Update Native Entitlements
            foreach (var entitlement in nativeEntitlements)
            {
                try
                {
                    var key = $"{entitlement.AppId}~{entitlement.PackageFamilyName}~{entitlement.VersionHash}";
                    if (dbDics.ContainsKey(key))
                    {
                        dbDics[key] = Update(dbDics[key], entitlement);
                    }
                    else
                    {
                        // A new native entitlement gets its local status from the API install
                        // status before being wrapped, so it is stored with that status on first
                        // insert.
                        SetInstallStatusForNativeEntitlement(entitlement, entitlement.InstallStatus);
                        dbDics.Add(key, Add(entitlement));
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, nameof(LoadDbActions));
                }
            }

            return dbDics;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Error while getting all entitlements for load DB Action");
        }
        return new();
    }

    //See what type of download or deletes are needed
    internal async Task DownloadImagesAsync(Dictionary<string, EntitlementAction> entitlements)
    {
        await DownloadImagesInternalAsync(entitlements).ConfigureAwait(false);
        // Sent after the internal step returns, including when it returned early because there was
        // nothing to do.
        messenger.Send(new NotifyImageDownloadCompletedEvent());
    }
    /// <summary>
    /// Each new row gets a fresh GUID-named icon file, so paths never collide. The Add action makes
    /// UpdateDbAsync insert the row and DownloadImagesInternalAsync download its icon to that path.
    /// </summary>
    internal EntitlementAction Add(Entitlement entitlement)
    {
        Validator.ValidateObject(entitlement, nameof(entitlement));
        entitlement.IconPath = $"{Guid.NewGuid()}.png";

        return new EntitlementAction(entitlement)
        {
            Action = DbAction.Add
        };
    }

    /// <summary>
    /// Mutates the stored entitlement in place and returns the same wrapper with its action set.
    /// Stored-only values such as IconPath survive unless the icon URL changes.
    /// </summary>
    internal EntitlementAction Update(EntitlementAction original, Entitlement entitlement)
    {
        Validator.ValidateObject(original, nameof(original));
        Validator.ValidateObject(entitlement, nameof(entitlement));
        Validator.ValidateObject(original.Entitlement, nameof(original.Entitlement));

        if (!original.Entitlement.Equals(entitlement))
        {
            original.Entitlement.Name = entitlement.Name;
            original.Entitlement.Type = entitlement.Type;
            original.Entitlement.SubType = entitlement.SubType;
            original.Entitlement.WorkflowType = entitlement.WorkflowType;
            original.Entitlement.Favorite = entitlement.Favorite;
            original.Entitlement.FavoriteOrder = entitlement.FavoriteOrder;
            original.Entitlement.InstallUrl = entitlement.InstallUrl;
            original.Entitlement.UninstallUrl = entitlement.UninstallUrl;
            original.Entitlement.FavoritesUrl = entitlement.FavoritesUrl;
            original.Entitlement.LaunchUrl = entitlement.LaunchUrl;
            original.Entitlement.AppLaunchUrlsV2 = entitlement.AppLaunchUrlsV2;
            original.Entitlement.HorizonMultiCloudAppLaunchUrls = entitlement.HorizonMultiCloudAppLaunchUrls;
            original.Entitlement.TitanAppLaunchUrls = entitlement.TitanAppLaunchUrls;
            original.Entitlement.AppsInPackageUrl = entitlement.AppsInPackageUrl;
            original.Entitlement.AppDetailsUrl = entitlement.AppDetailsUrl;
            original.Entitlement.DefaultLaunchClient = entitlement.DefaultLaunchClient;
            original.Entitlement.ClientTypeBrowser = entitlement.ClientTypeBrowser;
            original.Entitlement.ClientTypeNative = entitlement.ClientTypeNative;
            original.Entitlement.IsResetAllowed = entitlement.IsResetAllowed;
            original.Entitlement.InstallMessage = entitlement.InstallMessage;
            original.Entitlement.Beta = entitlement.Beta;
            original.Entitlement.Thinapp = entitlement.Thinapp;
            original.Entitlement.ThinappPackage = entitlement.ThinappPackage;
            original.Entitlement.ApprovalRequired = entitlement.ApprovalRequired;
            original.Entitlement.ApprovalRequiredForMdmApp = entitlement.ApprovalRequiredForMdmApp;
            original.Entitlement.ApprovalMessage = entitlement.ApprovalMessage;
            original.Entitlement.JustificationRequiredForAppApproval = entitlement.JustificationRequiredForAppApproval;
            original.Entitlement.Version = entitlement.Version;
            original.Entitlement.VersionHash = entitlement.VersionHash;
            original.Entitlement.MdmManagedAutoDeployed = entitlement.MdmManagedAutoDeployed;
            original.Entitlement.MgmtRequired = entitlement.MgmtRequired;
            original.Entitlement.Visible = entitlement.Visible;
            original.Entitlement.DesiredStateManagement = entitlement.DesiredStateManagement;
            original.Entitlement.MdmAdditionalInfo = entitlement.MdmAdditionalInfo;

            // Titan subtypes keep their stored icon URL and file. For another app whose URL
            // changes from u1 to u2, the old path goes into OldImage and a new GUID path is
            // assigned. The image step downloads u2 to the new path and deletes OldImage, because
            // the action is Update.
            if (!string.Equals(original.Entitlement.IconUrl, entitlement.IconUrl)
                && !IsTitanApp(entitlement.SubType))
            {
                original.Entitlement.IconUrl = entitlement.IconUrl;
                original.DownloadNewImage = true;
                original.OldImage = original.Entitlement.IconPath;
                original.Entitlement.IconPath = $"{Guid.NewGuid()}.png";
            }

            logger.LogInformation("~!~ DbUpdate Action \n- original {Original} \n- new {New}", original.ToString() ?? "It was null!", entitlement.ToString() ?? "It was null!");

            original.Entitlement.MdmManagedAutoDeployed = entitlement.MdmManagedAutoDeployed;
            // The raw API status is copied so that later comparisons see the server value, while
            // Status below holds the local state derived from it.
            original.Entitlement.InstallStatus = entitlement.InstallStatus;
            // A size of zero or less from the API keeps the stored size, so a payload without a
            // size does not erase a known one.
            if (entitlement.Size > 0)
            {
                original.Entitlement.Size = entitlement.Size;
            }

            // The result is not needed here because the row is written as an update anyway.
            SetInstallStatusForNativeEntitlement(original.Entitlement, entitlement.InstallStatus);

            original.Action = DbAction.Update;
        }
        else
        {
            var storeAppInstallStatusUpdated = SetInstallStatusForNativeEntitlement(original.Entitlement, entitlement.InstallStatus);

            // A changed install status is written by UpdateDbAsync like any other update.
            original.Action = storeAppInstallStatusUpdated ? DbAction.Update : DbAction.NoAction;
        }

        return original;
    }

    /// <summary>
    /// Deletes run first, then updates, then adds. The queries are lazy and are enumerated by the
    /// store service, and empty sequences are still passed through.
    /// </summary>
    internal async Task UpdateDbAsync(Dictionary<string, EntitlementAction> dbDics)
    {
        //Delete All Required
        var deletes = dbDics.Values.Where(e => e.Action == DbAction.Delete).Select(e => e.Entitlement);
        await entitlementsDbService.DeleteEntitlementsAsync(deletes).ConfigureAwait(false);

        //Update All Required
        var updates = dbDics.Values.Where(e => e.Action == DbAction.Update).Select(e => e.Entitlement);
        await entitlementsDbService.UpdateEntitlementsAsync(updates).ConfigureAwait(false);

        var adds = dbDics.Values.Where(e => e.Action == DbAction.Add).Select(e => e.Entitlement);
        await entitlementsDbService.AddEntitlementsAsync(adds).ConfigureAwait(false);
    }

    /// <summary>
    /// Only NATIVE entitlements are touched. The server value is compared case-insensitively, and
    /// null or any value other than the two handled ones leaves Status as it is. The return value
    /// tells Update whether a status-only change still needs a write.
    /// </summary>
    private bool SetInstallStatusForNativeEntitlement(Entitlement entitlement, string installStatus)
    {
        if (entitlement?.Type != "NATIVE")
        {
            return false;
        }

        var oldStatus = entitlement.Status;
        switch (installStatus?.ToUpperInvariant())
        {
            case "ACTIVATED":
                {
                    // An install that was in progress and is now reported ACTIVATED is treated as
                    // finished and moved to history.
                    if (entitlement.Status is ApplicationInstallStatus.Installing)
                    {
                        entitlement.ActiveInstall = false;
                        entitlement.ShowInHistory = true;
                        entitlement.Status = ApplicationInstallStatus.Installed;
                    }
                    else if (entitlement.Status != ApplicationInstallStatus.INSTALL_PENDING
                        && entitlement.Status != ApplicationInstallStatus.Installed
                        && entitlement.Status != ApplicationInstallStatus.PENDING_EULA
                        && entitlement.Status != ApplicationInstallStatus.EULA_DECLINED)
                    {
                        // Any other status outside the four listed, for example NOT_ACTIVATED,
                        // becomes INSTALL_PENDING with an active install flag. Installed, pending
                        // and EULA states are left alone.
                        entitlement.ActiveInstall = true;
                        entitlement.ShowInHistory = true;
                        entitlement.Status = ApplicationInstallStatus.INSTALL_PENDING;
                    }
                }
                break;
            case "NOT_ACTIVATED":
                {
                    if (string.IsNullOrEmpty(entitlement.WorkflowType))
                    {
                        // A requested install that the server still reports as not activated is
                        // recorded as failed.
                        if (entitlement.Status == ApplicationInstallStatus.INSTALL_REQUESTED)
                        {
                            entitlement.ActiveInstall = false;
                            entitlement.ShowInHistory = true;
                            entitlement.Status = ApplicationInstallStatus.InstallFailed;
                        }
                        //App Unapproved
                        else if (entitlement.Status != ApplicationInstallStatus.NOT_ACTIVATED
                            && entitlement.Status != ApplicationInstallStatus.Installing
                            && entitlement.Status != ApplicationInstallStatus.APPROVAL_DENIED
                            && entitlement.Status != ApplicationInstallStatus.InstallFailed
                            && entitlement.Status != ApplicationInstallStatus.PENDING_EULA
                            && entitlement.Status != ApplicationInstallStatus.EULA_DECLINED)
                        {
                            // Statuses named in the condition above are kept, so an in-progress,
                            // failed or EULA state is not overwritten as unapproved.
                            entitlement.ShowInHistory = true;
                            entitlement.Status = ApplicationInstallStatus.APPROVAL_DENIED;
                        }
                    }
                    else
                    {
                        // When a workflow type is set, NOT_ACTIVATED is applied regardless of the
                        // previous local status.
                        entitlement.Status = ApplicationInstallStatus.NOT_ACTIVATED;
                    }
                }
                break;
        }

        //This method changes the status of the item in the entitlement object
        return oldStatus != entitlement.Status;
    }

    /// <summary>
    /// Used when the device needs to be enrolled or unenrolled. Icon deletions are started without
    /// being awaited, and the rows are then deleted in one call.
    /// </summary>
    private async Task ClearEntitlementsAsync()
    {
        var entitlements = entitlementsDbService.GetAllEntitlements() ?? new List<Entitlement>();
        Parallel.ForEach(entitlements, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, ent =>
        {
            _ = downloadService.DeleteAsync(appSettings.EntitlementImageDir, ent.IconPath).ConfigureAwait(false);
        });
        await entitlementsDbService.DeleteEntitlementsAsync(entitlements).ConfigureAwait(false);
    }

    /// <summary>
    /// Downloads cover added rows and rows with a new icon. Deletions cover rows marked Delete and
    /// replaced icons. All downloads are awaited before any deletion starts, so a replaced icon's
    /// new file is fetched before the old one is removed.
    /// </summary>
    private async Task DownloadImagesInternalAsync(Dictionary<string, EntitlementAction> entitlements)
    {
        if (entitlements == null || entitlements.Values == null || !entitlements.Values.Any())
        {
            return;
        }

        var addedItems = entitlements.Values.Where(e => e.Action == DbAction.Add);
        var removedItems = entitlements.Values.Where(e => e.Action == DbAction.Delete);
        var newImageItems = entitlements.Values.Where(e => e.DownloadNewImage);
        var cancellationToken = DownloadToken.Token;
        var downloadDir = appSettings.EntitlementImageDir;

        var downloadItems = addedItems.Union(newImageItems);
        removedItems = removedItems.Union(newImageItems);

        IList<Task<string>> downloadTasks = new List<Task<string>>();
        // Parallel.ForEach only starts the download tasks; the lock is needed because List is not
        // safe for concurrent Add.
        Parallel.ForEach(downloadItems, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, item =>
        {
            try
            {
                var downloadTask = downloadService.DownloadAsync(item.Entitlement.IconPath, item.Entitlement.IconUrl, downloadDir, cancellationToken);
                lock (downloadTasks)
                {
                    downloadTasks.Add(downloadTask);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DownloadImagesInternalAsync));
            }
        });

        // If any download fails, WhenAll throws, the deletions below are skipped, and the error
        // reaches RefreshEntitlementsAsync, which logs it and sends no refreshed event.
        await Task.WhenAll(downloadTasks).ConfigureAwait(false);

        Parallel.ForEach(removedItems, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, async item =>
        {
            try
            {
                // An updated row whose icon changed deletes its previous file; a deleted row
                // removes its current file.
                var imageName = item.Action == DbAction.Update ? item.OldImage : item.Entitlement.IconPath;
                await downloadService.DeleteAsync(appSettings.EntitlementImageDir, imageName).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DownloadImagesInternalAsync));
            }
        });
    }

    /// <summary>
    /// Missing links become empty strings, except the icon, which stays null. A client type flag is
    /// true when either clientTypes or supportedPoolProtocols lists it. FavoriteOrder comes from
    /// the caller: 1 and up for bookmarks, 0 for the rest.
    /// </summary>
    private Entitlement GetEntitlementAsync(EntitlementWeb e, int order)
    {
        return new Entitlement
        {
            AppId = e.appId,
            Name = e.name,
            Type = e.type,
            SubType = e.subType,
            WorkflowType = e.workflowType,
            IconUrl = e._links.icon?.href,
            Version = e.version,
            PackageFamilyName = e.packageFamilyName,
            VersionHash = e.versionHash,
            MdmManagedAutoDeployed = e.mdmManagedAutoDeployed,
            Size = e.size,
            InstallStatus = e.installStatus,
            InstallMessage = e.installMessage,
            IsResetAllowed = e.optionalAppInfo?.resetAllowed ?? false,
            ApprovalRequired = e.approvalRequired,
            AssumeManaged = e.AssumeManaged,
            ApprovalMessage = e.approvalMessage,
            ApprovalRequiredForMdmApp = e.approvalRequiredForMdmApp,
            DefaultLaunchClient = e.optionalAppInfo?.defaultLaunchClient ?? string.Empty,
            ClientTypeBrowser = (e.optionalAppInfo?.clientTypes?.Any(type => type == "BROWSER") ?? false)
                                || (e.optionalAppInfo?.supportedPoolProtocols?.Any(type => type == "BROWSER") ?? false),
            ClientTypeNative = (e.optionalAppInfo?.clientTypes?.Any(type => type == "NATIVE") ?? false)
                               || (e.optionalAppInfo?.supportedPoolProtocols?.Any(type => type == "NATIVE") ?? false),
            Beta = e.beta,
            BundleId = e.bundleId,
            Favorite = e.favorite,
            MgmtRequired = e.mgmtRequired,
            DesiredStateManagement = e.desiredStateManagementEnabled,
            Thinapp = e.thinapp,
            ThinappPackage = e.thinappPackage,
            UserInstalled = e.UserInstalled,
            Visible = e.visible,
            InstallUrl = e._links.install?.href ?? string.Empty,
            UninstallUrl = e._links.uninstall?.href ?? string.Empty,
            FavoritesUrl = e._links.favorites?.href ?? string.Empty,
            LaunchUrl = e._links.launch?.href ?? string.Empty,
            AppLaunchUrlsV2 = e._links.appLaunchUrlsV2?.href ?? string.Empty,
            HorizonMultiCloudAppLaunchUrls = e._links.horizonMultiCloudAppLaunchUrls?.href ?? string.Empty,
            TitanAppLaunchUrls = e._links.titanAppLaunchUrls?.href ?? string.Empty,
            AppsInPackageUrl = e._links.appsInPackage?.href ?? string.Empty,
            ResetDesktopUrl = e._links.resetDesktop?.href ?? string.Empty,
            AppDetailsUrl = e._links.appDetails?.href ?? string.Empty,
            FavoriteOrder = order,
            MdmAdditionalInfo = e.MdmAdditionalInfo
        };
    }

    /// <summary>
    /// The match is exact and case-sensitive, so only these two upper-case subtypes count as Titan.
    /// </summary>
    private bool IsTitanApp(string? subType) => subType == "TITANAPPLICATION" || subType == "TITANDESKTOP";

    /// <summary>
    /// The guard on disposedValue and disposing means a second call, or a call from a finalizer,
    /// releases nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposedValue && disposing)
        {
            RefreshEntitlementsSemaphore?.Dispose();
            BackgroundSemaphore?.Dispose();
            // Cancel runs before Dispose so any in-flight API call or download sees cancellation;
            // cancelling an already disposed source would throw ObjectDisposedException.
            DownloadToken.Cancel();
            DownloadToken?.Dispose();

            base.Dispose(disposing);
        }
    }
}
