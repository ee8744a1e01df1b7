namespace LanvaRen.UEM.SchemaRegistry
{
    internal static class WellKnownConstants
    {
        public const string SchemaProjectFolderName = "PublicSchema";

        public const string AvroUriScheme = "avro";
        public const string AvroFileExtension = ".avsc";
        public const string UriFormat = "{0}://{1}/{2}";
        public const string AndroidHubBundleIdentifier = "com.lanvaren.androidagent";
    }
}
