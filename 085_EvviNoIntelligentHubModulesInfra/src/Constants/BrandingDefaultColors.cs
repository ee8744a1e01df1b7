/*
 * Hex RGB color strings for dark-theme defaults. Body and navigation backgrounds share one value,
 * and the navigation foreground is white.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class BrandingDefaultColors
{
    public const string DarkThemeDefaultBodyBackgroundColor = "#141414";
    public const string DarkThemeDefaultNavBackgroundColor = "#141414";
    public const string DarkThemeDefaultNavForegroundColor = "#FFFFFF";
    public const string DarkThemeDefaultInteractiveColor = "#8992FE";
}
