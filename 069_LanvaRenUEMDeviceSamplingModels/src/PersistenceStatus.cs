namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;


    /// <summary>
    /// Describes possible persistence statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<PersistenceStatus>))]
    public enum PersistenceStatus
    {
        /// <summary>
        /// Deactivated
        /// </summary>
        PersistenceDeactivated = 0,
        /// <summary>
        /// Deactivation Pending
        /// </summary>
        PersistenceDeactivationPending = 1,
        /// <summary>
        /// Deactivation Pending Reboot Required
        /// </summary>
        PersistenceDeactivationPendingReadyForReboot = 2,
        /// <summary>
        /// Deactivation Error
        /// </summary>
        PersistenceDeactivationError = 3,
        /// <summary>
        /// Activation Pending
        /// </summary>
        PersistenceActivationPending = 4,
        /// <summary>
        /// Activation Pending Reboot Required
        /// </summary>
        PersistenceActivationPendingReadyForReboot = 5,
        /// <summary>
        /// Activated
        /// </summary>
        PersistenceActivated = 6,
        /// <summary>
        /// Error
        /// </summary>
        PersistenceActivationError = 7,
        /// <summary>
        /// Feature Not Applicable
        /// </summary>
        FeatureNotAvailable = 50,
        /// <summary>
        /// File Not Found
        /// </summary>
        NotFound = 51,
        /// <summary>
        /// Invalid Format
        /// </summary>
        InvalidFormat = 52,
        /// <summary>
        /// Read Error
        /// </summary>
        ReadError = 53,
    }
}
