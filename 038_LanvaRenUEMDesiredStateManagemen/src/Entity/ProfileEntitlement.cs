namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents entity for profile entitlement.
    /// </summary>
    public class ProfileEntitlement : Entitlement
    {
        /// <summary>
        /// Gets or sets what the data context for the profile should be.
        /// </summary>
        public ProfileContextType Context { get; set; }

        /// <summary>
        /// Gets or sets what the management type for the profile should be.
        /// </summary>
        public string ManagementType { get; set; }

        /// <summary>
        /// Gets or sets what the macOs assignment type for the profile should be.
        /// </summary>
        public ProfileAssignmentType AssignmentType { get; set; }

        /// <summary>
        /// Is the profile assigned with escrow gateway.
        /// if yes then it might depend on the entitlement
        /// when escrow_backup_available is true in API response.
        /// </summary>
        public bool IsEscrowGatewayProfile { get; set; }

        /// <summary>
        /// Is the profile assigned with time schedule.
        /// if yes then it might depend on the entitlement
        /// when time_schedule_available is true in API response.
        /// </summary>
        public bool IsTimeScheduleProfile { get; set; }

        /// <summary>
        /// Is the profile payload contains geofence.
        /// if yes then it might depend on the entitlement
        /// when geofence_available is true in API response.
        /// </summary>
        public bool IsGeofenceProfile { get; set; }

        /// <summary>
        /// Is the profile payload contains DerivedCredentials.
        /// if yes then it might depend on the entitlement
        /// when derived_credentials_available is true in API response.
        /// </summary>
        public bool IsDerivedCredentialsProfile { get; set; }

        /// <summary>
        /// comma separated payload keys.
        /// if yes then it might depend on payloadKeys in addtion to IDs.
        /// </summary>
        public string PayloadKeys { get; set; }

        /// <summary>
        /// Gets or sets what the profile resource subtype.
        /// </summary>
        public string ResourceSubType { get; set; }

        /// <summary>
        /// Gets or sets what the profile resource created at.
        /// </summary>
        public string ResourceCreatedAt { get; set; }

        /// <summary>
        /// Gets or sets what is the delivery method associated to the profile.
        /// </summary>
        public ResourceDeliveryMethod? DeliveryMethod { get; set; }
    }
}
