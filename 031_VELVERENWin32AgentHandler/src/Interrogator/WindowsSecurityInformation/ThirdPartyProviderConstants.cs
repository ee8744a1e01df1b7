/*
 * Holds the internal name strings that identify three third-party security providers.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    internal static class ThirdPartyProviderConstants
    {
        internal const string CrowdStrike = "CrowdStrike";
        internal const string Tenable = "Tenable";
        internal const string MicrosoftDefenderAtp = "MicrosoftDefenderAtp";
    }
}
