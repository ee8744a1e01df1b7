namespace EvviNo.IntelligentHub;

/// <summary>
/// Hub Console UI Constants
/// </summary>
internal static class HubUiConstants
{
    /// <summary>
    /// Package family names identify the app packages; the WinUI build has its own name with the
    /// same publisher suffix.
    /// </summary>
    public const string PackageFamilyName = "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4";

    public const string WinUiPackageFamilyName = "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4";
}
