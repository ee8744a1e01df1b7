namespace VELVEREN.Win32.Unified.Helper
{
    /// <summary>
    /// An app of the server's managed app catalog (deserialized from its JSON).
    /// </summary>
    public class ManagedAppDetails
    {
        public string BuildPackageVersion { get; set; }

        public string Name { get; set; }

        public string PushMode { get; set; }
    }
}
