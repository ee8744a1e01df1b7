namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enum to represent the various results possible in the message dialog.
    /// </summary>
    public enum ContentMessageDialogResult
    {
        /// <summary>
        /// The dialog value is none.
        /// </summary>
        None = 0,

        /// <summary>
        /// The dialog value is primary.
        /// </summary>
        Primary = 1,

        /// <summary>
        /// The dialog value is secondary.
        /// </summary>
        Secondary = 2,
    }
}
