namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Identifies which user identity a request scope should run under.
    /// </summary>
    public sealed class SensorUserContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SensorUserContext"/> class.
        /// </summary>
        public SensorUserContext(string userSid, bool deviceContextOnly, string userUuid)
        {
            // A deviceContextOnly context can still carry a real user SID, when a user is mapped
            // but has no valid session.
            this.UserSid = userSid;
            this.DeviceContextOnly = deviceContextOnly;
            // Never null when built by the provider; an empty string stands for no UUID.
            this.UserUuid = userUuid;
        }

        /// <summary>
        /// Gets the SID identifying the user.
        /// </summary>
        public string UserSid { get; }

        /// <summary>
        /// Gets the Intelligent Hub user UUID.
        /// </summary>
        public string UserUuid { get; }

        /// <summary>
        /// Gets a value indicating whether this context represents device-only scope.
        /// </summary>
        public bool DeviceContextOnly { get; }
    }
}
