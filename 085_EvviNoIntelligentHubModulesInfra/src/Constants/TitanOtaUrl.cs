/*
 * Holds one relative URL path with a leading slash and no host.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class TitanOtaUrl
    {
        public const string Otaurl = "/acs/authorize";
    }
}
