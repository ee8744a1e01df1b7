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
        Google = 2
    }
}
