namespace Windows.ApplicationModel
{
    /// <summary>Stand-in for the WinRT package version: major, minor, build, revision.</summary>
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }
}
