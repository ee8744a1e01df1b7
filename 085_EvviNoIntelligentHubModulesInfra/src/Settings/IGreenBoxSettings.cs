/*
 * Adds a read-write authentication provider and identity provider string to the inherited device
 * settings.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.Hub.Sdk.Settings;



namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Settings
{
    public interface IGreenBoxSettings : IDeviceSettings
    {
        AuthenticationProvider AuthenticationProvider { get; set; }
        string Idp { get; set; }
    }
}
