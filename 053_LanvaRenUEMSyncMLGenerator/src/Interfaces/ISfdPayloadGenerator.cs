/*
 * Adds to IPayloadGenerator an install built from ApplicationDetails and an uninstall by product
 * code whose install context defaults to "Device"; SfdSyncMLGenerator implements it.
 */
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using LanvaRen.UEM.SyncML.Generator.Model.Api;

namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface ISfdPayloadGenerator : IPayloadGenerator
    {
        string GenerateAppInstallPayload(ApplicationDetails applicationDetails, string prefixCmdId = null);

        string GnerateAppUnInstallPayload(string productCode, string installContext = "Device", string prefixCmdId = null);
    }
}
