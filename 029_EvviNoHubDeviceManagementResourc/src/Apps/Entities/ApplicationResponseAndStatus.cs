/*
 * Pairs an optional application response with its AppStatus and an optional reason text in one
 * internal holder.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity.AppMetadata;

namespace EvviNo.Hub.DeviceManagementResources.Apps.Entities;
internal class ApplicationResponseAndStatus
{
    public ApplicationResponse? ApplicationResponse { get; set; }

    public AppStatus Status { get; set; }

    public string? Reason { get; set; }
}
