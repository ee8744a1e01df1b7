/*
 * Key strings for branding resources and fetched branding values, plus a logo file name. The first
 * four values are PascalCase and equal their member names, while the later keys use camelCase.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class BrandedResourceKeys
{
    public const string BackgroundColor = "BackgroundColor";
    public const string InteractiveColor = "InteractiveColor";
    public const string NavBackgroundColor = "NavBackgroundColor";
    public const string NavForegroundColor = "NavForegroundColor";
    /// <summary>
    /// The member is BrandName but the value is CompanyName, which differs only in casing from
    /// CompanyNameKey's value, companyName.
    /// </summary>
    public const string BrandName = "CompanyName";
    /// <summary>
    /// Unlike the other members, this holds a file name rather than a lookup key.
    /// </summary>
    public const string LogoFile = "logo.jpg";
    public const string BrandNameKey = "brandName";
    public const string CompanyNameKey = "companyName";

    /// <summary>
    /// The value is one lower-case run with no separators, matching the member name lower-cased
    /// minus the Key suffix.
    /// </summary>
    public const string HwbrandingdesktopwelcomescreencompanylogodownloadKey =
        "hwbrandingdesktopwelcomescreencompanylogodownload";

    public const string ProductNameKey = "productName";
    public const string WelcomeScreenUserWelcomeMessage = "welcomeScreenUserWelcomeMessage";
    public const string WelcomeScreenBackgroundColor = "welcomeScreenBackgroundColor";
    public const string WelcomeScreenButtonColor = "welcomeScreenButtonColor";
    public const string WelcomeScreenFontColor = "welcomeScreenFontColor";
}
