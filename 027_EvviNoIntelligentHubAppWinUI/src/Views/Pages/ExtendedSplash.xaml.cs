/*
 * Code-behind for a page that only loads its markup and attaches no view model.
 */
using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Pages
{
    public sealed partial class ExtendedSplash : Page
    {
        public ExtendedSplash()
        {
            this.InitializeComponent();
        }
    }
}
