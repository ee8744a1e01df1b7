using Microsoft.UI.Xaml;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// IDialogHelper.
    /// </summary>
    public interface IDialogHelper
    {
        /// <summary>
        /// Gets or sets the Element.
        /// </summary>
        FrameworkElement Element
        {
            // Settable, so the element can be replaced after the helper is created.
            get;
            set;
        }
    }
}
