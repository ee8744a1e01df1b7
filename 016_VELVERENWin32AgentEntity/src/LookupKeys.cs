/*
 * Placeholder tokens; the braces are part of the constant's value.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public static class LookupKeys
    {
        public const string DeviceFriendlyName = "{DeviceFriendlyName}";

    }
}
