/*
 * Drives the device EULA flow for one device tile. It fetches the device's enrollment EULA list
 * and shows a picker. It then routes the chosen EULA by its Status string: a pending EULA gets a
 * content fetch and an accept/decline dialog, with decline needing a second confirmation; an
 * accepted EULA gets a fetch of the chosen revision, shown read-only. Each successful path ends by
 * calling LoadEulaStatusAsync again, so the caller receives a fresh DeviceEulaStatus; null means
 * there is nothing to refresh. LoadEulaStatusAsync turns any exception into a hidden status, while
 * ExecuteViewEulaFlowAsync and its helpers let exceptions reach the caller.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// EULA orchestration service that coordinates the complete EULA flow
    /// </summary>
    public class DeviceEulaOrchestrationService : IDeviceEulaOrchestrationService
    {
        /// <summary>
        /// Source of the EULA list, the EULA content and the accept/decline calls; every flow reads
        /// from it before showing any dialog.
        /// </summary>
        private readonly IEnrollmentEulaService enrollmentEulaService;
        
        /// <summary>
        /// Used only to show the generic error dialog when an accept or decline call returns false.
        /// </summary>
        private readonly IEnrollmentEulaDialogService enrollmentEulaDialogService;
        
        /// <summary>
        /// Picker dialog that returns the EULA the user selected, or null when it is dismissed.
        /// </summary>
        private readonly IDeviceEulasDialogService deviceEulasDialogService;
        
        private readonly IAcceptedEulaDetailDialogService acceptedEulaDetailDialogService;
        
        /// <summary>
        /// Dialog for a pending EULA; its Primary result means accept and its Secondary result
        /// means decline.
        /// </summary>
        private readonly IPendingDeviceEulaDialogService pendingDeviceEulaDialogService;
        
        /// <summary>
        /// Confirmation dialog shown before a decline is sent.
        /// </summary>
        private readonly IContentMessageDialogService contentMessageDialogService;
        
        /// <summary>
        /// Supplies the localized title, body and button texts for the decline confirmation.
        /// </summary>
        private readonly IResourceLoader resourceLoader;
        
        /// <summary>
        /// Logger of <see cref="DeviceEulaOrchestrationService"/> class.
        /// </summary>
        private readonly ILogger<DeviceEulaOrchestrationService> logger;

        public DeviceEulaOrchestrationService(
            IEnrollmentEulaService enrollmentEulaService,
            IEnrollmentEulaDialogService enrollmentEulaDialogService,
            IDeviceEulasDialogService deviceEulasDialogService,
            IAcceptedEulaDetailDialogService acceptedEulaDetailDialogService,
            IPendingDeviceEulaDialogService pendingDeviceEulaDialogService,
            IContentMessageDialogService contentMessageDialogService,
            IResourceLoader resourceLoader,
            ILogger<DeviceEulaOrchestrationService> logger)
        {
            this.enrollmentEulaService = enrollmentEulaService;
            this.enrollmentEulaDialogService = enrollmentEulaDialogService;
            this.deviceEulasDialogService = deviceEulasDialogService;
            this.acceptedEulaDetailDialogService = acceptedEulaDetailDialogService;
            this.pendingDeviceEulaDialogService = pendingDeviceEulaDialogService;
            this.contentMessageDialogService = contentMessageDialogService;
            this.resourceLoader = resourceLoader;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<DeviceEulaStatus> LoadEulaStatusAsync(string deviceUdid)
        {
            // The catch below covers every step, so a failing service call yields a hidden status
            // instead of an exception to the caller.
            try
            {
                // A blank or whitespace-only id returns early without any service call.
                if (string.IsNullOrWhiteSpace(deviceUdid))
                    return new DeviceEulaStatus { IsVisible = false };

                var eulaResponse = await enrollmentEulaService.GetEnrollmentEulasListAsync(deviceUdid).ConfigureAwait(false);
                // A null response, a null list and an empty list all hide the status.
                if (eulaResponse?.Eulas == null || !eulaResponse.Eulas.Any())
                {
                    return new DeviceEulaStatus { IsVisible = false };
                }

                // Picks the entry with the highest RevisionNumber, e.g. revisions 1, 3, 2 give 3;
                // the sort is stable, so on a tie the entry that comes first in the list wins.
                var latestActiveEula = eulaResponse.Eulas.OrderByDescending(e => e.RevisionNumber).FirstOrDefault();
                // Since the list is known to be non-empty here, this is null only when the top
                // entry is itself a null element.
                if (latestActiveEula == null)
                {
                    return new DeviceEulaStatus { IsVisible = false };
                }

                // The comparison ignores case, so "pending" and "PENDING" both map to
                // "PendingTermsOfUse". Any other value, including null, maps to "Accepted".
                var statusColor = latestActiveEula.Status?.Equals("PENDING", StringComparison.OrdinalIgnoreCase) == true ? "PendingTermsOfUse" : "Accepted";

                logger.LogInformation("Loaded EULA status for device {DeviceUdid}: {Status}", deviceUdid, latestActiveEula.Status);

                return new DeviceEulaStatus 
                { 
                    IsVisible = true, 
                    EulaUuid = latestActiveEula.EulaUUID, 
                    StatusText = statusColor,
                    StatusColor = statusColor
                };
            }
            catch (Exception ex)
            {
                // The error is logged with the device id, and the same hidden status as the empty
                // case is returned.
                logger.LogError(ex, "Error loading enrollment EULA status for device {DeviceUdid}", deviceUdid);
                return new DeviceEulaStatus { IsVisible = false };
            }
        }

        /// <inheritdoc />
        public async Task<DeviceEulaStatus?> ExecuteViewEulaFlowAsync(MyDeviceTile device)
        {
            // This method has no try/catch and no blank-id check, so service and dialog exceptions
            // reach the caller, and device must not be null.
            var eulaResponse = await enrollmentEulaService.GetEnrollmentEulasListAsync(device.DeviceUdid).ConfigureAwait(false);
            if (eulaResponse?.Eulas == null || eulaResponse.Eulas.Count == 0)
            {
                logger.LogWarning("No enrollment EULAs found for device: {DeviceUdid}", device.DeviceUdid);
                return null;
            }

            // Writes the device name onto each returned EULA object before the picker displays the
            // list.
            foreach (var eula in eulaResponse.Eulas)
            {
                eula.DeviceFriendlyName = device.DeviceName;
            }

            // Show device EULAs dialog
            var selectedEula = await deviceEulasDialogService.ShowAsync(
                device.DeviceUdid,
                device.DeviceName,
                new System.Collections.ObjectModel.ObservableCollection<Modules.Infra.Contract.DataContract.EnrollmentEula.EnrollmentEulaContent>(eulaResponse.Eulas)).ConfigureAwait(false);

            // A dismissed picker returns null without reloading the status.
            if (selectedEula == null)
                return null;

            // Route to appropriate flow based on EULA status
            if (selectedEula.Status?.Equals("PENDING", StringComparison.OrdinalIgnoreCase) == true)
            {
                // Pending path: show the EULA text and let the user accept or decline it.
                return await HandlePendingEulaAsync(device, selectedEula).ConfigureAwait(false);
            }
            else if (selectedEula.Status?.Equals("ACCEPTED", StringComparison.OrdinalIgnoreCase) == true)
            {
                // Accepted path: show the accepted revision for viewing only.
                return await HandleAcceptedEulaAsync(device, selectedEula).ConfigureAwait(false);
            }

            // A selected EULA whose status is neither value, or is null, shows nothing more and
            // returns null.
            return null;
        }

        /// <summary>
        /// Fetches the pending EULA's content by id alone, then maps the dialog result to an accept
        /// or a decline.
        /// </summary>
        private async Task<DeviceEulaStatus?> HandlePendingEulaAsync(MyDeviceTile device, Modules.Infra.Contract.DataContract.EnrollmentEula.EnrollmentEulaContent selectedEula)
        {
            // No revision number is passed here, unlike the accepted path, which asks for the
            // selected revision.
            var eulaDetail = await enrollmentEulaService.GetEnrollmentEulaContentAsync(device.DeviceUdid, selectedEula.EulaUUID).ConfigureAwait(false);
            if (eulaDetail == null)
            {
                logger.LogError("Failed to retrieve pending EULA content: {EulaUuid}", selectedEula.EulaUUID);
                return null;
            }

            var dialogResult = await pendingDeviceEulaDialogService.ShowAsync(eulaDetail, device).ConfigureAwait(false);

            // Primary leads to accept and Secondary to decline. Any other result, such as closing
            // the dialog, returns null without calling the service.
            switch (dialogResult)
            {
                case ContentMessageDialogResult.Primary:
                    return await HandleEulaAcceptAsync(device.DeviceUdid, selectedEula.EulaUUID).ConfigureAwait(false);

                case ContentMessageDialogResult.Secondary:
                    return await HandleEulaDeclineAsync(device.DeviceUdid, selectedEula.EulaUUID).ConfigureAwait(false);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows the text of the revision the user picked, then reloads the status so the tile
        /// reflects the latest data.
        /// </summary>
        private async Task<DeviceEulaStatus?> HandleAcceptedEulaAsync(MyDeviceTile device, Modules.Infra.Contract.DataContract.EnrollmentEula.EnrollmentEulaContent selectedEula)
        {
            // The selected RevisionNumber is passed so the text shown matches the row chosen in
            // the picker.
            var eulaDetail = await enrollmentEulaService.GetEnrollmentEulaContentWithRevisionAsync(device.DeviceUdid, selectedEula.EulaUUID, selectedEula.RevisionNumber).ConfigureAwait(false);
            if (eulaDetail == null)
            {
                logger.LogError("Failed to retrieve EULA content: {EulaUuid}", selectedEula.EulaUUID);
                return null;
            }

            // Waits until the dialog is closed; its result is not used.
            await acceptedEulaDetailDialogService.ShowAsync(eulaDetail, device.DeviceName).ConfigureAwait(false);
            
            // The result comes from a fresh load, so its visibility and status follow the current
            // highest revision, not the one viewed.
            return await LoadEulaStatusAsync(device.DeviceUdid).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the acceptance; on success it returns a reloaded status, and on failure it shows
        /// an error and returns null.
        /// </summary>
        private async Task<DeviceEulaStatus?> HandleEulaAcceptAsync(string deviceUdid, string eulaUuid)
        {
            // A false result means the call did not succeed; exceptions are not caught here and
            // reach the caller.
            var success = await enrollmentEulaService.AcceptEnrollmentEulaAsync(deviceUdid, eulaUuid).ConfigureAwait(false);
            if (success)
            {
                return await LoadEulaStatusAsync(deviceUdid).ConfigureAwait(false);
            }
            else
            {
                // The error dialog is awaited before returning, so the flow finishes only after
                // the user closes it.
                await enrollmentEulaDialogService.ShowEnrollmentEulaErrorDialogAsync().ConfigureAwait(false);
                return null;
            }
        }

        /// <summary>
        /// A decline is only sent after a second confirmation dialog.
        /// </summary>
        private async Task<DeviceEulaStatus?> HandleEulaDeclineAsync(string deviceUdid, string eulaUuid)
        {
            // The buttons are arranged so that Primary cancels and Secondary declines and
            // unenrolls; the check below relies on that order.
            var confirmResult = await contentMessageDialogService.ShowAsync(new ContentMessageModel
            {
                Visibility = true,
                Title = resourceLoader.GetString("DeclineTermsOfUseTitle/Text"),
                Content = resourceLoader.GetString("DeclineTermsOfUseContent/Text"),
                PrimaryButtonText = resourceLoader.GetString("Cancel/Content"),
                SecondaryButtonText = resourceLoader.GetString("DeclineAndUnenroll/Content"),
            }).ConfigureAwait(false);

            // Only Secondary proceeds. Cancel, or closing the dialog, falls through to return
            // null.
            if (confirmResult == ContentMessageDialogResult.Secondary)
            {
                // The decline is sent with the same device and EULA ids that the pending dialog
                // was opened with.
                var success = await enrollmentEulaService.DeclineEnrollmentEulaAsync(deviceUdid, eulaUuid).ConfigureAwait(false);
                if (success)
                {
                    return await LoadEulaStatusAsync(deviceUdid).ConfigureAwait(false);
                }
                else
                {
                    // As on the accept path, a false result shows the shared error dialog and
                    // returns null.
                    await enrollmentEulaDialogService.ShowEnrollmentEulaErrorDialogAsync().ConfigureAwait(false);
                    return null;
                }
            }

            // Reached when the user cancels the decline; nothing is sent.
            return null;
        }

    }
}
