using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Dialogs are queued rather than shown at once. This avoids more than one ContentDialog being
    /// open at the same time, which WinUI does not allow.
    /// </summary>
    public interface IGenericDialogQueueService
    {
        /// <summary>
        /// Enqueue a dialog to the UI queue
        /// </summary>
        /// <param name="dialog">Content dialog to be processed</param>
        void EnqueueDialog(ContentDialog dialog);
    }
}
