using LanvaRen.UEM.SyncML.Generator.Profiles.Model;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.Interface
{
    /// <summary>
    /// Builds the install payload of one profile payload type for a given device.
    /// </summary>
    public interface IPayloadGenerator
    {
        string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext);
    }
}
