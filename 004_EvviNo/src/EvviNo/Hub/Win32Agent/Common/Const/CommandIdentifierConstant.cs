namespace EvviNo.Hub.Win32Agent.Common.Const
{
    /// <summary>
    /// Constants used to define the device commands, 
    /// format used is based on UEM device command library. 
    /// </summary>
    public static class CommandIdentifierConstant
    {
        /// <summary>
        /// Command identifier to reboot the device.
        /// </summary>
        public const string Reboot = "urn:device:reboot";

        /// <summary>
        /// Command identifier to start the services.
        /// </summary>
        public const string StartServices = "urn:device:services.start";

        /// <summary>
        /// Command identifier to stop the services.
        /// </summary>
        public const string StopServices = "urn:device:services.stop";

        /// <summary>
        /// Command identifier to pause the services.
        /// </summary>
        public const string PauseServices = "urn:device:services.pause";

        /// <summary>
        /// Command identifier to resume the services.
        /// </summary>
        public const string ResumeServices = "urn:device:services.resume";

        /// <summary>
        /// Command identifier to restart the services.
        /// </summary>
        public const string RestartServices = "urn:device:services.restart";

        /// <summary>
        /// Command identifier to trigger toast notification.
        /// </summary>
        public const string NotificationToast = "urn:device:notification.toast";
    }
}
