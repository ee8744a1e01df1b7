namespace Core.Model.Dem
{
    /// <summary>
    /// Model for different elevation policy types
    /// </summary>
    public class DemPrivilegeElevationPolicyItem
    {
        public string PolicyId { get; set; }

        /// <summary>
        /// Privilege elevation scope.
        /// </summary>
        public DemPrivilegeElevationType PEType { get; set; }

        /// <summary>
        /// Application file path.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Hash of the file.
        /// </summary>
        public string Sha256Hash { get; set; }

        /// <summary>
        /// Signed name of the application.
        /// </summary>
        public string PublisherName { get; set; }

        /// <summary>
        /// The name of the Win32 application to which elevated privileges will be granted.
        /// </summary>
        public string ExecutableName { get; set; }

        /// <summary>
        /// Zero or more launch arguments that will be passed to the application during invocation.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// If true, the application launch arguments are case sensitive.
        /// </summary>
        public bool ArgumentsCaseSensitive { get; set; }

        /// <summary>
        /// If true, elevate All the child application processes of the given application.
        /// </summary>
        public bool ElevateChildProcess { get; set; }
    }
}
