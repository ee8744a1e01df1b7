/*
 * Exposes build metadata as compile-time string constants, so any code reading them gets the value
 * copied in when it compiles.
 */
namespace EvviNo.IntelligentHub.App.WinUI.Properties
{
    public static class BuildInformation
    {
        public const string BuildResultKey = "";

        public const string BuildTimestamp = "10/28/2026 2:18:00 AM";

        public const string Branch = "release/26.07.0.0";

        public const string Commit = "f3d550f8843a12a376a4a9a3a2739e4f1198c75f";

        public const string TagName = "";
    }
}
