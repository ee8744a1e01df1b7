/*
 * Platform identifier strings whose values differ from member names. For example, Mac maps to
 * AppleOsX and IOS to Apple.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DevicePlatforms
{
    public const string Mac = "AppleOsX";
    public const string Windows = "WinRT";
    public const string IOS = "Apple";
    public const string Android = "Android";
}
