// Stand-in for the build-information class ThisAssembly a build-time generator writes into the Hub
// app (not served): the constants the app logs at start. No build information is known here.
public static class ThisAssembly
{
    public static class Git
    {
        public const string Branch = "";

        public const string Commit = "";

        public const string CommitDate = "";
    }

    public static class AzureDevOps
    {
        public const string AzureBuildNumber = "";
    }
}
