/*
 * Builds a profile install payload and a removal body from profile and device context; removal
 * also reports whether its body may be cached.
 */
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;

namespace LanvaRen.UEM.SyncML.Generator.Profiles
{
    public interface IProfilePayloadGenerator
    {
        string GeneratePayload(ProfileContext profileContext, DeviceContext deviceContext);
        (string Body, bool Iscacheable) GenerateRemovePayload(ProfileContext profileContext, DeviceContext deviceContext);
    }
}
