using LanvaRen.UEM.SyncML.Generator.Profiles.Model;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.Interface
{
    /// <summary>
    /// Builds the remove payload of one profile payload type for a given device.
    /// </summary>
    public interface IRemovePayloadGenerator
    {
        /// <summary>
        /// Gets a value indicating whether the remove payload may be cached and sent later.
        /// </summary>
        bool IsRemovePayloadCacheable { get; }

        string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext);
    }
}
