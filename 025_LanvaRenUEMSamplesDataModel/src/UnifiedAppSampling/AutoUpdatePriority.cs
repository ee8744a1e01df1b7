namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    /// <summary>
    /// Priority of the auto-update on Windows endpoints.
    /// Unknown is default value, which has no particular meaning.
    /// For Default, HighPriority, auto-update will happen within 24 hours
    /// of the Update operation being sent from the UEM console.
    /// For Postponed, there is no limit on how long auto-update may take.
    /// </summary>
    public enum AutoUpdatePriority
    {
        /// <summary>
        ///  AUTO_UPDATE_PRIORITY_UNKNOWN
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("AUTO_UPDATE_PRIORITY_UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Default and HighPriority share the 24 hour window described above; only HighPriority
        /// also overrides an existing postponement, and only once.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("DEFAULT")]
        Default = 1,
        /// <summary>
        /// Results in a single auto-update being triggered. If an application's update is postponed to a date in the
        /// future, a high-priority update will trigger one auto-update for the app, which will allow it to update
        /// immediately. After that auto-update, the app will revert permanently to being postponed until the set date.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("HIGH_PRIORITY")]
        HighPriority = 2,
        /// <summary>
        /// Postponed has no time limit, so a sample in this state can stay unchanged indefinitely
        /// without meaning the update has stalled.
        /// </summary>
        [global::Google.Protobuf.Reflection.OriginalName("POSTPONED")]
        Postponed = 3,
    }
}
