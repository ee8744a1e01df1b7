/*
 * Checks targeted system update records received from the hub API and converts them into three
 * shapes: the analytics sample model, a selective sample for the device-sampling API, and the
 * agent's local entity. Each mapper copies the same fields and shares the private helpers for
 * timestamps, status and status detail, so a status or date rule changed there changes every
 * output. The mappers call Guid.Parse on Uuid and ExternalUpdateUuid, which throws on bad input,
 * so records should pass TryValidateUpdateData before any mapping is called. Every mapper stamps
 * ReportedAt with the current UTC time instead of taking it from the input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using VELVEREN.Win32.Agent.Entity.TargetedSystemUpdate;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Logging;
using AnalyticsSupportedTargetedSystemUpdateStatus = LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.SupportedTargetedSystemUpdateStatus;
using AnalyticsSupportedTargetedSystemUpdateStatusDetail = LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.SupportedTargetedSystemUpdateStatusDetail;
using HubApiDeploymentStage = EvviNo.Hub.HubApi.Apps.DeploymentStage;
using HubApiTargetedSystemUpdateStatusDetail = EvviNo.Hub.HubApi.TargetedUpdates.TargetedSystemUpdateStatusDetail;
using TargetedSystemUpdateSampleModel = LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.TargetedSystemUpdateSample;
using TargetedSystemUpdateModel = LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.TargetedSystemUpdate;

namespace AgentHandler.TargetedSystemUpdateSample.Extensions;

/// <summary>
/// Extension methods for TargetedSystemUpdateData (from API)
/// </summary>
public static class TargetedSystemUpdateDataExtensions
{
    /// <summary>
    /// nameof makes the key the literal text ExternalUpdateUuid; the selective sample uses it as
    /// the identifier field name when asking the API to replace or delete records.
    /// </summary>
    private const string ExternalUpdateUuid = nameof(ExternalUpdateUuid);

    /// <summary>
    /// Runs the checks in a fixed order and stops at the first failure, so validationError
    /// describes only one problem; on success it stays an empty string and the method returns true.
    /// </summary>
    public static bool TryValidateUpdateData(this TargetedSystemUpdateData data, out string validationError)
    {
        // An out parameter must be assigned on every path, so it is set before any check can
        // return.
        validationError = string.Empty;

        // Validate Uuid
        if (!Guid.TryParse(data.Uuid, out Guid uuid))
        {
            validationError = $"Invalid {nameof(data.Uuid)}: '{data.Uuid}' is not a valid GUID";
            return false;
        }

        // A string that parses to Guid.Empty passes TryParse, so it needs this separate check; the
        // same two-step pattern repeats for each identifier below.
        if (uuid == Guid.Empty)
        {
            validationError = $"Invalid {nameof(data.Uuid)}: cannot be an empty GUID";
            return false;
        }

        // Validate ExternalUpdateUuid
        if (!Guid.TryParse(data.ExternalUpdateUuid, out Guid externalUpdateUuid))
        {
            validationError = $"Invalid {nameof(data.ExternalUpdateUuid)}: '{data.ExternalUpdateUuid}' is not a valid GUID";
            return false;
        }

        if (externalUpdateUuid == Guid.Empty)
        {
            validationError = $"Invalid {nameof(data.ExternalUpdateUuid)}: cannot be an empty GUID";
            return false;
        }

        // Validate DeploymentVersionUuid
        if (!Guid.TryParse(data.DeploymentVersionUuid, out Guid deploymentVersionUuid))
        {
            validationError = $"Invalid {nameof(data.DeploymentVersionUuid)}: '{data.DeploymentVersionUuid}' is not a valid GUID";
            return false;
        }

        if (deploymentVersionUuid == Guid.Empty)
        {
            validationError = $"Invalid {nameof(data.DeploymentVersionUuid)}: cannot be an empty GUID";
            return false;
        }

        // Validate RevisionNumber
        if (string.IsNullOrWhiteSpace(data.RevisionNumber))
        {
            validationError = $"{nameof(data.RevisionNumber)} is required and cannot be null or empty";
            return false;
        }

        // Validate ArticleId
        if (string.IsNullOrWhiteSpace(data.ArticleId))
        {
            validationError = $"{nameof(data.ArticleId)} is required and cannot be null or empty";
            return false;
        }

        // Validate Status
        if (!Enum.IsDefined(typeof(HubApiDeploymentStage), data.Status))
        {
            validationError = $"Invalid Status: '{data.Status}' is not a valid TargetedSystemUpdateStatus value";
            return false;
        }

        // Validate StatusDetail
        if (!Enum.IsDefined(typeof(HubApiTargetedSystemUpdateStatusDetail), data.StatusDetail))
        {
            validationError = $"Invalid StatusDetail: '{data.StatusDetail}' is not a valid TargetedSystemUpdateStatusDetail value";
            return false;
        }

        // Validate FailureCount
        if (data.FailureCount < 0)
        {
            validationError = $"Invalid FailureCount: '{data.FailureCount}' must be >= 0";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Map TargetedSystemUpdateData to SelectiveSample for selective update APIs
    /// </summary>
    /// <param name="updateData">The update data to map</param>
    /// <returns>SelectiveSample object for the API</returns>
    public static SelectiveSample<TargetedSystemUpdateSampleModel>? MapToSelectiveUpdateSample(this TargetedSystemUpdateData updateData)
    {
        // The sample always holds exactly one element built from this record, which is why the
        // identifier code below can read Samples[0].
        var selectiveSample = new SelectiveSample<TargetedSystemUpdateSampleModel>
        {
            Samples =
            [
                new TargetedSystemUpdateSampleModel
                {
                    // Throws FormatException if Uuid is not a valid GUID; the same applies to
                    // ExternalUpdateUuid on the next line.
                    Uuid = Guid.Parse(updateData.Uuid),
                    ReportedAt = DateTimeOffset.UtcNow,
                    ExternalUpdateUuid = Guid.Parse(updateData.ExternalUpdateUuid),
                    DeploymentVersionUuid = Guid.TryParse(updateData.DeploymentVersionUuid, out var deploymentVersionUuid)
                        ? deploymentVersionUuid
                        : null,
                    RevisionNumber = updateData.RevisionNumber,
                    Status = GetTargetedSystemUpdateStatus(updateData.Status),
                    StatusDetail = GetTargetedSystemUpdateStatusDetail(updateData.StatusDetail),
                    ArticleId = updateData.ArticleId,
                    InstalledAt = ParseDateTimeOffset(updateData.InstalledAt),
                    DownloadedAt = ParseDateTimeOffset(updateData.DownloadedAt),
                    FailureCount = updateData.FailureCount
                }
            ]
        };
        // Install asks the API to replace the stored record with the same ExternalUpdateUuid and
        // Uninstall asks it to delete it; any other action sets neither list, so the sample
        // carries only the new record.
        if (updateData.Action == OperationType.Install)
        {
            // ToString("D") writes the GUID as 32 hex digits split by hyphens into groups of
            // 8-4-4-4-12, giving the 36-character form sent as the identifier value.
            selectiveSample.ReplaceByIdentifiers =
            [
                new Dictionary<string, string>
                {
                    { ExternalUpdateUuid, selectiveSample.Samples[0].ExternalUpdateUuid.ToString("D") }
                }
            ];
        }
        else if (updateData.Action == OperationType.Uninstall)
        {
            selectiveSample.DeleteByIdentifiers =
            [
                new Dictionary<string, string>
                {
                    { ExternalUpdateUuid, selectiveSample.Samples[0].ExternalUpdateUuid.ToString("D") }
                }
            ];
        }
        return selectiveSample;
    }

    /// <summary>
    /// Builds the analytics model with the same field rules as the selective sample, but without
    /// identifiers or any dependence on the record's action.
    /// </summary>
    public static TargetedSystemUpdateModel MapToUpdateModel(this TargetedSystemUpdateData data)
    {
        return new TargetedSystemUpdateModel
        {
            Uuid = Guid.Parse(data.Uuid),
            ReportedAt = DateTimeOffset.UtcNow,
            ExternalUpdateUuid = Guid.Parse(data.ExternalUpdateUuid),
            DeploymentVersionUuid = Guid.TryParse(data.DeploymentVersionUuid, out var deploymentVersionUuid)
                ? deploymentVersionUuid
                : null,
            RevisionNumber = data.RevisionNumber,
            Status = GetTargetedSystemUpdateStatus(data.Status),
            StatusDetail = GetTargetedSystemUpdateStatusDetail(data.StatusDetail),
            ArticleId = data.ArticleId,
            InstalledAt = ParseDateTimeOffset(data.InstalledAt),
            DownloadedAt = ParseDateTimeOffset(data.DownloadedAt),
            FailureCount = data.FailureCount,
        };
    }

    /// <summary>
    /// Builds the locally stored entity; unlike the other two mappers it has no ReportedAt, and the
    /// status fields still use the analytics enum types.
    /// </summary>
    public static TargetedSystemUpdateEntity MapToUpdateEntity(this TargetedSystemUpdateData data)
    {
        return new TargetedSystemUpdateEntity
        {
            Uuid = Guid.Parse(data.Uuid),
            DeploymentVersionUuid = Guid.TryParse(data.DeploymentVersionUuid, out var deploymentVersionUuid)
                ? deploymentVersionUuid
                : null,
            RevisionNumber = data.RevisionNumber,
            ArticleId = data.ArticleId,
            ExternalUpdateUuid = Guid.Parse(data.ExternalUpdateUuid),
            Status = GetTargetedSystemUpdateStatus(data.Status),
            StatusDetail = GetTargetedSystemUpdateStatusDetail(data.StatusDetail),
            InstalledAt = ParseDateTimeOffset(data.InstalledAt),
            DownloadedAt = ParseDateTimeOffset(data.DownloadedAt),
            FailureCount = data.FailureCount,
        };
    }

    /// <summary>
    /// Parse DateTimeOffset from string, return DateTimeOffset.MinValue if invalid or empty
    /// </summary>
    private static DateTimeOffset? ParseDateTimeOffset(string dateTimeString)
    {
        // Parses with the invariant culture, so the same string gives the same result on any
        // machine locale; with DateTimeStyles.None, text that carries no offset is read as local
        // time.
        if (!string.IsNullOrWhiteSpace(dateTimeString) &&
            DateTimeOffset.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
        {
            return result;
        }

        // Null, blank and unparseable input all return DateTimeOffset.MinValue, never null, so
        // readers cannot tell a missing time from a bad one, but both are clearly earlier than any
        // real timestamp.
        return DateTimeOffset.MinValue;
    }

    /// <summary>
    /// Map HubApiTargetedSystemUpdateStatus to Analytics SupportedTargetedSystemUpdateStatus
    /// </summary>
    private static AnalyticsSupportedTargetedSystemUpdateStatus GetTargetedSystemUpdateStatus(HubApiDeploymentStage status) =>
        status switch
        {
            HubApiDeploymentStage.None => AnalyticsSupportedTargetedSystemUpdateStatus.Unknown,
            HubApiDeploymentStage.Installing => AnalyticsSupportedTargetedSystemUpdateStatus.InstallInProgress,
            HubApiDeploymentStage.Installed => AnalyticsSupportedTargetedSystemUpdateStatus.Installed,
            HubApiDeploymentStage.InstallFailed => AnalyticsSupportedTargetedSystemUpdateStatus.InstallFailed,
            HubApiDeploymentStage.Downloaded => AnalyticsSupportedTargetedSystemUpdateStatus.DownloadComplete,
            HubApiDeploymentStage.Downloading => AnalyticsSupportedTargetedSystemUpdateStatus.DownloadInProgress,
            HubApiDeploymentStage.Queued => AnalyticsSupportedTargetedSystemUpdateStatus.NotStarted,
            HubApiDeploymentStage.InstallScheduled => AnalyticsSupportedTargetedSystemUpdateStatus.InstallScheduled,
            HubApiDeploymentStage.Deferred => AnalyticsSupportedTargetedSystemUpdateStatus.InstallDeferred,
            HubApiDeploymentStage.DownloadFailed => AnalyticsSupportedTargetedSystemUpdateStatus.DownloadFailed,
            HubApiDeploymentStage.PendingReboot => AnalyticsSupportedTargetedSystemUpdateStatus.RebootPending,
            _ => AnalyticsSupportedTargetedSystemUpdateStatus.Unknown
        };

    /// <summary>
    /// Converts TargetedSystemUpdateStatusDetail to SupportedTargetedSystemUpdateStatusDetail for API transmission.
    /// </summary>
    /// <param name="statusDetail">Status detail</param>
    /// <returns>SupportedTargetedSystemUpdateStatusDetail</returns>
    private static AnalyticsSupportedTargetedSystemUpdateStatusDetail GetTargetedSystemUpdateStatusDetail(HubApiTargetedSystemUpdateStatusDetail statusDetail)
    {
        // A patch superseded by a newer version is not applicable; any value not listed becomes
        // Unknown.
        return statusDetail switch
        {
            HubApiTargetedSystemUpdateStatusDetail.NONE => AnalyticsSupportedTargetedSystemUpdateStatusDetail.None,
            HubApiTargetedSystemUpdateStatusDetail.FAILED_PATCH_NEW_VERSION_AVAILABLE => AnalyticsSupportedTargetedSystemUpdateStatusDetail.NotApplicable,
            _ => AnalyticsSupportedTargetedSystemUpdateStatusDetail.Unknown
        };
    }

}
