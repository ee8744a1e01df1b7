namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Deployment action indication installation, uninstallation, or detection.
    /// </summary>
    public static class DeployArguments
    {
        /// <summary>
        /// Deployment action is install.
        /// </summary>
        public const uint Install = 0;

        /// <summary>
        /// Deployment action is uninstall.
        /// </summary>
        public const uint Uninstall = 1;

        /// <summary>
        /// Deployment action is detect.
        /// </summary>
        public const uint Detect = 2;
    }
}
