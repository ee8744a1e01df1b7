/*
 * Turns a JSON string into an ApplicationResponse and targeted system update details into a
 * TargetedSystemUpdateResponse.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;

namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface IHubPayloadGenerator
    {
        ApplicationResponse GeneratePayload(string json);

        TargetedSystemUpdateResponse GenerateSystemUpdatePayload(TargetedSystemUpdateDetails updates);
    }
}
