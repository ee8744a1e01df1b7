namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the various sources for launching evvino.
    /// </summary>
    public enum LaunchSource
    {
        /// <summary>
        /// Represents no launch, may happen when updating.
        /// </summary>
        None = 0,

        /// <summary>
        /// EvviNo was launched from a toast.
        /// </summary>
        Toast = 1,

        /// <summary>
        /// EvviNo was launched from Google Drive.
        /// </summary>
        Google = 2,

        /// <summary>
        /// EvviNo was opened from the about dialog (no number settled by the code: next free one).
        /// </summary>
        AboutUsDialog = 3
    }
}
