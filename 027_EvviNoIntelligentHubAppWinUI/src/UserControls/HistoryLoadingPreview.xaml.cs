/*
 * Code-behind for a loading-preview control whose constructor only loads its XAML layout, with no
 * logic of its own.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class HistoryLoadingPreview : UserControl
    {
        public HistoryLoadingPreview()
        {
            this.InitializeComponent();
        }
    }
}
