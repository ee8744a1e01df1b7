/*
 * Display text and the matching web address for a device setup help link.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class GetWsOne
{
    public const string GETWSONE_TEXT = "DeviceSetupHelp.example";
    public const string GETWSONE_URL = "https://www.devicesetuphelp.example";
}
