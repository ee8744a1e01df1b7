using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.Legacy.Views
{
    /// <summary>
    /// The entry the page header's search box lists when there is no text and nothing to suggest.
    /// </summary>
    public sealed partial class AppNotFoundControl : UserControl
    {
        public AppNotFoundControl(bool isSuggestion)
        {
            InitializeComponent();
            IsSuggestion = isSuggestion;
        }

        /// <summary>
        /// Shown as an entry of a search box's suggestion list rather than on a page.
        /// </summary>
        public bool IsSuggestion { get; }
    }
}
