namespace VELVEREN.Win32.Agent.Entity.Reassignment
{
    /// <summary>
    /// <see cref="ReassignmentFeatureFlagsContext"/>
    /// </summary>
    public class ReassignmentFeatureFlagsContext
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is server side device reassignment ff enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is server side device reassignment ff enabled; otherwise, <c>false</c>.</value>
        public bool IsServerSideDeviceReassignmentFFEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is client side device reassignment ff enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is client side device reassignment ff enabled; otherwise, <c>false</c>.</value>
        public bool IsClientSideDeviceReassignmentFFEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multi user feature ff enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is multi user feature ff enabled; otherwise, <c>false</c>.</value>
        public bool IsMultiUserFeatureEnabled { get; set; }
    }
}
