using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// MessageDialog action.
    /// </summary>
    public class MessageDialogAction
    {
        /// <summary>
        /// Gets or sets ActionText.Content to show for the dialog.
        /// </summary>
        public string? ActionText { get; set; }

        /// <summary>
        /// Gets or sets ActionId.Content Id to identify which action got executed.
        /// </summary>
        public ContentMessageDialogResult ActionId { get; set; }
    }
}
