namespace VELVEREN.Win32.Agent.Entity.Reassignment
{
    /// <summary>
    /// Reassignment response entity
    /// </summary>
    public class ReassignmentResponseEntity
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public SharedDeviceErrorCodes Status { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the hmac key.
        /// </summary>
        /// <value>The hmac key.</value>
        public string AWHMACKey { get; set; }

        /// <summary>
        /// Gets or sets the eula content identifier.
        /// </summary>
        /// <value>The eula content identifier.</value>
        public int EulaContentId { get; set; }

        /// <summary>
        /// Gets or sets the eula content.
        /// </summary>
        /// <value>The eula content.</value>
        public string EulaContent { get; set; }
    }
}
