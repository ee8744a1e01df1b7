/*
 * Watches the Application event log for a fixed set of event ids from one provider and forwards
 * them to the device event client. Each record is handled without awaiting, and ProcessRecordAsync
 * catches its errors. The startup logon id takes the install-status path. Every other listed id
 * becomes a DemEvent and is published. The install-status path reads agent state from the
 * registry: a reboot request time, a pending-reboot flag and the last published version. It
 * publishes at most once per installed version and records that version after a successful
 * publish. StartMonitoring must run before any events arrive, and Dispose ends the subscription.
 */
using VELVEREN.Win32.Agent.Entity.Dem;
using VELVEREN.Win32.Utilities.Dem;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.RegistryManager;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace VELVEREN.Win32.NortaRia.Dem.Reporter
{
    public sealed class DemEventReporter : IDemEventReporter, IDisposable
    {
        private const string LogName = "Application";
        private const string ProviderName = "Dorbefen Flex+";
        private const long DemStartupLogonEventId = 32770;
        /// <summary>
        /// The startup logon id is in this list so the event filter delivers it. DispatchEventAsync
        /// checks it before the general membership test.
        /// </summary>
        private static readonly List<long> DemEventIds = new List<long>
        {
            1536, 1537, 1538,
            1539, 1540, 1541,
            DemStartupLogonEventId
        };

        private readonly IEventListener eventListener;
        private readonly IDemDeviceEventClient demDeviceEventClient;
        private readonly IDemUtility demUtility;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IRegistryManager registryManager;
        private readonly IMsiUtility msiUtility;
        private readonly IHelper helper;
        private readonly ILogger<DemEventReporter> logger;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Set only after a subscription exists, so a start that throws or gets no subject can be
        /// retried by calling StartMonitoring again.
        /// </summary>
        private bool isStarted;

        public DemEventReporter(IEventListener eventListener, IDemDeviceEventClient demDeviceEventClient, IDemUtility demUtility, IUnifiedHandler unifiedHandler, IRegistryManager registryManager, IMsiUtility msiUtility, IHelper helper, ILogger<DemEventReporter> logger)
        {
            this.eventListener = eventListener;
            this.demDeviceEventClient = demDeviceEventClient;
            this.demUtility = demUtility;
            this.unifiedHandler = unifiedHandler;
            this.registryManager = registryManager;
            this.msiUtility = msiUtility;
            this.helper = helper;
            this.logger = logger;
        }

        public void StartMonitoring()
        {
            if (isStarted)
            {
                logger.LogDebug("DEM Privilege Elevation monitoring already started; skipping StartMonitoring.");
                return;
            }

            try
            {
                var filterEventIds = new List<long>();
                // The filter receives a new list holding the same ids, not the static list itself.
                filterEventIds.AddRange(DemEventIds);

                var model = new EventModel(LogName, ProviderName, filterEventIds, "", "");
                var subject = eventListener.ListenEventLogEvents(model);
                var subscription = subject?.Subscribe(record =>
                {
                    // The task is discarded so the callback returns at once. Records can therefore
                    // be processed concurrently, and their errors are handled inside
                    // ProcessRecordAsync.
                    _ = ProcessRecordAsync(record);
                }, ex =>
                {
                    // Under Rx rules no further records arrive after an error. isStarted stays
                    // true, so a later StartMonitoring call does not subscribe again.
                    logger.LogError(ex, "DEM Privilege Elevation event stream error.");
                });
                // A null subject means nothing was subscribed, so the method returns with
                // isStarted still false.
                if (subscription == null)
                {
                    return;
                }

                disposables.Add(subscription);
                isStarted = true;
                logger.LogInformation("DEM Privilege Elevation monitoring started.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to start DEM monitoring.");
            }
        }

        public void Dispose()
        {
            // Disposing the composite disposes the event subscription it holds. isStarted is not
            // reset.
            disposables.Dispose();
        }

        private async Task DispatchEventAsync(EventLogRecord record)
        {
            if (record == null)
            {
                logger.LogDebug("DEM pending reboot request time not found: registry subkey is missing. Path={Path}", @"SOFTWARE\Renvivan\DEM\Agent\State");
                return;
            }

            // This check must come first, because the startup id is also in DemEventIds and would
            // otherwise be published as an ordinary DemEvent.
            if (record.Id == DemStartupLogonEventId)
            {
                await HandleDemStartupLogonAsync(record).ConfigureAwait(false);
                return;
            }

            if (DemEventIds.Contains(record.Id))
            {
                await HandleDemAsync(record).ConfigureAwait(false);
            }
        }

        private async Task HandleDemAsync(EventLogRecord record)
        {
            await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
            var userSid = string.Empty;
            try
            {
                // Reading UserId can throw PlatformNotSupportedException. The SID then falls back
                // to an empty string instead of dropping the event.
                userSid = record.UserId?.ToString() ?? string.Empty;
            }
            catch (PlatformNotSupportedException ex)
            {
                logger.LogDebug(ex, "EventLogRecord.UserId is not supported. EventId={EventId}", record.Id);
                userSid = string.Empty;
            }

            // FormatDescription can return null when the message cannot be formatted, so it is
            // replaced with an empty string. A record without a creation time is stamped with the
            // current UTC time.
            var payload = new DemEvent
            {
                Name = record.TaskDisplayName,
                Level = record.Level,
                Description = record.FormatDescription() ?? string.Empty,
                ProcessId = record.ProcessId,
                UserSid = userSid,
                WindowsEventId = record.Id,
                TimestampUtc = record.TimeCreated?.ToUniversalTime() ?? DateTime.UtcNow
            };

            await demDeviceEventClient.PublishDemEventAsync(payload).ConfigureAwait(false);
        }

        private async Task HandleDemStartupLogonAsync(EventLogRecord record)
        {
            // This UTC time is compared with the reboot request time and is also the timestamp of
            // the published payload.
            var eventTimeUtc = record.TimeCreated?.ToUniversalTime() ?? DateTime.UtcNow;
            // When a reboot request time can be read, the event must be strictly later. For a
            // request at 10:00Z, an event at 10:05Z clears the pending reboot and continues, while
            // one at 09:59Z or exactly 10:00Z stops here. Without a readable request time, the
            // stored pending-reboot flag decides instead.
            if (TryGetPendingRebootRequestTimeUtc(out var pendingRebootRequestTimeUtc))
            {
                if (eventTimeUtc > pendingRebootRequestTimeUtc)
                {
                    logger.LogInformation(
                        "DEM startup logon event observed after RebootRequestTime. Clearing PendingReboot. EventTime={EventTime}, RequestTime={RequestTime}",
                        eventTimeUtc,
                        pendingRebootRequestTimeUtc);
                    DemInstallStateStore.ClearPendingReboot(registryManager);
                }
                else
                {
                    logger.LogDebug(
                        "DEM startup logon event is not after RebootRequestTime; skipping installed status publish. EventTime={EventTime}, RequestTime={RequestTime}",
                        eventTimeUtc,
                        pendingRebootRequestTimeUtc);
                    return;
                }
            }
            else if (DemInstallStateStore.IsPendingReboot(registryManager, helper, logger))
            {
                logger.LogDebug("DEM is pending reboot; skipping installed status publish on startup logon event.");
                return;
            }

            var installedVersion = string.Empty;
            // A standalone installation ends processing before the version lookup.
            if (demUtility.IsStandaloneDemDetected())
            {
                logger.LogInformation("Standalone DEM detected; skipping install status publish on startup logon event.");
                return;
            }

            string version = null;
            // The installed product version is looked up by MSI upgrade code. A failed lookup
            // leaves installedVersion empty, and the next check then stops.
            if (msiUtility.TryGetInstalledProductVersionByUpgradeCode("{205A19F0-B194-43A2-A3DE-B635379738EB}", out version))
            {
                installedVersion = version ?? string.Empty;
            }

            if (string.IsNullOrWhiteSpace(installedVersion))
            {
                logger.LogDebug("DEM installed version not found; skipping installed status publish on startup logon event.");
                return;
            }

            // An empty stored value never equals a non-empty installed version, so a first run
            // publishes. The comparison ignores case. A stored "1.2.0" with "1.2.0" installed
            // skips, and "1.3.0" installed publishes.
            var publishedVersion = GetPublishedInstalledVersion();
            if (string.Equals(publishedVersion, installedVersion, StringComparison.OrdinalIgnoreCase))
            {
                logger.LogDebug("DEM installed status already published for version {Version}.", installedVersion);
                return;
            }

            try
            {
                var deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                var payload = new DemOperationResult<DemInstallStatus>
                {
                    DeviceUuid = deviceUuid,
                    TimestampUtc = eventTimeUtc,
                    Status = DemResult.Success,
                    Reason = "DEM is already installed.",
                    Payload = new DemInstallStatus
                    {
                        Version = installedVersion,
                        ExitCode = 0,
                        Action = DemAction.Install
                    }
                };

                await demDeviceEventClient.PublishDemInstallAsync(payload).ConfigureAwait(false);
                // The version is recorded only after the publish succeeds. If publishing throws,
                // nothing is stored and a later startup event tries again.
                SetPublishedInstalledVersion(installedVersion);
                logger.LogInformation("Published DEM installed status on startup logon event. EventId={EventId}, Version={Version}", record.Id, installedVersion);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to publish DEM installed status from startup logon event.");
            }
        }

        /// <summary>
        /// Returns false and leaves DateTime.MinValue when the subkey is missing, the value is
        /// empty or unparseable, or the registry read throws.
        /// </summary>
        private bool TryGetPendingRebootRequestTimeUtc(out DateTime rebootRequestTimeUtc)
        {
            rebootRequestTimeUtc = DateTime.MinValue;
            try
            {
                using (var rootRegistryKey = registryManager.OpenBaseKey())
                using (var stateRegistryKey = registryManager.OpenSubKey(rootRegistryKey, @"SOFTWARE\Renvivan\DEM\Agent\State"))
                {
                    if (stateRegistryKey == null)
                    {
                        logger.LogDebug(
                            "DEM pending reboot request time not found: registry subkey is missing. Path={Path}",
                            @"SOFTWARE\Renvivan\DEM\Agent\State");
                        return false;
                    }

                    var rebootRequestTimeString = registryManager.GetValue(
                        stateRegistryKey, "RebootRequestTime", string.Empty);
                    if (string.IsNullOrWhiteSpace(rebootRequestTimeString))
                    {
                        logger.LogDebug(
                            "DEM pending reboot request time not found: registry value is empty. ValueName={ValueName}",
                            "RebootRequestTime");
                        return false;
                    }

                    // RoundtripKind keeps a "Z" value as UTC and converts a value with an offset
                    // to local time. A value without zone information stays Unspecified, which
                    // ToUniversalTime treats as local time.
                    if (!DateTime.TryParse(
                        rebootRequestTimeString,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind,
                        out var rebootRequestTime))
                    {
                        logger.LogDebug(
                            "DEM pending reboot request time parse failed. ValueName={ValueName}, Value={Value}",
                            "RebootRequestTime",
                            rebootRequestTimeString);
                        return false;
                    }

                    rebootRequestTimeUtc = rebootRequestTime.ToUniversalTime();
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Failed to read DEM RebootRequestTime from registry.");
                return false;
            }
        }

        /// <summary>
        /// Any failure or missing key yields an empty string. The caller then sees no published
        /// version and publishes.
        /// </summary>
        private string GetPublishedInstalledVersion()
        {
            try
            {
                using (var rootRegistryKey = registryManager.OpenBaseKey())
                using (var stateRegistryKey = registryManager.OpenSubKey(rootRegistryKey, @"SOFTWARE\Renvivan\DEM\Agent\State"))
                {
                    if (stateRegistryKey == null)
                    {
                        return string.Empty;
                    }

                    return registryManager.GetValue(
                        stateRegistryKey, "DemVersion", string.Empty) ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Failed to read published DEM installed version.");
                return string.Empty;
            }
        }

        /// <summary>
        /// CreateSubKey creates the state key if it does not exist. A failure is only logged, so
        /// the same version may be published again on the next startup event.
        /// </summary>
        private void SetPublishedInstalledVersion(string version)
        {
            try
            {
                using (var rootRegistryKey = registryManager.OpenBaseKey())
                using (var stateRegistryKey = registryManager.CreateSubKey(rootRegistryKey, @"SOFTWARE\Renvivan\DEM\Agent\State"))
                {
                    registryManager.SetValue(stateRegistryKey, "DemVersion", version ?? string.Empty, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Failed to set published DEM installed version.");
            }
        }

        /// <summary>
        /// Catches all exceptions so the discarded task started in the subscription callback never
        /// faults unobserved.
        /// </summary>
        private async Task ProcessRecordAsync(EventLogRecord record)
        {
            try
            {
                await DispatchEventAsync(record).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error processing DEM Privilege Elevation event. EventId: {EventId}", record?.Id);
            }
        }
    }
}
