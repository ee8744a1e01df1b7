namespace EvviNo.WUA.DeviceSensor.Business.Interfaces
{
    /// <summary>
    /// Defines a contract for tracking, deleting, and querying per-user sensor unassigned state
    /// in the Windows registry.
    /// </summary>
    public interface ISensorRegistryManager
    {
        /// <summary>
        /// Sets the unassigned flag value for the specified user.
        /// </summary>
        /// <param name="userSid">The user SID identifying the user.</param>
        void SetSensorUnassignedRegistryKeyForUser(string userSid);

        /// <summary>
        /// Deletes the unassigned flag value for the specified user.
        /// </summary>
        /// <param name="userSid">The user SID identifying the user.</param>
        void DeleteSensorUnassignedRegistryKeyForUser(string userSid);

        /// <summary>
        /// Gets whether the unassigned flag is set for the specified user.
        /// </summary>
        /// <param name="userSid">The user SID identifying the user.</param>
        /// <returns>True if the unassigned flag is set; otherwise, false.</returns>
        bool GetSensorUnassignedRegistryKeyForUser(string userSid);

        /// <summary>
        /// Deletes all per-user sensor unassigned flag values.
        /// </summary>
        void DeleteAllSensorUnassignedRegistryKeys();
    }
}
